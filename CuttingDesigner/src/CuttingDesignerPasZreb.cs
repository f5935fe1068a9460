/*
 * Generates the dzial_zr layer from pas_zreb through LayerGenerator.MakeDzial_Zreb. AskDialog sets
 * the wizard form's labels, defaults and title, and stores the chosen input and output paths that
 * RunWizardThread later reads. When nrOst is non-negative and oddz_pol, pas_zreb and dzial_zr are
 * present, only the pas_zreb objects whose ADR_FOR is in that group's list are processed, and the
 * new objects are merged into the existing dzial_zr; otherwise the whole input layer is converted.
 * Each generator progress event advances the caller's progress by one step.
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

	internal class CuttingDesignerPasZreb : CuttingDesignerWizard
	{
		#region LayerGenerator events and processing

		private int progressStep;
		private int currentStep;

		/// <summary>
		/// One caller step per generator event, whatever progress value the event carries.
		/// </summary>
		private void derivedLayers_LayerGeneratorCreateProgressChange(object sender, ProgressChangeEventArgs ea)
		{
			if (progressStepProc != null) progressStepProc();
		}

		#endregion

		/// <summary>
		/// Set by AskDialog on OK; RunWizardThread reads them, so it relies on the dialog having
		/// run first.
		/// </summary>
		private string inputLayerPasZreb = "";
		private string outputLayerDzialZr = "";

		public CuttingDesignerPasZreb(TMLMap tmlMap)			
			: base(tmlMap)
		{
		}

		#region ICuttingDesignerBase Members

		public override string InputLayerDefaultName1
		{
			get
			{
				return "pas_zreb.shp";
			}
		}

		public override string Discription
		{
			get
			{
				return "Generowanie warstwy działek zrębowych";
			}
		}

		public override bool AskDialog()
		{
			Forms.InOutLayerWizardForm wizardForm = new Forms.InOutLayerWizardForm();

			wizardForm.Text = "Generowanie warstwy działek zrębowych";

			// The form gets the number, and a title ending in it, only when all three layers are
			// found; otherwise the generic title set above stays.
			if (nrOst >= 0)
			{
				string pasZrebFile = FindLayer("pas_zreb.shp");
				string dzialZrFile = FindLayer("dzial_zr.shp");
				string oddzPolFile = FindLayer("oddz_pol.shp");
				if (pasZrebFile.Length > 0 && dzialZrFile.Length > 0 && oddzPolFile.Length > 0)
				{
					wizardForm.NrOst = nrOst;
					wizardForm.Text = "Generowanie warstwy działek zrębowych w ostępie nr " + nrOst.ToString();
				}
			}
			
			wizardForm.InputLayer = inputLayer1;
			// The output defaults to dzial_zr.shp in the folder of the first input layer.
			wizardForm.OutputLayer = Path.Combine(Path.GetDirectoryName(inputLayer1), "dzial_zr.shp");

			wizardForm.InputLayerLabel = "Pasy zrębowe w wydzieleniach:";
			wizardForm.OutputLayerLabel = "Działki zrębowe:";

			wizardForm.InputLayerDefaultName = "pas_zreb";
			wizardForm.OutputLayerDefaultName = "dzial_zr";
			wizardForm.InputLayerMsgText = "warstwy pasów zrębowych w wydzieleniach";
			wizardForm.OutputLayerMsgText = "warstwy działek zrębowych";
			
			if (wizardForm.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			Application.DoEvents();

			inputLayerPasZreb = wizardForm.InputLayer;
			outputLayerDzialZr = wizardForm.OutputLayer;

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
			
			currentStep = 0;
			
			try
			{
				TMLVectorLayerShapefile tmlOddzPol = FindMapLayer("oddz_pol.shp");
				TMLVectorLayerShapefile tmlPasZreb = FindMapLayer("pas_zreb.shp");

				// The group-limited path needs oddz_pol, pas_zreb and dzial_zr on the map; otherwise
				// the whole chosen input layer is processed.
				if (nrOst >= 0 && tmlOddzPol != null && tmlPasZreb != null && FindLayer("dzial_zr.shp").Length > 0)
				{
					#region Utworzenie tymczasowej pasZreb tylko z oddziałami odnalezionymi w wybranym ostępie
					List<string> odzList = getOdzInOst(tmlOddzPol, nrOst);
					// Keeps only the pas_zreb objects whose ADR_FOR appears in the list
					// getOdzInOst returns for nrOst.
					string tmpInputLayerPasZreb = CopyObjectToTempLayer(tmlPasZreb, "ADR_FOR", odzList, GISShapeLib.MakeFieldType.String);
					#endregion

					#region Utworzenie tymczasowej wyjściowej warstwy z działkami zrębowymi

					// GetTempFileName creates a .tmp file; only its name, switched to .shp, is
					// used as the generator's output path.
					string tmpDzialZr = Path.GetTempFileName().Replace(".tmp", ".shp");
					layerGenerator.MakeDzial_Zreb(tmpInputLayerPasZreb, tmpDzialZr);
					
					#endregion

					#region Przeniesienie działek zrębowych do właściwej warstwy

					string tmpDzDzialZr = Path.GetTempFileName().Replace(".tmp", ".shp");
					//... take rest of objects by attributes ...
					CopyObjectToLayerByAttributes(tmpDzialZr, outputLayerDzialZr, tmpDzDzialZr, "ADR_FOR", odzList, GISShapeLib.MakeFieldType.String);
					// The old dzial_zr leaves the map before its file is overwritten with the
					// merged result from the temporary path.
					RemoveMapLayer("dzial_zr.shp");
					CopyLayer(tmpDzDzialZr, outputLayerDzialZr);
					derivedLayers.Add(outputLayerDzialZr);

					#endregion
				}
				else
				{
					layerGenerator.MakeDzial_Zreb(inputLayerPasZreb, outputLayerDzialZr);
					derivedLayers.Add(outputLayerDzialZr);
				}

				// Returned inside try; the finally block still detaches the handler before the
				// list reaches the caller.
				return derivedLayers;
			}
			finally
			{
				layerGenerator.LayerGeneratorCreateProgressChange -= new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
			}
		}

		#endregion
	}
}
