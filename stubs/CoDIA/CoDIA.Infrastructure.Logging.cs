// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Logging (members the parts call).
using System;
using System.Collections.Generic;
using System.Text;

namespace CoDIA.Infrastructure.Logging
{
    /// <summary>
    /// The log. Every line is kept in memory (<see cref="Lines"/>), raised through
    /// <see cref="LineWritten"/>, written to <see cref="Writer"/> when one is set, and to
    /// System.Diagnostics.Trace. A line reads "LEVEL [sender] message".
    /// </summary>
    public static class Log
    {
        private static readonly List<string> _lines = new List<string>();
        private static readonly object _sync = new object();

        /// <summary>
        /// Optional output for every line (e.g. Console.Error); null writes nowhere.
        /// </summary>
        public static System.IO.TextWriter Writer
        {
            get; set;
        }

        /// <summary>
        /// Raised for every line written.
        /// </summary>
        public static event Action<string> LineWritten;

        /// <summary>
        /// A copy of all lines written so far.
        /// </summary>
        public static string[] Lines
        {
            get
            {
                lock (_sync)
                {
                    return _lines.ToArray();
                }
            }
        }

        public static void Clear()
        {
            lock (_sync)
            {
                _lines.Clear();
            }
        }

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
            Action<string> handler;
            lock (_sync)
            {
                _lines.Add(text);
                handler = LineWritten;
                if (Writer != null)
                {
                    Writer.WriteLine(text);
                }
            }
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
    /// Method and communication tracing; writes TRACE lines to <see cref="Log"/> when
    /// <see cref="Tracer.Enabled"/> is set.
    /// </summary>
    public static class LogTrace
    {
        public static readonly Tracer Method = new Tracer("Method");
        public static readonly Tracer Communication = new Tracer("Communication");
    }

    /// <summary>
    /// One trace channel of <see cref="LogTrace"/>.
    /// </summary>
    public class Tracer
    {
        private readonly string _name;

        public Tracer(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Off by default, so traces do not fill the log.
        /// </summary>
        public bool Enabled
        {
            get; set;
        }

        public void Enter(object sender, params object[] args)
        {
            Trace(sender, "Enter", args);
        }

        public void TerminateNormally(object sender, params object[] args)
        {
            Trace(sender, "TerminateNormally", args);
        }

        public void TerminateAbnormal(object sender, params object[] args)
        {
            Trace(sender, "TerminateAbnormal", args);
        }

        public void Call(object sender, string name, params object[] args)
        {
            if (Enabled)
            {
                Log.Trace(sender, _name + " Call " + name, Flatten(args));
            }
        }

        private void Trace(object sender, string what, object[] args)
        {
            if (Enabled)
            {
                Log.Trace(sender, _name + " " + what, Flatten(args));
            }
        }

        private static object[] Flatten(object[] args)
        {
            if (args == null)
            {
                return new object[0];
            }
            List<object> flat = new List<object>();
            foreach (object arg in args)
            {
                if (arg is Array && !(arg is byte[]))
                {
                    foreach (object item in (Array)arg)
                    {
                        flat.Add(item);
                    }
                }
                else
                {
                    flat.Add(arg);
                }
            }
            return flat.ToArray();
        }
    }
}
