using System;

namespace ZenbeFen.Frameworks.GenericUI.DtmBridge {

	/// <summary>
	/// The user interface's way into the DTM: its settings, and the commands that reach its modules.
	/// </summary>
	public interface IDtmBridge {
		GuiConfiguration GuiConfiguration { get; }

		IDtmCommandFactory DtmCommandFactory { get; }
	}
}
