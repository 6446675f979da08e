// Stand-in for the CoDIA framework: CoDIA.Infrastructure.DesignByContract (members the parts call).
using System;

namespace CoDIA.Infrastructure.DesignByContract
{
    /// <summary>
    /// Contract checks: a failed check throws.
    /// </summary>
    public static class DbC
    {
        /// <summary>
        /// Throws ArgumentNullException when any of the parameters is null.
        /// </summary>
        public static void RequireParameterNotNull(object sender, params object[] parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Required parameter is null (" + SenderName(sender) + ").");
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] == null)
                {
                    throw new ArgumentNullException("parameters[" + i + "]", "Required parameter is null (" + SenderName(sender) + ").");
                }
            }
        }

        private static string SenderName(object sender)
        {
            if (sender == null)
            {
                return "null";
            }
            Type type = sender as Type;
            return (type ?? sender.GetType()).FullName;
        }
    }
}
