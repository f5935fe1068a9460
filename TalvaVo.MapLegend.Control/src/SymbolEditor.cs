/*
 * Edits one map legend symbol through a style list, two colour boxes, a size box and fill-outline
 * controls. SetSymbolSettings fills the style list from the allowed styles for the symbol's type
 * and loads its values into the controls; GetSymbolSettings later copies the control values back
 * through ApplySettings and sets IsChanged when anything differed. Control changes only redraw the
 * preview, which paints a copy of the symbol with the current settings, so the edited symbol is
 * changed only by GetSymbolSettings. The Allowed arrays take effect only if set before
 * SetSymbolSettings.
 */
namespace TalvaVo.MapLegend.Control
{
	using System;
	using System.Drawing;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using TalvaVo.MapLegend.Core;

	/// <summary>
	/// Edytor jednego symbolu legendy (styl, kolor, rozmiar, obrys wypełnienia).
	/// SetSymbolSettings wczytuje symbol, GetSymbolSettings zapisuje ustawienia do symbolu.
	/// </summary>
	public class SymbolEditor : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Display names indexed by the numeric style value, so a style's name is
		/// names[(short)style]; AddStyle drops values past the end of the array.
		/// </summary>
		private static readonly string[] fillStyleNames = { "Pełne", "Przezroczyste", "Poziome", "Pionowe", "Ukośne /", "Ukośne \\", "Kratka", "Kratka ukośna", "Jasnoszare", "Szare", "Ciemnoszare" };
		private static readonly string[] lineStyleNames = { "Ciągła", "Kreskowa", "Kropkowa", "Kreska-kropka", "Kreska-kropka-kropka" };
		private static readonly string[] pointStyleNames = { "Koło", "Kwadrat", "Trójkąt", "Krzyż", "Znak czcionki" };

		private System.Windows.Forms.Label lblStyle;
		private System.Windows.Forms.ComboBox cboStyle;
		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.PictureBox picColor;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.NumericUpDown numUDSize;
		private System.Windows.Forms.CheckBox chkOutline;
		private System.Windows.Forms.PictureBox picOutlineColor;
		private System.Windows.Forms.PictureBox picPreview;
		private System.Windows.Forms.ColorDialog colDlgSymbol;
		private System.ComponentModel.Container components = null;

		private FillSymbolStyle[] allowedFillSymbolStyles = (FillSymbolStyle[])Enum.GetValues(typeof(FillSymbolStyle));
		private LineSymbolStyle[] allowedLineSymbolStyles = (LineSymbolStyle[])Enum.GetValues(typeof(LineSymbolStyle));
		private PointSymbolStyle[] allowedPointSymbolStyles = (PointSymbolStyle[])Enum.GetValues(typeof(PointSymbolStyle));
		/// <summary>
		/// Wartości stylów w kolejności pozycji cboStyle.
		/// </summary>
		private List<short> styleValues = new List<short>();
		private MapLegendSymbol symbolVar = null;
		/// <summary>
		/// Once true it stays true: nothing in this control resets it, SetSymbolSettings included.
		/// </summary>
		private bool isChangedVar = false;

		public SymbolEditor()
		{
			InitializeComponent();
		}

		[Browsable(false)]
		public FillSymbolStyle[] AllowedFillSymbolStyles
		{
			get { return allowedFillSymbolStyles; }
			set { allowedFillSymbolStyles = value; }
		}

		[Browsable(false)]
		public LineSymbolStyle[] AllowedLineSymbolStyles
		{
			get { return allowedLineSymbolStyles; }
			set { allowedLineSymbolStyles = value; }
		}

		[Browsable(false)]
		public PointSymbolStyle[] AllowedPointSymbolStyles
		{
			get { return allowedPointSymbolStyles; }
			set { allowedPointSymbolStyles = value; }
		}

		/// <summary>
		/// Ustawiane przez GetSymbolSettings, gdy zapis zmienił jakąkolwiek wartość symbolu.
		/// </summary>
		[Browsable(false)]
		public bool IsChanged
		{
			get { return isChangedVar; }
		}

