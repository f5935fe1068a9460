/*
 * A WinForms user control that edits the label settings of one map layer: the display switch, the
 * name, the text and background colors, the font family, style and size, and the attribute field
 * whose values are shown. A LabelRenderer and its VectorLayer fill the controls. The user then
 * edits them through a font dialog, a shared color dialog, a height spinner and an image combo,
 * and a sample label mirrors the font and colors as they change. Picking an entry in the combo
 * also switches the show-labels checkbox. The layer kept by the load step is needed later to turn
 * the chosen combo entry back into a field index.
 */
namespace TalvaVo.MapLegend.Control
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Resources;
    using TalvaVo.MapLegend.Core;
    using TalvaVo.Logging;

    /// <summary>
    /// Editor for one LabelRenderer. SetRendererSettings loads it, GetRendererSettings writes it
    /// back, and IsChanged tells whether any write changed a value.
    /// </summary>
    public class LabelRendererEditor : UserControl
	{
        /// <summary>
        /// Point size used only for the lblCharTest preview.
        /// </summary>
        private const float testCharFontSize = 24;

        private Button btnFontChange;
        private TextBox txtFontName;
        private Label lblRendererName;
        private TextBox txtRendererName;
        private Label lblCharTest;
        private Label lblHeight;
        private NumericUpDown numUDHeight;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ImageList ilsFieldType;
        private Label lblValueField;
        private FontDialog fontDlgLabel;
        private ColorDialog colDlgLabel;
        private PictureBox picBackColor;
        private PictureBox picForeColor;
        private Label lblBackColor;
        private Label lblForeColor;
        private ComboBoxImage cboImgLabelField;
        /// <summary>
        /// Null until SetRendererSettings stores the layer, and GetRendererSettings dereferences it
        /// whenever a field entry is selected.
        /// </summary>
        private VectorLayer vectorLayerVar = null;
        private CheckBox chkBackground;
        private CheckBox chkShowLabels;
        private ImageList ilsLabelPlace;
        /// <summary>
        /// Starts false, which matches the designer, where chkBackground, picBackColor and
        /// lblBackColor all start hidden.
        /// </summary>
        private bool allowLabelBackgroundColor = false;
        /// <summary>
        /// Cleared only at construction. SetRendererSettings leaves it alone, so loading another
        /// renderer into the same editor does not reset it.
        /// </summary>
        private bool isChangedVar = false;

        public LabelRendererEditor()
		{
			InitializeComponent();
            allowLabelBackgroundColor = false;
            isChangedVar = false;
		}

        [DefaultValue(false)]
        public bool AllowLabelBackgroundColor
        {
            get
            {
                return allowLabelBackgroundColor;
            }
            set
            {
                // The controls are touched only when the value really changes, so assigning the
                // same value again does nothing.
                if (allowLabelBackgroundColor != value)
                {
                    allowLabelBackgroundColor = value;

                    chkBackground.Visible = allowLabelBackgroundColor;
                    // The color box and its caption follow the checkbox state rather than this
                    // property, the same rule chkBackground_CheckedChanged applies.
                    picBackColor.Visible = lblBackColor.Visible = chkBackground.Checked;
                }
            }
        }

        [Browsable(false)]
        public bool IsChanged
        {
            get
            {
                return isChangedVar;
            }
        }

        /// <summary>
        /// Writes the editor state into labelRenderer. It only ever sets isChangedVar to true, so
        /// the flag stays set across later calls.
        /// </summary>
        public virtual void GetRendererSettings(LabelRenderer labelRenderer)
        {
            // Each value is compared before it is written, so a call that finds everything equal
            // writes nothing and leaves IsChanged false.
            if (labelRenderer.RendererEnabled != chkShowLabels.Checked)
            {
                labelRenderer.RendererEnabled = chkShowLabels.Checked;
                isChangedVar = true;
            }

            if (labelRenderer.Name != txtRendererName.Text)
            {
                labelRenderer.Name = txtRendererName.Text;
                isChangedVar = true;
            }

            // Color equality in System.Drawing also compares the color name. A named color and an
            // unnamed one with the same ARGB value therefore count as different and trigger a
            // write.
            if (labelRenderer.ForeColor != picForeColor.BackColor)
            {
                labelRenderer.ForeColor = picForeColor.BackColor;
                isChangedVar = true;
            }

            if (labelRenderer.BackColor != picBackColor.BackColor)
            {
                labelRenderer.BackColor = picBackColor.BackColor;
                isChangedVar = true;
            }

            // The saved font takes family and style from the dialog but size from numUDHeight, or
            // from the dialog font when the spinner is zero. For example, Arial 10 Bold in the dialog
            // with 14 in the spinner saves Arial 14 Bold.
            float fontSize = (numUDHeight.Value > 0) ? (float)numUDHeight.Value : fontDlgLabel.Font.Size;
            // The size test catches an edit made only in numUDHeight, where the dialog font itself
            // is unchanged.
            if ((labelRenderer.Font != fontDlgLabel.Font) || (labelRenderer.Font.Size != fontSize))
            {
                labelRenderer.Font = new Font(fontDlgLabel.Font.FontFamily.Name,
                                              fontSize,
                                              fontDlgLabel.Font.Style);
              
                isChangedVar = true;
            }

            // Entry 0 means no field and is stored as FieldIndex -1.
            if (cboImgLabelField.SelectedIndex > 0)
            {
                ComboBoxImageItem comboBox_Item =
                    (ComboBoxImageItem)cboImgLabelField.Items[cboImgLabelField.SelectedIndex];
                // Fields are matched by name and the first match wins. If no name matches,
                // FieldIndex keeps its old value.
                for (short i = 0; i < vectorLayerVar.Fields.Count; i++)
                {
                    // The match is made on the entry text, so the combo entries must carry the
                    // field names as their text.
                    if (vectorLayerVar.Fields[i].FieldName == comboBox_Item.Text)
                    {
                        if (labelRenderer.FieldIndex != i)
                        {
                            // The position of the first field with that name becomes the stored
                            // index.
                            labelRenderer.FieldIndex = i;
                            isChangedVar = true;
                        }
                        break;
                    }
                }
            }
            else
            {
                // This branch is also reached when the combo has no selection at all, which is
                // SelectedIndex -1.
                if (labelRenderer.FieldIndex != -1)
                {
                    labelRenderer.FieldIndex = -1;
                    isChangedVar = true;
                }
            }

            if (labelRenderer.Background != chkBackground.Checked)
            {
                labelRenderer.Background = chkBackground.Checked;
                isChangedVar = true;
            }
        }

        public virtual void SetRendererSettings(VectorLayer vectorLayer,
                                                LabelRenderer labelRenderer)
        {
            chkShowLabels.Checked = labelRenderer.RendererEnabled;
            txtRendererName.Text = labelRenderer.Name;
            RendererEditor.FillComboWithFields(vectorLayer.Fields, cboImgLabelField, false);
            // Entry 0 of the combo stands for no field, so FieldIndex -1 selects entry 0 and field
            // 2 selects entry 3. Changing the selection runs
            // cboImgLabelField_SelectedIndexChanged, which can change chkShowLabels, so it is set
            // again afterwards.
            cboImgLabelField.SelectedIndex = labelRenderer.FieldIndex + 1;
            chkShowLabels.Checked = labelRenderer.RendererEnabled;
            fontDlgLabel.Font = labelRenderer.Font;
            // The preview shows family and style at the fixed testCharFontSize, not at the chosen
            // height.
            lblCharTest.Font = new Font(fontDlgLabel.Font.FontFamily.Name,
                                        testCharFontSize,
                                        fontDlgLabel.Font.Style);

            txtFontName.Text = labelRenderer.Font.Name;
            // numUDHeight allows 0 to 128, so a font size outside that range makes this assignment
            // throw.
            numUDHeight.Value = Convert.ToDecimal(labelRenderer.Font.Size);
            picForeColor.BackColor = labelRenderer.ForeColor;
            // The sample label takes both colors, so the preview matches the loaded renderer from
            // the start.
            lblCharTest.ForeColor = labelRenderer.ForeColor;
            picBackColor.BackColor = labelRenderer.BackColor;
            lblCharTest.BackColor = labelRenderer.BackColor;
            // Assigning Checked raises CheckedChanged only when the value differs, and that
            // handler then shows or hides the background color box.
            chkBackground.Checked = labelRenderer.Background;

            // Stored last. GetRendererSettings reads it whenever a field is selected, so
            // SetRendererSettings must run first.
            vectorLayerVar = vectorLayer;
        }

        [Browsable(false)]
        public bool IsFieldSelected
        {
            get
            {
                // This is false only when labels are on and no field is chosen. With labels off,
                // the answer is true.
                if (chkShowLabels.Checked && (cboImgLabelField.SelectedIndex == 0))
                    return false;

                return true;
            }
        }

        private void SetLabelFontByDialog()
        {
            // Cancel leaves the dialog font, txtFontName and the preview as they were.
            if (fontDlgLabel.ShowDialog(this) == DialogResult.OK)
            {
                // Only family and style matter here. The height still comes from numUDHeight.
                txtFontName.Text = fontDlgLabel.Font.Name;
                lblCharTest.Font = new Font(fontDlgLabel.Font.FontFamily.Name,
                                            testCharFontSize,
                                            fontDlgLabel.Font.Style);
            }
        }


		#region Kod generowany przez Projektanta składników

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // components owns the two image lists that InitializeComponent creates with
                    // it, so they are disposed here.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LabelRendererEditor));
            this.btnFontChange = new System.Windows.Forms.Button();
            this.txtFontName = new System.Windows.Forms.TextBox();
            this.lblRendererName = new System.Windows.Forms.Label();
            this.txtRendererName = new System.Windows.Forms.TextBox();
            this.lblBackColor = new System.Windows.Forms.Label();
            this.picBackColor = new System.Windows.Forms.PictureBox();
            this.chkBackground = new System.Windows.Forms.CheckBox();
            this.lblCharTest = new System.Windows.Forms.Label();
            this.lblHeight = new System.Windows.Forms.Label();
            this.numUDHeight = new System.Windows.Forms.NumericUpDown();
            this.ilsFieldType = new System.Windows.Forms.ImageList(this.components);
            this.lblValueField = new System.Windows.Forms.Label();
            this.cboImgLabelField = new TalvaVo.MapLegend.Control.ComboBoxImage();
            this.fontDlgLabel = new System.Windows.Forms.FontDialog();
            this.colDlgLabel = new System.Windows.Forms.ColorDialog();
            this.picForeColor = new System.Windows.Forms.PictureBox();
            this.lblForeColor = new System.Windows.Forms.Label();
            this.chkShowLabels = new System.Windows.Forms.CheckBox();
            this.ilsLabelPlace = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.numUDHeight)).BeginInit();
            this.SuspendLayout();
            // 
            // btnFontChange
            // 
            this.btnFontChange.Font = new System.Drawing.Font("Times New Roman", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnFontChange.Location = new System.Drawing.Point(152, 48);
            this.btnFontChange.Name = "btnFontChange";
            this.btnFontChange.Size = new System.Drawing.Size(18, 20);
            this.btnFontChange.TabIndex = 11;
            this.btnFontChange.Text = "T";
            this.btnFontChange.Click += new System.EventHandler(this.btnFontChange_Click);
            // 
            // txtFontName
            // 
            this.txtFontName.Location = new System.Drawing.Point(8, 48);
            this.txtFontName.Name = "txtFontName";
            this.txtFontName.ReadOnly = true;
            this.txtFontName.Size = new System.Drawing.Size(144, 20);
            this.txtFontName.TabIndex = 10;
            this.txtFontName.Text = "";
            // 
            // lblRendererName
            // 
            this.lblRendererName.AutoSize = true;
            this.lblRendererName.Location = new System.Drawing.Point(136, 12);
            this.lblRendererName.Name = "lblRendererName";
            this.lblRendererName.Size = new System.Drawing.Size(39, 16);
            this.lblRendererName.TabIndex = 13;
            this.lblRendererName.Text = "Nazwa";
            // 
            // txtRendererName
            // 
            this.txtRendererName.Location = new System.Drawing.Point(8, 8);
            this.txtRendererName.Name = "txtRendererName";
            this.txtRendererName.Size = new System.Drawing.Size(120, 20);
            this.txtRendererName.TabIndex = 12;
            this.txtRendererName.Text = "";
            // 
            // lblBackColor
            // 
            this.lblBackColor.AutoSize = true;
            this.lblBackColor.Location = new System.Drawing.Point(120, 80);
            this.lblBackColor.Name = "lblBackColor";
            this.lblBackColor.Size = new System.Drawing.Size(46, 16);
            this.lblBackColor.TabIndex = 17;
            this.lblBackColor.Text = "Kolor tła";
            this.lblBackColor.Visible = false;
            // 
            // picBackColor
            // 
            this.picBackColor.BackColor = System.Drawing.SystemColors.Window;
            this.picBackColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picBackColor.Location = new System.Drawing.Point(72, 80);
            this.picBackColor.Name = "picBackColor";
            this.picBackColor.Size = new System.Drawing.Size(40, 19);
            this.picBackColor.TabIndex = 16;
            this.picBackColor.TabStop = false;
            this.picBackColor.Visible = false;
            this.picBackColor.DoubleClick += new System.EventHandler(this.picBackColor_DoubleClick);
            // 
            // chkBackground
            // 
            this.chkBackground.Location = new System.Drawing.Point(8, 80);
            this.chkBackground.Name = "chkBackground";
            this.chkBackground.Size = new System.Drawing.Size(60, 16);
            this.chkBackground.TabIndex = 15;
            this.chkBackground.Text = "Tło";
            this.chkBackground.Visible = false;
            this.chkBackground.CheckedChanged += new System.EventHandler(this.chkBackground_CheckedChanged);
            // 
            // lblCharTest
            // 
            this.lblCharTest.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.lblCharTest.BackColor = System.Drawing.SystemColors.Window;
            this.lblCharTest.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblCharTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCharTest.Location = new System.Drawing.Point(8, 112);
            this.lblCharTest.Name = "lblCharTest";
            this.lblCharTest.Size = new System.Drawing.Size(160, 40);
            this.lblCharTest.TabIndex = 18;
            this.lblCharTest.Text = "Abc";
            this.lblCharTest.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblHeight
            // 
            this.lblHeight.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.lblHeight.Location = new System.Drawing.Point(72, 170);
            this.lblHeight.Name = "lblHeight";
            this.lblHeight.Size = new System.Drawing.Size(56, 16);
            this.lblHeight.TabIndex = 21;
            this.lblHeight.Text = "Wysokość";
            // 
            // numUDHeight
            // 
            this.numUDHeight.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.numUDHeight.Location = new System.Drawing.Point(8, 168);
            this.numUDHeight.Maximum = new decimal(new int[] {
            128,
            0,
            0,
            0});

            this.numUDHeight.Name = "numUDHeight";
            this.numUDHeight.Size = new System.Drawing.Size(56, 20);
            this.numUDHeight.TabIndex = 20;
            this.numUDHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // ilsFieldType
            // 
            this.ilsFieldType.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.ilsFieldType.ImageSize = new System.Drawing.Size(16, 16);
            this.ilsFieldType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsFieldType.ImageStream")));
            this.ilsFieldType.TransparentColor = System.Drawing.Color.Teal;
            // 
            // lblValueField
            // 
            this.lblValueField.AutoSize = true;
            this.lblValueField.Location = new System.Drawing.Point(176, 208);
            this.lblValueField.Name = "lblValueField";
            this.lblValueField.Size = new System.Drawing.Size(27, 16);
            this.lblValueField.TabIndex = 23;
            this.lblValueField.Text = "Pole";
            // 
            // cboImgLabelField
            // 
            this.cboImgLabelField.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.cboImgLabelField.DrawImagesOnly = false;
            this.cboImgLabelField.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cboImgLabelField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboImgLabelField.ImageList = this.ilsFieldType;
            this.cboImgLabelField.ItemHeight = 18;
            this.cboImgLabelField.Location = new System.Drawing.Point(8, 200);
            this.cboImgLabelField.Name = "cboImgLabelField";
            this.cboImgLabelField.ShowItemTextInToolTip = true;
            this.cboImgLabelField.Size = new System.Drawing.Size(160, 24);
            this.cboImgLabelField.TabIndex = 22;
            this.cboImgLabelField.SelectedIndexChanged += new System.EventHandler(this.cboImgLabelField_SelectedIndexChanged);
            // 
            // picForeColor
            // 
            this.picForeColor.BackColor = System.Drawing.Color.Black;
            this.picForeColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picForeColor.Location = new System.Drawing.Point(190, 48);
            this.picForeColor.Name = "picForeColor";
            this.picForeColor.Size = new System.Drawing.Size(40, 19);
            this.picForeColor.TabIndex = 24;
            this.picForeColor.TabStop = false;
            this.picForeColor.DoubleClick += new System.EventHandler(this.picForeColor_DoubleClick);
            // 
            // lblForeColor
            // 
            this.lblForeColor.AutoSize = true;
            this.lblForeColor.Location = new System.Drawing.Point(234, 51);
            this.lblForeColor.Name = "lblForeColor";
            this.lblForeColor.Size = new System.Drawing.Size(31, 16);
            this.lblForeColor.TabIndex = 25;
            this.lblForeColor.Text = "Kolor";
            // 
            // chkShowLabels
            // 
            this.chkShowLabels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.chkShowLabels.Location = new System.Drawing.Point(191, 10);
            this.chkShowLabels.Name = "chkShowLabels";
            this.chkShowLabels.Size = new System.Drawing.Size(62, 16);
            this.chkShowLabels.TabIndex = 26;
            this.chkShowLabels.Text = "Pokaż";
            // 
            // ilsLabelPlace
            // 
            this.ilsLabelPlace.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.ilsLabelPlace.ImageSize = new System.Drawing.Size(16, 16);
            this.ilsLabelPlace.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsLabelPlace.ImageStream")));
            this.ilsLabelPlace.TransparentColor = System.Drawing.Color.Teal;
            // 
            // LabelRendererEditor
            // 
            this.Controls.Add(this.lblBackColor);
            this.Controls.Add(this.picBackColor);
            this.Controls.Add(this.chkShowLabels);
            this.Controls.Add(this.lblForeColor);
            this.Controls.Add(this.picForeColor);
            this.Controls.Add(this.lblValueField);
            this.Controls.Add(this.cboImgLabelField);
            this.Controls.Add(this.lblHeight);
            this.Controls.Add(this.numUDHeight);
            this.Controls.Add(this.lblCharTest);
            this.Controls.Add(this.lblRendererName);
            this.Controls.Add(this.txtRendererName);
            this.Controls.Add(this.btnFontChange);
            this.Controls.Add(this.txtFontName);
            this.Controls.Add(this.chkBackground);
            this.Name = "LabelRendererEditor";
            this.Size = new System.Drawing.Size(272, 256);
            ((System.ComponentModel.ISupportInitialize)(this.numUDHeight)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void btnFontChange_Click(object sender, System.EventArgs e)
        {
            SetLabelFontByDialog();
        }

        private void picBackColor_DoubleClick(object sender, System.EventArgs e)
        {
            // The cast holds because this handler is wired only to picBackColor.
            SetColorByDialog((PictureBox)sender);
            // Runs even after Cancel. This is harmless because SetColorByDialog seeded the dialog
            // with this box's color.
            lblCharTest.BackColor = colDlgLabel.Color;
        }

        private void picForeColor_DoubleClick(object sender, System.EventArgs e)
        {
            SetColorByDialog((PictureBox)sender);
            // As with the background box, a cancelled dialog leaves colDlgLabel.Color at the box's
            // color, so the preview does not change.
            lblCharTest.ForeColor = colDlgLabel.Color;
        }

        private DialogResult SetColorByDialog(PictureBox picBox)
        {
            // Opening on the current color means a cancelled dialog leaves colDlgLabel.Color equal
            // to the box's color. The preview update in the callers then changes nothing.
            colDlgLabel.Color = picBox.BackColor;
            // The dialog opens with its custom color section expanded and offers only solid
            // colors.
            colDlgLabel.AllowFullOpen = true;
            colDlgLabel.FullOpen = true;
            colDlgLabel.SolidColorOnly = true;

            DialogResult res = colDlgLabel.ShowDialog(this);
            // Only OK copies the chosen color into picBox, and the DialogResult is passed back
            // unchanged.
            if (res == DialogResult.OK)
            {
                picBox.BackColor = colDlgLabel.Color;
            }
            return res;
        }
		#endregion
		
        private void chkBackground_CheckedChanged(object sender, System.EventArgs e)
        {
            // Unchecking only hides the color box. picBackColor keeps its color, and
            // GetRendererSettings still writes that color along with Background false.
            picBackColor.Visible = lblBackColor.Visible = chkBackground.Checked;
        }

        private void cboImgLabelField_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Choosing a named field turns labels on, and an entry with empty text turns them off.
            if (cboImgLabelField.Text.Length > 0)
            {
                // Setting Checked to true turns labels on for any entry with text. Through
                // IsFieldSelected, this makes a chosen field and enabled labels go together.
                if (!chkShowLabels.Checked)
                    chkShowLabels.Checked = true;
            }
            else
            {
                // No check is needed here, because assigning the current value to Checked raises
                // no event and changes nothing.
                chkShowLabels.Checked = false;
            };
        }

    }
}
