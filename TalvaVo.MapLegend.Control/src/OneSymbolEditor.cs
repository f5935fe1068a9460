/*
 * A dialog form that wraps a SymbolEditor control with a name text box, a disabled value box, and
 * OK and Cancel buttons. SetSymbol and GetSymbol pass a MapLegendSymbol into and out of the
 * embedded editor. Both buttons close the form, and IsAccepted reports whether OK was the one that
 * did.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using System.ComponentModel;
using System.Windows.Forms;

using TalvaVo.MapLegend.Core;

namespace TalvaVo.MapLegend.Control
{
	/// <summary>
	/// koordynuje edycję jednego symbolu
	/// </summary>
	public class OneSymbolEditor : System.Windows.Forms.Form
	{
		/// <summary>		
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private SymbolEditor symbolEditor;
		/// <summary>
		/// Stays false unless OK is clicked, so closing the window from its title bar also reads as
		/// not accepted.
		/// </summary>
		private bool isAcceptedVar = false;
		private System.Windows.Forms.Label lblSymName;
		private System.Windows.Forms.TextBox textSymName;
		private System.Windows.Forms.TextBox textSymValue;
		private System.Windows.Forms.Label lblSymValue;

        public string SymbolName {
            get { return textSymName.Text; }
            set { textSymName.Text = value; }
        }

        /// <summary>
        /// Write-only, because the value box is disabled and its text is only shown, never read
        /// back.
        /// </summary>
        public string SymbolValue {
            set { textSymValue.Text = value; }
        }

		public void SetSymbol ( MapLegendSymbol mapSymbol ) {
			symbolEditor.SetSymbolSettings ( mapSymbol );
		}
	
		/// <summary>
		/// Copies the editor's current settings into the given symbol whether or not the dialog was
		/// accepted, since this method does not check IsAccepted.
		/// </summary>
		public void GetSymbol ( MapLegendSymbol mapSymbol ) {
			symbolEditor.GetSymbolSettings ( mapSymbol );
		}

		public bool IsAccepted {
			get {
				return isAcceptedVar;
			}
		}

		public OneSymbolEditor()	{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			buttonCancel = new System.Windows.Forms.Button();
			buttonOK = new System.Windows.Forms.Button();
			symbolEditor = new SymbolEditor();
			lblSymName = new System.Windows.Forms.Label();
			textSymName = new System.Windows.Forms.TextBox();
			textSymValue = new System.Windows.Forms.TextBox();
			lblSymValue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			buttonCancel.Location = new System.Drawing.Point(208, 248);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size(56, 22);
			buttonCancel.TabIndex = 5;
			buttonCancel.Text = "Anuluj";
			buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
			// 
			// buttonOK
			// 
			buttonOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			buttonOK.Location = new System.Drawing.Point(144, 248);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new System.Drawing.Size(56, 22);
			buttonOK.TabIndex = 4;
			buttonOK.Text = "OK";
			buttonOK.Click += new System.EventHandler(buttonOK_Click);
			// 
			// symbolEditor
			// 
			symbolEditor.Location = new System.Drawing.Point(0, 32);
			symbolEditor.Name = "symbolEditor";
			symbolEditor.Size = new System.Drawing.Size(272, 200);
			symbolEditor.TabIndex = 6;
			// 
			// lblSymName
			// 
			lblSymName.Location = new System.Drawing.Point(110, 10);
			lblSymName.Name = "lblSymName";
			lblSymName.Size = new System.Drawing.Size(32, 16);
			lblSymName.TabIndex = 7;
			lblSymName.Text = "Opis";
			// 
			// textSymName
			// 
			textSymName.Location = new System.Drawing.Point(8, 8);
			textSymName.Name = "textSymName";
			textSymName.TabIndex = 8;
			textSymName.Text = "";
			// 
			// textSymValue
			// 
			textSymValue.BackColor = System.Drawing.SystemColors.Control;
			textSymValue.Enabled = false;
			textSymValue.Location = new System.Drawing.Point(152, 8);
			textSymValue.Name = "textSymValue";
			textSymValue.Size = new System.Drawing.Size(72, 20);
			textSymValue.TabIndex = 9;
			textSymValue.Text = "";
			// 
			// lblSymValue
			// 
			lblSymValue.Location = new System.Drawing.Point(226, 10);
			lblSymValue.Name = "lblSymValue";
			lblSymValue.Size = new System.Drawing.Size(48, 16);
			lblSymValue.TabIndex = 10;
			lblSymValue.Text = "Wartość";
			// 
			// OneSymbolEditor
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(274, 282);
			this.Controls.Add(lblSymValue);
			this.Controls.Add(textSymValue);
			this.Controls.Add(textSymName);
			this.Controls.Add(lblSymName);
			this.Controls.Add(symbolEditor);
			this.Controls.Add(buttonCancel);
			this.Controls.Add(buttonOK);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "OneSymbolEditor";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Edytor Symbolu";
			this.ResumeLayout(false);
		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Set before Close so that the flag is already true while the form is closing.
			isAcceptedVar = true;
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Cancel leaves the same state as closing the window any other way.
			isAcceptedVar = false;
			Close();
		}
	}
}