		public void SetSymbolSettings(MapLegendSymbol symbol)
		{
			symbolVar = symbol;
			// The list and styleValues are cleared together so that combo index i always maps to
			// styleValues[i].
			cboStyle.Items.Clear();
			styleValues.Clear();
			switch (symbol.SymbolType)
			{
				case MapLegendSymbolType.FillSymbol:
					foreach (FillSymbolStyle style in allowedFillSymbolStyles)
						AddStyle((short)style, fillStyleNames);
					// For line and point symbols the outline controls keep their previous values
					// but are hidden, and ApplySettings ignores them because it writes them only
					// to a FillSymbol.
					chkOutline.Checked = ((FillSymbol)symbol).Outline;
					picOutlineColor.BackColor = ((FillSymbol)symbol).OutlineColor;
					break;
				case MapLegendSymbolType.LineSymbol:
					foreach (LineSymbolStyle style in allowedLineSymbolStyles)
						AddStyle((short)style, lineStyleNames);
					break;
				case MapLegendSymbolType.PointSymbol:
					foreach (PointSymbolStyle style in allowedPointSymbolStyles)
						AddStyle((short)style, pointStyleNames);
					break;
			}
			// Obrys dotyczy tylko wypełnień.
			chkOutline.Visible = picOutlineColor.Visible = (symbol.SymbolType == MapLegendSymbolType.FillSymbol);
			// If the symbol's style is not in the allowed list, IndexOf gives -1 and nothing is
			// selected; ApplySettings then leaves the style untouched.
			cboStyle.SelectedIndex = styleValues.IndexOf(symbol.Style);
			picColor.BackColor = symbol.Color;
			// The size is clamped to the box range of 1 to 64, so a symbol of size 100 shows 64,
			// and a later GetSymbolSettings writes 64 back and reports a change.
			numUDSize.Value = Math.Max(numUDSize.Minimum, Math.Min(numUDSize.Maximum, symbol.Size));
			picPreview.Invalidate();
		}

		public void GetSymbolSettings(MapLegendSymbol symbol)
		{
			if (ApplySettings(symbol))
				isChangedVar = true;
		}

		/// <summary>
		/// Styl spoza tablicy nazw (np. nowy, nieobsługiwany przez edytor) i powtórzone wartości są pomijane.
		/// </summary>
		private void AddStyle(short style, string[] names)
		{
			if (style < names.Length && !styleValues.Contains(style))
			{
				styleValues.Add(style);
				cboStyle.Items.Add(names[style]);
			}
		}

