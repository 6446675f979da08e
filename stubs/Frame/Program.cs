// Stand-in for the FDT frame application: the start of the DTM. Usage: Frame <device file> [settings file];
// then one command a line on standard input (see FrameCommands); end of input quits as "quit" does.
using System;

namespace FdtFrame
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: Frame <device file> [settings file]");
                return 2;
            }
            Frame frame = Frame.Start(args.Length > 1 ? args[1] : Frame.DefaultSettingsFile, args[0], Console.Out);
            string line;
            while (!frame.Stopped && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                frame.Execute(line);
            }
            frame.Stop();
            return 0;
        }
    }
}
