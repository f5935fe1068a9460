/*
 * Lets the user view, create and edit the label settings of one vector layer in a modal dialog.
 * Assigning VectorLayer rebuilds a context menu with one item per layer field and copies the
 * layer's current renderer into the controls. Picking a field from that menu only records the
 * field name and sets the newRenderer flag. The renderer is created or fetched, then filled from
 * the controls, when OK runs UpdateLabelRenderer. The preview label fontViewLabel holds the
 * working font, which the font dialog or the style check boxes change and OK reads back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalvaVo.TML.Windows.Forms
{
	/// <summary>
	/// Edits the label renderer of one vector layer. Nothing is written to the layer until OK
	/// succeeds.
	/// </summary>
	internal class TMLLabelRendererEditForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel buttonsPanel;
		private System.Windows.Forms.Button createNewRendererButton;
        private System.Windows.Forms.GroupBox rendererGroupBox;
        private System.Windows.Forms.Label fieldNameLabel;
        private System.Windows.Forms.Label fieldNameLabelLabel;
		private System.Windows.Forms.Label labelColorLabel;
		private System.Windows.Forms.CheckBox showLabelCheckBox;
		private TalvaVo.TML.Windows.Forms.ColorChangeButton labelColorChangeButton;
		private System.Windows.Forms.Label referenceScaleLabel;
		private System.Windows.Forms.NumericUpDown referenceScaleNumericUpDown;
		private System.Windows.Forms.Label fontNameLabel;
		private System.Windows.Forms.Button fontChangeButton;
		private System.Windows.Forms.FontDialog labelFontDialog;
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Preview label whose Font is the working font; the font name and size written on OK are
        /// read from it.
        /// </summary>
        private System.Windows.Forms.Label fontViewLabel;
        private System.Windows.Forms.CheckBox fontBoldCheckBox;
        private System.Windows.Forms.CheckBox fontItalicCheckBox;
        private System.Windows.Forms.CheckBox fontUnderlineCheckBox;
        /// <summary>
        /// Its DialogResult is Cancel, so it closes the dialog without running UpdateLabelRenderer.
        /// </summary>
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        /// <summary>
        /// Holds one item per layer field, in field order, and miLayerField_Click relies on that
        /// order.
        /// </summary>
        private System.Windows.Forms.ContextMenu layerFieldsContextMenu;
        /// <summary>
        /// Set only in UpdateLabelRenderer, so it shows the range of the last renderer written.
        /// </summary>
        private System.Windows.Forms.Label labelScaleRangeLabel;
        /// <summary>
        /// True after a field is picked from the menu, until the layer changes. It tells
        /// UpdateLabelRenderer to create a renderer and tells RefreshLabelRenderer to keep the
        /// picked field name and show flag.
        /// </summary>
        private bool newRenderer = false;
        /// <summary>
        /// The layer being edited. When it is null, RefreshLabelRenderer disables the group box,
        /// the create button and OK.
        /// </summary>
        private TMLVectorLayerBase vectorLayer = null;
		
        /// <summary>
        /// No layer is loaded here; the controls reflect a layer only after VectorLayer is set.
        /// </summary>
        public TMLLabelRendererEditForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.vectorLayer = null;
            this.newRenderer = false;
        }

        /// <summary>
        /// Setting it rebuilds the field menu and then reloads the controls from the layer's
        /// renderer. Setting null empties the menu and disables editing, creation and OK.
        /// </summary>
        public TMLVectorLayerBase VectorLayer
        {
            get
            {
                return this.vectorLayer;
            }

            set
            {
                if (this.vectorLayer != value)
                {
                    this.vectorLayer = value;
                    // A different layer drops any pending new renderer. Assigning the same layer
                    // again does nothing.
                    this.newRenderer = false;

                    this.FillLayerFields();
                    this.RefreshLabelRenderer();
                }
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer's component container is disposed only when called through Dispose(),
			// not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// On OK in the font dialog, the chosen font becomes the preview font, and its name and
        /// style flags are copied into the button text and the three check boxes.
        /// </summary>
        private void ChangeFontSettings()
        {
            // Open the dialog on the current preview font, so Cancel leaves it unchanged.
            this.labelFontDialog.Font = this.fontViewLabel.Font;
            if (this.labelFontDialog.ShowDialog(this) == DialogResult.OK)
            {
                Font font = this.labelFontDialog.Font;
                this.fontChangeButton.Text = font.Name;
                this.fontBoldCheckBox.Checked = (font.Style & FontStyle.Bold) == FontStyle.Bold;
                this.fontItalicCheckBox.Checked = (font.Style & FontStyle.Italic) == FontStyle.Italic;
                this.fontUnderlineCheckBox.Checked = (font.Style & FontStyle.Underline) == FontStyle.Underline;
                this.fontViewLabel.Font = font;
            }
        }

        /// <summary>
        /// Records a field pick without touching the layer. For a field named NAME, the label shows
        /// NAME, Show label is checked, and editing and OK are enabled. Color, scale and font keep
        /// whatever the controls already show.
        /// </summary>
        private void CreateLabelRenderer(int fieldIndex)
        {
            string fieldName = this.vectorLayer.GetField(fieldIndex).FieldName;

            this.fieldNameLabel.Text = fieldName;
            // An empty field name turns labels off.
            this.showLabelCheckBox.Checked = fieldName.Length > 0;
            this.newRenderer = true;
            this.rendererGroupBox.Enabled = true;
            this.okButton.Enabled = true;
        }

        /// <summary>
        /// Rebuilds the context menu from the current layer's fields. With no layer, or a layer
        /// with zero fields, the menu is left empty.
        /// </summary>
        private void FillLayerFields()
        {
            // Clear the context menu items
            while (this.layerFieldsContextMenu.MenuItems.Count > 0)
            {
                // Unhook the handler before removing each item, so removed items no longer call
                // back into this form.
                this.layerFieldsContextMenu.MenuItems[0].Click -= new EventHandler(miLayerField_Click);
                this.layerFieldsContextMenu.MenuItems.RemoveAt(0);
            }

            if (this.vectorLayer != null)
            {
                MenuItem menuItem;
                // The count is read once, and GetField is then called for indexes 0 to count - 1.
                int fieldsCount = this.vectorLayer.GetFieldsCount();

                for (int i = 0; i < fieldsCount; i++)
                {
                    TMLField field = this.vectorLayer.GetField(i);
                    menuItem = new MenuItem(field.FieldName);
                    switch (field.FieldType)
                    {
                        case TMLFieldType.Character:
                        case TMLFieldType.String:
                            // Text fields (Character, String) are shown checked as a hint. Every
                            // field is still listed and can be picked.
                            menuItem.Checked = true;
                            break;
                    }
                    menuItem.Click += new EventHandler(miLayerField_Click);
                    this.layerFieldsContextMenu.MenuItems.Add(menuItem);
                }

            }
        }

        /// <summary>
        /// Copies the layer's existing renderer into the controls and sets which buttons are
        /// usable. With no renderer, the controls keep their previous values but are disabled.
        /// </summary>
        private void RefreshLabelRenderer()
        {
            bool enabled = false;

            if (this.vectorLayer != null)
            {
                TMLLabelRenderer labelRenderer = this.vectorLayer.GetLabelRenderer();

                if (labelRenderer != null)
                {
                    enabled = true;

                    // After a field is picked from the menu, the chosen field name and show flag
                    // must survive a refresh, so the existing renderer's values are not copied
                    // over them.
                    if (!this.newRenderer)
                    {
                        this.fieldNameLabel.Text = labelRenderer.FieldName;
                        this.showLabelCheckBox.Checked = labelRenderer.ShowLabel;
                    }
                    this.labelColorChangeButton.Color = labelRenderer.LabelColor;
                    // Setting Value outside the control's Minimum..Maximum throws.
                    this.referenceScaleNumericUpDown.Value = (decimal)labelRenderer.RefScale;

                    string labelFontName = labelRenderer.FontName;
                    // With no font name, the preview keeps its current font and the button shows
                    // "...".
                    if (labelFontName.Length > 0)
                    {
                        this.fontChangeButton.Text = labelFontName;
                        // The preview takes the font supplied by the renderer, so its size also
                        // comes from the renderer.
                        Font labelFont = labelRenderer.GetFont();
                        this.fontViewLabel.Font = labelFont;
                    }
                    else
                    {
                        this.fontChangeButton.Text = "...";
                    }

                    // The style boxes are set while unfocused, so fontStyleCheckBox_CheckedChanged
                    // leaves the font just loaded unchanged.
                    this.fontBoldCheckBox.Checked = labelRenderer.FontBold;
                    this.fontItalicCheckBox.Checked = labelRenderer.FontItalic;
                    this.fontUnderlineCheckBox.Checked = labelRenderer.FontUnderline;
                }
            }

            // Editing and OK are enabled only when the layer exists and already has a renderer;
            // CreateLabelRenderer enables them for a new one. Creating a renderer needs only the layer.
            this.rendererGroupBox.Enabled = enabled;
            this.createNewRendererButton.Enabled = this.vectorLayer != null;
            this.okButton.Enabled = enabled;
        }

        /// <summary>
        /// Writes the form's settings into the renderer and returns true. On false a message has
        /// been shown, and the caller keeps the dialog open.
        /// </summary>
        private bool UpdateLabelRenderer()
        {
            try
            {
                TMLLabelRenderer labelRenderer;
                if (this.newRenderer)
                {
                    // The renderer is created on the layer only now, at OK, from the picked field
                    // name.
                    labelRenderer = this.vectorLayer.CreateLabelRenderer(this.fieldNameLabel.Text);
                    // A new renderer gets the scale range 1 to 1,000,000,000, which matches the
                    // reference scale control's Maximum.
                    labelRenderer.SetMinMaxScale(1, 1000000000);
                }
                else
                {
                    // An existing renderer is edited in place, and a null result from either
                    // branch is caught just below.
                    labelRenderer = this.vectorLayer.GetLabelRenderer();
                }
                if (labelRenderer == null)
                {
                    MessageBoxUtils.ShowWarningMessage(this, "There is no label renderer!");
                    return false;
                }

                // From here each control's value is written straight into the renderer.
                labelRenderer.ShowLabel = this.showLabelCheckBox.Checked;
                labelRenderer.LabelColor = this.labelColorChangeButton.Color;
                labelRenderer.RefScale = (double)this.referenceScaleNumericUpDown.Value;
                // Shows the renderer's actual range, e.g. "[1...1000000000]" for a new one.
                this.labelScaleRangeLabel.Text = String.Format("[{0}...{1}]", labelRenderer.MinScale, labelRenderer.MaxScale);

                // Name and size come from the preview font, but the style flags are taken from the
                // check boxes below, not from labelFont.Style.
                Font labelFont = this.fontViewLabel.Font;
                labelRenderer.FontName = labelFont.Name;
                // The size is truncated, so 10.5 pt is stored as 10.
                labelRenderer.FontSize = (int)labelFont.Size;
                labelRenderer.FontBold = this.fontBoldCheckBox.Checked;
                labelRenderer.FontItalic = this.fontItalicCheckBox.Checked;
                labelRenderer.FontUnderline = this.fontUnderlineCheckBox.Checked;
                
                return true;
            }
            catch (Exception ex)
            {
                // Any exception raised while creating or writing the renderer is shown, and false
                // keeps the dialog open.
                MessageBoxUtils.ShowErrorMessage(this, ex.Message);
                return false;
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TMLLabelRendererEditForm));
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.okButton = new System.Windows.Forms.Button();
            this.createNewRendererButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.rendererGroupBox = new System.Windows.Forms.GroupBox();
            this.labelScaleRangeLabel = new System.Windows.Forms.Label();
            this.fontViewLabel = new System.Windows.Forms.Label();
            this.fontUnderlineCheckBox = new System.Windows.Forms.CheckBox();
            this.fontItalicCheckBox = new System.Windows.Forms.CheckBox();
            this.fontBoldCheckBox = new System.Windows.Forms.CheckBox();
            this.fontChangeButton = new System.Windows.Forms.Button();
            this.fontNameLabel = new System.Windows.Forms.Label();
            this.referenceScaleNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.referenceScaleLabel = new System.Windows.Forms.Label();
            this.showLabelCheckBox = new System.Windows.Forms.CheckBox();
            this.labelColorLabel = new System.Windows.Forms.Label();
            this.labelColorChangeButton = new TalvaVo.TML.Windows.Forms.ColorChangeButton();
            this.fieldNameLabel = new System.Windows.Forms.Label();
            this.fieldNameLabelLabel = new System.Windows.Forms.Label();
            this.labelFontDialog = new System.Windows.Forms.FontDialog();
            this.layerFieldsContextMenu = new System.Windows.Forms.ContextMenu();
            this.buttonsPanel.SuspendLayout();
            this.rendererGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.referenceScaleNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.AccessibleDescription = null;
            this.buttonsPanel.AccessibleName = null;
            resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
            this.buttonsPanel.BackgroundImage = null;
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Controls.Add(this.createNewRendererButton);
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Font = null;
            this.buttonsPanel.Name = "buttonsPanel";
            // 
            // okButton
            // 
            this.okButton.AccessibleDescription = null;
            this.okButton.AccessibleName = null;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.BackgroundImage = null;
            this.okButton.Font = null;
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // createNewRendererButton
            // 
            this.createNewRendererButton.AccessibleDescription = null;
            this.createNewRendererButton.AccessibleName = null;
            resources.ApplyResources(this.createNewRendererButton, "createNewRendererButton");
            this.createNewRendererButton.BackgroundImage = null;
            this.createNewRendererButton.Font = null;
            this.createNewRendererButton.Name = "createNewRendererButton";
            this.createNewRendererButton.Click += new System.EventHandler(this.createNewRendererButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleDescription = null;
            this.cancelButton.AccessibleName = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackgroundImage = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = null;
            this.cancelButton.Name = "cancelButton";
            // 
            // rendererGroupBox
            // 
            this.rendererGroupBox.AccessibleDescription = null;
            this.rendererGroupBox.AccessibleName = null;
            resources.ApplyResources(this.rendererGroupBox, "rendererGroupBox");
            this.rendererGroupBox.BackgroundImage = null;
            this.rendererGroupBox.Controls.Add(this.labelScaleRangeLabel);
            this.rendererGroupBox.Controls.Add(this.fontViewLabel);
            this.rendererGroupBox.Controls.Add(this.fontUnderlineCheckBox);
            this.rendererGroupBox.Controls.Add(this.fontItalicCheckBox);
            this.rendererGroupBox.Controls.Add(this.fontBoldCheckBox);
            this.rendererGroupBox.Controls.Add(this.fontChangeButton);
            this.rendererGroupBox.Controls.Add(this.fontNameLabel);
            this.rendererGroupBox.Controls.Add(this.referenceScaleNumericUpDown);
            this.rendererGroupBox.Controls.Add(this.referenceScaleLabel);
            this.rendererGroupBox.Controls.Add(this.showLabelCheckBox);
            this.rendererGroupBox.Controls.Add(this.labelColorLabel);
            this.rendererGroupBox.Controls.Add(this.labelColorChangeButton);
            this.rendererGroupBox.Controls.Add(this.fieldNameLabel);
            this.rendererGroupBox.Controls.Add(this.fieldNameLabelLabel);
            this.rendererGroupBox.Font = null;
            this.rendererGroupBox.Name = "rendererGroupBox";
            this.rendererGroupBox.TabStop = false;
            // 
            // labelScaleRangeLabel
            // 
            this.labelScaleRangeLabel.AccessibleDescription = null;
            this.labelScaleRangeLabel.AccessibleName = null;
            resources.ApplyResources(this.labelScaleRangeLabel, "labelScaleRangeLabel");
            this.labelScaleRangeLabel.Font = null;
            this.labelScaleRangeLabel.Name = "labelScaleRangeLabel";
            // 
            // fontViewLabel
            // 
            this.fontViewLabel.AccessibleDescription = null;
            this.fontViewLabel.AccessibleName = null;
            resources.ApplyResources(this.fontViewLabel, "fontViewLabel");
            this.fontViewLabel.BackColor = System.Drawing.SystemColors.Window;
            this.fontViewLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.fontViewLabel.Name = "fontViewLabel";
            // 
            // fontUnderlineCheckBox
            // 
            this.fontUnderlineCheckBox.AccessibleDescription = null;
            this.fontUnderlineCheckBox.AccessibleName = null;
            resources.ApplyResources(this.fontUnderlineCheckBox, "fontUnderlineCheckBox");
            this.fontUnderlineCheckBox.BackgroundImage = null;
            this.fontUnderlineCheckBox.Name = "fontUnderlineCheckBox";
            this.fontUnderlineCheckBox.CheckedChanged += new System.EventHandler(this.fontStyleCheckBox_CheckedChanged);
            // 
            // fontItalicCheckBox
            // 
            this.fontItalicCheckBox.AccessibleDescription = null;
            this.fontItalicCheckBox.AccessibleName = null;
            resources.ApplyResources(this.fontItalicCheckBox, "fontItalicCheckBox");
            this.fontItalicCheckBox.BackgroundImage = null;
            this.fontItalicCheckBox.Name = "fontItalicCheckBox";
            this.fontItalicCheckBox.CheckedChanged += new System.EventHandler(this.fontStyleCheckBox_CheckedChanged);
            // 
            // fontBoldCheckBox
            // 
            this.fontBoldCheckBox.AccessibleDescription = null;
            this.fontBoldCheckBox.AccessibleName = null;
            resources.ApplyResources(this.fontBoldCheckBox, "fontBoldCheckBox");
            this.fontBoldCheckBox.BackgroundImage = null;
            this.fontBoldCheckBox.Name = "fontBoldCheckBox";
            this.fontBoldCheckBox.CheckedChanged += new System.EventHandler(this.fontStyleCheckBox_CheckedChanged);
            // 
            // fontChangeButton
            // 
            this.fontChangeButton.AccessibleDescription = null;
            this.fontChangeButton.AccessibleName = null;
            resources.ApplyResources(this.fontChangeButton, "fontChangeButton");
            this.fontChangeButton.BackgroundImage = null;
            this.fontChangeButton.Name = "fontChangeButton";
            this.fontChangeButton.Click += new System.EventHandler(this.fontChangeButton_Click);
            // 
            // fontNameLabel
            // 
            this.fontNameLabel.AccessibleDescription = null;
            this.fontNameLabel.AccessibleName = null;
            resources.ApplyResources(this.fontNameLabel, "fontNameLabel");
            this.fontNameLabel.Font = null;
            this.fontNameLabel.Name = "fontNameLabel";
            // 
            // referenceScaleNumericUpDown
            // 
            this.referenceScaleNumericUpDown.AccessibleDescription = null;
            this.referenceScaleNumericUpDown.AccessibleName = null;
            resources.ApplyResources(this.referenceScaleNumericUpDown, "referenceScaleNumericUpDown");
            this.referenceScaleNumericUpDown.Font = null;
            this.referenceScaleNumericUpDown.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.referenceScaleNumericUpDown.Name = "referenceScaleNumericUpDown";
            // 
            // referenceScaleLabel
            // 
            this.referenceScaleLabel.AccessibleDescription = null;
            this.referenceScaleLabel.AccessibleName = null;
            resources.ApplyResources(this.referenceScaleLabel, "referenceScaleLabel");
            this.referenceScaleLabel.Font = null;
            this.referenceScaleLabel.Name = "referenceScaleLabel";
            // 
            // showLabelCheckBox
            // 
            this.showLabelCheckBox.AccessibleDescription = null;
            this.showLabelCheckBox.AccessibleName = null;
            resources.ApplyResources(this.showLabelCheckBox, "showLabelCheckBox");
            this.showLabelCheckBox.BackgroundImage = null;
            this.showLabelCheckBox.Font = null;
            this.showLabelCheckBox.Name = "showLabelCheckBox";
            // 
            // labelColorLabel
            // 
            this.labelColorLabel.AccessibleDescription = null;
            this.labelColorLabel.AccessibleName = null;
            resources.ApplyResources(this.labelColorLabel, "labelColorLabel");
            this.labelColorLabel.Font = null;
            this.labelColorLabel.Name = "labelColorLabel";
            // 
            // labelColorChangeButton
            // 
            this.labelColorChangeButton.AccessibleDescription = null;
            this.labelColorChangeButton.AccessibleName = null;
            resources.ApplyResources(this.labelColorChangeButton, "labelColorChangeButton");
            this.labelColorChangeButton.BackgroundImage = null;
            this.labelColorChangeButton.Color = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.labelColorChangeButton.Font = null;
            this.labelColorChangeButton.Name = "labelColorChangeButton";
            // 
            // fieldNameLabel
            // 
            this.fieldNameLabel.AccessibleDescription = null;
            this.fieldNameLabel.AccessibleName = null;
            resources.ApplyResources(this.fieldNameLabel, "fieldNameLabel");
            this.fieldNameLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.fieldNameLabel.Name = "fieldNameLabel";
            // 
            // fieldNameLabelLabel
            // 
            this.fieldNameLabelLabel.AccessibleDescription = null;
            this.fieldNameLabelLabel.AccessibleName = null;
            resources.ApplyResources(this.fieldNameLabelLabel, "fieldNameLabelLabel");
            this.fieldNameLabelLabel.Font = null;
            this.fieldNameLabelLabel.Name = "fieldNameLabelLabel";
            // 
            // labelFontDialog
            // 
            this.labelFontDialog.AllowScriptChange = false;
            this.labelFontDialog.AllowSimulations = false;
            this.labelFontDialog.AllowVerticalFonts = false;
            this.labelFontDialog.FontMustExist = true;
            // 
            // layerFieldsContextMenu
            // 
            resources.ApplyResources(this.layerFieldsContextMenu, "layerFieldsContextMenu");
            // 
            // TMLLabelRendererEditForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.rendererGroupBox);
            this.Controls.Add(this.buttonsPanel);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TMLLabelRendererEditForm";
            this.ShowInTaskbar = false;
            this.buttonsPanel.ResumeLayout(false);
            this.rendererGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.referenceScaleNumericUpDown)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Setting DialogResult closes the modal dialog, so it is set only after the renderer has
        /// been written.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (this.UpdateLabelRenderer())
                this.DialogResult = DialogResult.OK;
        }

        private void fontChangeButton_Click(object sender, EventArgs e)
        {
            this.ChangeFontSettings();
        }

        /// <summary>
        /// Shared by the Bold, Italic and Underline boxes. The new Font keeps the preview's family
        /// and size and takes all three flags at once: with Bold and Underline checked, the style
        /// is Bold | Underline.
        /// </summary>
        private void fontStyleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox obj = sender as CheckBox;
            // Only a click by the user rebuilds the preview font. Checked changes made in code
            // (font dialog, refresh) arrive while the box is unfocused, so they never overwrite
            // the font already chosen there.
            if (obj.Focused)
            {
                FontStyle style = FontStyle.Regular;
                if (this.fontBoldCheckBox.Checked) style |= FontStyle.Bold;
                if (this.fontItalicCheckBox.Checked) style |= FontStyle.Italic;
                if (this.fontUnderlineCheckBox.Checked) style |= FontStyle.Underline;
                Font newFont = new Font(fontViewLabel.Font, style);
                this.fontViewLabel.Font = newFont;
            }
        }

        private void miLayerField_Click(object sender, EventArgs e)
        {
            MenuItem obj = sender as MenuItem;
            // The menu holds only field items, added in field order, so the item index is the
            // field index.
            this.CreateLabelRenderer(obj.Index);
        }

        private void createNewRendererButton_Click(object sender, EventArgs e)
        {
            // Opens the field menu at the button's top-left corner.
            this.layerFieldsContextMenu.Show(sender as Button, new Point(0, 0));
        }
    }
}
