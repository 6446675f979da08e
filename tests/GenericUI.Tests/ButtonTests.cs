/*
 * Windows Forms tests of two toolbar buttons built on the fakes in this project. OnForm puts a
 * button on a ToolStrip in a shown form before any check. Assertions right after a property change
 * expect the button to update from the fakes' change events without further message processing.
 * Images are compared by the first pixel of solid 16x16 PNGs that WritePng writes to the temp
 * folder. Log assertions attach to Log.LineWritten and detach in finally, so handlers don't pile
 * up across tests.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using CoDIA.Infrastructure.Logging;
using Xunit;
using ZenbeFen.Frameworks.GenericUI.EddDataTypes;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;
using ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls;

namespace GenericUI.Tests
{
    public class ButtonTests
    {
        // U1: label, help, validity and image follow the EDD menu; dispose detaches from it.
        [Fact]
        public void MenuButtonFollowsTheMenuAndDetachesOnDispose()
        {
            // The file names depend only on the colour, so repeated runs overwrite the same three
            // files.
            string red = WritePng(Color.Red), blue = WritePng(Color.Blue), green = WritePng(Color.Green);
            var image = new FakeImage("logo", red);
            var menu = new FakeMenu("setup") { Label = "Setup", Help = "Device setup", MenuItems = new[] { image } };
            // The button takes its label, help and image from the menu behind the item. The image
            // comes from the FakeImage among the menu's items.
            var button = new GuiBarDDMenuButtonItem(new FakeMenuItem(menu, null));
            using (var form = OnForm(button))
            {
                Assert.Equal("Setup", button.Text);
                Assert.Equal("Device setup", button.ToolTipText);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)button.Image).GetPixel(0, 0).ToArgb());

                menu.Label = "Settings";
                menu.Help = "All settings";
                menu.Validity = false;
                // Changing the path of the image item already attached must reach the button
                // through that item's event.
                image.ImagePath = blue;
                Assert.Equal("Settings", button.Text);
                Assert.Equal("All settings", button.ToolTipText);
                Assert.False(button.Enabled);
                Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)button.Image).GetPixel(0, 0).ToArgb());

                menu.Validity = true;
                // Replacing the whole MenuItems list must make the button take its image from the
                // new item.
                menu.MenuItems = new[] { new FakeImage("other", green) };
                Assert.True(button.Enabled);
                Assert.Equal(Color.Green.ToArgb(), ((Bitmap)button.Image).GetPixel(0, 0).ToArgb());

                form.Controls[0].Dispose();   // the tool strip disposes its buttons
                // A count of 0 means every handler the button attached to the menu was removed
                // when the strip disposed it.
                Assert.Equal(0, menu.HandlerCount);
            }
        }

        [Fact]
        public void ButtonOfAnItemThatIsNoMenuIsLogged()
        {
            var lines = new List<string>();
            Log.LineWritten += lines.Add;
            try
            {
                // A FakeImage is not a menu, so attaching fails. The logged id is EntityName plus
                // "_item", taken from FakeMenuItem.ItemID.
                var button = new GuiBarDDMenuButtonItem(new FakeMenuItem(new FakeImage("logo", null), null));
                Assert.Contains(lines, l => l.StartsWith("ERROR") && l.Contains("Could not attach observers for ID logo_item"));
                Assert.Null(button.Image);
            }
            finally
            {
                Log.LineWritten -= lines.Add;
            }
        }

        // U2: a click sends the toolbar action to the module; the button stays disabled until the command finishes.
        [Fact]
        public void ClickSendsTheToolbarActionAndDisablesTheButtonUntilFinished()
        {
            var bridge = new FakeBridge("Main", "Toolbar", EddAccessType.ReadWrite);
            var button = CallModuleButton(bridge);
            using (OnForm(button))
            {
                // The fake command only records Execute and never finishes on its own, so the
                // button's state can be checked before and after Finish.
                button.PerformClick();

                FakeCommand command = Assert.Single(bridge.Commands);
                Assert.Equal("ReportModule", command.ModuleId);
                Assert.Equal("GuiModuleToolbarAction", command.MessageName);
                Assert.True(command.Executed);
                var action = Assert.IsAssignableFrom<IGuiToolbarAction>(command.Message);
                Assert.Equal("CreateReport", action.ActionDefinition);
                Assert.Equal("Main", action.RootMenu);
                Assert.Equal("Toolbar", action.ToolBar);
                // The path joins the client's current menu chain, Main then Setup, with the
                // selected tab Basic, using entity names.
                Assert.Equal(@"Main\Setup\Basic", action.CurrentMenu);
                Assert.Equal("ReportButton", action.Action);
                // The bridge is built with ReadWrite access, and the action must report
                // RootMenuAccess as true.
                Assert.True(action.RootMenuAccess);
                Assert.NotEmpty(action.ScreenShot);
                Assert.False(button.Enabled);

                // Raising Finished is what enables the button again.
                command.Finish(true, null);
                Assert.True(button.Enabled);
            }
        }

        [Fact]
        public void FailedCommandIsLoggedAndEnablesTheButtonAgain()
        {
            var bridge = new FakeBridge("Main", "Toolbar", EddAccessType.ReadOnly);
            var button = CallModuleButton(bridge);
            var lines = new List<string>();
            Log.LineWritten += lines.Add;
            try
            {
                using (OnForm(button))
                {
                    button.PerformClick();
                    Assert.False(button.Enabled);

                    // A failed finish must enable the button and log an ERROR line naming the
                    // module and the error text.
                    bridge.Commands[0].Finish(false, "module busy");

                    Assert.True(button.Enabled);
                    Assert.Contains(lines, l => l.StartsWith("ERROR") && l.Contains("ReportModule") && l.Contains("module busy"));
                }
            }
            finally
            {
                Log.LineWritten -= lines.Add;
            }
        }

        /// <summary>
        /// Builds Basic under Setup under Main for the client, plus a parentless report item. The
        /// bridge's settings supply the root menu, toolbar and access.
        /// </summary>
        static GuiBarCallModuleButtonItem CallModuleButton(FakeBridge bridge)
        {
            var main = new FakeMenuItem(new FakeMenu("Main"), null);
            var setup = new FakeMenuItem(new FakeMenu("Setup"), main);
            var basic = new FakeMenuItem(new FakeMenu("Basic"), setup);
            var client = new FakeInteractionClient { CurrentMenu = setup, SelectedTab = basic };
            var report = new FakeMenuItem(new FakeMenu("report") { Label = "Report" }, null);
            // The button's Name is what the toolbar action reports as Action.
            return new GuiBarCallModuleButtonItem(report, "ReportModule", "CreateReport", bridge, client) { Name = "ReportButton" };
        }

        static Form OnForm(ToolStripItem button)
        {
            var form = new Form();
            var strip = new ToolStrip();
            strip.Items.Add(button);
            form.Controls.Add(strip);
            // Showing the form and processing pending messages lets the strip lay out and create
            // its handles before the test checks anything.
            form.Show();
            Application.DoEvents();
            return form;
        }

        static string WritePng(Color color)
        {
            string path = Path.Combine(Path.GetTempPath(), "GenericUI.Tests." + color.Name + ".png");
            using (var bitmap = new Bitmap(16, 16))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(color);
                }
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
