using System;

namespace ZenbeFen.Frameworks.GenericUI.EddDataTypes {

	/// <summary>
	/// What the user may do with an EDD item.
	/// </summary>
	public enum EddAccessType {
		ReadOnly,
		ReadWrite
	}
}
