/*
 * A designer component that holds a shapefile layer and shows a renderer edit form for it.
 */
using System.ComponentModel;
using System.Windows.Forms;

using TalvaVo.TML.Windows.Forms;

namespace TalvaVo.TML.Windows
{
	public class TMLVectorRendererEditDialog : System.ComponentModel.Component
	{
		private TMLVectorLayerShapefile vectorLayer;

		public TMLVectorRendererEditDialog()
		{
			InitializeComponent();
			vectorLayer = null;
		}

		public TMLVectorLayerShapefile VectorLayer
		{
			get
			{
				return vectorLayer;
			}
			set
			{
				if (vectorLayer != value)
				{
					vectorLayer = value;
				}
			}
		}

		/// <summary>
		/// A new form is built for each call and gets the stored layer. The form is disposed as
		/// soon as its modal dialog closes, and its result is passed back.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			using (TMLVectorRendererEditForm rendererEdit = new TMLVectorRendererEditForm())
			{
				rendererEdit.VectorLayer = vectorLayer;
				return rendererEdit.ShowDialog(owner);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The layer reference is released whether Dispose or the finalizer path runs; the
			// layer itself is not disposed here.
			vectorLayer = null;
			base.Dispose
				(disposing);
		}

		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
