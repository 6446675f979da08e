using System;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;
using ZenbeFen.Frameworks.GenericUI.Presentation.Components;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.Messages {

	/// <summary>
	/// Asks the DTM's display area which menu it shows. The display area answers in CurrentMenu
	/// and, when the menu shows tabs, in SelectedTab.
	/// </summary>
	public class GuiDtmDisplayAreaGetCurrentMenuMessage : IGuiMessage {
		public IEddManagedMenuItem CurrentMenu { get; set; }

		public IEddManagedMenuItem SelectedTab { get; set; }
	}
}
