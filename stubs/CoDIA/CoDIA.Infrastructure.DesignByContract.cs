// Stand-in for the CoDIA framework: CoDIA.Infrastructure.DesignByContract (members the parts call).
using System;

namespace CoDIA.Infrastructure.DesignByContract
{
    /// <summary>
    /// Thrown by every failed contract check of <see cref="DbC"/>.
    /// </summary>
    [Serializable]
    public class ContractViolationException : Exception
    {
        public ContractViolationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Design-by-contract checks. Every failure is logged and throws a ContractViolationException.
    /// </summary>
    public static class DbC
    {
        public static void Require(object sender, bool condition, string message)
        {
            if (!condition)
            {
                Throw(sender, "Precondition failed", message, null);
            }
        }

        public static void Ensure(object sender, bool condition, string message)
        {
            if (!condition)
            {
                Throw(sender, "Postcondition failed", message, null);
            }
        }

        public static void Assert(object sender, bool condition, string message)
        {
            if (!condition)
            {
                Throw(sender, "Assertion failed", message, null);
            }
        }

        public static void RequireParameterNotNull(object sender, object parameter)
        {
            if (parameter == null)
            {
                Throw(sender, "Precondition failed", "parameter must not be null", null);
            }
        }

        /// <summary>
        /// Fails when any of the parameters is null.
        /// </summary>
        public static void RequireParameterNotNull(object sender, params object[] parameters)
        {
            if (parameters == null)
            {
                Throw(sender, "Precondition failed", "parameter must not be null", null);
                return;
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i] == null)
                {
                    Throw(sender, "Precondition failed", "parameter " + i + " must not be null", null);
                }
            }
        }

        public static void RequireMemberNotNull(object member)
        {
            if (member == null)
            {
                Throw(null, "Precondition failed", "member must not be null", null);
            }
        }

        public static void RequireMemberNotNull(object sender, object member)
        {
            if (member == null)
            {
                Throw(sender, "Precondition failed", "member must not be null", null);
            }
        }

        public static void Fail(object sender, string message)
        {
            Throw(sender, "Contract failed", message, null);
        }

        public static void Fail(object sender, string message, Exception innerException)
        {
            Throw(sender, "Contract failed", message, innerException);
        }

        private static void Throw(object sender, string kind, string message, Exception innerException)
        {
            string text = kind + ": " + message;
            CoDIA.Infrastructure.Logging.Log.Error(sender, text);
            throw new ContractViolationException(text, innerException);
        }
    }
}
