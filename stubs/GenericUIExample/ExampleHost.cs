// Stand-in for the library's caller: the example host of part 005 (a form with both GenericUI buttons).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZenbeFen.Frameworks.GenericUI.Commands;
using ZenbeFen.Frameworks.GenericUI.DtmBridge;
using ZenbeFen.Frameworks.GenericUI.EddEntities;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;
using ZenbeFen.Frameworks.GenericUI.Presentation.Components;
using ZenbeFen.Frameworks.GenericUI.Presentation.Messages;

namespace GenericUIExample
{
    // What the host of the buttons provides: the EDD menu, the DTM bridge with a module, and the display area.

    class EddMenu : IEddMenu
    {
        string _label, _help;
        bool _validity = true;
        IEnumerable<IEddEntity> _menuItems = new IEddEntity[0];

        public EddMenu(string name, string label, string help, params IEddEntity[] menuItems)
        {
            EntityName = name;
            _label = label;
            _help = help;
            _menuItems = menuItems;
        }

        public string EntityName { get; }
        public string Label { get { return _label; } set { _label = value; LabelChanged?.Invoke(this, EventArgs.Empty); } }
        public string Help { get { return _help; } set { _help = value; HelpChanged?.Invoke(this, EventArgs.Empty); } }
        public bool Validity { get { return _validity; } set { _validity = value; ValidityChanged?.Invoke(this, EventArgs.Empty); } }
        public IEnumerable<IEddEntity> MenuItems { get { return _menuItems; } }

        public event EventHandler LabelChanged, HelpChanged, ValidityChanged, MenuItemsChanged;
    }

    class EddImage : IEddImage
    {
        string _imagePath;

        public EddImage(string name, string imagePath) { EntityName = name; _imagePath = imagePath; }

        public string EntityName { get; }
        public string ImagePath { get { return _imagePath; } set { _imagePath = value; ImagePathChanged?.Invoke(this, EventArgs.Empty); } }

        public event EventHandler ImagePathChanged;
    }

    class EddMenuItem : IEddManagedMenuItem
    {
        public EddMenuItem(IEddEntity entity, IEddManagedMenuItem parent) { Entity = entity; ParentItem = parent; }

        public string ItemID { get { return Entity.EntityName; } }
        public IEddEntity Entity { get; }
        public IEddManagedMenuItem ParentItem { get; }
    }

    /// <summary>The display area: shows menu Main\Setup with tab Basic.</summary>
    class DisplayArea : IGuiInteractionClient
    {
        public IEddManagedMenuItem CurrentMenu, SelectedTab;

        public void SendMessage(IGuiMessage message)
        {
            var getCurrentMenu = message as GuiDtmDisplayAreaGetCurrentMenuMessage;
            if (getCurrentMenu != null)
            {
                getCurrentMenu.CurrentMenu = CurrentMenu;
                getCurrentMenu.SelectedTab = SelectedTab;
            }
        }
    }

    /// <summary>A module: prints each toolbar action it receives; fails once after "fail".</summary>
    class ReportModule
    {
        public string NextError;

        public void Handle(string messageName, object message)
        {
            var action = (IGuiToolbarAction)message;
            Size shot;
            using (var screenShot = new Bitmap(new MemoryStream(action.ScreenShot)))
            {
                shot = screenShot.Size;
            }
            Console.WriteLine("module ReportModule received {0}: definition={1} version={2} settings={3} rootMenu={4} toolBar={5} currentMenu={6} action={7} rootMenuAccess={8} screenShot={9}x{10} PNG",
                messageName, action.ActionDefinition, action.Version, action.SettingsData ?? "(none)", action.RootMenu, action.ToolBar,
                action.CurrentMenu, action.Action, action.RootMenuAccess, shot.Width, shot.Height);
            string error = NextError;
            NextError = null;
            if (error != null)
            {
                throw new InvalidOperationException(error);
            }
        }
    }

    /// <summary>The DTM bridge: its settings, and commands that reach the modules on the next timer tick, like a message queue.</summary>
    class Bridge : IDtmBridge, IDtmCommandFactory
    {
        readonly Dictionary<string, ReportModule> _modules;

        public Bridge(DtmSettings settings, Dictionary<string, ReportModule> modules)
        {
            GuiConfiguration = new GuiConfiguration(settings);
            _modules = modules;
        }

        public GuiConfiguration GuiConfiguration { get; }
        public IDtmCommandFactory DtmCommandFactory { get { return this; } }

        public IGuiCommand CreateDtmSendModuleMessageCommand(string moduleId, string messageName, object message)
        {
            return new SendModuleMessageCommand(this, moduleId, messageName, message);
        }

        class SendModuleMessageCommand : IGuiCommand
        {
            readonly Bridge _bridge;
            readonly string _moduleId, _messageName;
            readonly object _message;

            public SendModuleMessageCommand(Bridge bridge, string moduleId, string messageName, object message)
            {
                _bridge = bridge;
                _moduleId = moduleId;
                _messageName = messageName;
                _message = message;
            }

            public event EventHandler<GuiCommandFinishedEventArgs> Finished;

            public void Execute()
            {
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    timer.Dispose();
                    GuiCommandFinishedEventArgs result;
                    ReportModule module;
                    if (!_bridge._modules.TryGetValue(_moduleId, out module))
                    {
                        result = new GuiCommandFinishedEventArgs(false, "No module " + _moduleId + ".");
                    }
                    else
                    {
                        try
                        {
                            module.Handle(_messageName, _message);
                            result = new GuiCommandFinishedEventArgs(true, null);
                        }
                        catch (Exception ex)
                        {
                            result = new GuiCommandFinishedEventArgs(false, ex.Message);
                        }
                    }
                    Console.WriteLine("command finished: succeeded={0}", result.Succeeded);
                    Finished?.Invoke(this, result);
                };
                timer.Start();
            }
        }
    }
}
