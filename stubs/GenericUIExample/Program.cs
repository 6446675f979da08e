// Stand-in for the library's caller: the example host of part 005 (a form with both GenericUI buttons).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Frameworks.GenericUI.DtmBridge;
using ZenbeFen.Frameworks.GenericUI.EddDataTypes;
using ZenbeFen.Frameworks.GenericUI.Presentation.Components;
using ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls;

namespace GenericUIExample
{
    /// <summary>
    /// A form with a menu button (menu "setup") and a toolbar button (menu "report", sends an action to
    /// ReportModule). Commands on standard input, one a line:
    ///   click setup|report          label setup|report TEXT      help setup|report TEXT
    ///   valid setup|report true|false   image setup|report red|green|blue
    ///   fail TEXT (the module's next action fails)   wait MS   quit (or end of input)
    /// </summary>
    static class Program
    {
        static readonly Dictionary<string, EddMenu> Menus = new Dictionary<string, EddMenu>();
        static readonly Dictionary<string, EddImage> Images = new Dictionary<string, EddImage>();
        static readonly Dictionary<string, GuiBarButtonItem> Buttons = new Dictionary<string, GuiBarButtonItem>();
        static readonly Dictionary<string, string> Pictures = new Dictionary<string, string>();
        static readonly ReportModule Module = new ReportModule();

        static void Main()
        {
            Log.LineWritten += line => Console.WriteLine("log: " + line);
            string folder = Path.Combine(Path.GetTempPath(), "GenericUIExample");
            Directory.CreateDirectory(folder);
            foreach (Color color in new[] { Color.Red, Color.Green, Color.Blue })
            {
                Pictures[color.Name.ToLowerInvariant()] = WritePicture(Path.Combine(folder, color.Name + ".png"), color);
            }

            // The EDD menu: Main > Setup (tab Basic), and the toolbar menus "setup" and "report" with their images.
            var main = new EddMenuItem(new EddMenu("Main", "Main", null), null);
            var setup = new EddMenuItem(new EddMenu("Setup", "Setup", null), main);
            var basic = new EddMenuItem(new EddMenu("Basic", "Basic", null), setup);
            AddMenu("setup", "Setup", "Device setup", "green");
            AddMenu("report", "Report", "Create a report", "blue");

            var settings = new DtmSettings { RootMenu = "Main", ToolbarMenu = "Toolbar", RootMenuAccess = EddAccessType.ReadWrite };
            var bridge = new Bridge(settings, new Dictionary<string, ReportModule> { { "ReportModule", Module } });
            var displayArea = new DisplayArea { CurrentMenu = setup, SelectedTab = basic };

            Buttons["setup"] = new GuiBarDDMenuButtonItem(new EddMenuItem(Menus["setup"], null)) { Name = "SetupButton" };
            Buttons["report"] = new GuiBarCallModuleButtonItem(new EddMenuItem(Menus["report"], null), "ReportModule", "CreateReport", bridge, displayArea) { Name = "ReportButton" };
            Buttons["setup"].Click += (s, e) => Console.WriteLine("setup button clicked");
            Buttons["report"].EnabledChanged += (s, e) => Print("report");

            var form = new Form { Text = "GenericUI example", Width = 400, Height = 200 };
            var strip = new ToolStrip();
            strip.Items.Add(Buttons["setup"]);
            strip.Items.Add(Buttons["report"]);
            form.Controls.Add(strip);
            form.Shown += (s, e) =>
            {
                Print("setup");
                Print("report");
                new Thread(() => ReadCommands(form)) { IsBackground = true }.Start();
            };
            Application.Run(form);
        }

        static void AddMenu(string name, string label, string help, string picture)
        {
            Images[name] = new EddImage(name + "_image", Pictures[picture]);
            Menus[name] = new EddMenu(name, label, help, Images[name]);
        }

        static void ReadCommands(Form form)
        {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 3);
                if (words[0] == "wait")
                {
                    Thread.Sleep(int.Parse(words[1]));
                }
                else if (words[0].Length > 0)
                {
                    form.Invoke(new Action(() => Run(line.Trim(), words)));
                }
            }
            form.Invoke(new Action(form.Close));
        }

        static void Run(string line, string[] words)
        {
            Console.WriteLine("> " + line);
            try
            {
                string arg = words.Length > 2 ? words[2] : null;
                switch (words[0])
                {
                    case "click": Click(Buttons[words[1]]); return;
                    case "label": Menus[words[1]].Label = arg; break;
                    case "help": Menus[words[1]].Help = arg; break;
                    case "valid": Menus[words[1]].Validity = bool.Parse(arg); break;
                    case "image": Images[words[1]].ImagePath = Pictures[arg]; break;
                    case "fail": Module.NextError = line.Substring(5); return;
                    default: Console.WriteLine("unknown command"); return;
                }
                Print(words[1]);
            }
            catch (Exception ex) when (ex is KeyNotFoundException || ex is IndexOutOfRangeException || ex is FormatException)
            {
                Console.WriteLine("bad command: " + ex.Message);
            }
        }

        /// <summary>As a user's click: a disabled button does not take it.</summary>
        static void Click(GuiBarButtonItem button)
        {
            if (button.Enabled)
            {
                button.PerformClick();
            }
            else
            {
                Console.WriteLine("(button disabled: click ignored)");
            }
        }

        static void Print(string name)
        {
            GuiBarButtonItem button = Buttons[name];
            Console.WriteLine("{0} button: text='{1}' tooltip='{2}' enabled={3} image={4}", name, button.Text, button.ToolTipText, button.Enabled, PictureName(button.Image));
        }

        static string PictureName(Image image)
        {
            if (image == null)
            {
                return "(none)";
            }
            int argb = ((Bitmap)image).GetPixel(0, 0).ToArgb();
            foreach (Color color in new[] { Color.Red, Color.Green, Color.Blue })
            {
                if (color.ToArgb() == argb)
                {
                    return color.Name.ToLowerInvariant();
                }
            }
            return "other";
        }

        static string WritePicture(string path, Color color)
        {
            using (var bitmap = new Bitmap(16, 16))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(color);
                }
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
