using System;
using ZenbeFen.Frameworks.GenericUI.Commands;

namespace ZenbeFen.Frameworks.GenericUI.DtmBridge {

	/// <summary>
	/// Creates the commands the user interface sends to the DTM.
	/// </summary>
	public interface IDtmCommandFactory {
		/// <summary>
		/// A command that, when executed, sends <paramref name="message"/> under
		/// <paramref name="messageName"/> to the module <paramref name="moduleId"/>. It finishes when
		/// the module has handled the message or the sending failed.
		/// </summary>
		IGuiCommand CreateDtmSendModuleMessageCommand(string moduleId, string messageName, object message);
	}
}
