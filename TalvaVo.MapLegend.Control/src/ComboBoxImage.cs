/*
 * An owner-drawn drop-down-list combo box that draws each item as an optional icon from an
 * ImageList followed by its text. Items of type ComboBoxImageItem supply the icon index, and any
 * other item is drawn as text only. The item height is recalculated whenever the font or the image
 * list changes. After each selection change a tooltip shows the selected item's text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalvaVo.Logging;

namespace TalvaVo.MapLegend.Control
{
	public class ComboBoxImage : System.Windows.Forms.ComboBox
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// When true, item text is not drawn, but the icon column still takes up space.
		/// </summary>
		private bool drawImagesOnlyVar;
		private System.Windows.Forms.ToolTip tipText;
		private System.Windows.Forms.ImageList ilsVar;
		/// <summary>
		/// Defaults to true; when false, the tooltip is switched off on the next selection change.
		/// </summary>
		private bool showItemTextInToolTipVar = true;

		public bool DrawImagesOnly
		{
			get
			{
				return this.drawImagesOnlyVar;
			}
			set
			{
				SetDrawImagesOnly(value);
			}
		}

		/// <summary>
		/// Assigning a list also recalculates ItemHeight so the icons fit in each row.
		/// </summary>
		public ImageList ImageList
		{
			get
			{
				return this.ilsVar;
			}
			set
			{
				SetImageList(value);
			}
		}

		public bool ShowItemTextInToolTip
		{
			get { return showItemTextInToolTipVar; }
			set { showItemTextInToolTipVar = value; }
		}

		public ComboBoxImage()
		{
			InitializeComponent();

			// A drop-down list with fixed owner draw makes every row use ItemHeight and raises
			// DrawItem for it; without owner draw base_DrawItem would never run.
			this.DropDownStyle = ComboBoxStyle.DropDownList;
			this.DrawMode = DrawMode.OwnerDrawFixed;

			this.DrawItem += new DrawItemEventHandler(this.base_DrawItem);
			this.FontChanged += new EventHandler(this.base_FontChanged);
			this.SelectedIndexChanged += new EventHandler(this.base_SelectedIndexChanged);

			// The tooltip stays off until a selection with non-empty text turns it on.
			tipText.Active = false;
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

		#region Designer generated code

		private void InitializeComponent()
		{
			this.components = new Container();

			this.tipText = new ToolTip(components);
		}
		#endregion

		/// <summary>
		/// Paints the row background first, then the icon, then the text. For Index -1, such as the
		/// closed box with no selection, only the background is painted.
		/// </summary>
		private void base_DrawItem(object sender, DrawItemEventArgs ea)
		{
			Graphics gfx = ea.Graphics;
			bool selected = ((ea.State & DrawItemState.Selected) != 0);

			if (selected)
			{
				SolidBrush hlBrush = new SolidBrush(SystemColors.Highlight);
				gfx.FillRectangle(hlBrush, ea.Bounds);
			}
			else
			{
				SolidBrush bgBrush = new SolidBrush(this.BackColor);
				gfx.FillRectangle(bgBrush, ea.Bounds);
			}

			// Text starts at 2 px without an image list, and at X + image width + 4 with one; for
			// example, 16 px images at X = 0 put the text at 20.
			float offsetX = 2;
			Point p = ea.Bounds.Location;

			if (ea.Index >= 0)
			{
                string str = Items[ea.Index].ToString();

				int iconIndex;
				// This is an exact type match, so an item whose class derives from
				// ComboBoxImageItem gets no icon.
				if (Items[ea.Index].GetType() == typeof (ComboBoxImageItem))
				{
					ComboBoxImageItem item = (ComboBoxImageItem) Items[ea.Index];
					iconIndex = item.ImageIndex;
				}
				else
				{
					iconIndex = -1; // no icon, we have not got one
				}

				if (ilsVar != null)
				{
					Size imgSize = ilsVar.ImageSize;
					offsetX = p.X + imgSize.Width + 4;
					// A negative index draws no icon, but the text stays indented past the icon
					// column so rows line up.
					if (iconIndex >= 0)
					{
						Rectangle r = new Rectangle(p.X + 2, p.Y, imgSize.Width, imgSize.Height);
						gfx.DrawImageUnscaled(ilsVar.Images[iconIndex], r);
					}
				}

				if ((str.Length > 0) && (!this.drawImagesOnlyVar))
				{
					// Selected text is drawn in BackColor so it contrasts with the Highlight fill.
					SolidBrush textBrush = new SolidBrush(selected ? this.BackColor : this.ForeColor);
					gfx.DrawString(str, this.Font, textBrush, offsetX, p.Y + 2);
				}
			}
		}

		private void base_FontChanged(object sender, EventArgs ea)
		{
			RecalcItemHeight();
		}

		/// <summary>
		/// Reads the new selection's text and turns the tooltip on only when ShowItemTextInToolTip
		/// is set, an item is selected and its text is non-empty; otherwise it turns the tooltip
		/// off.
		/// </summary>
		private void base_SelectedIndexChanged(object sender, EventArgs ea)
		{
			bool toolTipActive = false;

			if (showItemTextInToolTipVar)
			{
				int iSelectedIndex = this.SelectedIndex;
				if (iSelectedIndex >= 0)
				{
					string toolText = this.Items[iSelectedIndex].ToString();
					if (toolText.Length > 0)
					{
						tipText.SetToolTip(this, toolText);
						toolTipActive = true;
					}
				}
			}

			tipText.Active = toolTipActive;
		}

		/// <summary>
		/// The row height is the larger of 1.5 × Font.Size and the image height, plus 2; for
		/// example, a font size of 8.25 gives 12, 16 px images raise it to 16, and ItemHeight
		/// becomes 18.
		/// </summary>
		private void RecalcItemHeight()
		{
			int recalcHeight = (int) (Font.Size*1.5);
			if (this.ilsVar != null)
			{
				recalcHeight = Math.Max(this.ilsVar.ImageSize.Height, recalcHeight);
			}
			this.ItemHeight = recalcHeight + 2;
		}

		private void SetDrawImagesOnly(bool val)
		{
			this.drawImagesOnlyVar = val;
		}

		private void SetImageList(ImageList ils)
		{
			this.ilsVar = ils;
			RecalcItemHeight();
		}

	}

  /// <summary>
  /// Element listy dla klasy ComboBox z obsługą graficznych elementów listy
  /// </summary>
  public class ComboBoxImageItem
  {
    /// <summary>
    /// An index of -1 means no icon in ComboBoxImage.
    /// </summary>
    private int imageIndexVar;
    private string textVar;

    /// <summary>
    /// Indeks obrazka które ma być wykorzystane w ImageList
    /// </summary>
    public int ImageIndex {
      get { return imageIndexVar; } 
      set { imageIndexVar = value; }
    }
    
    /// <summary>
    /// Tekst elementu
    /// </summary>
    public string Text {
      get { return textVar; } 
      set { textVar = value; }
    }

    /// <summary>
    /// An empty text and index -1 make the item draw as a blank row without an icon.
    /// </summary>
    public ComboBoxImageItem()
    {
      textVar = "";
      imageIndexVar = -1;
    }

    public ComboBoxImageItem(string text)
    {
      textVar = text;
      imageIndexVar = -1;
    }

    public ComboBoxImageItem(string text, int imageIndex)
    {
      textVar = text;
      imageIndexVar = imageIndex;
    }

    /// <summary>
    /// ComboBoxImage uses this value both for drawing the row and for the tooltip text.
    /// </summary>
    public override string ToString()
    {
      return textVar;
    }
  }
}
