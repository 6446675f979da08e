using System;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls.Layout {

	/// <summary>
	/// Carries out the layout of a control (see IGuiArrangedElementSupport). Its members are not part
	/// of this library's build.
	/// </summary>
	public class ArrangedElement {
	}
}
