namespace CuttingDesigner.Forms
{
    partial class PasZrebListForm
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
            this.pasZrebListView = new System.Windows.Forms.ListView();
            this.lpColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.adresColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.nrDzColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.statusColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.powColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.rColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // pasZrebListView
            // 
            this.pasZrebListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lpColumnHeader,
            this.adresColumnHeader,
            this.nrDzColumnHeader,
            this.statusColumnHeader,
            this.powColumnHeader,
            this.rColumnHeader});
            this.pasZrebListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pasZrebListView.FullRowSelect = true;
            this.pasZrebListView.GridLines = true;
            this.pasZrebListView.HideSelection = false;
            this.pasZrebListView.Location = new System.Drawing.Point(0, 0);
            this.pasZrebListView.MultiSelect = false;
            this.pasZrebListView.Name = "pasZrebListView";
            this.pasZrebListView.Size = new System.Drawing.Size(584, 362);
            this.pasZrebListView.TabIndex = 0;
            this.pasZrebListView.UseCompatibleStateImageBehavior = false;
            this.pasZrebListView.View = System.Windows.Forms.View.Details;
            this.pasZrebListView.SelectedIndexChanged += new System.EventHandler(this.pasZrebListView_SelectedIndexChanged);
            // 
            // lpColumnHeader
            // 
            this.lpColumnHeader.Text = "Lp.";
            this.lpColumnHeader.Width = 40;
            // 
            // adresColumnHeader
            // 
            this.adresColumnHeader.Text = "Adres";
            this.adresColumnHeader.Width = 200;
            // 
            // nrDzColumnHeader
            // 
            this.nrDzColumnHeader.Text = "Nr działki";
            this.nrDzColumnHeader.Width = 70;
            // 
            // statusColumnHeader
            // 
            this.statusColumnHeader.Text = "Status";
            this.statusColumnHeader.Width = 90;
            // 
            // powColumnHeader
            // 
            this.powColumnHeader.Text = "Pow. [ha]";
            this.powColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.powColumnHeader.Width = 80;
            // 
            // rColumnHeader
            // 
            this.rColumnHeader.Text = "Pilność";
            this.rColumnHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.rColumnHeader.Width = 80;
            // 
            // PasZrebListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.pasZrebListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "PasZrebListForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Lista pasów zrębowych w wydzieleniach";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView pasZrebListView;
        private System.Windows.Forms.ColumnHeader lpColumnHeader;
        private System.Windows.Forms.ColumnHeader adresColumnHeader;
        private System.Windows.Forms.ColumnHeader nrDzColumnHeader;
        private System.Windows.Forms.ColumnHeader statusColumnHeader;
        private System.Windows.Forms.ColumnHeader powColumnHeader;
        private System.Windows.Forms.ColumnHeader rColumnHeader;
    }
}
