// Stand-in for the FDT frame's user actions: the commands the frame reads from standard input, one per frame
// action. The command table is built from the [FrameCommand] methods of this assembly; a job adds its
// commands as static methods "void Name(Frame frame, string[] args)" with the attribute, in a file of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FdtFrame
{
    /// <summary>
    /// Marks a frame command: its name and its arguments as the usage line shows them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class FrameCommandAttribute : Attribute
    {
        public FrameCommandAttribute(string name, string arguments)
        {
            Name = name;
            Arguments = arguments;
        }

        public string Name { get; private set; }
        public string Arguments { get; private set; }
    }

    public static partial class FrameCommands
    {
        public class Command
        {
            public FrameCommandAttribute Definition;
            public MethodInfo Method;

            public void Run(Frame frame, string[] args)
            {
                try
                {
                    Method.Invoke(null, new object[] { frame, args });
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        private static readonly List<Command> _table = typeof(FrameCommands).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Select(m => new Command { Definition = m.GetCustomAttribute<FrameCommandAttribute>(), Method = m })
            .Where(c => c.Definition != null)
            .OrderBy(c => c.Definition.Name, StringComparer.Ordinal)
            .ToList();

        public static Command Find(string name)
        {
            return _table.FirstOrDefault(c => c.Definition.Name == name);
        }

        /// <summary>
        /// "usage: name arguments | name arguments | ...".
        /// </summary>
        public static string Usage
        {
            get
            {
                return "usage: " + string.Join(" | ", _table.Select(c => (c.Definition.Name + " " + c.Definition.Arguments).Trim()));
            }
        }

        [FrameCommand("quit", "")]
        private static void Quit(Frame frame, string[] args)
        {
            frame.Stop();
        }
    }
}
