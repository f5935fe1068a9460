/*
 * Hosts one FloatingUserControl in a fixed tool window with no taskbar entry. Assigning the
 * FloatingUserControl property swaps the hosted control: handlers on the previous control are
 * detached and it is removed, then the new one sizes the window, supplies its title and is added.
 * After that, the control's events keep the form's caption and visibility in step with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaVo.Windows.Controls.Forms {
	public class FormFloatingUserControl : System.Windows.Forms.Form {
		private FloatingUserControl floatUsrCtrlVar;
		public FloatingUserControl FloatingUserControl {
			get { return floatUsrCtrlVar; }
			set { SetFloatingUserControl(value); }
		}

		private System.ComponentModel.Container components = null;

		public FormFloatingUserControl() {
			InitializeComponent();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(194, 42);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormFloatingUserControl";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
		}

		/// <summary>
		/// Assigning the same instance again does nothing. Assigning null only detaches and removes
		/// the current control.
		/// </summary>
		private void SetFloatingUserControl(FloatingUserControl floatUsrCtrl) {
			if( floatUsrCtrlVar != floatUsrCtrl ) {
				if( floatUsrCtrlVar != null ) {
					floatUsrCtrlVar.FloatingFormTitleChanged -= new EventHandler(floatUsrCtrlVar_FloatingFormTitleChanged);
					floatUsrCtrlVar.VisibleChanged -= new EventHandler(floatUsrCtrlVar_VisibleChanged);
					Controls.Remove(floatUsrCtrlVar);
				}

				floatUsrCtrlVar = floatUsrCtrl;
				if( floatUsrCtrlVar != null ) {
					UpdateWindowSize();
					Text = floatUsrCtrlVar.FloatingFormTitle;
					Controls.Add(floatUsrCtrlVar);
					floatUsrCtrlVar.FloatingFormTitleChanged += new EventHandler(floatUsrCtrlVar_FloatingFormTitleChanged);
					floatUsrCtrlVar.VisibleChanged += new EventHandler(floatUsrCtrlVar_VisibleChanged);
				}
			}
		}

		private void UpdateWindowSize() {
			if( floatUsrCtrlVar != null ) {
				ClientSize = floatUsrCtrlVar.GetWindowControlSize();
				// Taken right after ClientSize is set, so the outer size becomes the maximum and
				// the window cannot grow beyond it.
				MaximumSize = base.Size;
			}
		}

		private void floatUsrCtrlVar_FloatingFormTitleChanged(object sender, EventArgs ea) {
			Text = floatUsrCtrlVar.FloatingFormTitle;
		}
		
		/// <summary>
		/// Hiding the hosted control hides the whole form, and showing it shows the form again.
		/// </summary>
		private void floatUsrCtrlVar_VisibleChanged(object sender, EventArgs ea) {
			Visible = floatUsrCtrlVar.Visible;
		}
	}
}
