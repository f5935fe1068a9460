/*
 * Generates the pas_zreb layer from wydz_bl, ost_lin, wydz_reb and ost_pol through
 * LayerGenerator.MakePas_Zreb, then fills its attribute columns from the database. AskDialog
 * stores the chosen paths, the line option and the wydz_bl_red decision, and stops when the
 * matching _r.dbf file is missing. RunWizardThread processes either the full inputs or, for a
 * non-negative nrOst, temporary copies limited to that group, which are merged into the existing
 * outputs. ComputeFields then writes ZAPAS, GOSP, R, REBNIA and PROC using ComputeCuttingDesginer,
 * UrgencyCalculator and the F_ARODES and F_SUBAREA tables. Progress runs in generator stages of
 * five steps each, then up to 49 steps from ComputeFields.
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
	using System.Data;
	using CuttingDesigner.Misc;

	internal class CuttingDesignerWydzBl : CuttingDesignerWizard
	{
		#region LayerGenerator events and processing

		/// <summary>
		/// progressStep counts steps already sent to the caller; currentStep counts generator
		/// stages that have reported 100.
		/// </summary>
		private int progressStep;
		private int currentStep;
		/// <summary>
		/// Whether MakePas_Zreb also uses the lines file chosen in the form.
		/// </summary>
		private bool useLines;

		/// <summary>
		/// Maps each stage to five caller steps: target = currentStep*5 + ProgressValue/20, and
		/// steps are sent until progressStep reaches it. E.g. in stage 2 at 60 the target is 10 + 3
		/// = 13; with progressStep at 11, two steps go out. A value of exactly 100 closes the
		/// stage, so the next stage starts from the following multiple of five.
		/// </summary>
		private void derivedLayers_LayerGeneratorCreateProgressChange(object sender, ProgressChangeEventArgs ea)
		{
			if (progressStepProc != null)
			{
				int percent = (int) (currentStep*5 + ea.ProgressValue / 20.0);
				if (percent > progressStep)
				{
					while (progressStep < percent)
					{
						progressStepProc();
						progressStep++;
					}
				}
				if (ea.ProgressValue == 100) currentStep++;
			}
		}

		#endregion

		private string inputWydzBlFile = "";
		/// <summary>
		/// Index table derived in AskDialog from the wydz_bl path: same folder and name plus
		/// _r.dbf.
		/// </summary>
		private string inputWydzBlRFile = "";
		private string inputOstLinFile = "";
		private string inputWydzRebFile = "";
		private string inputOstPolFile = "";
		private string inputLinieFile = "";
		private string outputPasZrbFile = "";
		
		private string outputWydzBlRedFile = "";
		/// <summary>
		/// True only when AskDialog ran in group mode and wydz_bl_red.shp already exists beside the
		/// first input; RunWizardThread merges the reduced layer only then.
		/// </summary>
		private bool isWydzBlRedDir = false;

		public CuttingDesignerWydzBl(TMLMap tmlMap)			
			: base(tmlMap)
		{
		}

		#region ICuttingDesignerBase Members

		public override string InputLayerDefaultName1
		{
			get
			{
				return "wydz_bl.shp";
			}
		}

		public override string Discription
		{
			get
			{
				return "Generowanie pasów zrębowych w wydzieleniach";
			}
		}

		public override bool AskDialog()
		{
			// Reset first, so a value from an earlier run cannot carry over when group mode is not
			// offered.
			isWydzBlRedDir = false;

			Forms.WydzBlForm wizardForm = new Forms.WydzBlForm();
			wizardForm.Text = "Generowanie pasów zrębowych";

			if (nrOst >= 0)
			{
				string wydzBlFile = FindLayer("wydz_bl.shp");
				string ostLinFile = FindLayer("ost_lin.shp");
				string wydzRebFile = FindLayer("wydz_reb.shp");
				string ostPolFile = FindLayer("ost_pol.shp");
				if (
					wydzBlFile.Length > 0
					&& ostLinFile.Length > 0
					&& wydzRebFile.Length > 0
					&& ostPolFile.Length > 0
					)
				{
					wizardForm.NrOst = nrOst;
					wizardForm.Text = "Generowanie pasów zrębowych w ostępie nr " + nrOst.ToString();

					isWydzBlRedDir = File.Exists(Path.Combine(Path.GetDirectoryName(inputLayer1), "wydz_bl_red.shp"));
					wizardForm.IsWydzBlRedOnMap = isWydzBlRedDir;
				}
			}

			wizardForm.WydzBl = inputLayer1;
			wizardForm.OstLin = FindLayer("ost_lin.shp");
			wizardForm.WydzReb = FindLayer("wydz_reb.shp");
			wizardForm.OstPol = FindLayer("ost_pol.shp");
			// Both outputs default to files in the folder of the first input layer.
			wizardForm.PasZreb = Path.Combine(Path.GetDirectoryName(inputLayer1), "pas_zreb.shp");
			wizardForm.WydzBlRed = Path.Combine(Path.GetDirectoryName(inputLayer1), "wydz_bl_red.shp");
			
			if (wizardForm.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			Application.DoEvents();
			
			inputWydzBlFile = wizardForm.WydzBl;
			inputOstLinFile = wizardForm.OstLin;
			inputWydzRebFile = wizardForm.WydzReb;
			inputOstPolFile = wizardForm.OstPol;
			inputLinieFile = wizardForm.Linie;
			outputPasZrbFile = wizardForm.PasZreb;
			outputWydzBlRedFile = wizardForm.WydzBlRed;
			// E.g. C:\maps\wydz_bl.shp gives C:\maps\wydz_bl_r.dbf.
			inputWydzBlRFile = Path.Combine(Path.GetDirectoryName(inputWydzBlFile), Path.GetFileNameWithoutExtension(inputWydzBlFile) + "_r.dbf");

			// A missing index file ends the wizard with a warning even after OK; the paths stored
			// above stay set, but useLines is not updated.
			if (File.Exists(inputWydzBlRFile) == false)
			{
				MessageBox.Show("Brak oczekiwanego pliku indeksów wydzieleń w blokach:\n" + inputWydzBlRFile, 
					"Ostrzeżenie", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return false;
			}
			
			useLines = wizardForm.UseLinie;
			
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
			progressStep = 0;

			try
			{
				TMLVectorLayerShapefile tmlWydzBl = FindMapLayer("wydz_bl.shp");
				TMLVectorLayerShapefile tmlOstLin = FindMapLayer("ost_lin.shp");
				TMLVectorLayerShapefile tmlWydzReb = FindMapLayer("wydz_reb.shp");
				TMLVectorLayerShapefile tmlOstPol = FindMapLayer("ost_pol.shp");
				TMLVectorLayerShapefile tmlOddzPol = FindMapLayer("oddz_pol.shp");

				// Group mode here checks loaded map layers, including oddz_pol, which supplies the
				// ADR_LES list for nrOst; if any is missing, the full paths chosen in the dialog
				// are used.
				if (nrOst >= 0 && tmlWydzBl != null && tmlOstLin != null && tmlWydzReb != null && tmlOstPol != null && tmlOddzPol != null)
				{
					#region Utworzenie tymczasowej ostLin, ostPol oraz wydzPol tylko z ostępem na liście i oddziałami odnalezionymi w wybranym ostępie

					List<string> nrOstList = new List<string>();
					nrOstList.Add(nrOst.ToString());
					List<string> odzList = getOdzInOst(tmlOddzPol, nrOst);
					
					// wydz_bl, ost_lin and ost_pol are narrowed by NR_OST and wydz_reb by ADR_LES,
					// while the _r.dbf index is passed whole.
					string tmpInputLayerWydzBl = CopyObjectToTempLayer(tmlWydzBl, "NR_OST", nrOstList, GISShapeLib.MakeFieldType.Integer);
					string tmpInputLayerOstLin = CopyObjectToTempLayer(tmlOstLin, "NR_OST", nrOstList, GISShapeLib.MakeFieldType.Integer);
					string tmpInputLayerWydzReb = CopyObjectToTempLayer(tmlWydzReb, "ADR_LES", odzList, GISShapeLib.MakeFieldType.String);
					string tmpInputLayerOstPol = CopyObjectToTempLayer(tmlOstPol, "NR_OST", nrOstList, GISShapeLib.MakeFieldType.Integer);

					#endregion

					#region Utworzenie tymczasowej wyjściowej warstwy z pasami zrębowymi
					string tmpOutputPasZrbFile = Path.GetTempFileName().Replace(".tmp", ".shp");
					string tmpOutputWydzBlRedFile = Path.GetTempFileName().Replace(".tmp", ".shp");
					// Both outputs go to temporary .shp paths built from GetTempFileName names.
					bool result = layerGenerator.MakePas_Zreb(tmpInputLayerWydzBl, inputWydzBlRFile, tmpInputLayerOstLin, tmpInputLayerWydzReb, tmpInputLayerOstPol,
						tmpOutputPasZrbFile, 1000, useLines, inputLinieFile, tmpOutputWydzBlRedFile);
					
					#endregion
					
					// On failure null is returned, not an empty list, and the output files on disk
					// are not touched.
					if (result)
					{
						// Attributes are filled in the temporary layer before the merge, so only
						// this group's new objects are recomputed.
						ComputeFields(tmpOutputPasZrbFile);

						#region Przeniesienie pasów zrębowych do właściwej warstwy

						string tmpOutputPasZrbFile2 = Path.GetTempFileName().Replace(".tmp", ".shp");

						CopyObjectToLayerByAttributes(tmpOutputPasZrbFile, outputPasZrbFile, tmpOutputPasZrbFile2, "ADR_FOR", odzList, GISShapeLib.MakeFieldType.String);
						RemoveMapLayer("pas_zreb.shp");
						CopyLayer(tmpOutputPasZrbFile2, outputPasZrbFile);

						// wydz_bl_red is merged only if it existed when the dialog ran; otherwise
						// the reduced result stays in its temporary file.
						if (isWydzBlRedDir)
						{
							string tmpOutputWydzBlRedFile2 = Path.GetTempFileName().Replace(".tmp", ".shp");

							CopyObjectToLayerByAttributes(tmpOutputWydzBlRedFile, outputWydzBlRedFile, tmpOutputWydzBlRedFile2, "ADR_FOR", odzList, GISShapeLib.MakeFieldType.String);
							RemoveMapLayer("wydz_bl_red.shp");
							CopyLayer(tmpOutputWydzBlRedFile2, outputWydzBlRedFile);
						}
						derivedLayers.Add(outputPasZrbFile);

						return derivedLayers;
						#endregion
					}
					else
						return null;
					
				}
				else
				{
					bool result = layerGenerator.MakePas_Zreb(inputWydzBlFile, inputWydzBlRFile, inputOstLinFile, inputWydzRebFile, inputOstPolFile,
						outputPasZrbFile, 1000, useLines, inputLinieFile, outputWydzBlRedFile);
					
					if (result)
					{
						ComputeFields(outputPasZrbFile);
						derivedLayers.Add(outputPasZrbFile);
						return derivedLayers;
					}
					else
						return null;
				}
			}
			finally
			{	
				layerGenerator.LayerGeneratorCreateProgressChange -= new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
			}
		}

		/// <summary>
		/// Opens the attribute table of the given layer for reading and writing and finds columns
		/// by name, ignoring case. Returns false if it cannot be opened or if any of ZAPAS, GOSP,
		/// R, POW, ID_ADRES, NR_OBR, REBNIA and PROC is absent; otherwise every record is updated
		/// in place and true is returned.
		/// </summary>
		private bool ComputeFields(string pasZrebFile)
		{
			GISShapeLib gis = new GISShapeLib();

			DBFHandle hDBFpz = gis.DBFOpen(pasZrebFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

			if (hDBFpz == null)
			{
				return false;
			}

			int nFieldsPZ = gis.DBFGetFieldCount(hDBFpz);

			string szFieldNamePZ = "";
			int pnWidthPZ = 0;
			int pnDecimalsPZ = 0;

			int idIdAdresPZ = -1;
			int idZapasPZ = -1;
			int idGospPZ = -1;
			int idRPZ = -1;
			int idPowPZ = -1;
			int idNrDzPZ = -1;
			int idNrObrPZ = -1;
			int idRebniaPZ = -1;
			int idProcPZ = -1;

			#region Odczyt aktualnej zawartości warstwy pasów zrębowych

			for (int iFieldPZ = 0; iFieldPZ < nFieldsPZ; iFieldPZ++)
			{
				gis.DBFGetFieldInfo(hDBFpz, iFieldPZ, ref szFieldNamePZ, ref pnWidthPZ, ref pnDecimalsPZ);
				if (szFieldNamePZ.ToUpper().CompareTo("ID_ADRES") == 0)
				{
					idIdAdresPZ = iFieldPZ;
				}
				if (szFieldNamePZ.ToUpper().CompareTo("ZAPAS") == 0)
				{
					idZapasPZ = iFieldPZ;
				}
				if (szFieldNamePZ.ToUpper().CompareTo("GOSP") == 0)
				{
					idGospPZ = iFieldPZ;
				}
				if (szFieldNamePZ.ToUpper().CompareTo("R") == 0)
				{
					idRPZ = iFieldPZ;
				}
				if (szFieldNamePZ.ToUpper().CompareTo("POW") == 0)
				{
					idPowPZ = iFieldPZ;
				}
				if (szFieldNamePZ.ToUpper().CompareTo("NR_DZ") == 0)
				{
					idNrDzPZ = iFieldPZ;
				}
				if (szFieldNamePZ.ToUpper().CompareTo("NR_OBR") == 0)
				{
					idNrObrPZ = iFieldPZ;
				}
				if (szFieldNamePZ.ToUpper().CompareTo("REBNIA") == 0)
				{
					idRebniaPZ = iFieldPZ;
				}
				if (szFieldNamePZ.ToUpper().CompareTo("PROC") == 0)
				{
					idProcPZ = iFieldPZ;
				}
			}

			#endregion

			if (idZapasPZ >= 0 && idGospPZ >= 0 && idRPZ >= 0 && idPowPZ >= 0 &&
				idIdAdresPZ >= 0 && idNrObrPZ >= 0 && idRebniaPZ >= 0 && idProcPZ >= 0)
			{
				CuttingConfigurator cfg = new CuttingConfigurator(dbManager, 0);
				ComputeCuttingDesginer cd = new ComputeCuttingDesginer(dbManager);

				int recordCount = gis.DBFGetRecordCount(hDBFpz);
				int oldNrObroby26 = -1;

				#region Dla wszystkich rekordów w charakterystyce pasów zrębowych

				int progressPer = 0;
				for (int rPZ = 0; rPZ < recordCount; rPZ++)
				{
					// Sends up to 49 steps over the loop: per = rPZ*50/recordCount, so with 200
					// records a step goes out every 4 records.
					int per = (int) ((rPZ*1.0)/recordCount*50);
					if (per > progressPer)
					{
						progressPer = per;
						progressStepProc();
					}
					
					#region Pobranie generycznych parametrów konfigurujących

					// Only the first record's NR_OBR picks the configuration for the whole file.
					// The query takes ARODES_INT_NUM from the first OBRĘB row whose ADRESS_FOREST
					// has that number as its seventh character; oldNrObroby26 stays -1 when there
					// is no row or the address is null.
					if (rPZ == 0)
					{
						int oldNrObr = gis.DBFReadIntegerAttribute(hDBFpz, rPZ, idNrObrPZ);
						oldNrObroby26 = -1;

						IDataReader dr = dbManager.Connection.ExecuteReader("SELECT ADRESS_FOREST, ARODES_INT_NUM FROM F_ARODES WHERE ARODES_TYP_CD = 'OBRĘB' AND MID(ADRESS_FOREST,7,1) = '" + oldNrObr.ToString().Trim() + "' ORDER BY 1");
						if (dr.Read() && dr.GetValue(0) != DBNull.Value)
						{
							oldNrObroby26 = Convert.ToInt32(dr.GetValue(1));
						}
						dr.Close();
						// Replaces the configurator built with 0 before the loop.
						cfg = new CuttingConfigurator(dbManager, oldNrObr);
					}

					#endregion

					int idAdresPZ = gis.DBFReadIntegerAttribute(hDBFpz, rPZ, idIdAdresPZ);
					int nrDzPZ = gis.DBFReadIntegerAttribute(hDBFpz, rPZ, idNrDzPZ);

					#region Ustalenie poło¿enia daszka bieżącego działu pasa zrębowego

					string nrTaksMFG, statZury, statGwa;
					double gwa;
					int okTer, wZury, gTer, wGwa, modulRot;
					bool fazaOstatnia;
					int oddzOstatniej;
					// Of its outputs, only statZury, modulRot, okTer and oddzOstatniej are used
					// below.
					cd.ComputeSubarea(idAdresPZ, cfg, oldNrObroby26, false, out nrTaksMFG, out statZury, out gwa, out modulRot, out okTer, out wZury, out gTer, out statGwa, out wGwa, out fazaOstatnia, out oddzOstatniej);

					#endregion

					#region Obliczenie wieku gatunku panującego w KRAJOWEJ tabeli zasobnościowej

					int WGP = UrgencyCalculator.GetWiekGatPan(dbManager, idAdresPZ);

					#endregion

					#region Obliczenie csi pasa zrębowego

					double powPZ = gis.DBFReadDoubleAttribute(hDBFpz, rPZ, idPowPZ);

					#endregion

					#region Obliczenie ¿¹danego kryterium SCB ZGPw

					int reconstrPeriod = 0, rabadesCuttingAge = 0;
					string silvicultureCd = "";
					IDataReader drSubarea = dbManager.Connection.ExecuteReader("SELECT RECONSTR_PERIOD, ADROD_CUTTING_AGE, ROTATION_AGE, SILVICULTURE_CD FROM F_SUBAREA WHERE ARODES_INT_NUM = " + idAdresPZ.ToString());
					// With no F_SUBAREA row, reconstrPeriod and rabadesCuttingAge stay 0 and GOSP
					// gets an empty string. A null RECONSTR_PERIOD falls back to okTer, and a null
					// or zero ADROD_CUTTING_AGE falls back to ROTATION_AGE.
					if (drSubarea.Read())
					{
						if (drSubarea.GetValue(0) != DBNull.Value) reconstrPeriod = Convert.ToInt32(drSubarea.GetValue(0));
						else reconstrPeriod = okTer;
						if (drSubarea.GetValue(1) != DBNull.Value) rabadesCuttingAge = Convert.ToInt32(drSubarea.GetValue(1));
						if (rabadesCuttingAge == 0 && drSubarea.GetValue(2) != DBNull.Value) rabadesCuttingAge = Convert.ToInt32(drSubarea.GetValue(2));
						if (drSubarea.GetValue(3) != DBNull.Value) silvicultureCd = Convert.ToString(drSubarea.GetValue(3));
					}
					drSubarea.Close();

					double zgpw = 0;
					// A zero modulRot counts as 5. For IA, IB or IC, R = WGP + 5 +
					// (NR_DZ-1)*modulRot - rabadesCuttingAge; for other codes half of
					// reconstrPeriod is added back. E.g. WGP 80, NR_DZ 3, modulRot 10, age 100: IA
					// gives 80 + 25 - 100 = 5, and another code with reconstrPeriod 20 gives 80 +
					// 25 - 90 = 15.
					if (modulRot == 0) modulRot = 5;
					if (statZury == "IA" || statZury == "IB" || statZury == "IC")
					{
						zgpw = WGP + (5 + (nrDzPZ - 1) * modulRot) - rabadesCuttingAge;
					}
					else
					{
						zgpw = WGP + (5 + (nrDzPZ - 1) * modulRot) - (rabadesCuttingAge - reconstrPeriod / 2.0);
					}
                    // Total volume for the subarea, computed from ID_ADRES, the strip's POW and
                    // oddzOstatniej.
                    int zapas = UrgencyCalculator.GetTotalVSubarea(dbManager, idAdresPZ, powPZ, oddzOstatniej);

					// Each record is rewritten in place; REBNIA receives the statZury code and
					// PROC receives oddzOstatniej.
					gis.DBFWriteIntegerAttribute(hDBFpz, rPZ, idZapasPZ, zapas);
					gis.DBFWriteStringAttribute(hDBFpz, rPZ, idGospPZ, silvicultureCd);
					gis.DBFWriteDoubleAttribute(hDBFpz, rPZ, idRPZ, zgpw);
					gis.DBFWriteStringAttribute(hDBFpz, rPZ, idRebniaPZ, statZury);
					gis.DBFWriteIntegerAttribute(hDBFpz, rPZ, idProcPZ, oddzOstatniej);
					#endregion
				}
				#endregion
			}
			else
			{
				gis.DBFClose(hDBFpz);
				return false;
			}
			gis.DBFClose(hDBFpz);
			return true;
		}
		#endregion
	}
}
