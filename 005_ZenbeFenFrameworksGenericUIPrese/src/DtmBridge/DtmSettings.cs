using System;
using ZenbeFen.Frameworks.GenericUI.EddDataTypes;

namespace ZenbeFen.Frameworks.GenericUI.DtmBridge {

	/// <summary>
	/// The DTM's settings for its user interface.
	/// </summary>
	public class DtmSettings {
		/// <summary>
		/// Name of the EDD menu the user interface starts from.
		/// </summary>
		public string RootMenu { get; set; }

		/// <summary>
		/// Name of the EDD menu shown as the toolbar.
		/// </summary>
		public string ToolbarMenu { get; set; }

		/// <summary>
		/// What the user may do in the root menu.
		/// </summary>
		public EddAccessType RootMenuAccess { get; set; }
	}
}
