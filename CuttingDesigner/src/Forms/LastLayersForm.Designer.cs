namespace CuttingDesigner.Forms
{
    partial class LastLayersForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LastLayersForm));
            this.infoLabel = new System.Windows.Forms.Label();
            this.filesCheckedListBox = new System.Windows.Forms.CheckedListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.yesButton = new System.Windows.Forms.Button();
            this.noButton = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoLabel.Location = new System.Drawing.Point(0, 0);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.infoLabel.Size = new System.Drawing.Size(484, 30);
            this.infoLabel.TabIndex = 0;
            this.infoLabel.Text = "Czy wczytać zaznaczone warstwy otwarte ostatnio w tym obrębie?";
            this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // filesCheckedListBox
            // 
            this.filesCheckedListBox.CheckOnClick = true;
            this.filesCheckedListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesCheckedListBox.FormattingEnabled = true;
            this.filesCheckedListBox.Location = new System.Drawing.Point(0, 30);
            this.filesCheckedListBox.Name = "filesCheckedListBox";
            this.filesCheckedListBox.Size = new System.Drawing.Size(484, 184);
            this.filesCheckedListBox.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.yesButton);
            this.panel1.Controls.Add(this.noButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 214);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(484, 48);
            this.panel1.TabIndex = 2;
            // 
            // yesButton
            // 
            this.yesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.yesButton.Location = new System.Drawing.Point(163, 13);
            this.yesButton.Name = "yesButton";
            this.yesButton.Size = new System.Drawing.Size(73, 23);
            this.yesButton.TabIndex = 0;
            this.yesButton.Text = "&Tak";
            this.yesButton.UseVisualStyleBackColor = true;
            // 
            // noButton
            // 
            this.noButton.DialogResult = System.Windows.Forms.DialogResult.No;
            this.noButton.Location = new System.Drawing.Point(248, 13);
            this.noButton.Name = "noButton";
            this.noButton.Size = new System.Drawing.Size(73, 23);
            this.noButton.TabIndex = 1;
            this.noButton.Text = "&Nie";
            this.noButton.UseVisualStyleBackColor = true;
            // 
            // LastLayersForm
            // 
            this.AcceptButton = this.yesButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.noButton;
            this.ClientSize = new System.Drawing.Size(484, 262);
            this.Controls.Add(this.filesCheckedListBox);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LastLayersForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ostatnio otwarte warstwy";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.CheckedListBox filesCheckedListBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button yesButton;
        private System.Windows.Forms.Button noButton;
    }
}
