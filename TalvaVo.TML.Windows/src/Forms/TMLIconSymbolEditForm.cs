/*
 * Shows a modal dialog where the user picks an image file for a TMLIconSymbol; on OK it loads that
 * file as a bitmap and writes the bitmap handle and path back into the symbol. Two static
 * hashtables are shared by every instance of the form, both keyed by the lower-cased path: one
 * caches loaded bitmaps, the other remembers every path offered so far. Each new form therefore
 * refills its combo box with earlier choices. Setting IconSymbol selects that symbol's path, the
 * browse button adds a file that passed the size check in FileOk, and OK closes the form only when
 * UpdateIconSymbol succeeds.
 */
namespace TalvaVo.TML.Windows.Forms 
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.IO;

	/// <summary>
	/// 图标符号编辑窗口。
	/// </summary>
	internal class TMLIconSymbolEditForm : System.Windows.Forms.Form {

		#region Private Constants:
		/// <summary>
		/// This limit is checked only in iconOpenFileDialog_FileOk, so it applies to files picked
		/// through the dialog, not to paths that arrive through IconSymbol.
		/// </summary>
		private const long ICON_FILE_LENGTH_MAX = 16384L; // Sets the maximum size of the icon file en bytes.
		#endregion


		#region Static Members:

		/// <summary>
		/// Entries are only ever added here, so a file that changes on disk after its first load
		/// keeps returning the bitmap cached earlier.
		/// </summary>
		private static Hashtable iconBitmapHTab;
		#endregion


		#region Private Contorls:
		private System.Windows.Forms.Panel buttonsPanel;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.GroupBox iconGroupBox;
		private System.Windows.Forms.Label iconFilePathLabel;
		private System.Windows.Forms.ComboBox iconFilePathComboBox;
		private System.Windows.Forms.Button filePathChangeButton;
		private System.Windows.Forms.OpenFileDialog iconOpenFileDialog;
		private System.ComponentModel.Container components;
		#endregion


		#region Private Memebers:

		private TMLIconSymbol iconSymbol;
		#endregion


		#region Static Fields:
		/// <summary>
		/// Maps each lower-cased path to the spelling it was first entered with; the empty entry
		/// added in the static constructor stands for "no image".
		/// </summary>
		private static Hashtable iconFilePathHTab;
		#endregion

		/// <summary>
		/// InitializeIconFilePaths must run after InitializeComponent, because it fills the combo
		/// box that InitializeComponent creates.
		/// </summary>
		public TMLIconSymbolEditForm() {
			InitializeComponent();
			iconSymbol = null;
			InitializeIconFilePaths();
		}

		static TMLIconSymbolEditForm() {
			iconBitmapHTab   = new Hashtable(16);
			iconFilePathHTab = new Hashtable(16);
			// 图片使用的是空
			iconFilePathHTab.Add(string.Empty, string.Empty);
		}

		#region Public Propertys:
		public TMLIconSymbol IconSymbol {
			get { 
				return iconSymbol;
			}
			// RefreshIconSymbol runs even when the same symbol is assigned again, so its current
			// path is re-selected in the combo box.
			set { 
				if (iconSymbol != value) {
					iconSymbol = value;
				}

				// Initialize form controls status:
				RefreshIconSymbol();
			}
		}
		#endregion


		protected override void Dispose(bool disposing) {
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


        /// <summary>
        /// Returns the cached bitmap when there is one; otherwise loads the file and caches it. On
        /// a missing file, a file that does not load as a Bitmap, or a load error, it shows a
        /// message and returns null. Because the key is lower-cased, "C:\A.bmp" and "c:\a.bmp"
        /// share one cache entry.
        /// </summary>
        private Bitmap GetBitmapForIconSymbol(string iconFilePath) {
            string iconFileKey = iconFilePath.ToLower();
            if (iconBitmapHTab.Contains(iconFileKey)) {
                return (Bitmap)iconBitmapHTab[iconFileKey];
            }
            else if (!File.Exists(iconFilePath)) {
                MessageBoxUtils.ShowWarningMessage(this, "Icon file path does not exists!");
                return null;
            }
            else {
                try {
                    Bitmap iconBitmap = System.Drawing.Image.FromFile(iconFilePath, false) as Bitmap;
                    if (iconBitmap != null) {
                        iconBitmapHTab.Add(iconFileKey, iconBitmap);
                    }
                    else {
                        MessageBoxUtils.ShowWarningMessage(this, "The file path is not path of the bitmap!");
                    }

                    return iconBitmap;
                }
                catch (Exception ex) {
                    MessageBoxUtils.ShowErrorMessage(this, ex.Message);
                    return null;
                }
            }
        }
        
		private void InitializeIconFilePaths() {
			// Ensure the combobox control will have the handle:
			iconFilePathComboBox.CreateControl();

			// Preparing Items
			string[] items = new string[iconFilePathHTab.Values.Count];
			// This is true on every call, because the static constructor always stores the empty
			// entry.
			if (items.Length > 0) {

				// Fill Items
				iconFilePathHTab.Values.CopyTo(items, 0);

				// Transfer Items
				iconFilePathComboBox.Items.AddRange(items);
			}
		}

		/// <summary>
		/// With no symbol set, the current selection is left as it is.
		/// </summary>
		private void RefreshIconSymbol() {
			if(iconSymbol != null) {
				SetIconFilePath(iconSymbol.IconFilePath.Trim());
			}
		}

		private void SetIconFilePath(string filePath) {
			// A path already known under another casing is not added again; instead the stored
			// spelling is selected, for example "c:\x.bmp" when "C:\X.BMP" is passed later.
			string key = filePath.ToLower();

			// Insert value to hashtable:
			if (!iconFilePathHTab.ContainsKey(key)) {
				iconFilePathHTab.Add(key, filePath);
				if (iconFilePathComboBox.Items.Count > 0) {

					// Insert Item to Combobox:
					iconFilePathComboBox.Items.Insert(0, filePath);
				}
				else {
					// Insert Item to Combobox:
					iconFilePathComboBox.Items.Add(filePath);
				}
			}

		    iconFilePathComboBox.SelectedItem = iconFilePathHTab[key];
		}

		/// <summary>
		/// An empty path clears the handle; any other path must yield a bitmap first. The path is
		/// written only after the handle is set, so a failed load leaves the symbol unchanged. If
		/// nothing is selected, the null path throws, and the catch shows the error.
		/// </summary>
		private bool UpdateIconSymbol() {
			if (iconSymbol == null) {
				MessageBoxUtils.ShowWarningMessage(this, "There is no icon symbol to be updated!");
				return false;
			}
			else {
				try {
					string iconFilePath = (string)iconFilePathComboBox.SelectedItem;

					// Update properties:
					if (iconFilePath.Length == 0) {
						iconSymbol.HBitmap = IntPtr.Zero;
					}
					else {
						// Try to get bitmap object:
						Bitmap iconBitmap = GetBitmapForIconSymbol(iconFilePath);

						if (iconBitmap != null) {
							iconSymbol.HBitmap = iconBitmap.GetHbitmap();
						}
					    else {
					        return false;
					    }
					}

					iconSymbol.IconFilePath = iconFilePath;
					return true;
				}
				catch(Exception ex) {
					MessageBoxUtils.ShowErrorMessage(this, ex.Message);
					return false;
				}
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TMLIconSymbolEditForm));
			this.iconGroupBox = new System.Windows.Forms.GroupBox();
			this.filePathChangeButton = new System.Windows.Forms.Button();
			this.iconFilePathComboBox = new System.Windows.Forms.ComboBox();
			this.iconFilePathLabel = new System.Windows.Forms.Label();
			this.buttonsPanel = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.iconOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.iconGroupBox.SuspendLayout();
			this.buttonsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// iconGroupBox
			// 
			this.iconGroupBox.AccessibleDescription = null;
			this.iconGroupBox.AccessibleName = null;
			resources.ApplyResources(this.iconGroupBox, "iconGroupBox");
			this.iconGroupBox.BackgroundImage = null;
			this.iconGroupBox.Controls.Add(this.filePathChangeButton);
			this.iconGroupBox.Controls.Add(this.iconFilePathComboBox);
			this.iconGroupBox.Controls.Add(this.iconFilePathLabel);
			this.iconGroupBox.Font = null;
			this.iconGroupBox.Name = "iconGroupBox";
			this.iconGroupBox.TabStop = false;
			// 
			// filePathChangeButton
			// 
			this.filePathChangeButton.AccessibleDescription = null;
			this.filePathChangeButton.AccessibleName = null;
			resources.ApplyResources(this.filePathChangeButton, "filePathChangeButton");
			this.filePathChangeButton.BackgroundImage = null;
			this.filePathChangeButton.Font = null;
			this.filePathChangeButton.Name = "filePathChangeButton";
			this.filePathChangeButton.Click += new System.EventHandler(this.filePathChangeButton_Click);
			// 
			// iconFilePathComboBox
			// 
			this.iconFilePathComboBox.AccessibleDescription = null;
			this.iconFilePathComboBox.AccessibleName = null;
			resources.ApplyResources(this.iconFilePathComboBox, "iconFilePathComboBox");
			this.iconFilePathComboBox.BackgroundImage = null;
			this.iconFilePathComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.iconFilePathComboBox.Font = null;
			this.iconFilePathComboBox.Name = "iconFilePathComboBox";
			// 
			// iconFilePathLabel
			// 
			this.iconFilePathLabel.AccessibleDescription = null;
			this.iconFilePathLabel.AccessibleName = null;
			resources.ApplyResources(this.iconFilePathLabel, "iconFilePathLabel");
			this.iconFilePathLabel.Font = null;
			this.iconFilePathLabel.Name = "iconFilePathLabel";
			// 
			// buttonsPanel
			// 
			this.buttonsPanel.AccessibleDescription = null;
			this.buttonsPanel.AccessibleName = null;
			resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
			this.buttonsPanel.BackgroundImage = null;
			this.buttonsPanel.Controls.Add(this.cancelButton);
			this.buttonsPanel.Controls.Add(this.okButton);
			this.buttonsPanel.Font = null;
			this.buttonsPanel.Name = "buttonsPanel";
			// 
			// cancelButton
			// 
			this.cancelButton.AccessibleDescription = null;
			this.cancelButton.AccessibleName = null;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.BackgroundImage = null;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Font = null;
			this.cancelButton.Name = "cancelButton";
			// 
			// okButton
			// 
			this.okButton.AccessibleDescription = null;
			this.okButton.AccessibleName = null;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.BackgroundImage = null;
			this.okButton.Font = null;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// iconOpenFileDialog
			// 
			resources.ApplyResources(this.iconOpenFileDialog, "iconOpenFileDialog");
			this.iconOpenFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.iconOpenFileDialog_FileOk);
			// 
			// TMLIconSymbolEditForm
			// 
			this.AcceptButton = this.okButton;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.buttonsPanel);
			this.Controls.Add(this.iconGroupBox);
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TMLIconSymbolEditForm";
			this.iconGroupBox.ResumeLayout(false);
			this.buttonsPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

      /// <summary>
      /// The chosen file is only listed and selected here; it is loaded when OK is pressed.
      /// </summary>
      private void filePathChangeButton_Click(object sender, System.EventArgs e) {
          if (iconOpenFileDialog.ShowDialog(this) == DialogResult.OK) {
              // Update Icon File Path Control:
              SetIconFilePath(iconOpenFileDialog.FileName);
          }
      }

      private void okButton_Click(object sender, System.EventArgs e) {
          if (UpdateIconSymbol()) {

              // When the update fails, DialogResult stays unset, so the form stays open for
              // another choice.
              DialogResult = DialogResult.OK;
          }
      }

      private void iconOpenFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e) {
          FileInfo fileInfo = new FileInfo(iconOpenFileDialog.FileName);
          if (fileInfo.Length > ICON_FILE_LENGTH_MAX) {
              MessageBoxUtils.ShowWarningMessage(this, String.Format(
                  "The size of the icon file can not be greater than {0} bytes!",
                  ICON_FILE_LENGTH_MAX)
                  );

              // Cancelling FileOk keeps the file dialog open so another file can be picked.
              e.Cancel = true;
          }
      }
    }
}
