// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Logging (members the parts call).
using System;

namespace CoDIA.Infrastructure.Logging
{
    /// <summary>
    /// The framework log. Each entry is one line "LEVEL [source type] message", written to standard
    /// error and raised as LineWritten, so hosts and tests can read it.
    /// </summary>
    public static class Log
    {
        public static event Action<string> LineWritten;

        public static void Error(object sender, string message)
        {
            Write("ERROR", sender, message);
        }

        private static void Write(string level, object sender, string message)
        {
            string source = sender == null ? "-" : ((sender as Type) ?? sender.GetType()).FullName;
            string line = level + " [" + source + "] " + message;
            Console.Error.WriteLine(line);
            Action<string> lineWritten = LineWritten;
            if (lineWritten != null)
            {
                lineWritten(line);
            }
        }
    }
}
