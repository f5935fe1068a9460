namespace CuttingDesigner.Forms
{
    partial class FindCompartmentForm
    {
        /// <summary>
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Wyczyść wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta formularzy systemu Windows

        /// <summary>
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować
        /// zawartość tej metody z edytorem kodu.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindCompartmentForm));
            this.forestDistrictLabel = new System.Windows.Forms.Label();
            this.forestDistrictValueLabel = new System.Windows.Forms.Label();
            this.compartmentLabel = new System.Windows.Forms.Label();
            this.compartmentTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // forestDistrictLabel
            // 
            this.forestDistrictLabel.AutoSize = true;
            this.forestDistrictLabel.Location = new System.Drawing.Point(12, 15);
            this.forestDistrictLabel.Name = "forestDistrictLabel";
            this.forestDistrictLabel.Size = new System.Drawing.Size(40, 13);
            this.forestDistrictLabel.TabIndex = 0;
            this.forestDistrictLabel.Text = "Obręb:";
            // 
            // forestDistrictValueLabel
            // 
            this.forestDistrictValueLabel.AutoSize = true;
            this.forestDistrictValueLabel.Location = new System.Drawing.Point(110, 15);
            this.forestDistrictValueLabel.Name = "forestDistrictValueLabel";
            this.forestDistrictValueLabel.Size = new System.Drawing.Size(0, 13);
            this.forestDistrictValueLabel.TabIndex = 1;
            // 
            // compartmentLabel
            // 
            this.compartmentLabel.AutoSize = true;
            this.compartmentLabel.Location = new System.Drawing.Point(12, 44);
            this.compartmentLabel.Name = "compartmentLabel";
            this.compartmentLabel.Size = new System.Drawing.Size(86, 13);
            this.compartmentLabel.TabIndex = 2;
            this.compartmentLabel.Text = "Numer oddziału:";
            // 
            // compartmentTextBox
            // 
            this.compartmentTextBox.Location = new System.Drawing.Point(110, 41);
            this.compartmentTextBox.MaxLength = 6;
            this.compartmentTextBox.Name = "compartmentTextBox";
            this.compartmentTextBox.Size = new System.Drawing.Size(100, 20);
            this.compartmentTextBox.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(38, 78);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(73, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "&Szukaj";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(117, 78);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(73, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "&Anuluj";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // FindCompartmentForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(228, 115);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.compartmentTextBox);
            this.Controls.Add(this.compartmentLabel);
            this.Controls.Add(this.forestDistrictValueLabel);
            this.Controls.Add(this.forestDistrictLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindCompartmentForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Znajdź oddział";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label forestDistrictLabel;
        private System.Windows.Forms.Label forestDistrictValueLabel;
        private System.Windows.Forms.Label compartmentLabel;
        private System.Windows.Forms.TextBox compartmentTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