		/// <summary>
		/// Zapisuje ustawienia kontrolek do symbolu; zwraca true, gdy coś się zmieniło.
		/// </summary>
		private bool ApplySettings(MapLegendSymbol symbol)
		{
			bool changed = false;
			// With no selection the style stays as it is; each value is compared and copied only
			// when it differs, so the result is true only if at least one property actually
			// changed.
			if (cboStyle.SelectedIndex >= 0 && symbol.Style != styleValues[cboStyle.SelectedIndex])
			{
				symbol.Style = styleValues[cboStyle.SelectedIndex];
				changed = true;
			}
			if (symbol.Color != picColor.BackColor)
			{
				symbol.Color = picColor.BackColor;
				changed = true;
			}
			if (symbol.Size != (short)numUDSize.Value)
			{
				symbol.Size = (short)numUDSize.Value;
				changed = true;
			}
			FillSymbol fillSymbol = symbol as FillSymbol;
			if (fillSymbol != null)
			{
				if (fillSymbol.Outline != chkOutline.Checked)
				{
					fillSymbol.Outline = chkOutline.Checked;
					changed = true;
				}
				if (fillSymbol.OutlineColor != picOutlineColor.BackColor)
				{
					fillSymbol.OutlineColor = picOutlineColor.BackColor;
					changed = true;
				}
			}
			return changed;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lblStyle = new System.Windows.Forms.Label();
			this.cboStyle = new System.Windows.Forms.ComboBox();
			this.lblColor = new System.Windows.Forms.Label();
			this.picColor = new System.Windows.Forms.PictureBox();
			this.lblSize = new System.Windows.Forms.Label();
			this.numUDSize = new System.Windows.Forms.NumericUpDown();
			this.chkOutline = new System.Windows.Forms.CheckBox();
			this.picOutlineColor = new System.Windows.Forms.PictureBox();
			this.picPreview = new System.Windows.Forms.PictureBox();
			this.colDlgSymbol = new System.Windows.Forms.ColorDialog();
			((System.ComponentModel.ISupportInitialize)(this.numUDSize)).BeginInit();
			this.SuspendLayout();
			// 
			// cboStyle
			// 
			this.cboStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboStyle.Location = new System.Drawing.Point(8, 8);
			this.cboStyle.Name = "cboStyle";
			this.cboStyle.Size = new System.Drawing.Size(136, 21);
			this.cboStyle.TabIndex = 0;
			this.cboStyle.SelectedIndexChanged += new System.EventHandler(this.Settings_Changed);
			// 
			// lblStyle
			// 
			this.lblStyle.AutoSize = true;
			this.lblStyle.Location = new System.Drawing.Point(150, 12);
			this.lblStyle.Name = "lblStyle";
			this.lblStyle.Text = "Styl";
			// 
			// picColor
			// 
			this.picColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picColor.Location = new System.Drawing.Point(8, 40);
			this.picColor.Name = "picColor";
			this.picColor.Size = new System.Drawing.Size(40, 19);
			this.picColor.TabStop = false;
			this.picColor.DoubleClick += new System.EventHandler(this.picColor_DoubleClick);
			// 
			// lblColor
			// 
			this.lblColor.AutoSize = true;
			this.lblColor.Location = new System.Drawing.Point(56, 43);
			this.lblColor.Name = "lblColor";
			this.lblColor.Text = "Kolor";
			// 
			// numUDSize
			// 
			this.numUDSize.Location = new System.Drawing.Point(8, 72);
			this.numUDSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.numUDSize.Maximum = new decimal(new int[] { 64, 0, 0, 0 });
			this.numUDSize.Name = "numUDSize";
			this.numUDSize.Size = new System.Drawing.Size(56, 20);
			this.numUDSize.TabIndex = 1;
			this.numUDSize.ValueChanged += new System.EventHandler(this.Settings_Changed);
			// 
			// lblSize
			// 
			this.lblSize.AutoSize = true;
			this.lblSize.Location = new System.Drawing.Point(72, 75);
			this.lblSize.Name = "lblSize";
			this.lblSize.Text = "Rozmiar";
			// 
			// chkOutline
			// 
			this.chkOutline.Location = new System.Drawing.Point(8, 104);
			this.chkOutline.Name = "chkOutline";
			this.chkOutline.Size = new System.Drawing.Size(60, 16);
			this.chkOutline.TabIndex = 2;
			this.chkOutline.Text = "Obrys";
			this.chkOutline.CheckedChanged += new System.EventHandler(this.Settings_Changed);
			// 
			// picOutlineColor
			// 
			this.picOutlineColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picOutlineColor.Location = new System.Drawing.Point(72, 102);
			this.picOutlineColor.Name = "picOutlineColor";
			this.picOutlineColor.Size = new System.Drawing.Size(40, 19);
			this.picOutlineColor.TabStop = false;
			this.picOutlineColor.DoubleClick += new System.EventHandler(this.picColor_DoubleClick);
			// 
			// picPreview
			// 
			this.picPreview.BackColor = System.Drawing.SystemColors.Window;
			this.picPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picPreview.Location = new System.Drawing.Point(184, 40);
			this.picPreview.Name = "picPreview";
			this.picPreview.Size = new System.Drawing.Size(80, 80);
			this.picPreview.TabStop = false;
			this.picPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.picPreview_Paint);
			// 
			// SymbolEditor
			// 
			this.Controls.Add(this.lblStyle);
			this.Controls.Add(this.cboStyle);
			this.Controls.Add(this.lblColor);
			this.Controls.Add(this.picColor);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.numUDSize);
			this.Controls.Add(this.chkOutline);
			this.Controls.Add(this.picOutlineColor);
			this.Controls.Add(this.picPreview);
			this.Name = "SymbolEditor";
			this.Size = new System.Drawing.Size(272, 200);
			((System.ComponentModel.ISupportInitialize)(this.numUDSize)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shared by both colour boxes: the sender decides which box is edited, and the dialog
		/// opens on its current colour. Cancelling leaves the colour unchanged.
		/// </summary>
		private void picColor_DoubleClick(object sender, System.EventArgs e)
		{
			PictureBox picBox = (PictureBox)sender;
			colDlgSymbol.Color = picBox.BackColor;
			colDlgSymbol.FullOpen = true;
			if (colDlgSymbol.ShowDialog(this) == DialogResult.OK)
			{
				picBox.BackColor = colDlgSymbol.Color;
				picPreview.Invalidate();
			}
		}

		/// <summary>
		/// Hooked to the style list, size box and outline checkbox; it only repaints the preview
		/// and does not touch the symbol.
		/// </summary>
		private void Settings_Changed(object sender, System.EventArgs e)
		{
			picPreview.Invalidate();
		}

		private void picPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Nothing is drawn before SetSymbolSettings has provided a symbol.
			if (symbolVar == null)
				return;
			// Podgląd rysuje kopię symbolu z bieżącymi ustawieniami kontrolek.
			MapLegendSymbol preview;
			// Any symbol that is neither a FillSymbol nor a LineSymbol is cast to PointSymbol for
			// the copy.
			if (symbolVar is FillSymbol)
				preview = new FillSymbol((FillSymbol)symbolVar);
			else if (symbolVar is LineSymbol)
				preview = new LineSymbol((LineSymbol)symbolVar);
			else
				preview = new PointSymbol((PointSymbol)symbolVar);
			ApplySettings(preview);
			new SymbolImageGenerator(picPreview).DrawSymbol(e.Graphics, preview);
		}
	}
}
