/*
 * Edits a vector layer's range renderer. The user picks a field, a range count and two end
 * colours. Generate then splits the field's min to max span into equal ranges, each with a copy of
 * the layer's symbol in a colour stepped between the two end colours. SetRendererSettings loads a
 * renderer and its layer into the controls. GetRendererSettings writes the controls back,
 * rebuilding the renderer's ranges and parsing each break from its label text, so the label format
 * written by Generate is what links the two. The event handlers keep two flags, shown through
 * IsGenerated and IsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;

using TalvaVo.MapLegend.Core;
using TalvaVo.Logging;

namespace TalvaVo.MapLegend.Control
{
    /// <summary>
    /// Klasa RangeRendererEditor
    /// </summary>
    public class RangeRendererEditor : UserControl
    {

        private System.Windows.Forms.Button btnRangeGenerate;
        private System.Windows.Forms.Label lblRangeField;
        /// <summary>
        /// Lists the layer's fields. The selected item's text is the only link back to a field, so
        /// GetRendererSettings and the Generate handler both search the layer for a field with that
        /// name.
        /// </summary>
        private ComboBoxImage cboImgRangeField;
        private System.Windows.Forms.Panel pnlRenderer;
        private System.Windows.Forms.Label lblRendererName;
        private System.Windows.Forms.TextBox txtRendererName;
        /// <summary>
        /// Holds the current ranges as symbol items. It is cleared whenever the field selection
        /// changes or Generate runs.
        /// </summary>
        private SymbolList symListRange;
        private System.Windows.Forms.Label lblRangeCount;
        /// <summary>
        /// Number of ranges Generate creates; the designer sets its minimum to 2 and its value to
        /// 3.
        /// </summary>
        private System.Windows.Forms.NumericUpDown numUDRangeCount;
        private System.Windows.Forms.ImageList ilsFieldType;
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ColorDialog colDlgEditor;
        /// <summary>
        /// The two picture boxes store the end colours in their BackColor; a double-click on either
        /// opens colDlgEditor to change it.
        /// </summary>
        private System.Windows.Forms.PictureBox picRangeFirstColor;
        private System.Windows.Forms.PictureBox picRangeLastColor;
        private System.Windows.Forms.Label lblRangeFirstColor;
        private System.Windows.Forms.Label lblRangeLastColor;

        /// <summary>
        /// The layer whose fields fill the combo and whose symbol is copied for each generated
        /// range.
        /// </summary>
        private VectorLayer vectorLayerVar;
        /// <summary>
        /// True once ranges exist for a selected field, whether loaded by SetRendererSettings or
        /// produced by Generate; a new field selection sets it back to false.
        /// </summary>
        private bool isGeneratedVar;
        /// <summary>
        /// Set by Generate, by field changes that discard generated ranges and by name edits; after
        /// construction nothing in this class sets it back to false.
        /// </summary>
        private bool isChangedVar;
        /// <summary>
        /// When true, the end ranges are labelled "a - b"; when false, they are labelled "&lt; a"
        /// and "&gt;= b".
        /// </summary>
        private bool breaksAsRanges;        // Breaks are visualized as ranges when generating values

        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        public RangeRendererEditor()
        {

            InitializeComponent();
            breaksAsRanges = true;
            isGeneratedVar = false;
            isChangedVar = false;

        }

        /// <summary>
        /// Właściwość IsGenerated
        /// </summary>
        public bool IsGenerated
        {

            get
            {

                return isGeneratedVar;

            }

        }

        /// <summary>
        /// Właściwość IsChanged
        /// </summary>
        public bool IsChanged
        {

            get
            {

                // A change made directly in the symbol list also counts as a change.
                return (isChangedVar | symListRange.IsChanged);

            }

        }

        /// <summary>
        /// Metoda GetRendererSettings - odczytuje wartości kontrolki
        /// </summary>
        /// <param name="rangeRenderer">Renderer do ustawienia</param>
        public virtual void GetRendererSettings(RangeRenderer rangeRenderer)
        {

            // The renderer is written in this order: name, field index, then the ranges rebuilt
            // from the symbol list.
            rangeRenderer.RendererName = txtRendererName.Text;

            // Combo item 0 stands for no field; this matches SetRendererSettings, which starts its
            // search at 1.
            if (cboImgRangeField.SelectedIndex > 0)
            {

                ComboBoxImageItem item = (ComboBoxImageItem)cboImgRangeField.Items[cboImgRangeField.SelectedIndex];

                // The loop does not stop at a match, so if two fields share a name the last one
                // wins; with no match FieldIndex is left as it was.
                for (short i = 0; i < vectorLayerVar.Fields.Count; i++)
                {

                    // Fields are matched by name because the combo items hold only text.
                    if (vectorLayerVar.Fields[i].FieldName == item.Text)
                    {

                        rangeRenderer.FieldIndex = i;

                    }

                }

            }
            else
            {

                rangeRenderer.FieldIndex = -1;

            }

            // The renderer's ranges are replaced as a whole by what the list shows now.
            rangeRenderer.Ranges.Clear();

            // A label holding none of the markers below reuses the break of the previous item, or
            // 0 for the first item.
            string break_s = "0";

            for (short i = 0; i < symListRange.SymbolItemsCount; i++)
            {

                RangeRendererNode rangeNode = new RangeRendererNode();

                rangeNode.Name = symListRange[i].Name;
                rangeNode.Range = symListRange[i].Value;
                rangeNode.Symbol = symListRange[i].Symbol;

                #region Określanie przedziału

                // The break is the number after the marker: "< 30" gives 30 and ">= 60" gives 60.
                // These substrings assume one space after the marker, as the Generate handler
                // writes it.
                if (rangeNode.Name.IndexOf("<") >= 0)
                {

                    break_s = rangeNode.Name.Substring(2);

                }
                else if (rangeNode.Name.IndexOf(">=") >= 0)
                {

                    break_s = rangeNode.Name.Substring(3);

                }
                else if (rangeNode.Name.IndexOf("-") >= 0)
                {

                    // The search for "-" starts at index 1 so a leading minus sign is skipped: "0
                    // - 30" yields " 30" and "-5 - 3" yields " 3", and the parse accepts the
                    // leading space. A range's break is thus its upper bound, so "60 - 90" gives
                    // 90.
                    break_s =  rangeNode.Name.Substring(rangeNode.Name.IndexOf("-", 1) + 1);

                }

                // Labels are written with the invariant culture, so they are read back with it
                // too.
                rangeNode.Break = Convert.ToDouble(break_s, NumberFormatInfo.InvariantInfo);
                #endregion

                // Integer labels are rounded, so min 0, max 10 and 3 ranges show "0 - 3", "3 - 7",
                // "7 - 10" and read back with breaks 3, 7 and 10 rather than 3.33 and 6.67.
                rangeRenderer.Ranges.Add(rangeNode);

            }

        }

        /// <summary>
        /// Metoda SetRendererSettings - ustawia wartości kontrolki
        /// </summary>
        /// <param name="vectorLayer">Warstwa wejściowa</param>
        /// <param name="rangeRenderer">Renderer do odczytania</param>
        public virtual void SetRendererSettings(VectorLayer vectorLayer, RangeRenderer rangeRenderer)
        {

            // Assigning Text raises TextChanged while isGeneratedVar still holds its earlier
            // state, so this marks a change only if ranges were generated before the load.
            txtRendererName.Text = rangeRenderer.RendererName;

            RendererEditor.FillComboWithFields(vectorLayer.Fields, cboImgRangeField, true);

            if (rangeRenderer.FieldIndex >= 0)
            {

                // The loop does not break, so with duplicate names the last matching item is
                // selected.
                for (short i = 1; i < cboImgRangeField.Items.Count; i++)
                {

                    ComboBoxImageItem item = (ComboBoxImageItem)cboImgRangeField.Items[i];

                    if (item.Text == vectorLayer.Fields[rangeRenderer.FieldIndex].FieldName)
                    {

                        // Changing the selection fires cboImgRangeField_SelectedIndexChanged,
                        // which clears the symbol list. For this reason the list is refilled only
                        // after the selection is made.
                        cboImgRangeField.SelectedIndex = i;

                    }

                }

                // This is set after the selection, so the change handler cannot reset it to false.
                isGeneratedVar = true;

            }
            else
            {

                // Choosing item 0 raises the change handler only if the selection actually moves.
                // When it does, the list is cleared and a generated state is reset.
                cboImgRangeField.SelectedIndex = 0;

            }

            // Cleared explicitly because the change handler runs only when the selection index
            // actually changes.
            symListRange.ClearSymbolList();

            for (short i = 0; i < rangeRenderer.Ranges.Count; i++)
            {

                // Saved names and range values go back into the list unchanged, so a later
                // GetRendererSettings parses the same labels again.
                symListRange.AddSymbolItem(rangeRenderer.Ranges[i].Symbol, rangeRenderer.Ranges[i].Name, rangeRenderer.Ranges[i].Range);

            }

            if (rangeRenderer.Ranges.Count > 0)
            {

                // With no saved ranges the current count is kept.
                numUDRangeCount.Value = rangeRenderer.Ranges.Count;

            }

            picRangeFirstColor.BackColor = rangeRenderer.FirstColor;
            picRangeLastColor.BackColor = rangeRenderer.LastColor;

            // GetRendererSettings and the Generate button read this layer, so this method must run
            // before either of them.
            vectorLayerVar = vectorLayer;


        }


        /// <summary>
        /// Metoda Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {

            if (disposing)
            {

                // The image list was created with this container, so it is disposed here along
                // with it.
                if (components != null)
                {

                    components.Dispose();

                }

            }
            base.Dispose(disposing);

        }

        #region Metody kontrolera
        /// <summary>
        /// Designer layout: creates and places the child controls and wires the five handlers,
        /// which are the Generate click, the field selection change, the name edit and a
        /// double-click on each colour box. It also sets the range count to minimum 2 and value 3
        /// and gives the two end colours their starting values.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RangeRendererEditor));
            this.btnRangeGenerate = new System.Windows.Forms.Button();
            this.lblRangeField = new System.Windows.Forms.Label();
            this.cboImgRangeField = new ComboBoxImage();
            this.ilsFieldType = new System.Windows.Forms.ImageList(this.components);
            this.pnlRenderer = new System.Windows.Forms.Panel();
            this.lblRendererName = new System.Windows.Forms.Label();
            this.txtRendererName = new System.Windows.Forms.TextBox();
            this.symListRange = new SymbolList();
            this.lblRangeCount = new System.Windows.Forms.Label();
            this.numUDRangeCount = new System.Windows.Forms.NumericUpDown();
            this.lblRangeFirstColor = new System.Windows.Forms.Label();
            this.picRangeFirstColor = new System.Windows.Forms.PictureBox();
            this.picRangeLastColor = new System.Windows.Forms.PictureBox();
            this.lblRangeLastColor = new System.Windows.Forms.Label();
            this.colDlgEditor = new System.Windows.Forms.ColorDialog();
            this.pnlRenderer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUDRangeCount)).BeginInit();
            this.SuspendLayout();
            // 
            // btnRangeGenerate
            // 
            this.btnRangeGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRangeGenerate.Location = new System.Drawing.Point(208, 168);
            this.btnRangeGenerate.Name = "btnRangeGenerate";
            this.btnRangeGenerate.Size = new System.Drawing.Size(56, 23);
            this.btnRangeGenerate.TabIndex = 17;
            this.btnRangeGenerate.Text = "Generuj";
            this.btnRangeGenerate.Click += new System.EventHandler(this.btnRangeGenerate_Click);
            // 
            // lblRangeField
            // 
            this.lblRangeField.AutoSize = true;
            this.lblRangeField.Location = new System.Drawing.Point(170, 174);
            this.lblRangeField.Name = "lblRangeField";
            this.lblRangeField.Size = new System.Drawing.Size(27, 13);
            this.lblRangeField.TabIndex = 16;
            this.lblRangeField.Text = "Pole";
            // 
            // cboImgRangeField
            // 
            this.cboImgRangeField.DrawImagesOnly = false;
            this.cboImgRangeField.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cboImgRangeField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboImgRangeField.ImageList = this.ilsFieldType;
            this.cboImgRangeField.ItemHeight = 18;
            this.cboImgRangeField.Location = new System.Drawing.Point(8, 168);
            this.cboImgRangeField.Name = "cboImgRangeField";
            this.cboImgRangeField.ShowItemTextInToolTip = true;
            this.cboImgRangeField.Size = new System.Drawing.Size(160, 24);
            this.cboImgRangeField.TabIndex = 15;
            this.cboImgRangeField.SelectedIndexChanged += new System.EventHandler(this.cboImgRangeField_SelectedIndexChanged);
            // 
            // ilsFieldType
            // 
            this.ilsFieldType.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.ilsFieldType.ImageSize = new System.Drawing.Size(16, 16);
            this.ilsFieldType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsFieldType.ImageStream")));
            this.ilsFieldType.TransparentColor = System.Drawing.Color.Teal;
            // 
            // pnlRenderer
            // 
            this.pnlRenderer.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lblRendererName,
            this.txtRendererName});
            this.pnlRenderer.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRenderer.Name = "pnlRenderer";
            this.pnlRenderer.Size = new System.Drawing.Size(272, 32);
            this.pnlRenderer.TabIndex = 14;
            // 
            // lblRendererName
            // 
            this.lblRendererName.AutoSize = true;
            this.lblRendererName.Location = new System.Drawing.Point(228, 12);
            this.lblRendererName.Name = "lblRendererName";
            this.lblRendererName.Size = new System.Drawing.Size(39, 13);
            this.lblRendererName.TabIndex = 1;
            this.lblRendererName.Text = "Nazwa";
            // 
            // txtRendererName
            // 
            this.txtRendererName.Location = new System.Drawing.Point(8, 8);
            this.txtRendererName.Name = "txtRendererName";
            this.txtRendererName.Size = new System.Drawing.Size(216, 20);
            this.txtRendererName.TabIndex = 0;
            this.txtRendererName.Text = "";
            this.txtRendererName.TextChanged += new System.EventHandler(this.txtRendererName_TextChanged);
            // 
            // symListRange
            // 
            this.symListRange.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.symListRange.Location = new System.Drawing.Point(8, 35);
            this.symListRange.Name = "symListRange";
            this.symListRange.Size = new System.Drawing.Size(258, 124);
            this.symListRange.TabIndex = 13;
            // 
            // lblRangeCount
            // 
            this.lblRangeCount.AutoSize = true;
            this.lblRangeCount.Location = new System.Drawing.Point(64, 204);
            this.lblRangeCount.Name = "lblRangeCount";
            this.lblRangeCount.TabIndex = 19;
            this.lblRangeCount.Text = "Liczba przedziałów";
            // 
            // numUDRangeCount
            // 
            this.numUDRangeCount.Location = new System.Drawing.Point(8, 200);
            this.numUDRangeCount.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numUDRangeCount.Name = "numUDRangeCount";
            this.numUDRangeCount.Size = new System.Drawing.Size(48, 20);
            this.numUDRangeCount.TabIndex = 18;
            this.numUDRangeCount.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // lblRangeFirstColor
            // 
            this.lblRangeFirstColor.AutoSize = true;
            this.lblRangeFirstColor.Location = new System.Drawing.Point(40, 232);
            this.lblRangeFirstColor.Name = "lblRangeFirstColor";
            this.lblRangeFirstColor.Size = new System.Drawing.Size(77, 13);
            this.lblRangeFirstColor.TabIndex = 25;
            this.lblRangeFirstColor.Text = "Pierwszy kolor";
            // 
            // picRangeFirstColor
            // 
            this.picRangeFirstColor.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.picRangeFirstColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picRangeFirstColor.Location = new System.Drawing.Point(8, 232);
            this.picRangeFirstColor.Name = "picRangeFirstColor";
            this.picRangeFirstColor.Size = new System.Drawing.Size(24, 16);
            this.picRangeFirstColor.TabIndex = 24;
            this.picRangeFirstColor.TabStop = false;
            this.picRangeFirstColor.DoubleClick += new System.EventHandler(this.picRangeFirstColor_DoubleClick);
            // 
            // picRangeLastColor
            // 
            this.picRangeLastColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picRangeLastColor.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(64)));
            this.picRangeLastColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picRangeLastColor.Location = new System.Drawing.Point(152, 232);
            this.picRangeLastColor.Name = "picRangeLastColor";
            this.picRangeLastColor.Size = new System.Drawing.Size(24, 16);
            this.picRangeLastColor.TabIndex = 26;
            this.picRangeLastColor.TabStop = false;
            this.picRangeLastColor.DoubleClick += new System.EventHandler(this.picRangeLastColor_DoubleClick);
            // 
            // lblRangeLastColor
            // 
            this.lblRangeLastColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRangeLastColor.AutoSize = true;
            this.lblRangeLastColor.Location = new System.Drawing.Point(184, 232);
            this.lblRangeLastColor.Name = "lblRangeLastColor";
            this.lblRangeLastColor.Size = new System.Drawing.Size(68, 13);
            this.lblRangeLastColor.TabIndex = 27;
            this.lblRangeLastColor.Text = "Ostatni kolor";
            // 
            // RangeRendererEditor
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.picRangeLastColor,
            this.lblRangeLastColor,
            this.lblRangeFirstColor,
            this.picRangeFirstColor,
            this.lblRangeCount,
            this.numUDRangeCount,
            this.btnRangeGenerate,
            this.lblRangeField,
            this.cboImgRangeField,
            this.pnlRenderer,
            this.symListRange});
            this.Name = "RangeRendererEditor";
            this.Size = new System.Drawing.Size(272, 256);
            this.pnlRenderer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numUDRangeCount)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Metody pomocnicze


        private void picRangeFirstColor_DoubleClick(object sender, System.EventArgs e)
        {

            // The returned dialog result is not needed here; Generate reads the colour when it
            // next builds ranges.
            SetBackColorByDialog(picRangeFirstColor);

        }

        private void picRangeLastColor_DoubleClick(object sender, System.EventArgs e)
        {

            SetBackColorByDialog(picRangeLastColor);

        }

        /// <summary>
        /// Cancel leaves the colour unchanged; the result is returned to the caller.
        /// </summary>
        private System.Windows.Forms.DialogResult SetBackColorByDialog(PictureBox picBox)
        {

            // The dialog opens on the box's current colour, fully expanded for custom colours, and
            // offers only solid colours.
            colDlgEditor.Color = picBox.BackColor;
            colDlgEditor.AllowFullOpen = true;
            colDlgEditor.FullOpen = true;
            colDlgEditor.SolidColorOnly = true;

            // Shown modally with this control as owner.
            System.Windows.Forms.DialogResult result = colDlgEditor.ShowDialog(this);

            if (result == DialogResult.OK)
            {

                picBox.BackColor = colDlgEditor.Color;

            }

            return result;

        }

        #endregion

        #region Metody obsługi zdarzeń

        private void btnRangeGenerate_Click(object sender, System.EventArgs e)
        {

            // lastBreakVal carries each range's lower bound into the next pass of the loop below.
            string valueStr = "";
            double breakVal = 0.0, lastBreakVal = 0.0;
            string formatStr = "";
            int red_c, grn_c, blu_c;

            short fieldIdx = -1;

            // Cleared first, so a generation that finds no field or no min/max leaves the list
            // empty.
            symListRange.ClearSymbolList();

            if (cboImgRangeField.SelectedIndex > 0)
            {

                ComboBoxImageItem item = (ComboBoxImageItem)cboImgRangeField.Items[cboImgRangeField.SelectedIndex];

                // Unlike GetRendererSettings, this search stops at the first field with the
                // selected name.
                for (short i = 0; i < vectorLayerVar.Fields.Count; i++)
                {

                    if (vectorLayerVar.Fields[i].FieldName == item.Text)
                    {

                        fieldIdx = i;
                        break;

                    }

                }

            }

            if (fieldIdx >= 0)
            {

                IMapLegendFieldAdapter field = vectorLayerVar.Fields[fieldIdx];
                double minValue, maxValue, valueIncrement;

                // If no min/max is available, the list stays empty and the renderer counts as not
                // generated.
                if (field.GetMinMaxValues(out minValue, out maxValue))
                {

                    // Setting the name raises TextChanged, which marks a change only if ranges
                    // already existed; isChangedVar is set at the end in any case.
                    txtRendererName.Text = "Przedziały";

                    // The NumericUpDown minimum keeps this at 2 or more.
                    short count = Convert.ToInt16(numUDRangeCount.Value);

                    // Both branches compute the same increment. Only the label format differs, and
                    // integer fields are shown rounded to whole numbers.
                    if (field.FieldType == MapLegendFieldType.Integer)
                    {

                        formatStr = "0";
                        // For min 0, max 10 and 3 ranges the increment is 10 / 3, about 3.33.
                        valueIncrement = (maxValue - minValue) / count;

                    }
                    else
                    {

                        // "0.00##" shows two to four decimals: 30 becomes "30.00" and 10 / 3
                        // becomes "3.3333".
                        formatStr = "0.00##";
                        valueIncrement = (maxValue - minValue) / count;

                    }

                    // Channel steps use integer division, which truncates toward zero. Going from
                    // 0 to 100 over 4 ranges gives a step of 100 / 3 = 33, so the last range gets
                    // 99 rather than exactly the last colour. The NumericUpDown minimum of 2 keeps
                    // count - 1 at 1 or more.
                    red_c = (picRangeLastColor.BackColor.R - picRangeFirstColor.BackColor.R) / (count - 1);
                    grn_c = (picRangeLastColor.BackColor.G - picRangeFirstColor.BackColor.G) / (count - 1);
                    blu_c = (picRangeLastColor.BackColor.B - picRangeFirstColor.BackColor.B) / (count - 1);

                    // With the starting colours (192, 255, 255) and (0, 0, 64) and 3 ranges, the
                    // steps are -96, -127 and -95, so the third range gets (0, 1, 65) rather than
                    // exactly the last colour.
                    for (short i = 0; i < count; i++)
                    {

                        // The last pass does not update breakVal, so the last range ends at
                        // maxValue or starts from the previous break. For min 0, max 90 and count
                        // 3 the breaks are 30 and 60. As ranges this gives "0 - 30", "30 - 60",
                        // "60 - 90"; otherwise it gives "< 30", "30 - 60", ">= 60".
                        if (i < (count - 1))
                        {

                            // Each break is computed from minValue instead of adding up
                            // increments, so rounding error does not build up across ranges.
                            breakVal = minValue + ((i + 1) * valueIncrement);

                        }

                        if (breaksAsRanges)
                        {

                            if (i == 0)
                            {

                                valueStr = minValue.ToString(formatStr, NumberFormatInfo.InvariantInfo) + " - " +
                                    breakVal.ToString(formatStr, NumberFormatInfo.InvariantInfo);

                            }
                            else if (i == (count - 1))
                            {

                                valueStr = lastBreakVal.ToString(formatStr, NumberFormatInfo.InvariantInfo) + " - " +
                                    maxValue.ToString(formatStr, NumberFormatInfo.InvariantInfo);

                            }
                            else
                            {

                                valueStr = lastBreakVal.ToString(formatStr, NumberFormatInfo.InvariantInfo) + " - " +
                                    breakVal.ToString(formatStr, NumberFormatInfo.InvariantInfo);

                            }

                        }
                        else
                        {

                            if (i == 0)
                            {

                                // In this mode the lowest range shows only its upper bound.
                                valueStr = "< " + breakVal.ToString(formatStr, NumberFormatInfo.InvariantInfo);

                            }
                            else if (i == (count - 1))
                            {

                                // breakVal still holds the last computed break, so the top range
                                // shows its lower bound.
                                valueStr = ">= " + breakVal.ToString(formatStr, NumberFormatInfo.InvariantInfo);

                            }
                            else
                            {

                                valueStr = lastBreakVal.ToString(formatStr, NumberFormatInfo.InvariantInfo) + " - " +
                                    breakVal.ToString(formatStr, NumberFormatInfo.InvariantInfo);

                            }

                        }

                        // This must stay after the label is built, because the next range starts
                        // from this break.
                        lastBreakVal = breakVal;

                        MapLegendSymbol symbol;

                        switch (vectorLayerVar.Symbol.SymbolType)
                        {

                            case MapLegendSymbolType.Fill:

                                // Each range gets a new symbol of the layer's type. An unknown
                                // type throws, leaving the list filled only up to the ranges
                                // already added.
                                symbol = new FillSymbol((FillSymbol)vectorLayerVar.Symbol);

                                break;
                            case MapLegendSymbolType.Line:

                                symbol = new LineSymbol((LineSymbol)vectorLayerVar.Symbol);

                                break;
                            case MapLegendSymbolType.Point:

                                symbol = new PointSymbol((PointSymbol)vectorLayerVar.Symbol);
                                break;
                            default:

                                throw new MapLegendException("Nieznany typ symbolu!");

                        }
                        
                        // Because the steps truncate toward zero, first + i * step stays between
                        // the two picked colours for i up to count - 1. Every channel therefore
                        // stays in 0..255, which Color.FromArgb requires.
                        symbol.Color = Color.FromArgb(picRangeFirstColor.BackColor.R + (i * red_c),
                            picRangeFirstColor.BackColor.G + (i * grn_c), picRangeFirstColor.BackColor.B + (i * blu_c));

                        // The label serves as both the item name and its value;
                        // GetRendererSettings later parses the name.
                        symListRange.AddSymbolItem(symbol, valueStr, valueStr);

                    }

                    // Marks the list as holding generated ranges, so later field or name edits
                    // count as changes.
                    isGeneratedVar = true;

                }
                else
                {

                    isGeneratedVar = false;

                }

            }
            else
            {

                isGeneratedVar = false;

            }

            // Set even when no ranges could be made, because the list was cleared above.
            isChangedVar = true;

        }

        private void cboImgRangeField_SelectedIndexChanged(object sender, System.EventArgs e)
        {

            // Also fires when SetRendererSettings changes the selection. The list no longer
            // matches the new field, so it is emptied.
            symListRange.ClearSymbolList();

            // Clearing the list counts as a change only if generated ranges were thrown away.
            if (isGeneratedVar)
            {

                isChangedVar = true;
                isGeneratedVar = false;

            }

        }

        private void txtRendererName_TextChanged(object sender, System.EventArgs e)
        {

            // Name edits count as changes only once ranges exist.
            if (isGeneratedVar)
            {

                isChangedVar = true;

            }

        }

        #endregion


    }

}
