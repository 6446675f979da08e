using System;

namespace ZenbeFen.Frameworks.GenericUI.Commands {

	/// <summary>
	/// A command of the user interface. Execute starts it; Finished is raised once it is done, on
	/// success and on failure alike, possibly after Execute has returned.
	/// </summary>
	public interface IGuiCommand {
		event EventHandler<GuiCommandFinishedEventArgs> Finished;

		void Execute();
	}
}
