/*
 * A modal dialog that edits an existing TMLFontSymbol in place. The caller assigns FontSymbol,
 * which copies the symbol's values into the controls and enables editing and the OK button only
 * when a symbol is present. OK writes the control values back into that same object and closes
 * with DialogResult.OK only if every assignment succeeds; Cancel closes without writing anything.
 * The angle track bar and up-down mirror each other, and the character list is drawn in the
 * selected font face.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace TalvaVo.TML.Windows.Forms
{
    /// <summary>
    /// Formularz do edycji tylko symboli czcionki.
    /// </summary>
    internal class TMLFontSymbolEditForm : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// The character list holds every char from CHAR_MIN_INDEX to CHAR_MAX_INDEX inclusive,
        /// codes 33 to 255, which gives 223 entries.
        /// </summary>
        private const char CHAR_MAX_INDEX = 'ÿ';
        private const char CHAR_MIN_INDEX = '!';

        // Domyślny rozmiar czcionki przy wyświetlaniu znaków.
        private const float FONT_SIZE_DEF = 16f;

        // --- Kontrolki formularza.

        private Panel mainPanel;
        private Panel buttonsPanel;

        private Button cancelButton;
        private Button okButton;

        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.GroupBox fontGroupBox;
        private System.Windows.Forms.ComboBox fontNameComboBox;
        private System.Windows.Forms.Label fontNameLabel;
        private System.Windows.Forms.NumericUpDown fontSizeNumericUpDown;
        private System.Windows.Forms.Label fontSizeLabel;
        private System.Windows.Forms.Label fontStyleLabel;
        private System.Windows.Forms.CheckBox fontBoldCheckBox;
        private System.Windows.Forms.CheckBox fontItalicCheckBox;
        private System.Windows.Forms.CheckBox fontUnderlineCheckBox;
        private System.Windows.Forms.Label fontIndexLabel;
        private System.Windows.Forms.ComboBox fontIndexComboBox;
        private System.Windows.Forms.Label fontColorLabel;
        private ColorChangeButton fontColorChangeButton;
        private System.Windows.Forms.Label fontAngleLabel;
        private System.Windows.Forms.NumericUpDown fontAngleNumericUpDown;
        private System.Windows.Forms.TrackBar fontAngleTrackBar;
        private FontDialog fontDialog1;

        // --- Właściwości prywatne formularza.
        /// <summary>
        /// Edytowany obiekt czcionki.
        /// </summary>
        private TMLFontSymbol fontSymbol;

        // --- Konstruktor i destruktor.
        public TMLFontSymbolEditForm()
            : base()
        {
            // Controls must exist before InitializeCharacters fills the character list.
            InitializeComponent();

            fontSymbol = null;
            InitializeCharacters();
        }

        public TMLFontSymbol FontSymbol
        {
            get
            {
                return fontSymbol;
            }
            set
            {
                // The controls are refreshed even when the same object is assigned again, so
                // reassigning it re-reads its current values.
                if (fontSymbol != value)
                {
                    fontSymbol = value;
                }

                RefreshFontSymbol();
            }
        }

        // --- Metody.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeCharacters()
        {
            fontIndexComboBox.CreateControl();
            for (char ch = CHAR_MIN_INDEX; ch <= CHAR_MAX_INDEX; ch++)
            {
                fontIndexComboBox.Items.Add(ch);
            }
        }

        private void InitializeFontNames()
        {
            fontNameComboBox.CreateControl();
            fontNameComboBox.Items.Clear();
            foreach (FontFamily family in FontFamily.Families)
            {
                fontNameComboBox.Items.Add(family.Name);
            }
        }

        private void RefreshFontSymbol()
        {
            if (fontSymbol != null)
            {
                // The name is selected only if it equals one of the listed items, which come from
                // the resource strings. The character font is then updated from that selection.
                fontNameComboBox.SelectedItem = fontSymbol.FontName;
                UpdateCharacterFontByFontName();
                // NumericUpDown.Value throws when the value is outside Minimum..Maximum. Size must
                // be at least 1, and angle must be in 0..359. Setting the angle also fires its
                // ValueChanged, which moves the track bar.
                fontSizeNumericUpDown.Value = fontSymbol.FontSize;
                fontBoldCheckBox.Checked = fontSymbol.FontBold;
                fontItalicCheckBox.Checked = fontSymbol.FontItalic;
                fontUnderlineCheckBox.Checked = fontSymbol.FontUnderline;
                fontColorChangeButton.Color = fontSymbol.FontColor;
                fontAngleNumericUpDown.Value = fontSymbol.FontAngle;
                // The index is cast to char so it matches the boxed char items. Codes outside
                // 33..255 match no item.
                fontIndexComboBox.SelectedItem = (char)fontSymbol.FontIndex;
            }

            fontGroupBox.Enabled = (fontSymbol != null);

            okButton.Enabled = (fontSymbol != null);
        }

        private void UpdateCharacterFontByFontName()
        {
            String fontName = (String)fontNameComboBox.SelectedItem;
            if (fontName != null)
            {
                if (fontName.Length > 0)
                {
                    // Characters are shown at 16 points in the chosen face. A null or empty name
                    // keeps the previous font.
                    Font font = new Font(fontName, FONT_SIZE_DEF);
                    fontIndexComboBox.Font = font;
                }
            }
        }
        private bool UpdateFontSymbol()
        {
            if (fontSymbol == null)
            {
                MessageBoxUtils.ShowWarningMessage(this,
                    "There is no font symbol to be updated!");

                return false;
            }

            // Properties are written one by one. If a setter throws, the fields already assigned
            // stay changed on the object, and the error text is shown.
            try
            {
                // --- Aktualizacja cech czcionki.
                fontSymbol.FontName = (String)fontNameComboBox.SelectedItem;
                // The cast from decimal to int truncates toward zero, so 12.7 becomes 12.
                fontSymbol.FontSize = (int)fontSizeNumericUpDown.Value;
                fontSymbol.FontBold = fontBoldCheckBox.Checked;
                fontSymbol.FontItalic = fontItalicCheckBox.Checked;
                fontSymbol.FontUnderline = fontUnderlineCheckBox.Checked;
                fontSymbol.FontColor = fontColorChangeButton.Color;
                fontSymbol.FontAngle = (int)fontAngleNumericUpDown.Value;
                // Unboxing throws when no character is selected, because SelectedItem is null. The
                // catch below reports this as an error.
                Char character = (Char)fontIndexComboBox.SelectedItem;
                fontSymbol.FontIndex = (int)character;

                return true;
            }
            catch (Exception ex)
            {
                MessageBoxUtils.ShowErrorMessage(this, ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Layout, captions and the font name list come from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TMLFontSymbolEditForm));
            this.mainPanel = new System.Windows.Forms.Panel();
            this.fontGroupBox = new System.Windows.Forms.GroupBox();
            this.fontIndexComboBox = new System.Windows.Forms.ComboBox();
            this.fontAngleTrackBar = new System.Windows.Forms.TrackBar();
            this.fontAngleNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.fontAngleLabel = new System.Windows.Forms.Label();
            this.fontColorChangeButton = new TalvaVo.TML.Windows.Forms.ColorChangeButton();
            this.fontColorLabel = new System.Windows.Forms.Label();
            this.fontIndexLabel = new System.Windows.Forms.Label();
            this.fontUnderlineCheckBox = new System.Windows.Forms.CheckBox();
            this.fontItalicCheckBox = new System.Windows.Forms.CheckBox();
            this.fontBoldCheckBox = new System.Windows.Forms.CheckBox();
            this.fontStyleLabel = new System.Windows.Forms.Label();
            this.fontSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.fontSizeLabel = new System.Windows.Forms.Label();
            this.fontNameComboBox = new System.Windows.Forms.ComboBox();
            this.fontNameLabel = new System.Windows.Forms.Label();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.mainPanel.SuspendLayout();
            this.fontGroupBox.SuspendLayout();
            this.fontAngleTrackBar.BeginInit();
            this.fontAngleNumericUpDown.BeginInit();
            this.fontSizeNumericUpDown.BeginInit();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.AccessibleDescription = null;
            this.mainPanel.AccessibleName = null;
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.BackgroundImage = null;
            this.mainPanel.Controls.Add(this.fontGroupBox);
            this.mainPanel.Font = null;
            this.mainPanel.Name = "mainPanel";
            // 
            // fontGroupBox
            // 
            this.fontGroupBox.AccessibleDescription = null;
            this.fontGroupBox.AccessibleName = null;
            resources.ApplyResources(this.fontGroupBox, "fontGroupBox");
            this.fontGroupBox.BackgroundImage = null;
            this.fontGroupBox.Controls.Add(this.fontIndexComboBox);
            this.fontGroupBox.Controls.Add(this.fontAngleTrackBar);
            this.fontGroupBox.Controls.Add(this.fontAngleNumericUpDown);
            this.fontGroupBox.Controls.Add(this.fontAngleLabel);
            this.fontGroupBox.Controls.Add(this.fontColorChangeButton);
            this.fontGroupBox.Controls.Add(this.fontColorLabel);
            this.fontGroupBox.Controls.Add(this.fontIndexLabel);
            this.fontGroupBox.Controls.Add(this.fontUnderlineCheckBox);
            this.fontGroupBox.Controls.Add(this.fontItalicCheckBox);
            this.fontGroupBox.Controls.Add(this.fontBoldCheckBox);
            this.fontGroupBox.Controls.Add(this.fontStyleLabel);
            this.fontGroupBox.Controls.Add(this.fontSizeNumericUpDown);
            this.fontGroupBox.Controls.Add(this.fontSizeLabel);
            this.fontGroupBox.Controls.Add(this.fontNameComboBox);
            this.fontGroupBox.Controls.Add(this.fontNameLabel);
            this.fontGroupBox.Font = null;
            this.fontGroupBox.Name = "fontGroupBox";
            this.fontGroupBox.TabStop = false;
            // 
            // fontIndexComboBox
            // 
            this.fontIndexComboBox.AccessibleDescription = null;
            this.fontIndexComboBox.AccessibleName = null;
            resources.ApplyResources(this.fontIndexComboBox, "fontIndexComboBox");
            this.fontIndexComboBox.BackgroundImage = null;
            this.fontIndexComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fontIndexComboBox.Name = "fontIndexComboBox";
            // 
            // fontAngleTrackBar
            // 
            this.fontAngleTrackBar.AccessibleDescription = null;
            this.fontAngleTrackBar.AccessibleName = null;
            resources.ApplyResources(this.fontAngleTrackBar, "fontAngleTrackBar");
            this.fontAngleTrackBar.BackgroundImage = null;
            this.fontAngleTrackBar.Font = null;
            this.fontAngleTrackBar.LargeChange = 10;
            this.fontAngleTrackBar.Maximum = 359;
            this.fontAngleTrackBar.Name = "fontAngleTrackBar";
            this.fontAngleTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.fontAngleTrackBar.ValueChanged += new System.EventHandler(this.fontAngleTrackBar_ValueChanged);
            // 
            // fontAngleNumericUpDown
            // 
            this.fontAngleNumericUpDown.AccessibleDescription = null;
            this.fontAngleNumericUpDown.AccessibleName = null;
            resources.ApplyResources(this.fontAngleNumericUpDown, "fontAngleNumericUpDown");
            this.fontAngleNumericUpDown.Font = null;
            this.fontAngleNumericUpDown.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.fontAngleNumericUpDown.Maximum = new decimal(new int[] {
            359,
            0,
            0,
            0});
            this.fontAngleNumericUpDown.Name = "fontAngleNumericUpDown";
            this.fontAngleNumericUpDown.ValueChanged += new System.EventHandler(this.fontAngleNumericUpDown_ValueChanged);
            // 
            // fontAngleLabel
            // 
            this.fontAngleLabel.AccessibleDescription = null;
            this.fontAngleLabel.AccessibleName = null;
            resources.ApplyResources(this.fontAngleLabel, "fontAngleLabel");
            this.fontAngleLabel.Font = null;
            this.fontAngleLabel.Name = "fontAngleLabel";
            // 
            // fontColorChangeButton
            // 
            this.fontColorChangeButton.AccessibleDescription = null;
            this.fontColorChangeButton.AccessibleName = null;
            resources.ApplyResources(this.fontColorChangeButton, "fontColorChangeButton");
            this.fontColorChangeButton.BackgroundImage = null;
            this.fontColorChangeButton.Font = null;
            this.fontColorChangeButton.Name = "fontColorChangeButton";
            // 
            // fontColorLabel
            // 
            this.fontColorLabel.AccessibleDescription = null;
            this.fontColorLabel.AccessibleName = null;
            resources.ApplyResources(this.fontColorLabel, "fontColorLabel");
            this.fontColorLabel.Font = null;
            this.fontColorLabel.Name = "fontColorLabel";
            // 
            // fontIndexLabel
            // 
            this.fontIndexLabel.AccessibleDescription = null;
            this.fontIndexLabel.AccessibleName = null;
            resources.ApplyResources(this.fontIndexLabel, "fontIndexLabel");
            this.fontIndexLabel.Font = null;
            this.fontIndexLabel.Name = "fontIndexLabel";
            // 
            // fontUnderlineCheckBox
            // 
            this.fontUnderlineCheckBox.AccessibleDescription = null;
            this.fontUnderlineCheckBox.AccessibleName = null;
            resources.ApplyResources(this.fontUnderlineCheckBox, "fontUnderlineCheckBox");
            this.fontUnderlineCheckBox.BackgroundImage = null;
            this.fontUnderlineCheckBox.Name = "fontUnderlineCheckBox";
            // 
            // fontItalicCheckBox
            // 
            this.fontItalicCheckBox.AccessibleDescription = null;
            this.fontItalicCheckBox.AccessibleName = null;
            resources.ApplyResources(this.fontItalicCheckBox, "fontItalicCheckBox");
            this.fontItalicCheckBox.BackgroundImage = null;
            this.fontItalicCheckBox.Name = "fontItalicCheckBox";
            // 
            // fontBoldCheckBox
            // 
            this.fontBoldCheckBox.AccessibleDescription = null;
            this.fontBoldCheckBox.AccessibleName = null;
            resources.ApplyResources(this.fontBoldCheckBox, "fontBoldCheckBox");
            this.fontBoldCheckBox.BackgroundImage = null;
            this.fontBoldCheckBox.Name = "fontBoldCheckBox";
            // 
            // fontStyleLabel
            // 
            this.fontStyleLabel.AccessibleDescription = null;
            this.fontStyleLabel.AccessibleName = null;
            resources.ApplyResources(this.fontStyleLabel, "fontStyleLabel");
            this.fontStyleLabel.Font = null;
            this.fontStyleLabel.Name = "fontStyleLabel";
            // 
            // fontSizeNumericUpDown
            // 
            this.fontSizeNumericUpDown.AccessibleDescription = null;
            this.fontSizeNumericUpDown.AccessibleName = null;
            resources.ApplyResources(this.fontSizeNumericUpDown, "fontSizeNumericUpDown");
            this.fontSizeNumericUpDown.Font = null;
            this.fontSizeNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.fontSizeNumericUpDown.Name = "fontSizeNumericUpDown";
            this.fontSizeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // fontSizeLabel
            // 
            this.fontSizeLabel.AccessibleDescription = null;
            this.fontSizeLabel.AccessibleName = null;
            resources.ApplyResources(this.fontSizeLabel, "fontSizeLabel");
            this.fontSizeLabel.Font = null;
            this.fontSizeLabel.Name = "fontSizeLabel";
            // 
            // fontNameComboBox
            // 
            this.fontNameComboBox.AccessibleDescription = null;
            this.fontNameComboBox.AccessibleName = null;
            resources.ApplyResources(this.fontNameComboBox, "fontNameComboBox");
            this.fontNameComboBox.BackgroundImage = null;
            this.fontNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fontNameComboBox.Font = null;
            this.fontNameComboBox.Items.AddRange(new object[] {
            resources.GetString("fontNameComboBox.Items"),
            resources.GetString("fontNameComboBox.Items1"),
            resources.GetString("fontNameComboBox.Items2"),
            resources.GetString("fontNameComboBox.Items3"),
            resources.GetString("fontNameComboBox.Items4"),
            resources.GetString("fontNameComboBox.Items5"),
            resources.GetString("fontNameComboBox.Items6"),
            resources.GetString("fontNameComboBox.Items7")});
            this.fontNameComboBox.Name = "fontNameComboBox";
            this.fontNameComboBox.SelectionChangeCommitted += new System.EventHandler(this.fontNameComboBox_SelectionChangeCommitted);
            // 
            // fontNameLabel
            // 
            this.fontNameLabel.AccessibleDescription = null;
            this.fontNameLabel.AccessibleName = null;
            resources.ApplyResources(this.fontNameLabel, "fontNameLabel");
            this.fontNameLabel.Font = null;
            this.fontNameLabel.Name = "fontNameLabel";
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
            // fontDialog1
            // 
            this.fontDialog1.AllowVectorFonts = false;
            this.fontDialog1.AllowVerticalFonts = false;
            this.fontDialog1.FontMustExist = true;
            // 
            // TMLFontSymbolEditForm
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
            this.Name = "TMLFontSymbolEditForm";
            this.ShowInTaskbar = false;
            this.mainPanel.ResumeLayout(false);
            this.fontGroupBox.ResumeLayout(false);
            this.fontGroupBox.PerformLayout();
            this.fontAngleTrackBar.EndInit();
            this.fontAngleNumericUpDown.EndInit();
            this.fontSizeNumericUpDown.EndInit();
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        // --- Metody zarządzające zdarzeniami.
        private void fontNameComboBox_SelectionChangeCommitted(object sender,
            System.EventArgs e)
        {
            // SelectionChangeCommitted fires only on user picks. For that reason RefreshFontSymbol
            // calls the same update itself after it sets the selection in code.
            UpdateCharacterFontByFontName();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // okButton has no DialogResult of its own, so the dialog stays open when the update
            // fails.
            if (UpdateFontSymbol())
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void fontAngleNumericUpDown_ValueChanged(object sender,
            EventArgs e)
        {
            int angle = (int)fontAngleNumericUpDown.Value;
            // This check keeps the two handlers from echoing each other. For example, typing 90
            // sets the track bar to 90, and its handler then sees 90 equal to 90 and stops.
            if (angle != fontAngleTrackBar.Value)
            {
                fontAngleTrackBar.Value = angle;
            }
        }

        private void fontAngleTrackBar_ValueChanged(object sender, EventArgs e)
        {
            int angle = fontAngleTrackBar.Value;
            if (angle != (int)fontAngleNumericUpDown.Value)
            {
                // Both controls have a maximum of 359, so the track bar value always fits the
                // up-down range.
                fontAngleNumericUpDown.Value = angle;
            }
        }
    }
}
