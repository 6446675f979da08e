/*
 * Test doubles for what the buttons receive: EDD menus and images, menu items, the DTM bridge and
 * the interaction client. FakeMenu and FakeImage raise their change event in every setter, so a
 * test drives a button just by assigning properties. FakeMenu.HandlerCount sums the subscribers
 * over all four events to prove detachment. FakeBridge is its own command factory and records
 * every FakeCommand it creates. Each command stays unfinished until the test calls Finish.
 * FakeInteractionClient answers the current-menu query by filling in the message it receives.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.Frameworks.GenericUI.Commands;
using ZenbeFen.Frameworks.GenericUI.DtmBridge;
using ZenbeFen.Frameworks.GenericUI.EddDataTypes;
using ZenbeFen.Frameworks.GenericUI.EddEntities;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;
using ZenbeFen.Frameworks.GenericUI.Presentation.Components;
using ZenbeFen.Frameworks.GenericUI.Presentation.Messages;

namespace GenericUI.Tests
{
    // What the buttons' caller hands in: EDD entities, menu items, the DTM bridge and the interaction client.

    class FakeMenu : IEddMenu
    {
        string _label, _help;
        bool _validity = true;
        /// <summary>
        /// Starts as an empty array, so MenuItems is never null unless a test assigns null.
        /// </summary>
        IEnumerable<IEddEntity> _menuItems = new IEddEntity[0];

        public FakeMenu(string name) { EntityName = name; }

        public string EntityName { get; }
        /// <summary>
        /// Each setter raises its event even when the value is unchanged.
        /// </summary>
        public string Label { get { return _label; } set { _label = value; LabelChanged?.Invoke(this, EventArgs.Empty); } }
        public string Help { get { return _help; } set { _help = value; HelpChanged?.Invoke(this, EventArgs.Empty); } }
        public bool Validity { get { return _validity; } set { _validity = value; ValidityChanged?.Invoke(this, EventArgs.Empty); } }
        public IEnumerable<IEddEntity> MenuItems { get { return _menuItems; } set { _menuItems = value; MenuItemsChanged?.Invoke(this, EventArgs.Empty); } }

        public event EventHandler LabelChanged, HelpChanged, ValidityChanged, MenuItemsChanged;

        public int HandlerCount
        {
            get { return Count(LabelChanged) + Count(HelpChanged) + Count(ValidityChanged) + Count(MenuItemsChanged); }
        }

        /// <summary>
        /// Each subscription adds one entry to the invocation list, and a null delegate means none.
        /// </summary>
        static int Count(Delegate d) { return d == null ? 0 : d.GetInvocationList().Length; }
    }

    class FakeImage : IEddImage
    {
        string _imagePath;

        public FakeImage(string name, string imagePath) { EntityName = name; _imagePath = imagePath; }

        public string EntityName { get; }
        public string ImagePath { get { return _imagePath; } set { _imagePath = value; ImagePathChanged?.Invoke(this, EventArgs.Empty); } }

        public event EventHandler ImagePathChanged;
    }

    class FakeMenuItem : IEddManagedMenuItem
    {
        public FakeMenuItem(IEddEntity entity, IEddManagedMenuItem parent) { Entity = entity; ParentItem = parent; }

        /// <summary>
        /// Derived from the entity, so "logo" gives "logo_item", the id the log assertion looks
        /// for.
        /// </summary>
        public string ItemID { get { return Entity.EntityName + "_item"; } }
        public IEddEntity Entity { get; }
        public IEddManagedMenuItem ParentItem { get; }
    }

    class FakeCommand : IGuiCommand
    {
        public string ModuleId, MessageName;
        public object Message;
        public bool Executed;

        public event EventHandler<GuiCommandFinishedEventArgs> Finished;

        /// <summary>
        /// Execute only sets the flag; Finished is raised solely by Finish.
        /// </summary>
        public void Execute() { Executed = true; }

        public void Finish(bool succeeded, string error) { Finished?.Invoke(this, new GuiCommandFinishedEventArgs(succeeded, error)); }
    }

    class FakeBridge : IDtmBridge, IDtmCommandFactory
    {
        public readonly List<FakeCommand> Commands = new List<FakeCommand>();

        public FakeBridge(string rootMenu, string toolbarMenu, EddAccessType rootMenuAccess)
        {
            // The access type passed in ends up in the configuration the button reads for
            // RootMenuAccess.
            GuiConfiguration = new GuiConfiguration(new DtmSettings { RootMenu = rootMenu, ToolbarMenu = toolbarMenu, RootMenuAccess = rootMenuAccess });
        }

        public GuiConfiguration GuiConfiguration { get; }
        /// <summary>
        /// The bridge returns itself as its command factory, so commands are created by the method
        /// below.
        /// </summary>
        public IDtmCommandFactory DtmCommandFactory { get { return this; } }

        public IGuiCommand CreateDtmSendModuleMessageCommand(string moduleId, string messageName, object message)
        {
            var command = new FakeCommand { ModuleId = moduleId, MessageName = messageName, Message = message };
            // Every created command is kept in order, so tests can read the first one or check
            // there is exactly one.
            Commands.Add(command);
            return command;
        }
    }

    class FakeInteractionClient : IGuiInteractionClient
    {
        public IEddManagedMenuItem CurrentMenu, SelectedTab;

        public void SendMessage(IGuiMessage message)
        {
            // Only the get-current-menu message is expected. Any other message type makes the cast
            // throw InvalidCastException.
            var getCurrentMenu = (GuiDtmDisplayAreaGetCurrentMenuMessage)message;
            getCurrentMenu.CurrentMenu = CurrentMenu;
            getCurrentMenu.SelectedTab = SelectedTab;
        }
    }
}
