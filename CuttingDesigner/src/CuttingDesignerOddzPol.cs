/*
 * Builds the compartment-group layer from a compartment layer in two calls. AskDialog shows an
 * input/output form prefilled with the current input layer and an ost_pol.shp beside it, and on OK
 * keeps the chosen paths in two fields. RunWizardThread then hands those paths to a new layer
 * generator, forwards its progress events and returns the output path. AskDialog must succeed
 * first, since both fields start empty. The whole input file is always processed, with no
 * single-group branch.
 */
using System.Collections.Generic;
using System.IO;
namespace CuttingDesigner
{
	using TalvaVo.TML;
	using TalvaVo.ShpLib;
	using TalvaVo.LayerGenerator;
	using TalvaVo.Events;
	using TalvaVo.Logging;
	using System.Windows.Forms;
	using System.IO;
	using System.Drawing.Imaging;
	using TalvaVo.MapLegend.Core;

	/// <summary>
	/// Wizard step that builds the compartment-group layer (ost_pol) from compartments; it has no
	/// single-group mode.
	/// </summary>
	internal class CuttingDesignerOddzPol : CuttingDesignerWizard
	{
		/// <summary>
		/// Set only when AskDialog returns true; a cancelled dialog leaves earlier values in place.
		/// </summary>
		private string inputLayerOddzPol = "";
		private string outputLayerOstPol = "";

		public CuttingDesignerOddzPol(TMLMap tmlMap)			
			: base(tmlMap)
		{
		}

		#region ICuttingDesignerBase Members

		public override string InputLayerDefaultName1
		{
			get
			{
				return "oddz_pol.shp";
			}
		}

		public override string Discription
		{
			get
			{
				return "Generowanie ostępów";
			}
		}
		
		#region LayerGenerator events and processing

		private void derivedLayers_LayerGeneratorCreateProgressChange(object sender, ProgressChangeEventArgs ea)
		{
			// One progress step per generator event.
			if (progressStepProc != null) progressStepProc();
		}

		#endregion
		
		public override bool AskDialog()
		{
			Forms.InOutLayerWizardForm wizardForm = new Forms.InOutLayerWizardForm();
			
			wizardForm.Text = "Generowanie warstwy ostępów";

			wizardForm.InputLayer = inputLayer1;
			// The default output sits in the input's directory, e.g. an input in folder maps gives
			// maps/ost_pol.shp.
			wizardForm.OutputLayer = Path.Combine(Path.GetDirectoryName(inputLayer1), "ost_pol.shp");

			wizardForm.InputLayerLabel = "Oddziały:";
			wizardForm.OutputLayerLabel = "Ostępy:";

			wizardForm.InputLayerDefaultName = "oddz_pol";
			wizardForm.OutputLayerDefaultName = "ost_pol";
			wizardForm.InputLayerMsgText = "warstwy oddziałów";
			wizardForm.OutputLayerMsgText = "warstwy ostępów";
			
			if (wizardForm.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			// Lets pending UI messages run so the closed dialog is repainted away before the long
			// generation starts.
			Application.DoEvents();

			inputLayerOddzPol = wizardForm.InputLayer;
			outputLayerOstPol = wizardForm.OutputLayer;

			return true;
		}

		public override List<string> RunWizardThread(ProgressStepDelegate progressStepProc)
		{
			// Kept in the field so the progress handler, which runs during MakeOst_Pol, can call
			// it.
			this.progressStepProc = progressStepProc;

			List<string> derivedLayers = new List<string>();

			ILayerGenerator layerGenerator = new LayerGenerator();
			layerGenerator.LayerGeneratorCreateProgressChange += new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
			layerGenerator.IsODBC = false;
			layerGenerator.SILPConnection = dbManager.Connection;
			layerGenerator.IsDBStringConvForced = false;
			
			try
			{
				layerGenerator.MakeOst_Pol(inputLayerOddzPol, outputLayerOstPol);
			}
			finally
			{
				// Detaching in finally means a throwing MakeOst_Pol still leaves this wizard
				// unsubscribed from the generator.
				layerGenerator.LayerGeneratorCreateProgressChange -= new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
			}

			// Added after the finally block, so it is reached only when generation did not throw.
			derivedLayers.Add(outputLayerOstPol);

			return derivedLayers;
		}

		#endregion
	}
}
