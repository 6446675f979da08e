using System;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls.Internal {

	/// <summary>
	/// Gives access to the property store of an arranged element (IArrangedElement.Properties).
	/// Its members are not part of this library's build.
	/// </summary>
	internal class PropertyStoreReflector {
	}
}
