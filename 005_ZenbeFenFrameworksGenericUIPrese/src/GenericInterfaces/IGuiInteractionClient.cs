using System;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common {

	/// <summary>
	/// Sends messages to the other parts of the user interface.
	/// </summary>
	public interface IGuiInteractionClient {
		/// <summary>
		/// Hands the message to its receiver; when this returns, the answer is in the message.
		/// </summary>
		void SendMessage(IGuiMessage message);
	}
}
