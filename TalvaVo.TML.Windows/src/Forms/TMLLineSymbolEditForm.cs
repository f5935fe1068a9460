/*
 * A modal dialog that edits a TMLLineSymbol in place. Assigning LineSymbol copies the symbol's
 * values into the controls, and OK copies them back. The point and fill sections appear only when
 * the same object is also a TMLPointSymbol or a TMLPolygonSymbol. The OK handler closes the dialog
 * with OK only if the write-back succeeds. Cancel closes the dialog through the button's
 * DialogResult without touching the symbol. The client height is recomputed after each refresh and
 * on load so the form ends at the line group plus the button strip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaVo.TML.Windows.Forms
{
    /// <summary>
    /// Provides a form for editing a line symbol.
    /// </summary>
    internal class TMLLineSymbolEditForm : Form
    {
        #region Fields

        private Panel mainPanel;
        private GroupBox pointGroupBox;
        private ComboBox pointStyleComboBox;
        private NumericUpDown pointSizeNumericUpDown;
        private Label pointStyleLabel;
        private Label pointSizeLabel;
        private GroupBox fillGroupBox;
        private ColorChangeButton lineColorChangeButton;
        private ColorChangeButton fillColorChangeButton;
        private ComboBox fillStyleComboBox;
        private Label fillColorLabel;
        private Label fillStyleLabel;
        private Panel buttonsPanel;
        private Button okButton;
        private Button cancelButton;
        /// <summary>
        /// The edited object itself, not a copy, so UpdateLineSymbol changes the caller's instance
        /// directly; null disables the line group and the OK button.
        /// </summary>
        private TMLLineSymbol lineSymbol;
        private GroupBox lineGroupBox;
        private ComboBox lineStyleComboBox;
        private Label lineStyleLabel;
        private Label lineColorLabel;
        private NumericUpDown lineWidthNumericUpDown;
        private Label lineWidthLabel;
        private Container components;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of <c>TMLLineSymbolEditForm</c>.
        /// </summary>
        public TMLLineSymbolEditForm()
        {
            InitializeComponent();
            // The controls must exist before the refresh, and refreshing with null leaves the
            // dialog disabled until a symbol is assigned.
            lineSymbol = null;
            RefreshLineSymbol();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the line symbol to be edited by the form.
        /// </summary>
        public TMLLineSymbol LineSymbol
        {
            get
            {
                return lineSymbol;
            }

            set
            {
                lineSymbol = value;
                // Every assignment, including null, re-reads all control values and re-applies
                // group visibility and form height.
                RefreshLineSymbol();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the unmanaged resources used by the <c>Form</c> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so it stays null here unless other
                // code sets it.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the <c>Load</c> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // Runs again after base.OnLoad so the height reflects the final layout once the form
            // is shown, not only the height computed while the form was hidden.
            Size s = ClientSize;
            s.Height = lineGroupBox.Bottom + buttonsPanel.Height;
            this.ClientSize = s;
        }

        /// <summary>
        /// Pushes symbol values into the controls; a style not matched by a case falls to the
        /// default label and selects index 0, so the combo boxes always have a selection while a
        /// symbol is set.
        /// </summary>
        private void RefreshLineSymbol()
        {
            if (lineSymbol != null)
            {
                // A symbol can match both casts, in which case both the point and fill groups are
                // shown.
                TMLPointSymbol pointSymbol = lineSymbol as TMLPointSymbol;
                if (pointSymbol != null)
                {
                    // NumericUpDown.Value throws ArgumentOutOfRangeException outside
                    // Minimum..Maximum, and Minimum is 1, so a point size of 0 would throw here.
                    pointSizeNumericUpDown.Value = pointSymbol.PointSize;
                    switch (pointSymbol.PointStyle)
                    {
                        default:
                        case TMLSymbolPointStyle.Round:
                            pointStyleComboBox.SelectedIndex = 0;
                            break;
                        case TMLSymbolPointStyle.Rectangle:
                            pointStyleComboBox.SelectedIndex = 1;
                            break;
                        case TMLSymbolPointStyle.Slash:
                            pointStyleComboBox.SelectedIndex = 2;
                            break;
                    }
                }
                // Hidden rather than disabled, so a plain line symbol shows only the sections that
                // apply to it.
                pointGroupBox.Visible = (pointSymbol != null);

                TMLPolygonSymbol polygonSymbol = lineSymbol as TMLPolygonSymbol;
                if (polygonSymbol != null)
                {
                    fillColorChangeButton.Color = polygonSymbol.FillColor;
                    switch (polygonSymbol.FillStyle)
                    {
                        default:
                        case TMLSymbolFillStyle.Solid:
                            fillStyleComboBox.SelectedIndex = 0;
                            break;
                        case TMLSymbolFillStyle.PatternDiagonal:
                            fillStyleComboBox.SelectedIndex = 1;
                            break;
                    }
                }
                fillGroupBox.Visible = (polygonSymbol != null);

                lineColorChangeButton.Color = lineSymbol.LineColor;
                // The same range rule applies: a line width below 1 throws when assigned here.
                lineWidthNumericUpDown.Value = lineSymbol.LineWidth;
                switch (lineSymbol.LineStyle)
                {
                    default:
                    case TMLSymbolLineStyle.Solid:
                        lineStyleComboBox.SelectedIndex = 0;
                        break;
                    case TMLSymbolLineStyle.Dot:
                        lineStyleComboBox.SelectedIndex = 1;
                        break;
                    case TMLSymbolLineStyle.Dash:
                        lineStyleComboBox.SelectedIndex = 2;
                        break;
                }
            }
            // When lineSymbol is null, the controls keep whatever values they last showed but
            // cannot be edited or confirmed.
            lineGroupBox.Enabled = (lineSymbol != null);
            okButton.Enabled = (lineSymbol != null);
            Size s = ClientSize;
            // The line group's Bottom serves as the content height, so the form shrinks or grows
            // with wherever that group lands after the point and fill groups change visibility.
            s.Height = lineGroupBox.Bottom + buttonsPanel.Height;
            this.ClientSize = s;
        }

        /// <summary>
        /// Copies control values back onto the symbol and returns true on success; the decimal
        /// values are truncated to int, and a combo index matching no case (for example -1) leaves
        /// that style unchanged.
        /// </summary>
        private bool UpdateLineSymbol()
        {
            // Unreachable through the OK button, which is disabled while lineSymbol is null, but
            // it still guards direct calls.
            if (lineSymbol == null)
            {
                MessageBoxUtils.ShowWarningMessage(this, "There is no symbol to be updated!");
                return false;
            }

            // Property setters run one after another, so if one throws, the values already
            // assigned stay on the symbol and the exception message is shown instead.
            try
            {
                TMLPointSymbol pointSymbol = lineSymbol as TMLPointSymbol;
                if (pointSymbol != null)
                {
                    pointSymbol.PointSize = (int)pointSizeNumericUpDown.Value;
                    switch (pointStyleComboBox.SelectedIndex)
                    {
                        case 0:
                            pointSymbol.PointStyle = TMLSymbolPointStyle.Round;
                            break;
                        case 1:
                            pointSymbol.PointStyle = TMLSymbolPointStyle.Rectangle;
                            break;
                        case 2:
                            pointSymbol.PointStyle = TMLSymbolPointStyle.Slash;
                            break;
                    }
                }

                TMLPolygonSymbol polygonSymbol = lineSymbol as TMLPolygonSymbol;
                if (polygonSymbol != null)
                {
                    polygonSymbol.FillColor = fillColorChangeButton.Color;
                    switch (fillStyleComboBox.SelectedIndex)
                    {
                        case 0:
                            polygonSymbol.FillStyle = TMLSymbolFillStyle.Solid;
                            break;
                        case 1:
                            polygonSymbol.FillStyle = TMLSymbolFillStyle.PatternDiagonal;
                            break;
                    }
                }

                lineSymbol.LineColor = lineColorChangeButton.Color;
                lineSymbol.LineWidth = (int)lineWidthNumericUpDown.Value;
                switch (lineStyleComboBox.SelectedIndex)
                {
                    case 0:
                        lineSymbol.LineStyle = TMLSymbolLineStyle.Solid;
                        break;
                    case 1:
                        lineSymbol.LineStyle = TMLSymbolLineStyle.Dot;
                        break;
                    case 2:
                        lineSymbol.LineStyle = TMLSymbolLineStyle.Dash;
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBoxUtils.ShowErrorMessage(this, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// This method is required by Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TMLLineSymbolEditForm));
            this.mainPanel = new System.Windows.Forms.Panel();
            this.lineGroupBox = new System.Windows.Forms.GroupBox();
            this.lineColorChangeButton = new TalvaVo.TML.Windows.Forms.ColorChangeButton();
            this.lineWidthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.lineWidthLabel = new System.Windows.Forms.Label();
            this.lineStyleComboBox = new System.Windows.Forms.ComboBox();
            this.lineStyleLabel = new System.Windows.Forms.Label();
            this.lineColorLabel = new System.Windows.Forms.Label();
            this.fillGroupBox = new System.Windows.Forms.GroupBox();
            this.fillStyleComboBox = new System.Windows.Forms.ComboBox();
            this.fillStyleLabel = new System.Windows.Forms.Label();
            this.fillColorChangeButton = new TalvaVo.TML.Windows.Forms.ColorChangeButton();
            this.fillColorLabel = new System.Windows.Forms.Label();
            this.pointGroupBox = new System.Windows.Forms.GroupBox();
            this.pointStyleComboBox = new System.Windows.Forms.ComboBox();
            this.pointSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.pointStyleLabel = new System.Windows.Forms.Label();
            this.pointSizeLabel = new System.Windows.Forms.Label();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.mainPanel.SuspendLayout();
            this.lineGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lineWidthNumericUpDown)).BeginInit();
            this.fillGroupBox.SuspendLayout();
            this.pointGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pointSizeNumericUpDown)).BeginInit();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.AccessibleDescription = null;
            this.mainPanel.AccessibleName = null;
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.BackgroundImage = null;
            this.mainPanel.Controls.Add(this.lineGroupBox);
            this.mainPanel.Controls.Add(this.fillGroupBox);
            this.mainPanel.Controls.Add(this.pointGroupBox);
            this.mainPanel.Font = null;
            this.mainPanel.Name = "mainPanel";
            // 
            // lineGroupBox
            // 
            this.lineGroupBox.AccessibleDescription = null;
            this.lineGroupBox.AccessibleName = null;
            resources.ApplyResources(this.lineGroupBox, "lineGroupBox");
            this.lineGroupBox.BackgroundImage = null;
            this.lineGroupBox.Controls.Add(this.lineColorChangeButton);
            this.lineGroupBox.Controls.Add(this.lineWidthNumericUpDown);
            this.lineGroupBox.Controls.Add(this.lineWidthLabel);
            this.lineGroupBox.Controls.Add(this.lineStyleComboBox);
            this.lineGroupBox.Controls.Add(this.lineStyleLabel);
            this.lineGroupBox.Controls.Add(this.lineColorLabel);
            this.lineGroupBox.Font = null;
            this.lineGroupBox.Name = "lineGroupBox";
            this.lineGroupBox.TabStop = false;
            // 
            // lineColorChangeButton
            // 
            this.lineColorChangeButton.AccessibleDescription = null;
            this.lineColorChangeButton.AccessibleName = null;
            resources.ApplyResources(this.lineColorChangeButton, "lineColorChangeButton");
            this.lineColorChangeButton.BackgroundImage = null;
            this.lineColorChangeButton.Color = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.lineColorChangeButton.Font = null;
            this.lineColorChangeButton.Name = "lineColorChangeButton";
            // 
            // lineWidthNumericUpDown
            // 
            this.lineWidthNumericUpDown.AccessibleDescription = null;
            this.lineWidthNumericUpDown.AccessibleName = null;
            resources.ApplyResources(this.lineWidthNumericUpDown, "lineWidthNumericUpDown");
            this.lineWidthNumericUpDown.Font = null;
            this.lineWidthNumericUpDown.Minimum = new decimal(new int[] {
                                                                            1,
                                                                            0,
                                                                            0,
                                                                            0});
            this.lineWidthNumericUpDown.Name = "lineWidthNumericUpDown";
            this.lineWidthNumericUpDown.Value = new decimal(new int[] {
                                                                          1,
                                                                          0,
                                                                          0,
                                                                          0});
            // 
            // lineWidthLabel
            // 
            this.lineWidthLabel.AccessibleDescription = null;
            this.lineWidthLabel.AccessibleName = null;
            resources.ApplyResources(this.lineWidthLabel, "lineWidthLabel");
            this.lineWidthLabel.Font = null;
            this.lineWidthLabel.Name = "lineWidthLabel";
            // 
            // lineStyleComboBox
            // 
            this.lineStyleComboBox.AccessibleDescription = null;
            this.lineStyleComboBox.AccessibleName = null;
            resources.ApplyResources(this.lineStyleComboBox, "lineStyleComboBox");
            this.lineStyleComboBox.BackgroundImage = null;
            this.lineStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lineStyleComboBox.Font = null;
            this.lineStyleComboBox.Items.AddRange(new object[] {
                                                                   resources.GetString("lineStyleComboBox.Items"),
                                                                   resources.GetString("lineStyleComboBox.Items1"),
                                                                   resources.GetString("lineStyleComboBox.Items2")});
            this.lineStyleComboBox.Name = "lineStyleComboBox";
            // 
            // lineStyleLabel
            // 
            this.lineStyleLabel.AccessibleDescription = null;
            this.lineStyleLabel.AccessibleName = null;
            resources.ApplyResources(this.lineStyleLabel, "lineStyleLabel");
            this.lineStyleLabel.Font = null;
            this.lineStyleLabel.Name = "lineStyleLabel";
            // 
            // lineColorLabel
            // 
            this.lineColorLabel.AccessibleDescription = null;
            this.lineColorLabel.AccessibleName = null;
            resources.ApplyResources(this.lineColorLabel, "lineColorLabel");
            this.lineColorLabel.Font = null;
            this.lineColorLabel.Name = "lineColorLabel";
            // 
            // fillGroupBox
            // 
            this.fillGroupBox.AccessibleDescription = null;
            this.fillGroupBox.AccessibleName = null;
            resources.ApplyResources(this.fillGroupBox, "fillGroupBox");
            this.fillGroupBox.BackgroundImage = null;
            this.fillGroupBox.Controls.Add(this.fillStyleComboBox);
            this.fillGroupBox.Controls.Add(this.fillStyleLabel);
            this.fillGroupBox.Controls.Add(this.fillColorChangeButton);
            this.fillGroupBox.Controls.Add(this.fillColorLabel);
            this.fillGroupBox.Font = null;
            this.fillGroupBox.Name = "fillGroupBox";
            this.fillGroupBox.TabStop = false;
            // 
            // fillStyleComboBox
            // 
            this.fillStyleComboBox.AccessibleDescription = null;
            this.fillStyleComboBox.AccessibleName = null;
            resources.ApplyResources(this.fillStyleComboBox, "fillStyleComboBox");
            this.fillStyleComboBox.BackgroundImage = null;
            this.fillStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fillStyleComboBox.Font = null;
            this.fillStyleComboBox.Items.AddRange(new object[] {
                                                                   resources.GetString("fillStyleComboBox.Items"),
                                                                   resources.GetString("fillStyleComboBox.Items1")});
            this.fillStyleComboBox.Name = "fillStyleComboBox";
            // 
            // fillStyleLabel
            // 
            this.fillStyleLabel.AccessibleDescription = null;
            this.fillStyleLabel.AccessibleName = null;
            resources.ApplyResources(this.fillStyleLabel, "fillStyleLabel");
            this.fillStyleLabel.Font = null;
            this.fillStyleLabel.Name = "fillStyleLabel";
            // 
            // fillColorChangeButton
            // 
            this.fillColorChangeButton.AccessibleDescription = null;
            this.fillColorChangeButton.AccessibleName = null;
            resources.ApplyResources(this.fillColorChangeButton, "fillColorChangeButton");
            this.fillColorChangeButton.BackgroundImage = null;
            this.fillColorChangeButton.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.fillColorChangeButton.Font = null;
            this.fillColorChangeButton.Name = "fillColorChangeButton";
            // 
            // fillColorLabel
            // 
            this.fillColorLabel.AccessibleDescription = null;
            this.fillColorLabel.AccessibleName = null;
            resources.ApplyResources(this.fillColorLabel, "fillColorLabel");
            this.fillColorLabel.Font = null;
            this.fillColorLabel.Name = "fillColorLabel";
            // 
            // pointGroupBox
            // 
            this.pointGroupBox.AccessibleDescription = null;
            this.pointGroupBox.AccessibleName = null;
            resources.ApplyResources(this.pointGroupBox, "pointGroupBox");
            this.pointGroupBox.BackgroundImage = null;
            this.pointGroupBox.Controls.Add(this.pointStyleComboBox);
            this.pointGroupBox.Controls.Add(this.pointSizeNumericUpDown);
            this.pointGroupBox.Controls.Add(this.pointStyleLabel);
            this.pointGroupBox.Controls.Add(this.pointSizeLabel);
            this.pointGroupBox.Font = null;
            this.pointGroupBox.Name = "pointGroupBox";
            this.pointGroupBox.TabStop = false;
            // 
            // pointStyleComboBox
            // 
            this.pointStyleComboBox.AccessibleDescription = null;
            this.pointStyleComboBox.AccessibleName = null;
            resources.ApplyResources(this.pointStyleComboBox, "pointStyleComboBox");
            this.pointStyleComboBox.BackgroundImage = null;
            this.pointStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pointStyleComboBox.Font = null;
            this.pointStyleComboBox.Items.AddRange(new object[] {
                                                                    resources.GetString("pointStyleComboBox.Items"),
                                                                    resources.GetString("pointStyleComboBox.Items1"),
                                                                    resources.GetString("pointStyleComboBox.Items2")});
            this.pointStyleComboBox.Name = "pointStyleComboBox";
            // 
            // pointSizeNumericUpDown
            // 
            this.pointSizeNumericUpDown.AccessibleDescription = null;
            this.pointSizeNumericUpDown.AccessibleName = null;
            resources.ApplyResources(this.pointSizeNumericUpDown, "pointSizeNumericUpDown");
            this.pointSizeNumericUpDown.Font = null;
            this.pointSizeNumericUpDown.Minimum = new decimal(new int[] {
                                                                            1,
                                                                            0,
                                                                            0,
                                                                            0});
            this.pointSizeNumericUpDown.Name = "pointSizeNumericUpDown";
            this.pointSizeNumericUpDown.Value = new decimal(new int[] {
                                                                          1,
                                                                          0,
                                                                          0,
                                                                          0});
            // 
            // pointStyleLabel
            // 
            this.pointStyleLabel.AccessibleDescription = null;
            this.pointStyleLabel.AccessibleName = null;
            resources.ApplyResources(this.pointStyleLabel, "pointStyleLabel");
            this.pointStyleLabel.Font = null;
            this.pointStyleLabel.Name = "pointStyleLabel";
            // 
            // pointSizeLabel
            // 
            this.pointSizeLabel.AccessibleDescription = null;
            this.pointSizeLabel.AccessibleName = null;
            resources.ApplyResources(this.pointSizeLabel, "pointSizeLabel");
            this.pointSizeLabel.Font = null;
            this.pointSizeLabel.Name = "pointSizeLabel";
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.AccessibleDescription = null;
            this.buttonsPanel.AccessibleName = null;
            resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
            this.buttonsPanel.BackgroundImage = null;
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.okButton);
            this.buttonsPanel.Font = null;
            this.buttonsPanel.Name = "buttonsPanel";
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
            // TMLLineSymbolEditForm
            // 
            this.AcceptButton = this.okButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.buttonsPanel);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TMLLineSymbolEditForm";
            this.ShowInTaskbar = false;
            this.mainPanel.ResumeLayout(false);
            this.lineGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lineWidthNumericUpDown)).EndInit();
            this.fillGroupBox.ResumeLayout(false);
            this.pointGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pointSizeNumericUpDown)).EndInit();
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// okButton has no DialogResult of its own, so the dialog stays open whenever
        /// UpdateLineSymbol returns false.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            if (UpdateLineSymbol())
            {
                // Setting DialogResult on a modal form closes it and returns OK to the ShowDialog
                // caller.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        #endregion
    }
}
