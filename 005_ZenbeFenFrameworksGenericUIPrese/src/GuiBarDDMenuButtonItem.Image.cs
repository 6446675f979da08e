using System;
using ZenbeFen.Frameworks.GenericUI.Presentation.Components;
using ZenbeFen.Frameworks.GenericUI.EddEntities;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls {
	public partial class GuiBarDDMenuButtonItem {

		/// <summary>
		/// The first image among the menu's items, or null when the menu lists none (or the item is
		/// no menu, or is gone).
		/// </summary>
		static IEddImage GetImageEntityFromMenu(IEddManagedMenuItem menuItem) {
			IEddMenu menu = (menuItem == null) ? null : menuItem.Entity as IEddMenu;
			if (menu == null) {
				return null;
			}

			foreach (IEddEntity item in menu.MenuItems) {
				IEddImage image = item as IEddImage;
				if (image != null) {
					return image;
				}
			}

			return null;
		}
	}
}
