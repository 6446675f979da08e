using System;

namespace ZenbeFen.Frameworks.GenericUI.DtmBridge {

	/// <summary>
	/// Configuration of the generic user interface.
	/// </summary>
	public class GuiConfiguration {
		private readonly DtmSettings _dtmSettings;

		public GuiConfiguration(DtmSettings dtmSettings) {
			_dtmSettings = dtmSettings;
		}

		public DtmSettings DtmSettings {
			get { return _dtmSettings; }
		}
	}
}
