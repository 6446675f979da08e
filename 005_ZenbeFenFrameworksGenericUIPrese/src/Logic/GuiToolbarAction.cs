/*
 * Holds a toolbar action as fixed values. The constructor stores the strings, the version and the
 * access flag as given, without checks, and encodes the bitmap to PNG bytes at once; each property
 * just returns its stored field.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;

namespace ZenbeFen.Frameworks.GenericUI.Logic.Messages {

	/// <summary>
	/// A toolbar button's action, sent to a module. The screenshot is kept as PNG bytes, so the
	/// caller may dispose its bitmap once the action is built.
	/// </summary>
	public class GuiToolbarAction : IGuiToolbarAction {
		private readonly string _actionDefinition;
		private readonly int _version;
		private readonly string _settingsData;
		private readonly string _rootMenu;
		private readonly string _currentMenu;
		private readonly string _toolBar;
		private readonly string _action;
		private readonly bool _rootMenuAccess;
		private readonly byte[] _screenShot;

		/// <summary>
		/// screenShot must not be null, since Save is called on it without a check.
		/// </summary>
		public GuiToolbarAction(string actionDefinition, int version, string settingsData, string rootMenu, string currentMenu, string toolBar, string action, bool rootMenuAccess, Bitmap screenShot) {
			_actionDefinition = actionDefinition;
			_version = version;
			_settingsData = settingsData;
			_rootMenu = rootMenu;
			_currentMenu = currentMenu;
			_toolBar = toolBar;
			_action = action;
			_rootMenuAccess = rootMenuAccess;

			using (MemoryStream stream = new MemoryStream()) {
				screenShot.Save(stream, ImageFormat.Png);
				// ToArray copies just the written bytes, so the array stays valid after the stream
				// is disposed.
				_screenShot = stream.ToArray();
			}
		}

		public string ActionDefinition {
			get { return _actionDefinition; }
		}

		public int Version {
			get { return _version; }
		}

		public string SettingsData {
			get { return _settingsData; }
		}

		public string RootMenu {
			get { return _rootMenu; }
		}

		public string CurrentMenu {
			get { return _currentMenu; }
		}

		public string ToolBar {
			get { return _toolBar; }
		}

		public string Action {
			get { return _action; }
		}

		public bool RootMenuAccess {
			get { return _rootMenuAccess; }
		}

		/// <summary>
		/// The stored array itself is returned, so changing its bytes changes the screenshot for
		/// every later reader.
		/// </summary>
		public byte[] ScreenShot {
			get { return _screenShot; }
		}
	}
}
