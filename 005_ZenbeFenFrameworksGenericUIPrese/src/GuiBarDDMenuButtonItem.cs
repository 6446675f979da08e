/*
 * Toolbar button bound to a menu entity, whose tooltip, text, glyph and enabled state follow that
 * entity. The constructor subscribes to the menu's change events, then calls the help, label and
 * menu-items handlers once so the button starts with the current values. Dispose removes the same
 * subscriptions. The glyph comes from the menu's image entity, whose path change event is also
 * watched so that a new path refreshes the glyph.
 */
using System;
using ZenbeFen.Frameworks.GenericUI.Presentation.Components;
using ZenbeFen.Frameworks.GenericUI.EddEntities;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls {
	public partial class GuiBarDDMenuButtonItem : GuiBarButtonItem {
		/// <summary>
		/// Menu item whose entity drives this button; it is set to null on dispose, after the
		/// handlers are detached.
		/// </summary>
		IEddManagedMenuItem _menuItem;

		public GuiBarDDMenuButtonItem(IEddManagedMenuItem menuItem) {
			DbC.RequireParameterNotNull(this, menuItem);

			_menuItem = menuItem;

			// Only an IEddMenu entity is observed; for any other entity the error is logged and no
			// handler is attached.
			if (_menuItem.Entity is IEddMenu) {
				SubscribeMenuItemEventHandlers(_menuItem.Entity as IEddMenu);
			}
			else {
				Log.Error(this, "Could not attach observers for ID " + _menuItem.ItemID);
			}

			// Called directly with a null sender to copy the current help, label and image into
			// the button.
			OnHelpChanged(null, EventArgs.Empty);
			OnLabelChanged(null, EventArgs.Empty);
			OnMenuItemsChanged(null, EventArgs.Empty);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Mirrors the constructor, where the same type test decides whether handlers are
				// removed.
				if (_menuItem.Entity is IEddMenu) {
					UnsubscribeMenuItemEventHandlers(_menuItem.Entity as IEddMenu);
				}
				else {
					Log.Error(this, "Could not detach observers for ID " + _menuItem.ItemID);
				}

				// The image path handler is attached in OnMenuItemsChanged, so it is detached
				// separately here.
				IEddImage imageEntity = GetImageEntityFromMenu(_menuItem);
				if (imageEntity != null) {
					imageEntity.ImagePathChanged -= OnImagePathChanged;
				}
			}

			_menuItem = null;

			base.Dispose(disposing);
		}

		void SubscribeMenuItemEventHandlers(IEddMenu menuItem) {
			menuItem.HelpChanged += OnHelpChanged;
			menuItem.LabelChanged += OnLabelChanged;
			menuItem.MenuItemsChanged += OnMenuItemsChanged;
			menuItem.ValidityChanged += OnValidityChanged;
		}

		void UnsubscribeMenuItemEventHandlers(IEddMenu menuItem) {
			menuItem.HelpChanged -= OnHelpChanged;
			menuItem.LabelChanged -= OnLabelChanged;
			menuItem.MenuItemsChanged -= OnMenuItemsChanged;
			menuItem.ValidityChanged -= OnValidityChanged;
		}

		void OnHelpChanged(object sender, EventArgs e) {
			// A non-menu entity yields a null tooltip through the null-conditional access.
			Tooltip = ((_menuItem.Entity) as IEddMenu)?.Help;
		}

		void OnLabelChanged(object sender, EventArgs e) {
			this.Text = ((_menuItem.Entity) as IEddMenu)?.Label;
		}

		void OnMenuItemsChanged(object sender, EventArgs e) {
			IEddImage imageEntity = GetImageEntityFromMenu(_menuItem);
			if (imageEntity != null) {
				// Removing before adding keeps a single subscription, because this handler runs at
				// construction and again on each menu or image path change.
				imageEntity.ImagePathChanged -= OnImagePathChanged;
				imageEntity.ImagePathChanged += OnImagePathChanged;
				Glyph = imageEntity.ImagePath;
			}
		}

		void OnValidityChanged(object sender, EventArgs e) {
			this.Enabled = ((_menuItem.Entity) as IEddMenu).Validity;
		}

		/// <summary>
		/// A changed image path is handled like a menu items change, which reads the path into
		/// Glyph again.
		/// </summary>
		void OnImagePathChanged(object sender, EventArgs e) {
			OnMenuItemsChanged(sender, e);
		}
	}
}
