using System;

namespace ZenbeFen.Frameworks.GenericUI.EddEntities {

	/// <summary>
	/// An entity of the device description (EDD): a menu, an image, a variable and so on.
	/// </summary>
	public interface IEddEntity {
		string EntityName { get; }
	}
}
