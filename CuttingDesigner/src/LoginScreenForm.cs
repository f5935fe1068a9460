/*
 * Shows a startup dialog that picks an Access .mdb data file, opens a connection to it and
 * remembers the chosen path in a per-user XML configuration. Load reads that configuration and
 * prefills the path, the "..." button lets the user browse for a file, and OK opens the
 * connection. If the connection opens, OK saves the path and closes the dialog with
 * DialogResult.OK; if it fails, the error is shown and the dialog stays open for another try.
 * Callers read DBManager, DataBaseName and ConfigSection once ShowDialog returns OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TalvaVo.Configuration;
using TalvaVo.Configuration.IO;
using System.IO;
using TalvaVo.DBManager;

namespace CuttingDesigner
{
	/// <summary>
	/// Summary description for LoginScreenForm.
	/// </summary>
	public class LoginScreenForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button basePathButton;
        private System.Windows.Forms.TextBox basePathTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;

        private ConfigurationSection configSection;
        private DBMBaseManager dbManager;

        #region Disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Nothing in this class assigns components, so this check keeps Dispose from
                // throwing on a null container.
                if (components != null) 
                {
                    components.Dispose();
                }
            }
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
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginScreenForm));
		    this.groupBox1 = new System.Windows.Forms.GroupBox();
		    this.basePathButton = new System.Windows.Forms.Button();
		    this.basePathTextBox = new System.Windows.Forms.TextBox();
		    this.okButton = new System.Windows.Forms.Button();
		    this.cancelButton = new System.Windows.Forms.Button();
		    this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
		    this.groupBox1.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // groupBox1
		    // 
		    this.groupBox1.Controls.Add(this.basePathButton);
		    this.groupBox1.Controls.Add(this.basePathTextBox);
		    this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
		    this.groupBox1.Location = new System.Drawing.Point(0, 0);
		    this.groupBox1.Name = "groupBox1";
		    this.groupBox1.Size = new System.Drawing.Size(416, 60);
		    this.groupBox1.TabIndex = 0;
		    this.groupBox1.TabStop = false;
		    this.groupBox1.Text = "Plik danych";
		    // 
		    // basePathButton
		    // 
		    this.basePathButton.Location = new System.Drawing.Point(377, 22);
		    this.basePathButton.Name = "basePathButton";
		    this.basePathButton.Size = new System.Drawing.Size(27, 19);
		    this.basePathButton.TabIndex = 1;
		    this.basePathButton.Text = "...";
		    this.basePathButton.UseVisualStyleBackColor = true;
		    this.basePathButton.Click += new System.EventHandler(this.button1_Click);
		    // 
		    // basePathTextBox
		    // 
		    this.basePathTextBox.Location = new System.Drawing.Point(18, 21);
		    this.basePathTextBox.Name = "basePathTextBox";
		    this.basePathTextBox.Size = new System.Drawing.Size(362, 20);
		    this.basePathTextBox.TabIndex = 0;
		    // 
		    // okButton
		    // 
		    this.okButton.Location = new System.Drawing.Point(127, 77);
		    this.okButton.Name = "okButton";
		    this.okButton.Size = new System.Drawing.Size(73, 23);
		    this.okButton.TabIndex = 2;
		    this.okButton.Text = "&OK";
		    this.okButton.UseVisualStyleBackColor = true;
		    this.okButton.Click += new System.EventHandler(this.okButton_Click);
		    // 
		    // cancelButton
		    // 
		    this.cancelButton.Location = new System.Drawing.Point(206, 77);
		    this.cancelButton.Name = "cancelButton";
		    this.cancelButton.Size = new System.Drawing.Size(73, 23);
		    this.cancelButton.TabIndex = 3;
		    this.cancelButton.Text = "&Anuluj";
		    this.cancelButton.UseVisualStyleBackColor = true;
		    this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
		    // 
		    // LoginScreenForm
		    // 
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.ClientSize = new System.Drawing.Size(416, 119);
		    this.Controls.Add(this.cancelButton);
		    this.Controls.Add(this.okButton);
		    this.Controls.Add(this.groupBox1);
		    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		    this.MaximizeBox = false;
		    this.MinimizeBox = false;
		    this.Name = "LoginScreenForm";
		    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		    this.Text = "TAKSATOR - Plan cięć";
		    this.Load += new System.EventHandler(this.LoginScreenForm_Load);
		    this.groupBox1.ResumeLayout(false);
		    this.groupBox1.PerformLayout();
		    this.ResumeLayout(false);
        }
        #endregion

        public LoginScreenForm()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Null until OK has been clicked at least once; after a failed attempt it holds the
        /// manager whose connection did not open.
        /// </summary>
        public DBMBaseManager DBManager
        {
            get { return dbManager; }
        }

        public string DataBaseName
        {
            get { return basePathTextBox.Text; }
        }

        /// <summary>
        /// Sekcja konfiguracji otwarta przy logowaniu; okno główne zapisuje w niej listy warstw obrębów.
        /// </summary>
        public ConfigurationSection ConfigSection
        {
            get { return configSection; }
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            // Each click builds a fresh manager from the current text, so a path edited after a
            // failure is picked up on retry.
            dbManager = new DBMOleAccessManager(basePathTextBox.Text);
            try
            {
                dbManager.Connection.Open();

                // The section is null only if Load did not reach InitSection; the connection then
                // succeeds without the path being saved.
                if (this.configSection != null)
                {
                    // The path is written only after the connection opened, so a path that fails
                    // to open never replaces the saved one.
                    configSection.InitString("Baza", basePathTextBox.Text);
                    configSection.SetString("Baza", basePathTextBox.Text);
                    configSection.Configuration.Write();
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Limits the browser to .mdb files, matching the OLE Access manager built in
            // okButton_Click.
            openFileDialog1.Filter = "(*.mdb)|*.mdb";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                basePathTextBox.Text = openFileDialog1.FileName;
            }
        }

        private void LoginScreenForm_Load(object sender, System.EventArgs e)
        {
            // open configuration
			string appName = "TAKSATOR";
			
			// Getting user config dir
			string workingDir = ConfigurationIOUtils.GetUserApplicationDataDirectory("TalvaVo", appName, null);
			
			// creating working dir if needed
            configSection = null;
			// The folder must exist before the config file inside it can be written by
			// okButton_Click.
			ConfigurationIOUtils.CreateDirectoriesIfNeeded(workingDir);		
			string configFilePath = Path.Combine(workingDir, appName + ".cfg.xml");
			XMLConfigurationIO io = new XMLConfigurationIO(configFilePath);
			ConfigurationBase baseConfig = ApplicationConfiguration.InitConfig(io);
			baseConfig.Read();
            configSection = baseConfig.InitSection("Baza", "");
            string basePath = "";

            // On first run the file or key is missing, so basePath stays empty.
            if (configSection.ContainsProperty("Baza"))
            {
                basePath = configSection.GetString("Baza");
            }

            // An empty saved value leaves the text box as the designer set it.
            if (basePath.Length > 0)
            {
                basePathTextBox.Text = basePath;
            }
        }

	}
}
