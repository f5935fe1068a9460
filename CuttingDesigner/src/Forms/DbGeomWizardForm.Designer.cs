namespace CuttingDesigner.Forms
{
	partial class DbGeomWizardForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DbGeomWizardForm));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.forestDistComboBox = new System.Windows.Forms.ComboBox();
			this.forestDistNrLabel = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.odPktFileBtn = new System.Windows.Forms.Button();
			this.owPktFileBtn = new System.Windows.Forms.Button();
			this.oddzPolFileBtn = new System.Windows.Forms.Button();
			this.odPktFileTextBox = new System.Windows.Forms.TextBox();
			this.owPktFileTextBox = new System.Windows.Forms.TextBox();
			this.oddzPolFileTextBox = new System.Windows.Forms.TextBox();
			this.wydzPolFileBtn = new System.Windows.Forms.Button();
			this.wydzPolFileTextBox = new System.Windows.Forms.TextBox();
			this.odPktLabel = new System.Windows.Forms.Label();
			this.owPktLabel = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.centrOwOdRadioButton = new System.Windows.Forms.RadioButton();
			this.noOwOdRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(235, 231);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(73, 22);
			this.cancelButton.TabIndex = 11;
			this.cancelButton.Text = "&Anuluj";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(156, 231);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(73, 22);
			this.okButton.TabIndex = 10;
			this.okButton.Text = "&OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// forestDistComboBox
			// 
			this.forestDistComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.forestDistComboBox.Enabled = false;
			this.forestDistComboBox.FormattingEnabled = true;
			this.forestDistComboBox.Location = new System.Drawing.Point(387, 19);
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
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.odPktFileBtn);
			this.groupBox2.Controls.Add(this.owPktFileBtn);
			this.groupBox2.Controls.Add(this.oddzPolFileBtn);
			this.groupBox2.Controls.Add(this.odPktFileTextBox);
			this.groupBox2.Controls.Add(this.owPktFileTextBox);
			this.groupBox2.Controls.Add(this.oddzPolFileTextBox);
			this.groupBox2.Controls.Add(this.wydzPolFileBtn);
			this.groupBox2.Controls.Add(this.wydzPolFileTextBox);
			this.groupBox2.Controls.Add(this.odPktLabel);
			this.groupBox2.Controls.Add(this.owPktLabel);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Location = new System.Drawing.Point(1, 81);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(460, 137);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Warstwy wynikowe";
			// 
			// odPktFileBtn
			// 
			this.odPktFileBtn.Location = new System.Drawing.Point(426, 101);
			this.odPktFileBtn.Name = "odPktFileBtn";
			this.odPktFileBtn.Size = new System.Drawing.Size(27, 21);
			this.odPktFileBtn.TabIndex = 9;
			this.odPktFileBtn.Text = "...";
			this.odPktFileBtn.UseVisualStyleBackColor = true;
			this.odPktFileBtn.Click += new System.EventHandler(this.odPktBtn_Click);
			// 
			// owPktFileBtn
			// 
			this.owPktFileBtn.Location = new System.Drawing.Point(426, 75);
			this.owPktFileBtn.Name = "owPktFileBtn";
			this.owPktFileBtn.Size = new System.Drawing.Size(27, 21);
			this.owPktFileBtn.TabIndex = 7;
			this.owPktFileBtn.Text = "...";
			this.owPktFileBtn.UseVisualStyleBackColor = true;
			this.owPktFileBtn.Click += new System.EventHandler(this.owPktFileBtn_Click);
			// 
			// oddzPolFileBtn
			// 
			this.oddzPolFileBtn.Location = new System.Drawing.Point(426, 49);
			this.oddzPolFileBtn.Name = "oddzPolFileBtn";
			this.oddzPolFileBtn.Size = new System.Drawing.Size(27, 21);
			this.oddzPolFileBtn.TabIndex = 5;
			this.oddzPolFileBtn.Text = "...";
			this.oddzPolFileBtn.UseVisualStyleBackColor = true;
			this.oddzPolFileBtn.Click += new System.EventHandler(this.oddzPolFileBtn_Click);
			// 
			// odPktFileTextBox
			// 
			this.odPktFileTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.odPktFileTextBox.Location = new System.Drawing.Point(122, 102);
			this.odPktFileTextBox.Name = "odPktFileTextBox";
			this.odPktFileTextBox.Size = new System.Drawing.Size(302, 20);
			this.odPktFileTextBox.TabIndex = 8;
			// 
			// owPktFileTextBox
			// 
			this.owPktFileTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.owPktFileTextBox.Location = new System.Drawing.Point(122, 76);
			this.owPktFileTextBox.Name = "owPktFileTextBox";
			this.owPktFileTextBox.Size = new System.Drawing.Size(302, 20);
			this.owPktFileTextBox.TabIndex = 6;
			// 
			// oddzPolFileTextBox
			// 
			this.oddzPolFileTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.oddzPolFileTextBox.Location = new System.Drawing.Point(122, 50);
			this.oddzPolFileTextBox.Name = "oddzPolFileTextBox";
			this.oddzPolFileTextBox.Size = new System.Drawing.Size(302, 20);
			this.oddzPolFileTextBox.TabIndex = 4;
			// 
			// wydzPolFileBtn
			// 
			this.wydzPolFileBtn.Location = new System.Drawing.Point(426, 23);
			this.wydzPolFileBtn.Name = "wydzPolFileBtn";
			this.wydzPolFileBtn.Size = new System.Drawing.Size(27, 21);
			this.wydzPolFileBtn.TabIndex = 3;
			this.wydzPolFileBtn.Text = "...";
			this.wydzPolFileBtn.UseVisualStyleBackColor = true;
			this.wydzPolFileBtn.Click += new System.EventHandler(this.wydzPolFileBtn_Click);
			// 
			// wydzPolFileTextBox
			// 
			this.wydzPolFileTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.wydzPolFileTextBox.Location = new System.Drawing.Point(122, 24);
			this.wydzPolFileTextBox.Name = "wydzPolFileTextBox";
			this.wydzPolFileTextBox.Size = new System.Drawing.Size(302, 20);
			this.wydzPolFileTextBox.TabIndex = 2;
			// 
			// odPktLabel
			// 
			this.odPktLabel.AutoSize = true;
			this.odPktLabel.Location = new System.Drawing.Point(10, 105);
			this.odPktLabel.Name = "odPktLabel";
			this.odPktLabel.Size = new System.Drawing.Size(88, 13);
			this.odPktLabel.TabIndex = 17;
			this.odPktLabel.Text = "Opisy oddziałów:";
			// 
			// owPktLabel
			// 
			this.owPktLabel.AutoSize = true;
			this.owPktLabel.Location = new System.Drawing.Point(10, 79);
			this.owPktLabel.Name = "owPktLabel";
			this.owPktLabel.Size = new System.Drawing.Size(85, 13);
			this.owPktLabel.TabIndex = 16;
			this.owPktLabel.Text = "Opisy wydzieleń:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(10, 51);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(52, 13);
			this.label3.TabIndex = 11;
			this.label3.Text = "Oddziały:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(10, 25);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(67, 13);
			this.label4.TabIndex = 10;
			this.label4.Text = "Wydzielenia:";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.centrOwOdRadioButton);
			this.groupBox3.Controls.Add(this.noOwOdRadioButton);
			this.groupBox3.Controls.Add(this.forestDistComboBox);
			this.groupBox3.Controls.Add(this.forestDistNrLabel);
			this.groupBox3.Location = new System.Drawing.Point(1, 0);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(460, 78);
			this.groupBox3.TabIndex = 15;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Zakres danych";
			// 
			// centrOwOdRadioButton
			// 
			this.centrOwOdRadioButton.AutoSize = true;
			this.centrOwOdRadioButton.Checked = true;
			this.centrOwOdRadioButton.Location = new System.Drawing.Point(10, 44);
			this.centrOwOdRadioButton.Name = "centrOwOdRadioButton";
			this.centrOwOdRadioButton.Size = new System.Drawing.Size(311, 17);
			this.centrOwOdRadioButton.TabIndex = 1;
			this.centrOwOdRadioButton.TabStop = true;
			this.centrOwOdRadioButton.Text = "Utwórz warstwy opisów w centroidach wydzieleń i oddziałów";
			this.centrOwOdRadioButton.UseVisualStyleBackColor = true;
			this.centrOwOdRadioButton.CheckedChanged += new System.EventHandler(this.centrOwOdRadioButton_CheckedChanged);
			// 
			// noOwOdRadioButton
			// 
			this.noOwOdRadioButton.AutoSize = true;
			this.noOwOdRadioButton.Location = new System.Drawing.Point(10, 20);
			this.noOwOdRadioButton.Name = "noOwOdRadioButton";
			this.noOwOdRadioButton.Size = new System.Drawing.Size(247, 17);
			this.noOwOdRadioButton.TabIndex = 0;
			this.noOwOdRadioButton.Text = "Nie twórz warstw opisów wydzieleń i oddziałów";
			this.noOwOdRadioButton.UseVisualStyleBackColor = true;
			this.noOwOdRadioButton.CheckedChanged += new System.EventHandler(this.centrOwOdRadioButton_CheckedChanged);
			// 
			// DbGeomWizardForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(465, 267);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DbGeomWizardForm";
			this.Text = "Generowanie warstw pochodnych";
			this.Load += new System.EventHandler(this.DbGeomWizardForm_Load);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.ComboBox forestDistComboBox;
		private System.Windows.Forms.Label forestDistNrLabel;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label odPktLabel;
		private System.Windows.Forms.Label owPktLabel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton noOwOdRadioButton;
		private System.Windows.Forms.RadioButton centrOwOdRadioButton;
		private System.Windows.Forms.Button wydzPolFileBtn;
		private System.Windows.Forms.TextBox wydzPolFileTextBox;
		private System.Windows.Forms.Button odPktFileBtn;
		private System.Windows.Forms.Button owPktFileBtn;
		private System.Windows.Forms.Button oddzPolFileBtn;
		private System.Windows.Forms.TextBox odPktFileTextBox;
		private System.Windows.Forms.TextBox owPktFileTextBox;
		private System.Windows.Forms.TextBox oddzPolFileTextBox;
	}
}
