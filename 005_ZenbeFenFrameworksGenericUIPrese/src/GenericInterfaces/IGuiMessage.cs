using System;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common {

	/// <summary>
	/// A message between parts of the user interface. The receiver answers by filling in the
	/// message's answer properties.
	/// </summary>
	public interface IGuiMessage {
	}
}
