/*
 * A modal dialog collects the paths needed to derive layers from an o_podst shapefile: an optional
 * op_loc dbf of label offsets, two required output polygon layers, and two optional output label
 * layers. The caller fills the properties before ShowDialog and reads them back after the dialog
 * returns OK. The three radio buttons pick the label mode. Their shared handler enables or
 * disables the related fields, and okButton_Click uses the same mode to decide which paths it
 * checks. It then asks before overwriting existing outputs, and only after that does it set
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TalvaVo.Configuration;
using TalvaVo.DBManager;

namespace CuttingDesigner.Forms
{
	/// <summary>
	/// Summary description for ObPodstWizardForm.
	/// </summary>
	public class ObPodstWizardForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ComboBox forestDistComboBox;
        private System.Windows.Forms.Label forestDistNrLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label opLokLabel;
        private System.Windows.Forms.Label odPktLabel;
        private System.Windows.Forms.Label owPktLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// The four output boxes below get FileModeEnum.SAVE in InitializeComponent, while these
        /// two input boxes keep the control's default mode.
        /// </summary>
        private TalvaVo.Windows.Controls.FileTextBox opLokFileTextBox;
        private TalvaVo.Windows.Controls.FileTextBox oPodstFileTextBox;
        private TalvaVo.Windows.Controls.FileTextBox odPktFileTextBox;
        private TalvaVo.Windows.Controls.FileTextBox owPktFileTextBox;
        private TalvaVo.Windows.Controls.FileTextBox oddzPolFileTextBox;
        private TalvaVo.Windows.Controls.FileTextBox wydzPolFileTextBox;
        private System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// All three buttons sit in groupBox3, so at most one is checked; the designer starts with
        /// opLocOwOdRadioButton checked.
        /// </summary>
        private System.Windows.Forms.RadioButton opLocOwOdRadioButton;
        private System.Windows.Forms.RadioButton noOwOdRadioButton;
        private System.Windows.Forms.RadioButton centrOwOdRadioButton;

        #region Disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The flag is true only on an explicit Dispose call, not from the finalizer, and only
            // then is the container of managed components released.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            // The base call runs in both paths so the form's window handle and child controls are
            // always released.
            base.Dispose( disposing );
        }
        #endregion

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObPodstWizardForm));
		    this.cancelButton = new System.Windows.Forms.Button();
		    this.okButton = new System.Windows.Forms.Button();
		    this.forestDistComboBox = new System.Windows.Forms.ComboBox();
		    this.forestDistNrLabel = new System.Windows.Forms.Label();
		    this.groupBox1 = new System.Windows.Forms.GroupBox();
		    this.opLokFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
		    this.oPodstFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
		    this.opLokLabel = new System.Windows.Forms.Label();
		    this.label1 = new System.Windows.Forms.Label();
		    this.groupBox2 = new System.Windows.Forms.GroupBox();
		    this.odPktFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
		    this.owPktFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
		    this.oddzPolFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
		    this.wydzPolFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
		    this.odPktLabel = new System.Windows.Forms.Label();
		    this.owPktLabel = new System.Windows.Forms.Label();
		    this.label3 = new System.Windows.Forms.Label();
		    this.label4 = new System.Windows.Forms.Label();
		    this.groupBox3 = new System.Windows.Forms.GroupBox();
		    this.centrOwOdRadioButton = new System.Windows.Forms.RadioButton();
		    this.opLocOwOdRadioButton = new System.Windows.Forms.RadioButton();
		    this.noOwOdRadioButton = new System.Windows.Forms.RadioButton();
		    this.groupBox1.SuspendLayout();
		    this.groupBox2.SuspendLayout();
		    this.groupBox3.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // cancelButton
		    // 
		    this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		    this.cancelButton.Location = new System.Drawing.Point(235, 324);
		    this.cancelButton.Name = "cancelButton";
		    this.cancelButton.Size = new System.Drawing.Size(73, 22);
		    this.cancelButton.TabIndex = 12;
		    this.cancelButton.Text = "&Anuluj";
		    this.cancelButton.UseVisualStyleBackColor = true;
		    this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
		    // 
		    // okButton
		    // 
		    this.okButton.Location = new System.Drawing.Point(156, 324);
		    this.okButton.Name = "okButton";
		    this.okButton.Size = new System.Drawing.Size(73, 22);
		    this.okButton.TabIndex = 11;
		    this.okButton.Text = "&OK";
		    this.okButton.UseVisualStyleBackColor = true;
		    this.okButton.Click += new System.EventHandler(this.okButton_Click);
		    // 
		    // forestDistComboBox
		    // 
		    this.forestDistComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    this.forestDistComboBox.Enabled = false;
		    this.forestDistComboBox.FormattingEnabled = true;
		    this.forestDistComboBox.Location = new System.Drawing.Point(86, 19);
		    this.forestDistComboBox.Name = "forestDistComboBox";
		    this.forestDistComboBox.Size = new System.Drawing.Size(57, 21);
		    this.forestDistComboBox.Sorted = true;
		    this.forestDistComboBox.TabIndex = 1;
		    this.forestDistComboBox.Visible = false;
		    // 
		    // forestDistNrLabel
		    // 
		    this.forestDistNrLabel.AutoSize = true;
		    this.forestDistNrLabel.Location = new System.Drawing.Point(10, 22);
		    this.forestDistNrLabel.Name = "forestDistNrLabel";
		    this.forestDistNrLabel.Size = new System.Drawing.Size(57, 13);
		    this.forestDistNrLabel.TabIndex = 10;
		    this.forestDistNrLabel.Text = "Nr obrębu:";
		    this.forestDistNrLabel.Visible = false;
		    // 
		    // groupBox1
		    // 
		    this.groupBox1.Controls.Add(this.opLokFileTextBox);
		    this.groupBox1.Controls.Add(this.oPodstFileTextBox);
		    this.groupBox1.Controls.Add(this.opLokLabel);
		    this.groupBox1.Controls.Add(this.label1);
		    this.groupBox1.Location = new System.Drawing.Point(1, 96);
		    this.groupBox1.Name = "groupBox1";
		    this.groupBox1.Size = new System.Drawing.Size(460, 79);
		    this.groupBox1.TabIndex = 12;
		    this.groupBox1.TabStop = false;
		    this.groupBox1.Text = "Warstwy/ dane wejściowe";
		    // 
		    // opLokFileTextBox
		    // 
		    this.opLokFileTextBox.Filter = "op_loc.dbf|op_loc.dbf|*.dbf|*.dbf";
		    this.opLokFileTextBox.Location = new System.Drawing.Point(123, 48);
		    this.opLokFileTextBox.Name = "opLokFileTextBox";
		    this.opLokFileTextBox.Size = new System.Drawing.Size(329, 23);
		    this.opLokFileTextBox.TabIndex = 6;
		    // 
		    // oPodstFileTextBox
		    // 
		    this.oPodstFileTextBox.Filter = "o_podst.shp|o_podst.shp|*.shp|*.shp";
		    this.oPodstFileTextBox.Location = new System.Drawing.Point(123, 19);
		    this.oPodstFileTextBox.Name = "oPodstFileTextBox";
		    this.oPodstFileTextBox.Size = new System.Drawing.Size(329, 23);
		    this.oPodstFileTextBox.TabIndex = 5;
		    // 
		    // opLokLabel
		    // 
		    this.opLokLabel.AutoSize = true;
		    this.opLokLabel.Location = new System.Drawing.Point(10, 49);
		    this.opLokLabel.Name = "opLokLabel";
		    this.opLokLabel.Size = new System.Drawing.Size(106, 13);
		    this.opLokLabel.TabIndex = 5;
		    this.opLokLabel.Text = "Przesunięcia opisów:";
		    // 
		    // label1
		    // 
		    this.label1.AutoSize = true;
		    this.label1.Location = new System.Drawing.Point(10, 23);
		    this.label1.Name = "label1";
		    this.label1.Size = new System.Drawing.Size(109, 13);
		    this.label1.TabIndex = 4;
		    this.label1.Text = "Obiekty podstawowe:";
		    // 
		    // groupBox2
		    // 
		    this.groupBox2.Controls.Add(this.odPktFileTextBox);
		    this.groupBox2.Controls.Add(this.owPktFileTextBox);
		    this.groupBox2.Controls.Add(this.oddzPolFileTextBox);
		    this.groupBox2.Controls.Add(this.wydzPolFileTextBox);
		    this.groupBox2.Controls.Add(this.odPktLabel);
		    this.groupBox2.Controls.Add(this.owPktLabel);
		    this.groupBox2.Controls.Add(this.label3);
		    this.groupBox2.Controls.Add(this.label4);
		    this.groupBox2.Location = new System.Drawing.Point(1, 181);
		    this.groupBox2.Name = "groupBox2";
		    this.groupBox2.Size = new System.Drawing.Size(460, 127);
		    this.groupBox2.TabIndex = 13;
		    this.groupBox2.TabStop = false;
		    this.groupBox2.Text = "Warstwy wynikowe";
		    // 
		    // odPktFileTextBox
		    // 
		    this.odPktFileTextBox.FileMode = TalvaVo.Windows.Controls.FileTextBox.FileModeEnum.SAVE;
		    this.odPktFileTextBox.Filter = "*.shp|*.shp";
		    this.odPktFileTextBox.Location = new System.Drawing.Point(123, 97);
		    this.odPktFileTextBox.Name = "odPktFileTextBox";
		    this.odPktFileTextBox.Size = new System.Drawing.Size(329, 23);
		    this.odPktFileTextBox.TabIndex = 10;
		    // 
		    // owPktFileTextBox
		    // 
		    this.owPktFileTextBox.FileMode = TalvaVo.Windows.Controls.FileTextBox.FileModeEnum.SAVE;
		    this.owPktFileTextBox.Filter = "*.shp|*.shp";
		    this.owPktFileTextBox.Location = new System.Drawing.Point(123, 71);
		    this.owPktFileTextBox.Name = "owPktFileTextBox";
		    this.owPktFileTextBox.Size = new System.Drawing.Size(329, 23);
		    this.owPktFileTextBox.TabIndex = 9;
		    // 
		    // oddzPolFileTextBox
		    // 
		    this.oddzPolFileTextBox.FileMode = TalvaVo.Windows.Controls.FileTextBox.FileModeEnum.SAVE;
		    this.oddzPolFileTextBox.Filter = "*.shp|*.shp";
		    this.oddzPolFileTextBox.Location = new System.Drawing.Point(123, 43);
		    this.oddzPolFileTextBox.Name = "oddzPolFileTextBox";
		    this.oddzPolFileTextBox.Size = new System.Drawing.Size(329, 23);
		    this.oddzPolFileTextBox.TabIndex = 8;
		    // 
		    // wydzPolFileTextBox
		    // 
		    this.wydzPolFileTextBox.FileMode = TalvaVo.Windows.Controls.FileTextBox.FileModeEnum.SAVE;
		    this.wydzPolFileTextBox.Filter = "*.shp|*.shp";
		    this.wydzPolFileTextBox.Location = new System.Drawing.Point(123, 17);
		    this.wydzPolFileTextBox.Name = "wydzPolFileTextBox";
		    this.wydzPolFileTextBox.Size = new System.Drawing.Size(329, 23);
		    this.wydzPolFileTextBox.TabIndex = 7;
		    // 
		    // odPktLabel
		    // 
		    this.odPktLabel.AutoSize = true;
		    this.odPktLabel.Location = new System.Drawing.Point(10, 97);
		    this.odPktLabel.Name = "odPktLabel";
		    this.odPktLabel.Size = new System.Drawing.Size(88, 13);
		    this.odPktLabel.TabIndex = 17;
		    this.odPktLabel.Text = "Opisy oddziałów:";
		    // 
		    // owPktLabel
		    // 
		    this.owPktLabel.AutoSize = true;
		    this.owPktLabel.Location = new System.Drawing.Point(10, 71);
		    this.owPktLabel.Name = "owPktLabel";
		    this.owPktLabel.Size = new System.Drawing.Size(85, 13);
		    this.owPktLabel.TabIndex = 16;
		    this.owPktLabel.Text = "Opisy wydzieleń:";
		    // 
		    // label3
		    // 
		    this.label3.AutoSize = true;
		    this.label3.Location = new System.Drawing.Point(10, 43);
		    this.label3.Name = "label3";
		    this.label3.Size = new System.Drawing.Size(52, 13);
		    this.label3.TabIndex = 11;
		    this.label3.Text = "Oddziały:";
		    // 
		    // label4
		    // 
		    this.label4.AutoSize = true;
		    this.label4.Location = new System.Drawing.Point(10, 17);
		    this.label4.Name = "label4";
		    this.label4.Size = new System.Drawing.Size(67, 13);
		    this.label4.TabIndex = 10;
		    this.label4.Text = "Wydzielenia:";
		    // 
		    // groupBox3
		    // 
		    this.groupBox3.Controls.Add(this.centrOwOdRadioButton);
		    this.groupBox3.Controls.Add(this.opLocOwOdRadioButton);
		    this.groupBox3.Controls.Add(this.noOwOdRadioButton);
		    this.groupBox3.Controls.Add(this.forestDistComboBox);
		    this.groupBox3.Controls.Add(this.forestDistNrLabel);
		    this.groupBox3.Location = new System.Drawing.Point(1, 0);
		    this.groupBox3.Name = "groupBox3";
		    this.groupBox3.Size = new System.Drawing.Size(460, 90);
		    this.groupBox3.TabIndex = 15;
		    this.groupBox3.TabStop = false;
		    this.groupBox3.Text = "Zakres danych";
		    // 
		    // centrOwOdRadioButton
		    // 
		    this.centrOwOdRadioButton.AutoSize = true;
		    this.centrOwOdRadioButton.Location = new System.Drawing.Point(10, 59);
		    this.centrOwOdRadioButton.Name = "centrOwOdRadioButton";
		    this.centrOwOdRadioButton.Size = new System.Drawing.Size(311, 17);
		    this.centrOwOdRadioButton.TabIndex = 4;
		    this.centrOwOdRadioButton.Text = "Utwórz warstwy opisów w centroidach wydzieleń i oddziałów";
		    this.centrOwOdRadioButton.UseVisualStyleBackColor = true;
		    this.centrOwOdRadioButton.CheckedChanged += new System.EventHandler(this.layerOwOdRadioButton_CheckedChanged);
		    // 
		    // opLocOwOdRadioButton
		    // 
		    this.opLocOwOdRadioButton.AutoSize = true;
		    this.opLocOwOdRadioButton.Checked = true;
		    this.opLocOwOdRadioButton.Location = new System.Drawing.Point(10, 39);
		    this.opLocOwOdRadioButton.Name = "opLocOwOdRadioButton";
		    this.opLocOwOdRadioButton.Size = new System.Drawing.Size(438, 17);
		    this.opLocOwOdRadioButton.TabIndex = 3;
		    this.opLocOwOdRadioButton.TabStop = true;
		    this.opLocOwOdRadioButton.Text = "Utwórz warstwy opisów wydzieleń i oddziałów na podstawie przesunięć opisów (op_loc" +
		        ")";
		    this.opLocOwOdRadioButton.UseVisualStyleBackColor = true;
		    this.opLocOwOdRadioButton.CheckedChanged += new System.EventHandler(this.layerOwOdRadioButton_CheckedChanged);
		    // 
		    // noOwOdRadioButton
		    // 
		    this.noOwOdRadioButton.AutoSize = true;
		    this.noOwOdRadioButton.Location = new System.Drawing.Point(10, 20);
		    this.noOwOdRadioButton.Name = "noOwOdRadioButton";
		    this.noOwOdRadioButton.Size = new System.Drawing.Size(247, 17);
		    this.noOwOdRadioButton.TabIndex = 2;
		    this.noOwOdRadioButton.Text = "Nie twórz warstw opisów wydzieleń i oddziałów";
		    this.noOwOdRadioButton.UseVisualStyleBackColor = true;
		    this.noOwOdRadioButton.CheckedChanged += new System.EventHandler(this.layerOwOdRadioButton_CheckedChanged);
		    // 
		    // ObPodstWizardForm
		    // 
		    this.AcceptButton = this.okButton;
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.CancelButton = this.cancelButton;
		    this.ClientSize = new System.Drawing.Size(465, 362);
		    this.Controls.Add(this.groupBox3);
		    this.Controls.Add(this.groupBox2);
		    this.Controls.Add(this.groupBox1);
		    this.Controls.Add(this.cancelButton);
		    this.Controls.Add(this.okButton);
		    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		    this.MaximizeBox = false;
		    this.MinimizeBox = false;
		    this.Name = "ObPodstWizardForm";
		    this.Text = "Generowanie warstw pochodnych";
		    this.Load += new System.EventHandler(this.ObPodstWizardForm_Load);
		    this.groupBox1.ResumeLayout(false);
		    this.groupBox1.PerformLayout();
		    this.groupBox2.ResumeLayout(false);
		    this.groupBox2.PerformLayout();
		    this.groupBox3.ResumeLayout(false);
		    this.groupBox3.PerformLayout();
		    this.ResumeLayout(false);
		}
		#endregion

        public ObPodstWizardForm()
		{
			// Must run before any property is used, because every property reads or writes a
			// control created here.
			InitializeComponent();
		}

        /// <summary>
        /// The combo box is Sorted, so items order as strings: "10" comes before "9".
        /// </summary>
        public void AddForestDist(string itemText)
        {
            forestDistComboBox.Items.Add(itemText);
        }

        /// <summary>
        /// The designer wires this handler but it does nothing, so the starting state comes from
        /// the designer settings plus whatever properties the caller sets before showing the form.
        /// </summary>
        private void ObPodstWizardForm_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The getter returns -1 when the text is empty, not a number, or outside Int32. The setter
        /// formats without decimals, so 7 becomes "7".
        /// </summary>
        public int ForestDistNr
        {
            set 
            {
                // Negative values keep their sign, so -3 becomes "-3".
                forestDistComboBox.Text = value.ToString("0");
            }
            get
            {
                int oid = -1;
                try
                {
                    // Convert.ToInt32 accepts surrounding whitespace, so " 12 " gives 12. An empty
                    // string, "abc" or "99999999999" throws and leaves -1, which a caller cannot
                    // tell apart from a real -1 in the box.
                    oid = Convert.ToInt32(forestDistComboBox.Text);
                }
                catch (Exception)
                {
                }
                return oid;
            }
        }

        /// <summary>
        /// These getters return the raw text. okButton_Click checks the trimmed text, so callers
        /// may get surrounding spaces that validation ignored.
        /// </summary>
        public string OPodst
        {
            // Assigning a path does not check it; existence is tested only when OK is pressed.
            set { oPodstFileTextBox.Text = value; }
            get { return oPodstFileTextBox.Text; }
        }

        public string OpLok
        {
            set { opLokFileTextBox.Text = value; }
            get { return opLokFileTextBox.Text; }
        }

        public string WydzPol
        {
            set { wydzPolFileTextBox.Text = value; }
            get { return wydzPolFileTextBox.Text; }
        }

        public string OddzPol
        {
            set { oddzPolFileTextBox.Text = value; }
            get { return oddzPolFileTextBox.Text; }
        }

        public string OwPkt
        {
            set { owPktFileTextBox.Text = value; }
            get { return owPktFileTextBox.Text; }
        }
        
        public string OdPkt
        {
            set { odPktFileTextBox.Text = value; }
            get { return odPktFileTextBox.Text; }
        }

        /// <summary>
        /// The three radio buttons share groupBox3, so setting one to true clears the others. If
        /// both properties are false, noOwOdRadioButton's choice applies.
        /// </summary>
        public bool GenerateOwOdOpLoc
        {
            set { opLocOwOdRadioButton.Checked = value; }
            get { return opLocOwOdRadioButton.Checked; }
        }

        public bool GenerateOwOdCentroid
        {
            // Setting either property to false while its button is checked leaves no button
            // checked, and validation then treats the form as the no-labels mode.
            set { centrOwOdRadioButton.Checked = value; }
            get { return centrOwOdRadioButton.Checked; }
        }

        /// <summary>
        /// The designer gives cancelButton DialogResult.Cancel, so closing here still ends
        /// ShowDialog with Cancel.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure. The o_podst input must exist. op_loc
        /// must exist only in op_loc mode. Output paths need only be non-empty. The label outputs
        /// are required only when one of the two label modes is chosen.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            // Each failed check shows one message and returns, leaving the form open with all
            // entries kept, so the user fixes one problem per click.
            if (oPodstFileTextBox.Text.Trim().Length == 0)
            {
                MessageBox.Show("Podaj ścieżkę do warstwy obiektów podstawowych (o_podst)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Trimmed text is tested, so a path with leading or trailing spaces still passes.
            if (!System.IO.File.Exists(oPodstFileTextBox.Text.Trim()))
            {
                MessageBox.Show("Brak warstwy obiektów podstawowych!\nPlik " + oPodstFileTextBox.Text.Trim() + " nie istnieje!",
                                "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The mode is read from the radio button rather than from the box's Enabled state, so
            // text left in a disabled op_loc box is ignored.
            if (opLocOwOdRadioButton.Checked)
            {
                if (opLokFileTextBox.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Podaj ścieżkę do pliku z przesunięciami opisów (op_loc)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                if (!System.IO.File.Exists(opLokFileTextBox.Text.Trim()))
                {
                    MessageBox.Show("Brak pliku z przesunięciami opisów!\nPlik " + opLokFileTextBox.Text.Trim() + " nie istnieje!",
                                    "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            // Output paths are not tested for a valid folder or extension here; only blank text is
            // rejected.
            if (wydzPolFileTextBox.Text.Trim().Length == 0)
            {
                MessageBox.Show("Podaj ścieżkę do warstwy wydzieleń (wydz_pol)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (oddzPolFileTextBox.Text.Trim().Length == 0)
            {
                MessageBox.Show("Podaj ścieżkę do warstwy oddziałów (oddz_pol)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (opLocOwOdRadioButton.Checked || centrOwOdRadioButton.Checked)
            {
                if (owPktFileTextBox.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Podaj ścieżkę do warstwy opisów wydzieleń (ow_pkt)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                if (odPktFileTextBox.Text.Trim().Length == 0)
                {
                    MessageBox.Show("Podaj ścieżkę do warstwy opisów oddziałów (od_pkt)!", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }


            // Each existing output adds "\r\n" plus its path. For a single file, Substring(2)
            // drops the leading break: "\r\nC:\a.shp" becomes "C:\a.shp".
            string outLayers = "";
            int outLayersNr = 0;
            // Existence is tested again here so that only outputs already on disk are listed. For
            // example, if wydz_pol and ow_pkt exist in op_loc mode, outLayersNr is 2 and both
            // paths appear, one per line.
            if (System.IO.File.Exists(wydzPolFileTextBox.Text.Trim()))
            {
                outLayers += "\r\n" + wydzPolFileTextBox.Text.Trim();
                outLayersNr += 1;
            }
            if (System.IO.File.Exists(oddzPolFileTextBox.Text.Trim()))
            {
                outLayers += "\r\n" + oddzPolFileTextBox.Text.Trim();
                outLayersNr += 1;
            }
            // Existing label layers count only when they would be written, matching the
            // required-path rule above.
            if (opLocOwOdRadioButton.Checked || centrOwOdRadioButton.Checked)
            {
                if (System.IO.File.Exists(owPktFileTextBox.Text.Trim()))
                {
                    outLayers += "\r\n" + owPktFileTextBox.Text.Trim();
                    outLayersNr += 1;
                }
                if (System.IO.File.Exists(odPktFileTextBox.Text.Trim()))
                {
                    outLayers += "\r\n" + odPktFileTextBox.Text.Trim();
                    outLayersNr += 1;
                }
            }

            // Declining either question returns without setting DialogResult, so the dialog stays
            // open for the user to change the output paths.
            if (outLayersNr == 1)
            {
                if (MessageBox.Show((String)("Plik " + outLayers.Substring(2) + " istnieje. Czy nadpisać istniejący plik?"),
                                     "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
            }
            if (outLayersNr > 1)
            {
                // outLayers already begins with "\r\n", so each path starts on its own line after
                // "Pliki:".
                if (MessageBox.Show((String)("Pliki:" + outLayers + "\r\n" + "istnieją. " + "\r\n" + "Czy nadpisać istniejące pliki?"),
                                     "Pytanie", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }
            }

            // okButton has no DialogResult of its own, so Enter (AcceptButton) and clicks both
            // pass through validation and the overwrite question before OK is set.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// One handler serves all three radio buttons and fires for both the button being cleared
        /// and the one being set. It does not run at load; the designer state (op_loc checked,
        /// everything enabled) already matches what it would set.
        /// </summary>
        private void layerOwOdRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // With centroid mode chosen, the op_loc label and box are disabled and the two label
            // outputs stay enabled. With no labels chosen, all six controls are disabled. Disabled
            // boxes keep their text, which the properties still return.
            opLokLabel.Enabled = opLocOwOdRadioButton.Checked;
            opLokFileTextBox.Enabled = opLocOwOdRadioButton.Checked;
            owPktLabel.Enabled = opLocOwOdRadioButton.Checked || centrOwOdRadioButton.Checked;
            owPktFileTextBox.Enabled = opLocOwOdRadioButton.Checked || centrOwOdRadioButton.Checked;
            odPktLabel.Enabled = opLocOwOdRadioButton.Checked || centrOwOdRadioButton.Checked;
            odPktFileTextBox.Enabled = opLocOwOdRadioButton.Checked || centrOwOdRadioButton.Checked;
        }
    }
}
