using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

using ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls.Internal;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.DxControls.Controls.Layout {
	#region IArrangedElement interface
	/// <summary>
	///  An interface for an ArrangedElement
	/// </summary>
	internal interface IArrangedElement : IComponent, IDisposable {
		Rectangle Bounds { get; }

		Control.ControlCollection Children { get; }

		IArrangedElement Container { get; }

		/// <summary>
		/// DisplayRectangle is the area children are placed in, which can differ from Bounds.
		/// </summary>
		Rectangle DisplayRectangle { get; }

		bool ParticipatesInLayout { get; }

		PropertyStoreReflector Properties { get; }

		bool HasChildren { get; }

		Control Control { get; }

		/// <summary>
		/// proposedSize is the space on offer; the returned size is what the element would take
		/// within it.
		/// </summary>
		Size GetPreferredSize(Size proposedSize);

		/// <summary>
		/// This method gets called when the (resume) layout logic gets re-enabled and the 
		/// layout is performed.  
		/// </summary>
		void PerformLayout(IArrangedElement affectedElement, string propertyName);

		/// <summary>
		/// This method gets called when we want to set the bounds of this element. 
		/// </summary>
		void SetBounds(Rectangle bounds, BoundsSpecified specified);
	}
    #endregion

    #region IGuiArrangedElementSupport interface

    /// <summary>
    /// Implemented by a control to expose the ArrangedElement that carries out its layout.
    /// </summary>
    public interface IGuiArrangedElementSupport
    {
        ArrangedElement ArrangedElementImpl { get; }
    }
    #endregion
}
