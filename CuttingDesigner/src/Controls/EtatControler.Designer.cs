namespace CuttingDesigner.Controls
{
    partial class EtatControler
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
            this.etatTable = new System.Data.DataTable();
            this.gospColumn = new System.Data.DataColumn();
            this.naborColumn = new System.Data.DataColumn();
            this.etatColumn = new System.Data.DataColumn();
            this.liczbaColumn = new System.Data.DataColumn();
            this.powColumn = new System.Data.DataColumn();
            this.zapasColumn = new System.Data.DataColumn();
            this.etatGridView = new System.Windows.Forms.DataGridView();
            this.gospGridColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.naborGridColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.etatGridColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.liczbaGridColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.powGridColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.zapasGridColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.etatTable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.etatGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // etatTable
            // 
            this.gospColumn.ColumnName = "GOSP";
            this.naborColumn.ColumnName = "NABOR";
            this.naborColumn.DataType = typeof(bool);
            this.etatColumn.ColumnName = "ETAT";
            this.etatColumn.DataType = typeof(double);
            this.liczbaColumn.ColumnName = "LICZBA";
            this.liczbaColumn.DataType = typeof(int);
            this.powColumn.ColumnName = "POW";
            this.powColumn.DataType = typeof(double);
            this.zapasColumn.ColumnName = "ZAPAS";
            this.zapasColumn.DataType = typeof(int);
            this.etatTable.Columns.AddRange(new System.Data.DataColumn[] {
            this.gospColumn,
            this.naborColumn,
            this.etatColumn,
            this.liczbaColumn,
            this.powColumn,
            this.zapasColumn});
            this.etatTable.TableName = "ETAT";
            this.etatTable.ColumnChanged += new System.Data.DataColumnChangeEventHandler(this.etatTable_ColumnChanged);
            // 
            // etatGridView
            // 
            this.etatGridView.AllowUserToAddRows = false;
            this.etatGridView.AllowUserToDeleteRows = false;
            this.etatGridView.AutoGenerateColumns = false;
            this.etatGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.gospGridColumn,
            this.naborGridColumn,
            this.etatGridColumn,
            this.liczbaGridColumn,
            this.powGridColumn,
            this.zapasGridColumn});
            this.etatGridView.DataSource = this.etatTable;
            this.etatGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.etatGridView.Location = new System.Drawing.Point(0, 0);
            this.etatGridView.Name = "etatGridView";
            this.etatGridView.RowHeadersVisible = false;
            this.etatGridView.Size = new System.Drawing.Size(600, 120);
            this.etatGridView.TabIndex = 0;
            // 
            // gospGridColumn
            // 
            this.gospGridColumn.DataPropertyName = "GOSP";
            this.gospGridColumn.HeaderText = "Gospodarstwo";
            this.gospGridColumn.Name = "gospGridColumn";
            this.gospGridColumn.ReadOnly = true;
            // 
            // naborGridColumn
            // 
            this.naborGridColumn.DataPropertyName = "NABOR";
            this.naborGridColumn.HeaderText = "Nabór";
            this.naborGridColumn.Name = "naborGridColumn";
            this.naborGridColumn.ReadOnly = true;
            // 
            // etatGridColumn
            // 
            this.etatGridColumn.DataPropertyName = "ETAT";
            this.etatGridColumn.HeaderText = "Etat [ha]";
            this.etatGridColumn.Name = "etatGridColumn";
            // 
            // liczbaGridColumn
            // 
            this.liczbaGridColumn.DataPropertyName = "LICZBA";
            this.liczbaGridColumn.HeaderText = "Liczba pasów w planie";
            this.liczbaGridColumn.Name = "liczbaGridColumn";
            this.liczbaGridColumn.ReadOnly = true;
            // 
            // powGridColumn
            // 
            this.powGridColumn.DataPropertyName = "POW";
            this.powGridColumn.HeaderText = "Powierzchnia w planie [ha]";
            this.powGridColumn.Name = "powGridColumn";
            this.powGridColumn.ReadOnly = true;
            // 
            // zapasGridColumn
            // 
            this.zapasGridColumn.DataPropertyName = "ZAPAS";
            this.zapasGridColumn.HeaderText = "Zapas w planie [m3]";
            this.zapasGridColumn.Name = "zapasGridColumn";
            this.zapasGridColumn.ReadOnly = true;
            // 
            // EtatControler
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.etatGridView);
            this.Name = "EtatControler";
            this.Size = new System.Drawing.Size(600, 120);
            ((System.ComponentModel.ISupportInitialize)(this.etatTable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.etatGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Data.DataTable etatTable;
        private System.Data.DataColumn gospColumn;
        private System.Data.DataColumn naborColumn;
        private System.Data.DataColumn etatColumn;
        private System.Data.DataColumn liczbaColumn;
        private System.Data.DataColumn powColumn;
        private System.Data.DataColumn zapasColumn;
        private System.Windows.Forms.DataGridView etatGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn gospGridColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn naborGridColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn etatGridColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn liczbaGridColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn powGridColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn zapasGridColumn;
    }
}
