/*
 * Wraps symbol editing in a component that can be placed on a form: callers set Symbol, then call
 * ShowDialog, which picks an edit form by the symbol's runtime type, shows it modally and returns
 * that form's result. A missing or unrecognized symbol gives an error message and
 * DialogResult.Abort instead of a form.
 */
using System.ComponentModel;
using System.Windows.Forms;
using TalvaVo.TML.Windows.Forms;

namespace TalvaVo.TML.Windows {
	/// <summary>
	/// Summary description for TMLSymbolEditDialog.
	/// </summary>
	public class TMLSymbolEditDialog : Component {
        #region Constructors

        /// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		/// <summary>
		/// Holds the symbol to edit; it is null until Symbol is set and is reset to null on
		/// disposal.
		/// </summary>
		private TMLSymbol symbol;

		/// <summary>
		/// Registering with the container lets its owner dispose this component together with its
		/// other components.
		/// </summary>
		public TMLSymbolEditDialog(System.ComponentModel.IContainer container) : this() {
			container.Add(this);
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="TMLSymbolEditDialog"/> class.
        /// </summary>
		public TMLSymbolEditDialog() {
			InitializeComponent();

			this.symbol = null;
		}

		#endregion Constructors
		#region Accessor methods

		public TMLSymbol Symbol {
			get { return this.symbol; }
			set {
				if (!object.ReferenceEquals(this.symbol, value)) {
					this.symbol = value;
				}
			}
		}

		#endregion Accessor methods
		#region Public methods

		public DialogResult ShowDialog(IWin32Window owner) {
			if (this.symbol == null) {
				MessageBoxUtils.ShowErrorMessage(owner, "There is no symbol specified!");
				return DialogResult.Abort;
			}

			// The type tests run in this order, so a symbol matching more than one of these types
			// gets the first matching form.
			if (this.symbol is TMLLineSymbol) {
				// The using block disposes each edit form once its modal dialog closes, so every
				// call creates a fresh form.
				using (TMLLineSymbolEditForm lineSymbolEditForm = new TMLLineSymbolEditForm()) {
					lineSymbolEditForm.LineSymbol = this.symbol as TMLLineSymbol;
					return lineSymbolEditForm.ShowDialog(owner);
				}
			} else if (this.symbol is TMLFontSymbol) {
				using (TMLFontSymbolEditForm fontSymbolEditForm = new TMLFontSymbolEditForm()) {
					fontSymbolEditForm.FontSymbol = this.symbol as TMLFontSymbol;
					return fontSymbolEditForm.ShowDialog(owner);
				}
			} else if (this.symbol is TMLIconSymbol) {
				using (TMLIconSymbolEditForm iconSymbolEditForm = new TMLIconSymbolEditForm()) {
					iconSymbolEditForm.IconSymbol = this.symbol as TMLIconSymbol;
					return iconSymbolEditForm.ShowDialog(owner);
				}
			} else {
				MessageBoxUtils.ShowErrorMessage(owner, "An unexpected type of symbol!");
				return DialogResult.Abort;
			}
		}

		#endregion Public methods
		#region Disposal methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}

			// This is cleared whether or not disposing is true, so Symbol reads null after
			// disposal.
			this.symbol = null;

			base.Dispose(disposing);
		}

		#endregion Disposal methods
		#region Windows Forms generated methods

		#region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#endregion Windows Forms generated methods
	}
}
