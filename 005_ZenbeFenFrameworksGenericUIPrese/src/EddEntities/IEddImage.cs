using System;

namespace ZenbeFen.Frameworks.GenericUI.EddEntities {

	/// <summary>
	/// An EDD image: the path of its picture file, which may change (e.g. with the language).
	/// </summary>
	public interface IEddImage : IEddEntity {
		string ImagePath { get; }

		event EventHandler ImagePathChanged;
	}
}
