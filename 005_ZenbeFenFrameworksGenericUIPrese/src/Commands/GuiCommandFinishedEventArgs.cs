using System;

namespace ZenbeFen.Frameworks.GenericUI.Commands {

	/// <summary>
	/// How a command ended: Succeeded, or else the Error that stopped it.
	/// </summary>
	public class GuiCommandFinishedEventArgs : EventArgs {
		private readonly bool _succeeded;
		private readonly string _error;

		public GuiCommandFinishedEventArgs(bool succeeded, string error) {
			_succeeded = succeeded;
			_error = error;
		}

		public bool Succeeded {
			get { return _succeeded; }
		}

		public string Error {
			get { return _error; }
		}
	}
}
