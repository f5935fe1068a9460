namespace CuttingDesigner.Forms
{
    partial class InOutLayerWizardForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InOutLayerWizardForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.inputLayerGroupBox = new System.Windows.Forms.GroupBox();
            this.inputLayer2FileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.inputLayer2Label = new System.Windows.Forms.Label();
            this.inputLayerFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.inputLayerLabel = new System.Windows.Forms.Label();
            this.outputLayerGroupBox = new System.Windows.Forms.GroupBox();
            this.outputLayerFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.outputLayerLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.inputLayerGroupBox.SuspendLayout();
            this.outputLayerGroupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(269, 13);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(73, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Anuluj";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(190, 13);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(73, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // inputLayerGroupBox
            // 
            this.inputLayerGroupBox.Controls.Add(this.inputLayer2FileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.inputLayer2Label);
            this.inputLayerGroupBox.Controls.Add(this.inputLayerFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.inputLayerLabel);
            this.inputLayerGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.inputLayerGroupBox.Location = new System.Drawing.Point(0, 0);
            this.inputLayerGroupBox.Name = "inputLayerGroupBox";
            this.inputLayerGroupBox.Size = new System.Drawing.Size(533, 80);
            this.inputLayerGroupBox.TabIndex = 0;
            this.inputLayerGroupBox.TabStop = false;
            this.inputLayerGroupBox.Text = "Warstwy wejściowe";
            // 
            // inputLayer2FileTextBox
            // 
            this.inputLayer2FileTextBox.Filter = "*.shp|*.shp";
            this.inputLayer2FileTextBox.Location = new System.Drawing.Point(191, 48);
            this.inputLayer2FileTextBox.Name = "inputLayer2FileTextBox";
            this.inputLayer2FileTextBox.Size = new System.Drawing.Size(329, 23);
            this.inputLayer2FileTextBox.TabIndex = 1;
            // 
            // inputLayer2Label
            // 
            this.inputLayer2Label.AutoSize = true;
            this.inputLayer2Label.Location = new System.Drawing.Point(10, 52);
            this.inputLayer2Label.Name = "inputLayer2Label";
            this.inputLayer2Label.Size = new System.Drawing.Size(100, 13);
            this.inputLayer2Label.TabIndex = 6;
            this.inputLayer2Label.Text = "Warstwa wejściowa:";
            // 
            // inputLayerFileTextBox
            // 
            this.inputLayerFileTextBox.Filter = "*.shp|*.shp";
            this.inputLayerFileTextBox.Location = new System.Drawing.Point(191, 19);
            this.inputLayerFileTextBox.Name = "inputLayerFileTextBox";
            this.inputLayerFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.inputLayerFileTextBox.TabIndex = 0;
            // 
            // inputLayerLabel
            // 
            this.inputLayerLabel.AutoSize = true;
            this.inputLayerLabel.Location = new System.Drawing.Point(10, 23);
            this.inputLayerLabel.Name = "inputLayerLabel";
            this.inputLayerLabel.Size = new System.Drawing.Size(100, 13);
            this.inputLayerLabel.TabIndex = 5;
            this.inputLayerLabel.Text = "Warstwa wejściowa:";
            // 
            // outputLayerGroupBox
            // 
            this.outputLayerGroupBox.Controls.Add(this.outputLayerFileTextBox);
            this.outputLayerGroupBox.Controls.Add(this.outputLayerLabel);
            this.outputLayerGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputLayerGroupBox.Location = new System.Drawing.Point(0, 80);
            this.outputLayerGroupBox.Name = "outputLayerGroupBox";
            this.outputLayerGroupBox.Size = new System.Drawing.Size(533, 52);
            this.outputLayerGroupBox.TabIndex = 1;
            this.outputLayerGroupBox.TabStop = false;
            this.outputLayerGroupBox.Text = "Warstwa wynikowa";
            // 
            // outputLayerFileTextBox
            // 
            this.outputLayerFileTextBox.FileMode = TalvaVo.Windows.Controls.FileTextBox.FileModeEnum.SAVE;
            this.outputLayerFileTextBox.Filter = "*.shp|*.shp";
            this.outputLayerFileTextBox.Location = new System.Drawing.Point(191, 19);
            this.outputLayerFileTextBox.Name = "outputLayerFileTextBox";
            this.outputLayerFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.outputLayerFileTextBox.TabIndex = 2;
            // 
            // outputLayerLabel
            // 
            this.outputLayerLabel.AutoSize = true;
            this.outputLayerLabel.Location = new System.Drawing.Point(10, 23);
            this.outputLayerLabel.Name = "outputLayerLabel";
            this.outputLayerLabel.Size = new System.Drawing.Size(96, 13);
            this.outputLayerLabel.TabIndex = 7;
            this.outputLayerLabel.Text = "Warstwa wynikowa:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 132);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(533, 48);
            this.panel1.TabIndex = 2;
            // 
            // InOutLayerWizardForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(533, 180);
            this.Controls.Add(this.outputLayerGroupBox);
            this.Controls.Add(this.inputLayerGroupBox);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InOutLayerWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Generowanie warstwy";
            this.Load += new System.EventHandler(this.InOutLayerWizardForm_Load);
            this.inputLayerGroupBox.ResumeLayout(false);
            this.inputLayerGroupBox.PerformLayout();
            this.outputLayerGroupBox.ResumeLayout(false);
            this.outputLayerGroupBox.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.GroupBox inputLayerGroupBox;
        private TalvaVo.Windows.Controls.FileTextBox inputLayerFileTextBox;
        private System.Windows.Forms.Label inputLayerLabel;
        private TalvaVo.Windows.Controls.FileTextBox inputLayer2FileTextBox;
        private System.Windows.Forms.Label inputLayer2Label;
        private System.Windows.Forms.GroupBox outputLayerGroupBox;
        private TalvaVo.Windows.Controls.FileTextBox outputLayerFileTextBox;
        private System.Windows.Forms.Label outputLayerLabel;
        private System.Windows.Forms.Panel panel1;
    }
}
