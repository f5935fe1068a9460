/*
 * A ListView whose UserCheckDisabled and UserUncheckDisabled flags can block changes to item check
 * boxes. Both flags start false, so by default it behaves like a plain ListView.
 */
using System.Windows.Forms;

namespace TalvaVo.Windows.Controls {
	public class ListViewCheckExpand : System.Windows.Forms.ListView {
		private bool userCheckDisabled;
		private bool userUncheckDisabled;
		public bool UserCheckDisabled {
			get { return userCheckDisabled; }
			set {
				if( userCheckDisabled != value ) {
					userCheckDisabled = value;
				}
			}
		}
		public bool UserUncheckDisabled {
			get { return userUncheckDisabled; }
			set {
				if( userUncheckDisabled != value ) {
					userUncheckDisabled = value;
				}
			}
		}
		private System.ComponentModel.Container components = null;
		public ListViewCheckExpand() {
			InitializeComponent();

			userCheckDisabled = false;
			userUncheckDisabled = false;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// A blocked change is undone by setting NewValue back to CurrentValue and returning before
		/// the base call, so ItemCheck handlers never see it. A change to Indeterminate, or a
		/// change that leaves the value the same, always goes through to the base call.
		/// </summary>
		protected override void OnItemCheck(ItemCheckEventArgs ea) {
			lock( this ) {
				if( ea.NewValue != ea.CurrentValue ) {
					if( ea.NewValue == CheckState.Unchecked ) {
						if( userUncheckDisabled ) {
							ea.NewValue = ea.CurrentValue;
							return;
						}
					}
					else if( ea.NewValue == CheckState.Checked ) {
						if( userCheckDisabled ) {
							ea.NewValue = ea.CurrentValue;
							return;
						}
					}
				}
				base.OnItemCheck (ea);
			}
		}

		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
	}
}
