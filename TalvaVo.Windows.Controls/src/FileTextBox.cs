/*
 * A user control pairs a docked text box with a "..." button. Clicking the button opens an open or
 * a save dialog, chosen by FileMode, with the current Filter, and writes the chosen path into the
 * text box. Text reads and writes the text box directly, so a path typed by hand and one picked in
 * a dialog are the same value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace TalvaVo.Windows.Controls
{
	public class FileTextBox : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.TextBox pathTextBox;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.Button pathButton;
		private System.Windows.Forms.Panel panel1;
		private System.ComponentModel.IContainer components = null;
		private string filter;
		/// <summary>
		/// Picks which dialog the button opens; defaults to OPEN.
		/// </summary>
		private FileModeEnum fileMode;
		public enum FileModeEnum
		{
			SAVE,
			OPEN
		};
		public FileTextBox()
		{
			// Filter string in dialog format, with description and pattern separated by "|"; here
			// both parts show all files.
			filter = "*.*|*.*";
			fileMode = FileModeEnum.OPEN;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.pathTextBox = new System.Windows.Forms.TextBox();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.pathButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pathTextBox
			// 
			this.pathTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pathTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pathTextBox.Location = new System.Drawing.Point(0, 0);
			this.pathTextBox.Name = "pathTextBox";
			this.pathTextBox.Size = new System.Drawing.Size(503, 20);
			this.pathTextBox.TabIndex = 1;
			// 
			// pathButton
			// 
			this.pathButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.pathButton.Location = new System.Drawing.Point(503, 0);
			this.pathButton.Name = "pathButton";
			this.pathButton.Size = new System.Drawing.Size(27, 21);
			this.pathButton.TabIndex = 0;
			this.pathButton.Text = "...";
			this.pathButton.UseVisualStyleBackColor = true;
			this.pathButton.Click += new System.EventHandler(this.pathButton_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.pathTextBox);
			this.panel1.Controls.Add(this.pathButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(530, 21);
			this.panel1.TabIndex = 3;
			// 
			// FileTextBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Name = "FileTextBox";
			this.Size = new System.Drawing.Size(530, 31);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
		[DefaultValue("*.*|*.*")]
		public string Filter
		{
			get {return filter;}
			set {filter = value;}
		}
		/// <summary>
		/// Overridden to read and write the inner text box, so Text is the path shown, not the
		/// control's own caption.
		/// </summary>
		public override string Text 
		{
			get{return pathTextBox.Text;}
			set{pathTextBox.Text = value;}
		}
		[DefaultValue(FileModeEnum.OPEN)]
		public FileModeEnum FileMode 
		{
			get{return fileMode;}
			set{fileMode = value;}
		}
		
		private void FileTextBox_Load(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Filter is copied to the dialog on each click, so a change to Filter takes effect on the
		/// next click. Cancelling leaves the text unchanged.
		/// </summary>
		private void pathButton_Click(object sender, System.EventArgs e)
		{
			if(fileMode == FileModeEnum.OPEN)
			{
				openFileDialog.Filter = filter;
				if( openFileDialog.ShowDialog() == DialogResult.OK)
				{ 
					pathTextBox.Text = openFileDialog.FileName;
				}
			}
			if(fileMode == FileModeEnum.SAVE)
			{
				saveFileDialog.Filter = filter;
				if( saveFileDialog.ShowDialog() == DialogResult.OK)
				{ 
					pathTextBox.Text = saveFileDialog.FileName;
				}
			}
		}

		private void openFileDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{

		}
	}
}
