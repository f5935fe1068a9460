namespace CuttingDesigner.Forms
{
    partial class OstPolWizardForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OstPolWizardForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.inputLayerGroupBox = new System.Windows.Forms.GroupBox();
            this.useLayerFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.useLayerLabel = new System.Windows.Forms.Label();
            this.oddzPolFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.oddzPolLabel = new System.Windows.Forms.Label();
            this.ostPolFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.ostPolLabel = new System.Windows.Forms.Label();
            this.outputLayerGroupBox = new System.Windows.Forms.GroupBox();
            this.outputLayerFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.outputLayerLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.optTopPanel = new System.Windows.Forms.Panel();
            this.useLayerCheckBox = new System.Windows.Forms.CheckBox();
            this.inputLayerGroupBox.SuspendLayout();
            this.outputLayerGroupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.optTopPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(269, 13);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(73, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "&Anuluj";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(190, 13);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(73, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // inputLayerGroupBox
            // 
            this.inputLayerGroupBox.Controls.Add(this.useLayerFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.useLayerLabel);
            this.inputLayerGroupBox.Controls.Add(this.oddzPolFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.oddzPolLabel);
            this.inputLayerGroupBox.Controls.Add(this.ostPolFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.ostPolLabel);
            this.inputLayerGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.inputLayerGroupBox.Location = new System.Drawing.Point(0, 43);
            this.inputLayerGroupBox.Name = "inputLayerGroupBox";
            this.inputLayerGroupBox.Size = new System.Drawing.Size(533, 110);
            this.inputLayerGroupBox.TabIndex = 1;
            this.inputLayerGroupBox.TabStop = false;
            this.inputLayerGroupBox.Text = "Warstwy wejściowe";
            // 
            // useLayerFileTextBox
            // 
            this.useLayerFileTextBox.Enabled = false;
            this.useLayerFileTextBox.Filter = "*.shp|*.shp";
            this.useLayerFileTextBox.Location = new System.Drawing.Point(191, 77);
            this.useLayerFileTextBox.Name = "useLayerFileTextBox";
            this.useLayerFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.useLayerFileTextBox.TabIndex = 3;
            // 
            // useLayerLabel
            // 
            this.useLayerLabel.AutoSize = true;
            this.useLayerLabel.Enabled = false;
            this.useLayerLabel.Location = new System.Drawing.Point(10, 81);
            this.useLayerLabel.Name = "useLayerLabel";
            this.useLayerLabel.Size = new System.Drawing.Size(31, 13);
            this.useLayerLabel.TabIndex = 10;
            this.useLayerLabel.Text = "Linie:";
            // 
            // oddzPolFileTextBox
            // 
            this.oddzPolFileTextBox.Filter = "oddz_pol.shp|oddz_pol.shp|*.shp|*.shp";
            this.oddzPolFileTextBox.Location = new System.Drawing.Point(191, 48);
            this.oddzPolFileTextBox.Name = "oddzPolFileTextBox";
            this.oddzPolFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.oddzPolFileTextBox.TabIndex = 2;
            // 
            // oddzPolLabel
            // 
            this.oddzPolLabel.AutoSize = true;
            this.oddzPolLabel.Location = new System.Drawing.Point(10, 52);
            this.oddzPolLabel.Name = "oddzPolLabel";
            this.oddzPolLabel.Size = new System.Drawing.Size(52, 13);
            this.oddzPolLabel.TabIndex = 9;
            this.oddzPolLabel.Text = "Oddziały:";
            // 
            // ostPolFileTextBox
            // 
            this.ostPolFileTextBox.Filter = "ost_pol.shp|ost_pol.shp|*.shp|*.shp";
            this.ostPolFileTextBox.Location = new System.Drawing.Point(191, 19);
            this.ostPolFileTextBox.Name = "ostPolFileTextBox";
            this.ostPolFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.ostPolFileTextBox.TabIndex = 1;
            // 
            // ostPolLabel
            // 
            this.ostPolLabel.AutoSize = true;
            this.ostPolLabel.Location = new System.Drawing.Point(10, 23);
            this.ostPolLabel.Name = "ostPolLabel";
            this.ostPolLabel.Size = new System.Drawing.Size(43, 13);
            this.ostPolLabel.TabIndex = 8;
            this.ostPolLabel.Text = "Ostępy:";
            // 
            // outputLayerGroupBox
            // 
            this.outputLayerGroupBox.Controls.Add(this.outputLayerFileTextBox);
            this.outputLayerGroupBox.Controls.Add(this.outputLayerLabel);
            this.outputLayerGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputLayerGroupBox.Location = new System.Drawing.Point(0, 153);
            this.outputLayerGroupBox.Name = "outputLayerGroupBox";
            this.outputLayerGroupBox.Size = new System.Drawing.Size(533, 52);
            this.outputLayerGroupBox.TabIndex = 2;
            this.outputLayerGroupBox.TabStop = false;
            this.outputLayerGroupBox.Text = "Warstwa wynikowa";
            // 
            // outputLayerFileTextBox
            // 
            this.outputLayerFileTextBox.FileMode = TalvaVo.Windows.Controls.FileTextBox.FileModeEnum.SAVE;
            this.outputLayerFileTextBox.Filter = "ost_lin.shp|ost_lin.shp|*.shp|*.shp";
            this.outputLayerFileTextBox.Location = new System.Drawing.Point(191, 19);
            this.outputLayerFileTextBox.Name = "outputLayerFileTextBox";
            this.outputLayerFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.outputLayerFileTextBox.TabIndex = 4;
            // 
            // outputLayerLabel
            // 
            this.outputLayerLabel.AutoSize = true;
            this.outputLayerLabel.Location = new System.Drawing.Point(10, 23);
            this.outputLayerLabel.Name = "outputLayerLabel";
            this.outputLayerLabel.Size = new System.Drawing.Size(71, 13);
            this.outputLayerLabel.TabIndex = 11;
            this.outputLayerLabel.Text = "Kierunki cięć:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 205);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(533, 48);
            this.panel1.TabIndex = 3;
            // 
            // optTopPanel
            // 
            this.optTopPanel.Controls.Add(this.useLayerCheckBox);
            this.optTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.optTopPanel.Location = new System.Drawing.Point(0, 0);
            this.optTopPanel.Name = "optTopPanel";
            this.optTopPanel.Size = new System.Drawing.Size(533, 43);
            this.optTopPanel.TabIndex = 0;
            // 
            // useLayerCheckBox
            // 
            this.useLayerCheckBox.AutoSize = true;
            this.useLayerCheckBox.Location = new System.Drawing.Point(15, 12);
            this.useLayerCheckBox.Name = "useLayerCheckBox";
            this.useLayerCheckBox.Size = new System.Drawing.Size(320, 17);
            this.useLayerCheckBox.TabIndex = 0;
            this.useLayerCheckBox.Text = "Utwórz kierunki cięć na podstawie warstwy liniowej";
            this.useLayerCheckBox.UseVisualStyleBackColor = true;
            this.useLayerCheckBox.CheckedChanged += new System.EventHandler(this.useLayerCheckBox_CheckedChanged);
            // 
            // OstPolWizardForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(533, 253);
            this.Controls.Add(this.outputLayerGroupBox);
            this.Controls.Add(this.inputLayerGroupBox);
            this.Controls.Add(this.optTopPanel);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OstPolWizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Generowanie warstwy kierunków cięć";
            this.Load += new System.EventHandler(this.OstPolWizardForm_Load);
            this.inputLayerGroupBox.ResumeLayout(false);
            this.inputLayerGroupBox.PerformLayout();
            this.outputLayerGroupBox.ResumeLayout(false);
            this.outputLayerGroupBox.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.optTopPanel.ResumeLayout(false);
            this.optTopPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.GroupBox inputLayerGroupBox;
        private TalvaVo.Windows.Controls.FileTextBox ostPolFileTextBox;
        private System.Windows.Forms.Label ostPolLabel;
        private TalvaVo.Windows.Controls.FileTextBox oddzPolFileTextBox;
        private System.Windows.Forms.Label oddzPolLabel;
        private TalvaVo.Windows.Controls.FileTextBox useLayerFileTextBox;
        private System.Windows.Forms.Label useLayerLabel;
        private System.Windows.Forms.GroupBox outputLayerGroupBox;
        private TalvaVo.Windows.Controls.FileTextBox outputLayerFileTextBox;
        private System.Windows.Forms.Label outputLayerLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel optTopPanel;
        private System.Windows.Forms.CheckBox useLayerCheckBox;
    }
}
