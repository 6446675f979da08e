using System;
using ZenbeFen.Frameworks.GenericUI.EddEntities;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.Components {

	/// <summary>
	/// A menu item as the user interface shows it: the EDD entity behind it and its place in the
	/// menu tree.
	/// </summary>
	public interface IEddManagedMenuItem {
		string ItemID { get; }

		IEddEntity Entity { get; }

		/// <summary>
		/// The menu that holds this item; null for a top menu.
		/// </summary>
		IEddManagedMenuItem ParentItem { get; }
	}
}
