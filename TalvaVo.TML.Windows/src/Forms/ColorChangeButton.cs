/*
 * Shows its current color as a swatch, and on click opens a full color dialog whose chosen color
 * replaces it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalvaVo.TML.Windows.Forms
{
	/// <summary>
	/// Przycisk pokazujący kolor; kliknięcie otwiera okno wyboru innego koloru.
	/// </summary>
	public class ColorChangeButton : Button
	{
		private Color color = Color.Black;

		/// <summary>
		/// Kolor pokazywany na przycisku.
		/// </summary>
		public Color Color
		{
			get { return color; }
			// Invalidate makes the button repaint, so the swatch shows the new color.
			set { color = value; Invalidate(); }
		}

		protected override void OnClick(System.EventArgs e)
		{
			using (ColorDialog colorDialog = new ColorDialog())
			{
				colorDialog.Color = color;
				colorDialog.FullOpen = true;
				if (colorDialog.ShowDialog(this) == DialogResult.OK)
					Color = colorDialog.Color;
			}
			// Runs after the dialog closes, so Click handlers already see the chosen color.
			base.OnClick(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = ClientRectangle;
			// Shrinks the swatch by 4 pixels per side, so a 100x30 button gets a 92x22 swatch
			// inside its border.
			r.Inflate(-4, -4);
			using (SolidBrush brush = new SolidBrush(color))
				e.Graphics.FillRectangle(brush, r);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
		}
	}
}
