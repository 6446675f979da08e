// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Logging (members the parts call).
using System;
using System.Text;

namespace CoDIA.Infrastructure.Logging
{
    /// <summary>
    /// The log. Every line is raised through <see cref="LineWritten"/> and written to
    /// System.Diagnostics.Trace. A line reads "LEVEL [sender] message".
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Raised for every line written.
        /// </summary>
        public static event Action<string> LineWritten;

        public static void Trace(object sender, string message, params object[] args)
        {
            Write("TRACE", sender, message, args);
        }

        public static void Debug(object sender, string message, params object[] args)
        {
            Write("DEBUG", sender, message, args);
        }

        public static void Info(object sender, string message, params object[] args)
        {
            Write("INFO", sender, message, args);
        }

        public static void Warn(object sender, string message, params object[] args)
        {
            Write("WARN", sender, message, args);
        }

        public static void Error(object sender, string message, params object[] args)
        {
            Write("ERROR", sender, message, args);
        }

        public static void Critical(object sender, string message, params object[] args)
        {
            Write("CRITICAL", sender, message, args);
        }

        public static void Fatal(object sender, string message, params object[] args)
        {
            Write("FATAL", sender, message, args);
        }

        public static void Emergency(object sender, string message, params object[] args)
        {
            Write("EMERGENCY", sender, message, args);
        }

        /// <summary>
        /// Writes one line; extra arguments (e.g. an exception) are appended after the message.
        /// </summary>
        public static void Write(string level, object sender, string message, params object[] args)
        {
            StringBuilder line = new StringBuilder();
            line.Append(level).Append(" [").Append(SenderName(sender)).Append("] ").Append(message);
            if (args != null)
            {
                foreach (object arg in args)
                {
                    Exception ex = arg as Exception;
                    line.Append(" | ").Append(ex != null ? ex.GetType().Name + ": " + ex.Message : Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            string text = line.ToString();
            Action<string> handler = LineWritten;
            System.Diagnostics.Trace.WriteLine(text);
            if (handler != null)
            {
                handler(text);
            }
        }

        private static string SenderName(object sender)
        {
            if (sender == null)
            {
                return "-";
            }
            if (sender is Type)
            {
                return ((Type)sender).Name;
            }
            if (sender is string)
            {
                return (string)sender;
            }
            return sender.GetType().Name;
        }
    }

    /// <summary>
    /// Method and communication tracing (writes nothing).
    /// </summary>
    public static class LogTrace
    {
        public static readonly Tracer Method = new Tracer();
        public static readonly Tracer Communication = new Tracer();
    }

    /// <summary>
    /// One trace channel of <see cref="LogTrace"/>; its calls have no effect.
    /// </summary>
    public class Tracer
    {
        public void Enter(object sender, params object[] args)
        {
        }

        public void TerminateNormally(object sender, params object[] args)
        {
        }

        public void TerminateAbnormal(object sender, params object[] args)
        {
        }

        public void Call(object sender, string name, params object[] args)
        {
        }
    }
}
