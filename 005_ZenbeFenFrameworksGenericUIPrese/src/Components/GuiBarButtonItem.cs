using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.Components {

	/// <summary>
	/// Base of the GenericUI toolbar buttons, on a plain Windows Forms ToolStripButton.
	/// </summary>
	public class GuiBarButtonItem : ToolStripButton {
		/// <summary>
		/// Text shown when the mouse rests on the button.
		/// </summary>
		public string Tooltip {
			set { ToolTipText = value; }
		}

		/// <summary>
		/// Path of the picture file shown on the button; null or empty shows none. The picture is
		/// read into memory, so the file is not kept open.
		/// </summary>
		public string Glyph {
			set {
				Image oldImage = Image;
				if (string.IsNullOrEmpty(value)) {
					Image = null;
				}
				else {
					using (Image file = Image.FromFile(value)) {
						Image = new Bitmap(file);
					}
				}
				if (oldImage != null) {
					oldImage.Dispose();
				}
			}
		}

		protected override void OnClick(EventArgs e) {
			OnClick();
		}

		/// <summary>
		/// Runs on every click of the button and raises Click. Derived buttons add their action here.
		/// </summary>
		protected internal virtual void OnClick() {
			base.OnClick(EventArgs.Empty);
		}
	}
}
