namespace CuttingDesigner.Forms
{
    partial class WydzBlForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WydzBlForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.inputLayerGroupBox = new System.Windows.Forms.GroupBox();
            this.ostPolFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.ostPolLabel = new System.Windows.Forms.Label();
            this.linieLabel = new System.Windows.Forms.Label();
            this.wydzRebFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.wydzRebLabel = new System.Windows.Forms.Label();
            this.linieFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.ostLinFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.ostLinLabel = new System.Windows.Forms.Label();
            this.wydzBlFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.wydzBlLabel = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.wydzBlRedFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.wydzBlRedLabel = new System.Windows.Forms.Label();
            this.pasZrebFileTextBox = new TalvaVo.Windows.Controls.FileTextBox();
            this.pasZrebLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.optTopPanel = new System.Windows.Forms.Panel();
            this.useLinesCheckBox = new System.Windows.Forms.CheckBox();
            this.inputLayerGroupBox.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.optTopPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(269, 21);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(73, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "&Anuluj";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(190, 21);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(73, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // inputLayerGroupBox
            // 
            this.inputLayerGroupBox.Controls.Add(this.ostPolFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.ostPolLabel);
            this.inputLayerGroupBox.Controls.Add(this.linieLabel);
            this.inputLayerGroupBox.Controls.Add(this.wydzRebFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.wydzRebLabel);
            this.inputLayerGroupBox.Controls.Add(this.linieFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.ostLinFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.ostLinLabel);
            this.inputLayerGroupBox.Controls.Add(this.wydzBlFileTextBox);
            this.inputLayerGroupBox.Controls.Add(this.wydzBlLabel);
            this.inputLayerGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.inputLayerGroupBox.Location = new System.Drawing.Point(0, 43);
            this.inputLayerGroupBox.Name = "inputLayerGroupBox";
            this.inputLayerGroupBox.Size = new System.Drawing.Size(533, 180);
            this.inputLayerGroupBox.TabIndex = 12;
            this.inputLayerGroupBox.TabStop = false;
            this.inputLayerGroupBox.Text = "Warstwy wejściowe";
            // 
            // ostPolFileTextBox
            // 
            this.ostPolFileTextBox.Filter = "ost_pol.shp|ost_pol.shp|*.shp|*.shp";
            this.ostPolFileTextBox.Location = new System.Drawing.Point(190, 107);
            this.ostPolFileTextBox.Name = "ostPolFileTextBox";
            this.ostPolFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.ostPolFileTextBox.TabIndex = 3;
            // 
            // ostPolLabel
            // 
            this.ostPolLabel.AutoSize = true;
            this.ostPolLabel.Location = new System.Drawing.Point(8, 109);
            this.ostPolLabel.Name = "ostPolLabel";
            this.ostPolLabel.Size = new System.Drawing.Size(43, 13);
            this.ostPolLabel.TabIndex = 24;
            this.ostPolLabel.Text = "Ostępy:";
            // 
            // linieLabel
            // 
            this.linieLabel.Enabled = false;
            this.linieLabel.Location = new System.Drawing.Point(9, 140);
            this.linieLabel.Name = "linieLabel";
            this.linieLabel.Size = new System.Drawing.Size(85, 29);
            this.linieLabel.TabIndex = 22;
            this.linieLabel.Text = "Linie:";
            // 
            // wydzRebFileTextBox
            // 
            this.wydzRebFileTextBox.Filter = "wydz_reb.shp|wydz_reb.shp|*.shp|*.shp";
            this.wydzRebFileTextBox.Location = new System.Drawing.Point(191, 78);
            this.wydzRebFileTextBox.Name = "wydzRebFileTextBox";
            this.wydzRebFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.wydzRebFileTextBox.TabIndex = 2;
            // 
            // wydzRebLabel
            // 
            this.wydzRebLabel.AutoSize = true;
            this.wydzRebLabel.Location = new System.Drawing.Point(9, 80);
            this.wydzRebLabel.Name = "wydzRebLabel";
            this.wydzRebLabel.Size = new System.Drawing.Size(175, 13);
            this.wydzRebLabel.TabIndex = 20;
            this.wydzRebLabel.Text = "Wydzielenia do pozysk. (wydz_reb):";
            // 
            // linieFileTextBox
            // 
            this.linieFileTextBox.Enabled = false;
            this.linieFileTextBox.Filter = "*.shp|*.shp";
            this.linieFileTextBox.Location = new System.Drawing.Point(191, 140);
            this.linieFileTextBox.Name = "linieFileTextBox";
            this.linieFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.linieFileTextBox.TabIndex = 4;
            // 
            // ostLinFileTextBox
            // 
            this.ostLinFileTextBox.Filter = "ost_lin.shp|ost_lin.shp|*.shp|*.shp";
            this.ostLinFileTextBox.Location = new System.Drawing.Point(191, 49);
            this.ostLinFileTextBox.Name = "ostLinFileTextBox";
            this.ostLinFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.ostLinFileTextBox.TabIndex = 1;
            // 
            // ostLinLabel
            // 
            this.ostLinLabel.AutoSize = true;
            this.ostLinLabel.Location = new System.Drawing.Point(9, 53);
            this.ostLinLabel.Name = "ostLinLabel";
            this.ostLinLabel.Size = new System.Drawing.Size(71, 13);
            this.ostLinLabel.TabIndex = 15;
            this.ostLinLabel.Text = "Kierunki cięć:";
            // 
            // wydzBlFileTextBox
            // 
            this.wydzBlFileTextBox.Filter = "wydz_bl.shp|wydz_bl.shp|*.shp|*.shp";
            this.wydzBlFileTextBox.Location = new System.Drawing.Point(192, 19);
            this.wydzBlFileTextBox.Name = "wydzBlFileTextBox";
            this.wydzBlFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.wydzBlFileTextBox.TabIndex = 0;
            // 
            // wydzBlLabel
            // 
            this.wydzBlLabel.AutoSize = true;
            this.wydzBlLabel.Location = new System.Drawing.Point(10, 23);
            this.wydzBlLabel.Name = "wydzBlLabel";
            this.wydzBlLabel.Size = new System.Drawing.Size(76, 13);
            this.wydzBlLabel.TabIndex = 4;
            this.wydzBlLabel.Text = "Bloki zrębowe:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.wydzBlRedFileTextBox);
            this.groupBox2.Controls.Add(this.wydzBlRedLabel);
            this.groupBox2.Controls.Add(this.pasZrebFileTextBox);
            this.groupBox2.Controls.Add(this.pasZrebLabel);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 223);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(533, 145);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Warstwy wynikowe";
            // 
            // wydzBlRedFileTextBox
            // 
            this.wydzBlRedFileTextBox.Enabled = false;
            this.wydzBlRedFileTextBox.FileMode = default(TalvaVo.Windows.Controls.FileTextBox.FileModeEnum);
            this.wydzBlRedFileTextBox.Filter = "wydz_bl_red.shp|wydz_bl_red.shp|*.shp|*.shp";
            this.wydzBlRedFileTextBox.Location = new System.Drawing.Point(191, 48);
            this.wydzBlRedFileTextBox.Name = "wydzBlRedFileTextBox";
            this.wydzBlRedFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.wydzBlRedFileTextBox.TabIndex = 6;
            // 
            // wydzBlRedLabel
            // 
            this.wydzBlRedLabel.AutoSize = true;
            this.wydzBlRedLabel.Enabled = false;
            this.wydzBlRedLabel.Location = new System.Drawing.Point(11, 54);
            this.wydzBlRedLabel.Name = "wydzBlRedLabel";
            this.wydzBlRedLabel.Size = new System.Drawing.Size(143, 13);
            this.wydzBlRedLabel.TabIndex = 19;
            this.wydzBlRedLabel.Text = "Bloki zrębowe zredukowane:";
            // 
            // pasZrebFileTextBox
            // 
            this.pasZrebFileTextBox.FileMode = default(TalvaVo.Windows.Controls.FileTextBox.FileModeEnum);
            this.pasZrebFileTextBox.Filter = "ost_lin.shp|ost_lin.shp|*.shp|*.shp";
            this.pasZrebFileTextBox.Location = new System.Drawing.Point(191, 19);
            this.pasZrebFileTextBox.Name = "pasZrebFileTextBox";
            this.pasZrebFileTextBox.Size = new System.Drawing.Size(329, 23);
            this.pasZrebFileTextBox.TabIndex = 5;
            // 
            // pasZrebLabel
            // 
            this.pasZrebLabel.AutoSize = true;
            this.pasZrebLabel.Location = new System.Drawing.Point(10, 25);
            this.pasZrebLabel.Name = "pasZrebLabel";
            this.pasZrebLabel.Size = new System.Drawing.Size(156, 13);
            this.pasZrebLabel.TabIndex = 10;
            this.pasZrebLabel.Text = "Pasy zrębowe w wydzieleniach:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 307);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(533, 61);
            this.panel1.TabIndex = 14;
            // 
            // optTopPanel
            // 
            this.optTopPanel.Controls.Add(this.useLinesCheckBox);
            this.optTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.optTopPanel.Location = new System.Drawing.Point(0, 0);
            this.optTopPanel.Name = "optTopPanel";
            this.optTopPanel.Size = new System.Drawing.Size(533, 43);
            this.optTopPanel.TabIndex = 15;
            // 
            // useLinesCheckBox
            // 
            this.useLinesCheckBox.AutoSize = true;
            this.useLinesCheckBox.Location = new System.Drawing.Point(15, 12);
            this.useLinesCheckBox.Name = "useLinesCheckBox";
            this.useLinesCheckBox.Size = new System.Drawing.Size(391, 17);
            this.useLinesCheckBox.TabIndex = 9;
            this.useLinesCheckBox.Text = "Wykorzystaj warstwę liniową do zredukowanie powierzchni pasów zrębowych";
            this.useLinesCheckBox.UseVisualStyleBackColor = true;
            this.useLinesCheckBox.CheckedChanged += new System.EventHandler(this.useLinesCheckBox_CheckedChanged);
            // 
            // WydzBlForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(533, 368);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.inputLayerGroupBox);
            this.Controls.Add(this.optTopPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WydzBlForm";
            this.Text = "Generowanie warstwy kierunków cięć";
            this.Load += new System.EventHandler(this.WydzBlForm_Load);
            this.inputLayerGroupBox.ResumeLayout(false);
            this.inputLayerGroupBox.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.optTopPanel.ResumeLayout(false);
            this.optTopPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.GroupBox inputLayerGroupBox;
        private System.Windows.Forms.Label wydzBlLabel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label pasZrebLabel;
        private TalvaVo.Windows.Controls.FileTextBox wydzBlFileTextBox;
        private TalvaVo.Windows.Controls.FileTextBox pasZrebFileTextBox;
        private TalvaVo.Windows.Controls.FileTextBox ostLinFileTextBox;
        private System.Windows.Forms.Label ostLinLabel;
        private System.Windows.Forms.Panel panel1;
        private TalvaVo.Windows.Controls.FileTextBox linieFileTextBox;
        private TalvaVo.Windows.Controls.FileTextBox wydzRebFileTextBox;
        private System.Windows.Forms.Label wydzRebLabel;
        private System.Windows.Forms.Panel optTopPanel;
        private System.Windows.Forms.Label linieLabel;
        private TalvaVo.Windows.Controls.FileTextBox wydzBlRedFileTextBox;
        private System.Windows.Forms.Label wydzBlRedLabel;
        private System.Windows.Forms.CheckBox useLinesCheckBox;
        private TalvaVo.Windows.Controls.FileTextBox ostPolFileTextBox;
        private System.Windows.Forms.Label ostPolLabel;
    }
}
