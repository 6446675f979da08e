/*
 * Toolbar button that, when clicked, hands a toolbar action to another module through the DTM
 * bridge. A click disables the button and gathers the DTM root and toolbar menu settings, a
 * backslash-separated path of the currently shown menu and a screenshot of the foreground window.
 * It packs these with the stored action definition into a GuiToolbarAction. A module-message
 * command then sends that action under a fixed action name, and the command's Finished event logs
 * any failure and enables the button again. Label, tooltip, glyph and validity handling come from
 * the base class.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using ZenbeFen.Frameworks.GenericUI.Presentation.Messages;
using ZenbeFen.Frameworks.GenericUI.Presentation.Components;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Frameworks.GenericUI.Logic.Messages;
using ZenbeFen.Frameworks.GenericUI.DtmBridge;
using ZenbeFen.Frameworks.GenericUI.Commands;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;


namespace ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls {

	public class GuiBarCallModuleButtonItem : GuiBarDDMenuButtonItem {
		/// <summary>
		/// Message name under which every toolbar action is sent, whichever button raised it.
		/// </summary>
		private const string _DefaultActionName = "GuiModuleToolbarAction";
		/// <summary>
		/// GDI raster operation for BitBlt that copies source pixels unchanged into the
		/// destination.
		/// </summary>
		private const int SRCCOPY = 0x00cc0020;
		/// <summary>
		/// Identifier of the module that receives the toolbar action message.
		/// </summary>
		private readonly string _TargetModuleId;
		/// <summary>
		/// Definition string forwarded as the first argument of each GuiToolbarAction.
		/// </summary>
		private readonly string _ActionDefinition;
		private readonly IDtmBridge _DtmBridge;
		private readonly IGuiInteractionClient _GuiInteractionClient;

		public GuiBarCallModuleButtonItem(IEddManagedMenuItem menu, string moduleId, string moduleInfo, IDtmBridge dtmBridge, IGuiInteractionClient guiInteractionClient)
			: base(menu) {
			// Only the bridge and interaction client are checked here; the menu item is checked by
			// the base constructor.
			DbC.RequireParameterNotNull(this, dtmBridge);
			DbC.RequireParameterNotNull(this, guiInteractionClient);

			_TargetModuleId = moduleId;
			_ActionDefinition = moduleInfo;
			_DtmBridge = dtmBridge;
			_GuiInteractionClient = guiInteractionClient;
		}

		protected internal override void OnClick() {
			base.OnClick();

			// The button stays disabled until OnActionFinished runs, so a second click cannot
			// start the command again while one is pending.
			Enabled = false;

			// Version 0 and null settings data are sent with every action.
			int version = 0;
			string settingsData = null;
			string rootMenu = _DtmBridge.GuiConfiguration.DtmSettings.RootMenu;
			string toolBar = _DtmBridge.GuiConfiguration.DtmSettings.ToolbarMenu;
			// The button's own Name identifies which action was triggered.
			string action = Name;
			// True only for ReadWrite access; any other access type gives false.
			bool rootMenuAccess = (_DtmBridge.GuiConfiguration.DtmSettings.RootMenuAccess == EddDataTypes.EddAccessType.ReadWrite);
			Bitmap screenShot = GetScreenshot();
			string currentMenu = GetCurrentMenu();

			IGuiToolbarAction toolBarAction = new GuiToolbarAction(_ActionDefinition, version, settingsData, rootMenu, currentMenu, toolBar, action, rootMenuAccess, screenShot);
			
			var command = _DtmBridge.DtmCommandFactory.CreateDtmSendModuleMessageCommand(_TargetModuleId, _DefaultActionName, toolBarAction);
			// The handler is subscribed before Execute, so completion is still seen if the command
			// finishes during Execute.
			command.Finished += OnActionFinished;

			command.Execute();

			screenShot.Dispose();			 
		}

		/// <summary>
		/// Runs when the command completes: a failure is logged with the target module and error,
		/// and in every case the button is enabled again.
		/// </summary>
		void OnActionFinished(object sender, GuiCommandFinishedEventArgs e) {
			if (!e.Succeeded) {
				Log.Error(this, string.Format("Failed to execute toolbar action on module {0}. {1}", _TargetModuleId, e.Error));
			}

			Enabled = true;
		}

		/// <summary>
		/// Asks the display area for its selected tab and current menu, then builds the path from
		/// the outermost menu down to the tab.
		/// </summary>
		private string GetCurrentMenu() {
			string currentMenu = string.Empty;

			GuiDtmDisplayAreaGetCurrentMenuMessage guiDtmDisplayAreaGetCurrentMenuMessage = new GuiDtmDisplayAreaGetCurrentMenuMessage();

			_GuiInteractionClient.SendMessage(guiDtmDisplayAreaGetCurrentMenuMessage);

			if (guiDtmDisplayAreaGetCurrentMenuMessage.SelectedTab != null) {
				currentMenu = @"\" + guiDtmDisplayAreaGetCurrentMenuMessage.SelectedTab.Entity.EntityName;
			}

			// Walks up through ParentItem, prepending each name and adding a separator only while
			// a parent remains. For example, tab T and menu A under root B give "\T", then "A\T",
			// "\A\T", "B\A\T". CurrentMenu is read before any null test, so the reply must set it.
			do {
				currentMenu = currentMenu.Insert(0, guiDtmDisplayAreaGetCurrentMenuMessage.CurrentMenu.Entity.EntityName);
				guiDtmDisplayAreaGetCurrentMenuMessage.CurrentMenu = guiDtmDisplayAreaGetCurrentMenuMessage.CurrentMenu.ParentItem;
				if (guiDtmDisplayAreaGetCurrentMenuMessage.CurrentMenu != null) {
					currentMenu = currentMenu.Insert(0, @"\");
				}
			}	while (guiDtmDisplayAreaGetCurrentMenuMessage.CurrentMenu != null);

			return currentMenu;
		}

		[DllImport("gdi32.dll")]
		static extern bool BitBlt(IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjectSource, int nXSrc, int nYSrc, int dwRop);
		[DllImport("gdi32.dll")]
		static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int nWidth, int nHeight);
		[DllImport("gdi32.dll")]
		static extern IntPtr CreateCompatibleDC(IntPtr hDC);
		[DllImport("gdi32.dll")]
		static extern bool DeleteDC(IntPtr hDC);
		[DllImport("gdi32.dll")]
		static extern bool DeleteObject(IntPtr hObject);
		[DllImport("gdi32.dll")]
		static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);
		[DllImport("user32.dll")]
		static extern IntPtr GetWindowDC(IntPtr hWnd);
		[DllImport("user32.dll")]
		static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
		[DllImport("user32.dll")]
		static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT rect);
		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();

		/// <summary>
		/// Field order Left, Top, Right, Bottom matches the Win32 RECT that GetWindowRect fills by
		/// reference. For example, Left 100 and Right 900 give Width 800.
		/// </summary>
		private struct RECT {
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
			public int Width { get { return Right - Left; } }
			public int Height { get { return Bottom - Top; } }
		}

		/// <summary>
		/// Captures the whole foreground window, frame included, by copying from its window DC at
		/// the size that GetWindowRect reports.
		/// </summary>
		private Bitmap GetScreenshot() {
			IntPtr hWnd = GetForegroundWindow();
			IntPtr srcDc = GetWindowDC(hWnd);

			RECT rect = new RECT();
			GetWindowRect(hWnd, ref rect);

			IntPtr destDc = CreateCompatibleDC(srcDc);
			IntPtr image = CreateCompatibleBitmap(srcDc, rect.Width, rect.Height);

			// The previous bitmap is selected back before the memory DC is deleted, so the
			// captured bitmap is no longer held by that DC.
			IntPtr oldImage = SelectObject(destDc, image);
			BitBlt(destDc, 0, 0, rect.Width, rect.Height, srcDc, 0, 0, SRCCOPY);
			SelectObject(destDc, oldImage);
			DeleteDC(destDc);
			ReleaseDC(hWnd, srcDc);

			// Once converted, the GDI bitmap handle is deleted, and the image is copied into a new
			// Bitmap so the intermediate image can be disposed.
			Image native = Image.FromHbitmap(image);
			DeleteObject(image);

			Bitmap bitmap = new Bitmap(native);
			native.Dispose();
			
			return bitmap;
		}
	}
}
