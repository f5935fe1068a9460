/*
 * Builds the stand-block layer from cutting stands and compartment groups, either for the whole
 * map or for the single group held in nrOst. AskDialog offers a two-input form and, on OK, stores
 * the stand, group and output paths. RunWizardThread then runs a new layer generator whose
 * percentage events drive the progress bar through progressStep. In single-group mode the inputs
 * come from the map layers rather than the dialog paths. They are cut to temporary layers for that
 * group, the generated blocks are merged with the existing block layer by NR_OST, and the merged
 * file replaces it.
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

	/// <summary>
	/// Wizard step that builds stand blocks (wydz_bl) from cutting stands and compartment groups,
	/// optionally for one group only.
	/// </summary>
	internal class CuttingDesignerWydzReb : CuttingDesignerWizard
	{
		#region LayerGenerator events and processing

		/// <summary>
		/// Number of bar steps already emitted in this run; it is compared against the generator's
		/// percentage so each unit is reported once.
		/// </summary>
		private int progressStep;

		private void derivedLayers_LayerGeneratorCreateProgressChange(object sender, ProgressChangeEventArgs ea)
		{
			if (progressStepProc != null)
			{
				// Maps the generator's percentage straight to bar steps; steps are emitted only
				// when it rises, so repeated or falling values add nothing.
				int percent = (int) ea.ProgressValue;
				if (percent > progressStep)
				{
					while (progressStep < percent)
					{
						progressStepProc();
						progressStep++;
					}
				}
			}
		}

		#endregion

		private string inputWydzRebFile = "";
		private string inputOstPolFile = "";
		private string outputLayerWydzBl = "";

		public CuttingDesignerWydzReb(TMLMap tmlMap)			
			: base(tmlMap)
		{
		}

		#region ICuttingDesignerBase Members

		public override string InputLayerDefaultName1
		{
			get
			{
				return "wydz_reb.shp";
			}
		}

		public override string Discription
		{
			get
			{
				return "Generowanie bloków drzewostanów";
			}
		}

		public override bool AskDialog()
		{
			Forms.InOutLayerWizardForm wizardForm = new Forms.InOutLayerWizardForm();
			
			wizardForm.Text = "Generowanie bloków zrębowych";

			if (nrOst >= 0)
			{
				string wydzRebFile = FindLayer("wydz_reb.shp");
				string ostPolFile = FindLayer("ost_pol.shp");
				string wydzBlFile = FindLayer("wydz_bl.shp");
				string oddzPolFile = FindLayer("oddz_pol.shp");
				// Single-group mode also requires wydz_bl and oddz_pol, because results are merged
				// into the existing block layer.
				if (wydzRebFile.Length > 0 && ostPolFile.Length > 0 && wydzBlFile.Length > 0 && oddzPolFile.Length > 0)
				{
					wizardForm.NrOst = nrOst;
					wizardForm.Text = "Generowanie bloków zrębowych w ostępie nr " + nrOst.ToString();
				}
			}
			
			// Enables the form's second input field, used here for the compartment-group layer.
			wizardForm.InputLayerNumber = 2;
			wizardForm.InputLayer = inputLayer1;
			// Prefilled from the layer found by name; the dialog result, not this value, is what
			// RunWizardThread uses in whole-map mode.
			wizardForm.InputLayer2 = FindLayer("ost_pol.shp");
			wizardForm.OutputLayer = Path.Combine(Path.GetDirectoryName(inputLayer1), "wydz_bl.shp");

			wizardForm.InputLayerLabel = "Wydzielenia 'zrębowe':";
			wizardForm.InputLayer2Label = "Ostępy:";
			wizardForm.OutputLayerLabel = "Bloki wydzieleń:";

			wizardForm.InputLayerDefaultName = "wydz_reb";
			wizardForm.InputLayer2DefaultName = "ost_pol";
			wizardForm.OutputLayerDefaultName = "wydz_bl";
			wizardForm.InputLayerMsgText = "warstwy wydzieleń 'zrębowych'";
			wizardForm.InputLayer2MsgText = "warstwy ostępów";
			wizardForm.OutputLayerMsgText = "warstwy bloków zrębowych";
			
			if (wizardForm.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			Application.DoEvents();

			inputWydzRebFile = wizardForm.InputLayer;
			inputOstPolFile = wizardForm.InputLayer2;
			outputLayerWydzBl = wizardForm.OutputLayer;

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
			
			// Reset per run, because without it a second run would emit no steps until the
			// percentage passed the previous run's last value.
			progressStep = 0;

			try
			{
				TMLVectorLayerShapefile tmlOstPol = FindMapLayer("ost_pol.shp");
				TMLVectorLayerShapefile tmlWydzReb = FindMapLayer("wydz_reb.shp");
				TMLVectorLayerShapefile tmlOddzPol = FindMapLayer("oddz_pol.shp");

				// Single-group mode needs oddz_pol on the map and an existing wydz_bl, as in the dialog.
				if (nrOst >= 0 && tmlOstPol != null && tmlWydzReb != null && tmlOddzPol != null && FindLayer("wydz_bl.shp").Length > 0)
				{
					#region Utworzenie tymczasowej ostPol tylko z ostępem na liście
					List<string> nrOstList = new List<string>();
					nrOstList.Add(nrOst.ToString());
					// Temporary group layer holding only rows whose integer NR_OST equals nrOst.
					string tmpInputLayerOstPol = CopyObjectToTempLayer(tmlOstPol, "NR_OST", nrOstList, GISShapeLib.MakeFieldType.Integer);
					#endregion

					#region Utworzenie tymczasowej wydzReb tylko z oddziałami odnalezionymi w wybranym ostępie
					List<string> odzList = getOdzInOst(tmlOddzPol, nrOst);
					// Stands are cut by ADR_LES to the compartment addresses getOdzInOst returns
					// for the group, so blocks are rebuilt only inside that group.
					string tmpInputLayerWydzReb = CopyObjectToTempLayer(tmlWydzReb, "ADR_LES", odzList, GISShapeLib.MakeFieldType.String);
					#endregion
					
					#region Utworzenie tymczasowej wyjściowej warstwy z blokami wydzieleń
					// GetTempFileName creates an empty .tmp file; the .shp name derived from it is
					// what the generator writes.
					string tmpOutputWydzBl = Path.GetTempFileName().Replace(".tmp", ".shp");
					layerGenerator.MakeWydz_Bl(tmpInputLayerWydzReb, tmpInputLayerOstPol, tmpOutputWydzBl, 10);
					#endregion

					#region Przeniesienie bloków do właściwej warstwy

					string tmpDzDzialZr = Path.GetTempFileName().Replace(".tmp", ".shp");
					//... take rest of objects by attributes ...
					CopyObjectToLayerByAttributes(tmpOutputWydzBl, outputLayerWydzBl, tmpDzDzialZr, "NR_OST", nrOstList, GISShapeLib.MakeFieldType.Integer);
					// The layer leaves the map before its file is overwritten by the merged
					// result.
					RemoveMapLayer("wydz_bl.shp");
					CopyLayer(tmpDzDzialZr, outputLayerWydzBl);
					derivedLayers.Add(outputLayerWydzBl);
					// Returns early so the output path is not added a second time after finally.
					return derivedLayers;

					#endregion
				}
				else
				{
					// Whole-map mode uses the paths chosen in the dialog, not the map layers.
					layerGenerator.MakeWydz_Bl(inputWydzRebFile, inputOstPolFile, outputLayerWydzBl, 10);
				}
			}
			finally
			{
				layerGenerator.LayerGeneratorCreateProgressChange -= new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
			}

			// Reached only from the whole-map branch, and only when MakeWydz_Bl did not throw.
			derivedLayers.Add(outputLayerWydzBl);

			return derivedLayers;
		}

		#endregion
	}
}
