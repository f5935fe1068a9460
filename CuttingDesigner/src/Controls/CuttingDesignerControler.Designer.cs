namespace CuttingDesigner.Controls
{
    partial class CuttingDesignerControler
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

        #region Kod wygenerowany przez Projektanta składników

        /// <summary>
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować
        /// zawartości tej metody z edytorem kodu.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.selectButton = new System.Windows.Forms.ToolStripButton();
            this.statusButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.editPointsButton = new System.Windows.Forms.ToolStripButton();
            this.snapButton = new System.Windows.Forms.ToolStripButton();
            this.saveButton = new System.Windows.Forms.ToolStripButton();
            this.cancelButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectButton,
            this.statusButton,
            this.toolStripSeparator1,
            this.editPointsButton,
            this.snapButton,
            this.saveButton,
            this.cancelButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(400, 29);
            this.toolStrip.TabIndex = 0;
            // 
            // selectButton
            // 
            this.selectButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.selectButton.Image = global::CuttingDesigner.Properties.Resources.edit_selectobject;
            this.selectButton.Name = "selectButton";
            this.selectButton.Size = new System.Drawing.Size(23, 26);
            this.selectButton.ToolTipText = "Zaznaczanie obiektów";
            this.selectButton.Click += new System.EventHandler(this.selectButton_Click);
            // 
            // statusButton
            // 
            this.statusButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statusButton.Image = global::CuttingDesigner.Properties.Resources.changestatus;
            this.statusButton.Name = "statusButton";
            this.statusButton.Size = new System.Drawing.Size(23, 26);
            this.statusButton.ToolTipText = "Zmiana statusu pasa zrębowego (do planu / poza planem)";
            this.statusButton.Click += new System.EventHandler(this.statusButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 29);
            // 
            // editPointsButton
            // 
            this.editPointsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.editPointsButton.Image = global::CuttingDesigner.Properties.Resources.editPoints;
            this.editPointsButton.Name = "editPointsButton";
            this.editPointsButton.Size = new System.Drawing.Size(23, 26);
            this.editPointsButton.ToolTipText = "Edycja punktów zaznaczonego obiektu";
            this.editPointsButton.Click += new System.EventHandler(this.editPointsButton_Click);
            // 
            // snapButton
            // 
            this.snapButton.CheckOnClick = true;
            this.snapButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.snapButton.Image = global::CuttingDesigner.Properties.Resources.editSnap;
            this.snapButton.Name = "snapButton";
            this.snapButton.Size = new System.Drawing.Size(23, 26);
            this.snapButton.ToolTipText = "Przyciąganie do punktów warstw";
            this.snapButton.Click += new System.EventHandler(this.snapButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveButton.Image = global::CuttingDesigner.Properties.Resources.editSave;
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(23, 26);
            this.saveButton.ToolTipText = "Zapisz zmiany";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cancelButton.Image = global::CuttingDesigner.Properties.Resources.editCancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(23, 26);
            this.cancelButton.ToolTipText = "Anuluj zmiany";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // CuttingDesignerControler
            // 
            this.Controls.Add(this.toolStrip);
            this.Name = "CuttingDesignerControler";
            this.Size = new System.Drawing.Size(400, 29);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton selectButton;
        private System.Windows.Forms.ToolStripButton statusButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton editPointsButton;
        private System.Windows.Forms.ToolStripButton snapButton;
        private System.Windows.Forms.ToolStripButton saveButton;
        private System.Windows.Forms.ToolStripButton cancelButton;
    }
}
