/*
 * Builds the ost_lin line layer from ost_pol and oddz_pol through LayerGenerator, either from a
 * chosen line file or automatically. AskDialog must run first: it copies the input and output
 * paths from the wizard form, and RunWizardThread reads them. With a non-negative nrOst and the
 * needed layers present, the inputs are narrowed to that one NR_OST value in temporary layers, and
 * the result is merged into the existing output instead of replacing it whole. Each generator
 * progress event becomes one step of the caller's progress callback.
 */
using System;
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

	internal class CuttingDesignerOstPol : CuttingDesignerWizard
	{
		#region LayerGenerator events and processing

		/// <summary>
		/// Sends one step per generator event and ignores the reported value, so the caller counts
		/// events rather than percentages.
		/// </summary>
		private void derivedLayers_LayerGeneratorCreateProgressChange(object sender, ProgressChangeEventArgs ea)
		{
			if (progressStepProc != null) progressStepProc();
		}

		#endregion

		/// <summary>
		/// Filled by AskDialog only when the form closes with OK; until then they stay empty and
		/// RunWizardThread would read empty paths.
		/// </summary>
		private string inputLayerOstPol = "";
		private string inputLayerOddzPol = "";
		/// <summary>
		/// An empty value selects automatic generation instead of generation from this line file.
		/// </summary>
		private string inputLayerOstLin = "";
		private string outputLayerOstLin = "";

		public CuttingDesignerOstPol(TMLMap tmlMap)			
			: base(tmlMap)
		{
		}

		#region ICuttingDesignerBase Members

		public override string InputLayerDefaultName1
		{
			get
			{
				return "ost_pol.shp";
			}
		}

		public override string Discription
		{
			get
			{
				return "Generowanie kierunków cięć";
			}
		}

		public override bool AskDialog()
		{
			Forms.OstPolWizardForm wizardForm = new Forms.OstPolWizardForm();

			// The form gets the number only when all three layers are found; an empty FindLayer
			// result counts as absent.
			if (nrOst >= 0)
			{
				string ostPolFile = FindLayer("ost_pol.shp");
				string oddzPolFile = FindLayer("oddz_pol.shp");
				string ostLinFile = FindLayer("ost_lin.shp");
				if (ostPolFile.Length > 0 && oddzPolFile.Length > 0 && ostLinFile.Length > 0)
				{
					wizardForm.NrOst = nrOst;
				}
			}

			wizardForm.OstPol = inputLayer1;
			wizardForm.OddzPol = FindLayer("oddz_pol.shp");
			// The output defaults to ost_lin.shp beside the first input layer, e.g.
			// C:\maps\ost_pol.shp gives C:\maps\ost_lin.shp.
			wizardForm.OutputLayer = Path.Combine(Path.GetDirectoryName(inputLayer1), "ost_lin.shp");

			if (wizardForm.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			// Processes pending window messages, such as repainting under the closed form, before
			// the caller starts work.
			Application.DoEvents();

			inputLayerOstPol = wizardForm.OstPol;
			inputLayerOddzPol = wizardForm.OddzPol;

			inputLayerOstLin = wizardForm.UseLayer;
			outputLayerOstLin = wizardForm.OutputLayer;

			return true;
		}

		public override List<string> RunWizardThread(ProgressStepDelegate progressStepProc)
		{
			this.progressStepProc = progressStepProc;

			List<string> derivedLayers = new List<string>();

			ILayerGenerator layerGenerator = new LayerGenerator();
			layerGenerator.LayerGeneratorCreateProgressChange += new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
			layerGenerator.IsODBC = false;
			layerGenerator.SILPConnection = dbManager.Connection;
			layerGenerator.IsDBStringConvForced = false;

			try
			{
				// A non-negative nrOst, with ost_lin on the map as the dialog requires, limits the run
				// to one compartment group: inputs are cut down to that group, and results are merged
				// into the existing output by NR_OST.
				if (nrOst >= 0 && FindLayer("ost_lin.shp").Length > 0)
				{
					TMLVectorLayerShapefile tmlOstPol = FindMapLayer(inputLayerOstPol);
					TMLVectorLayerShapefile tmlOddzPol = FindMapLayer(inputLayerOddzPol);

					// If either input is not loaded as a map layer, nothing is generated and the
					// returned list stays empty.
					if (tmlOstPol != null && tmlOddzPol != null)
					{
						#region Utworzenie tymczasowej ostPol tylko z ostępem na liście
						List<string> nrOstList = new List<string>();
						nrOstList.Add(nrOst.ToString());
						// Only objects whose NR_OST equals nrOst, e.g. "7", go into the temporary
						// copy.
						string tmpInputLayerOstPol = CopyObjectToTempLayer(tmlOstPol, "NR_OST", nrOstList, GISShapeLib.MakeFieldType.Integer);
						#endregion

						#region Utworzenie tymczasowej oddzPol tylko z oddziałami odnalezionymi w wybranym ostępie
						// getOdzInOst supplies the ADR_LES values of oddz_pol that belong to
						// nrOst; only objects with those values are copied.
						List<string> odzList = getOdzInOst(tmlOddzPol, nrOst);
						string tmpInputLayerOddzPol = CopyObjectToTempLayer(tmlOddzPol, "ADR_LES", odzList, GISShapeLib.MakeFieldType.String);
						#endregion

						#region Utworzenie tymczasowej wyjściowej warstwy z kierunkami cięć
						string tmpOutputLayerOstLin = Path.GetTempFileName();
						if (inputLayerOstLin.Length > 0)
						{
							layerGenerator.MakeOst_Lin_FromFile(inputLayerOstLin, tmpInputLayerOstPol, tmpInputLayerOddzPol, tmpOutputLayerOstLin, 20000);
						}
						else
						{
							layerGenerator.MakeOst_Lin_Automatic(tmpInputLayerOstPol, tmpInputLayerOddzPol, tmpOutputLayerOstLin, 20000);
						}
						// The generator is given the .tmp name, and the same name ending in .shp
						// is then used as the generated layer.
						tmpOutputLayerOstLin = tmpOutputLayerOstLin.Replace(".tmp", ".shp");
						#endregion

						#region Przeniesienie kierunków cięć do właściwej warstwy

						string tmpKierCiec = Path.GetTempFileName().Replace(".tmp", ".shp");
						//... take rest of objects by attributes ...
						CopyObjectToLayerByAttributes(tmpOutputLayerOstLin, outputLayerOstLin, tmpKierCiec, "NR_OST", nrOstList, GISShapeLib.MakeFieldType.Integer);
						// The merged lines replace the output layer, which leaves the map first.
						RemoveMapLayer("ost_lin.shp");
						CopyLayer(tmpKierCiec, outputLayerOstLin);
						derivedLayers.Add(outputLayerOstLin);

						#endregion
					}
				}
				else
				{
					if (inputLayerOstLin.Length > 0)
					{
						layerGenerator.MakeOst_Lin_FromFile(inputLayerOstLin, inputLayerOstPol, inputLayerOddzPol, outputLayerOstLin, 20000);
					}
					else
					{
						layerGenerator.MakeOst_Lin_Automatic(inputLayerOstPol, inputLayerOddzPol, outputLayerOstLin, 20000);
					}

					derivedLayers.Add(outputLayerOstLin);
				}
			}
			finally
			{
				// Runs on both return and exception, so this wizard's handler is detached from the
				// generator either way.
				layerGenerator.LayerGeneratorCreateProgressChange -= new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
			}

			return derivedLayers;
		}

		#endregion
	}
}
