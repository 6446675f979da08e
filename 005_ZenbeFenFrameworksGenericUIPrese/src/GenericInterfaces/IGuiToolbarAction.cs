using System;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common {

	/// <summary>
	/// A toolbar button's action as a module receives it.
	/// </summary>
	public interface IGuiToolbarAction {
		/// <summary>
		/// What the module is to do, as the toolbar configuration gives it.
		/// </summary>
		string ActionDefinition { get; }

		int Version { get; }

		string SettingsData { get; }

		string RootMenu { get; }

		/// <summary>
		/// Path of the menu shown at the click, e.g. "Main\Setup\Basic".
		/// </summary>
		string CurrentMenu { get; }

		string ToolBar { get; }

		/// <summary>
		/// Name of the toolbar item that was clicked.
		/// </summary>
		string Action { get; }

		/// <summary>
		/// True when the user may change the root menu.
		/// </summary>
		bool RootMenuAccess { get; }

		/// <summary>
		/// Picture of the window at the click, PNG encoded.
		/// </summary>
		byte[] ScreenShot { get; }
	}
}
