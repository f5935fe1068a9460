namespace TalvaVo.TML.Windows
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using TalvaVo.TML.Windows.Forms;

    /// <summary>
    /// Provides a edit dialog for the label map renderer.
    /// </summary>
    public class TMLLabelRendererEditDialog : Component
    {
        private System.ComponentModel.Container components;
        private TMLVectorLayerBase vectorLayer;
    
        /// <summary>
        /// Initializes a new instance of the <see cref="TMLLabelRendererEditDialog"/> class.
        /// </summary>
        public TMLLabelRendererEditDialog()
        {
            this.InitializeComponent();
            vectorLayer = null;
        }
        /// <summary>
        /// Runs a dialog box with the specified owner.
        /// </summary>
        /// <param name="owner">Any object that implements System.Windows.Forms.IWin32Window that represents the top-level window that will own the modal dialog box.</param>
        /// <returns>One of the System.Windows.Forms.DialogResult values.</returns>
        /// <exception cref="System.InvalidOperationException">The dialog box cannot be shown because the runtime is in an invalid state.</exception>
        public DialogResult ShowDialog(IWin32Window owner)
        {
            // A new form is created and disposed for each call, so no state is kept between
            // dialogs.
            using(TMLLabelRendererEditForm dialog = new TMLLabelRendererEditForm())
            {
                // The layer can be null; the form receives it as it is.
                dialog.VectorLayer = vectorLayer;
                return dialog.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Gets or sets the vector layer.
        /// </summary>
        [DefaultValue(null)]
        public TMLVectorLayerBase VectorLayer
        {
            get
            {
                return vectorLayer;
            }
            set
            {
                if (vectorLayer != value)
                {
                    this.vectorLayer = value;
                }
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="TMLLabelRendererEditDialog"/>.
        /// </summary>
        /// <param name="disposing">Indicates whether the managed resources to be disposed. This parameter is "true" if the called method Dispose(); or False, if the method is called from the destructor defaults</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
					components.Dispose();
				}
			}
            // Runs for both disposing and finalizer paths, since clearing a field touches no other
            // object.
            vectorLayer = null;
			base.Dispose( disposing );
		}


        #region Component Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
    }
}
