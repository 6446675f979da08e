using System;
using System.Collections.Generic;

namespace ZenbeFen.Frameworks.GenericUI.EddEntities {

	/// <summary>
	/// An EDD menu. Each change of its label, help, validity or items raises the matching event.
	/// </summary>
	public interface IEddMenu : IEddEntity {
		string Label { get; }

		string Help { get; }

		/// <summary>
		/// False while the menu is not valid, i.e. may not be used.
		/// </summary>
		bool Validity { get; }

		/// <summary>
		/// The entities the menu lists, in their order (menus, images, variables, ...).
		/// </summary>
		IEnumerable<IEddEntity> MenuItems { get; }

		event EventHandler LabelChanged;
		event EventHandler HelpChanged;
		event EventHandler ValidityChanged;
		event EventHandler MenuItemsChanged;
	}
}
