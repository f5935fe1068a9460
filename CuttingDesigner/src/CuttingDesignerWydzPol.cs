/*
 * Builds the wydz_reb cutting-plan layer from the wydz_pol subarea layer and fills its cutting
 * attributes record by record. AskDialog collects the input and output paths, and it must run
 * first. RunWizardThread then loads one CuttingConfigurator per district, copies the subareas with
 * createWydzReb into a layer with extra fields, and rewrites those fields from ComputeSubarea and
 * F_CUTTING_CONDITION. When nrOst is non-negative and the wydz_pol and oddz_pol map layers exist,
 * the records pass through temporary layers built with the list from getOdzInOst. They are then
 * merged by CopyObjectToLayerByAttributes into a layer that is copied over the output path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;

using TalvaVo.TML;
using TalvaVo.ShpLib;
using TalvaVo.DBManager;

using CuttingDesigner.Forms;
using CuttingDesigner.Misc;

namespace CuttingDesigner
{
    /// <summary>
    /// Klasa odpowiedzialna za stworzenie warstwy wydzieleń do planu cięć (wydz_reb.shp)
    /// </summary>
    class CuttingDesignerWydzPol : CuttingDesignerWizard
    {
        /// <summary>
        /// These paths stay empty until the dialog is confirmed with OK; RunWizardThread reads them
        /// afterwards.
        /// </summary>
        private string inputLayerWydzPol = "";
        private string outputLayerWydzReb = "";

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="tmlMap"></param>
        public CuttingDesignerWydzPol(TMLMap tmlMap)
            : base(tmlMap)
        {
        }

        /// <summary>
        /// Zwraca nazwę warstwy wejściowej:
        ///     wydz_pol.shp
        /// </summary>
        public override string InputLayerDefaultName1
        {
            get
            {
                return "wydz_pol.shp";
            }
        }

        /// <summary>
        /// Zwraca opis tworzonej warstwy
        /// </summary>
        public override string Discription
        {
            get
            {
                return "Wybór drzewostanów do użytkowania rębnego";
            }
        }

        /// <summary>
        /// Wyświetla okno dialogowe i pobiera parametry od użytkownika
        /// </summary>
        /// <returns></returns>
        public override bool AskDialog()
        {
            //
            // Parametry
            //
            InOutLayerWizardForm dlgWof = new InOutLayerWizardForm();

            //
            // Parametry formy
            //
            dlgWof.Text = "Generowanie warstwy wydzieleń do planu cięć";
            // NrOst and the ostęp title are passed to the form only when nrOst is non-negative and
            // FindLayer returns a non-empty name for all three layers; otherwise the dialog opens
            // with the plain title.
            if (nrOst >= 0)
            {
                string wydzPolLayerName = this.FindLayer("wydz_pol.shp");
                string oddzPolLayerName = this.FindLayer("oddz_pol.shp");
                string wydzRebLayerName = this.FindLayer("wydz_reb.shp");
                if ((wydzPolLayerName.Length > 0) && (oddzPolLayerName.Length > 0) && (wydzRebLayerName.Length > 0))
                {
                    dlgWof.NrOst = nrOst;
                    dlgWof.Text = "Generowanie warstwy wydzieleń do planu cięć w ostępie nr " + nrOst.ToString();
                }
            }
            dlgWof.InputLayer = inputLayer1;
            // The suggested output sits beside inputLayer1; for example, dane\wydz_pol.shp
            // suggests dane\wydz_reb.shp.
            dlgWof.OutputLayer = Path.Combine(Path.GetDirectoryName(inputLayer1), "wydz_reb.shp");
            dlgWof.InputLayerLabel = "Wydzielenia:";   
            dlgWof.OutputLayerLabel = "Wydzielenia (wydz_reb):";
            dlgWof.InputLayerDefaultName = "wydz_pol";
            dlgWof.OutputLayerDefaultName = "wydz_reb";
            dlgWof.InputLayerMsgText = "warstwy wydzieleń";
            dlgWof.OutputLayerMsgText = "warstwy wydzieleń do planu cięć";

            //
            // Wyświetlenie okna dialogowego
            //
            if (dlgWof.ShowDialog() != DialogResult.OK)
                return false;

            // Processes pending window messages after the dialog closes and before the caller
            // starts the long run.
            Application.DoEvents();

            //
            // Zapamiętanie parametrów
            //
            inputLayerWydzPol = dlgWof.InputLayer;
            // The paths are stored only on OK; a cancelled dialog returns false and leaves the
            // earlier paths unchanged.
            outputLayerWydzReb = dlgWof.OutputLayer;

            return true;
        }

        ///<summary>
        ///Wykonuje prace przygotowawcze w watku lub procesie:
        ///-wybiera warste wydz_pol i tworzy warstwe wydz_reb wynikow
        ///-konfiruguje operacje
        ///-operacja
        ///</summary>
        public override List<string> RunWizardThread(ProgressStepDelegate progressStepProc)
        {
            // The callback is stored in the field so that the record loop below can report
            // progress through it.
            this.progressStepProc = progressStepProc;

            List<string> outputLayers = new List<string>();

            // Per-status tallies: 'r', 'p', 'o' and 'b' go to nGZ, nGPZ, nGO and nError, and an
            // empty status goes to nInvalid.
            int nGZ = 0;
            int nGPZ = 0;
            int nGO = 0;
            int nError = 0;
            int nInvalid = 0;

            int recNo;
            string atrValue;

            //
            // Wczytanie parametrów rębni dla nadleśnictw
            //

            CuttingConfigurator cuttingConfigurator;
            // Both dictionaries are keyed by the district digit, the seventh character of
            // ADRESS_FOREST. A record's ADR_LES digit at the same index then finds both its
            // configurator and the district ARODES_INT_NUM.
            Dictionary<string, CuttingConfigurator> cuttingConfigurators = 
                new Dictionary<string, CuttingConfigurator>();
            Dictionary<string, int> dictarodesinrnum = new Dictionary<string, int>();
            DataTable dtfdist = new DataTable();

            // czytaj ADRESS_FOREST obszarów zarządzania nadleśnictw
            dbManager.Connection.Fill("SELECT ARODES_INT_NUM, ADRESS_FOREST FROM F_ARODES WHERE ARODES_TYP_CD = 'OBRĘB' AND ADRESS_FOREST IS NOT NULL", dtfdist);
            for (int i = 0; i < dtfdist.Rows.Count; i++)
            {
                recNo = (Int32)dtfdist.Rows[i][0];
                // Substring(6, 1) takes the seventh character, so ADRESS_FOREST must be at least
                // seven characters long or Substring throws.
                atrValue = dtfdist.Rows[i][1].ToString().Substring(6, 1);

                int forestDistrictNr = 0;
                // The first two characters are parsed as a number. A non-numeric start is
                // swallowed and leaves 0, which the range test rejects; for example, '05' gives 5
                // and is kept, while '25' or '00' is skipped.
                try { forestDistrictNr = int.Parse(dtfdist.Rows[i][1].ToString().Substring(0, 2)); }
                catch { }

                if ((forestDistrictNr > 0) && (forestDistrictNr < 20))
                {
                    // Int32.Parse throws for a non-digit seventh character, and Add throws when
                    // two OBRĘB rows share a digit, so each digit must belong to one district.
                    cuttingConfigurator = new CuttingConfigurator(dbManager, Int32.Parse(atrValue));
                    dictarodesinrnum.Add(atrValue, recNo);
                    cuttingConfigurators.Add(atrValue, cuttingConfigurator);
                }
            }

            ComputeCuttingDesginer computeCuttingDesginer = new ComputeCuttingDesginer(dbManager);

            TMLVectorLayerShapefile inputWydzLayer = FindMapLayer("wydz_pol.shp");
            TMLVectorLayerShapefile inputOddzLayer = FindMapLayer("oddz_pol.shp");

            string inputLayer = "";
            string tempLayer = "";

            List<string> listRekOddz = null;

            // 
            // Tworzenie warstwy wydz_reb
            //
            try
            {
                // Ostęp mode needs a non-negative nrOst and both map layers; otherwise the layer
                // chosen in the dialog is copied straight to the output path.
                if ((nrOst >= 0) && (inputWydzLayer != null) && (inputOddzLayer != null))
                {
                    // ostęp
                    listRekOddz = this.getOdzInOst(inputOddzLayer, nrOst);
                    // The work layer is built from the wydz_pol map layer using ADR_LES and the
                    // list from getOdzInOst. createWydzReb then copies it into a temporary .shp,
                    // whose DBF is the one updated below.
                    string workLayer = this.CopyObjectToTempLayer(inputWydzLayer, "ADR_LES", listRekOddz, 17);

                    // GetTempFileName creates an empty .tmp file and returns its path; swapping
                    // the extension gives a new .shp path in the temp folder for SHPCreate.
                    tempLayer = Path.GetTempFileName().Replace(".tmp", ".shp");
                    createWydzReb(workLayer, tempLayer);
                    inputLayer = tempLayer;

                    // końcowa warstwa wydz_reb dla ostępu
                    string finalLayer = Path.GetTempFileName().Replace(".tmp", ".shp");
                    // The temporary records are merged with the current output layer into
                    // finalLayer, which then replaces the output. The same merge runs again after
                    // the attributes are computed.
                    CopyObjectToLayerByAttributes(tempLayer, this.outputLayerWydzReb, finalLayer, "ADR_LES", listRekOddz, 17);

                    // The layer is removed from the map before CopyLayer writes to the output
                    // path.
                    RemoveMapLayer("wydz_reb.shp");
                    CopyLayer(finalLayer, this.outputLayerWydzReb);
                }
                else
                {
                    // Whole-layer mode writes the new layer at the output path, and its DBF is
                    // updated in place below.
                    createWydzReb(inputLayerWydzPol, this.outputLayerWydzReb);
                    inputLayer = this.outputLayerWydzReb;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            GISShapeLib gsl = new GISShapeLib();
            // The DBF of inputLayer is opened read-write: it is the temporary layer in ostęp mode
            // and the output layer otherwise. A failed open returns null instead of a list.
            DBFHandle inDbf = gsl.DBFOpen(inputLayer, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (inDbf == null)
                return null;

            //
            // Przygotowanie warstwy wydzieleń na podstawie zmienionej warstwy wydzielen
            //

            int adresIdAtrNr = -1;
            // An index of -1 marks a field that was not found in the DBF.
            int adresFoTmlAtrNr = -1;
            int statusAtrNr = -1;
            int rebniaAtrNr = -1;
            int maxSzerAtrNr = -1;
            int maxPowAtrNr = -1;
            int powAtrNr = -1;
            int nawrotAtrNr = -1;
            int okrOdnAtrNr = -1;
            int isHalAtrNr = -1;
            int isAcAtrNr = -1;
            int opisAtrNr = -1;
            int ostrzezAtrNr = -1;
            int statusTxtAtrNr = -1;
            int statusOblAtrNr = -1;

            int recordCount = gsl.DBFGetRecordCount(inDbf);

            for (int i = 0; i < gsl.DBFGetFieldCount(inDbf); i++)
            {
                string atrName = "";
                int width = 0;
                int decimals = 0;

                gsl.DBFGetFieldInfo(inDbf, i, ref atrName, ref width, ref decimals);
                // Names are trimmed of NUL padding and upper-cased, so the lower-case names added
                // by createWydzReb, such as 'rebnia', match 'REBNIA'.
                atrName = atrName.Trim(new char[] { '\0' }).ToUpper();

                if (atrName == "ID_ADRES")
                    adresIdAtrNr = i;
                if (atrName == "ADR_LES")
                    adresFoTmlAtrNr = i;
                if (atrName == "REBNIA")
                    rebniaAtrNr = i;
                if (atrName == "MAX_SZER")
                    maxSzerAtrNr = i;
                if (atrName == "MAX_POW")
                    maxPowAtrNr = i;
                if (atrName == "POW")
                    powAtrNr = i;
                if (atrName == "STATUS")
                    statusAtrNr = i;
                if (atrName == "NAWROT")
                    nawrotAtrNr = i;
                if (atrName == "OKR_ODN")
                    okrOdnAtrNr = i;
                if (atrName == "IS_HAL")
                    isHalAtrNr = i;
                if (atrName == "IS_AC")
                    isAcAtrNr = i;
                if (atrName == "OPIS")
                    opisAtrNr = i;
                if (atrName == "OSTRZEZ")
                    ostrzezAtrNr = i;
                if (atrName == "STATUS_TXT")
                    statusTxtAtrNr = i;
                if (atrName == "STATUS_OBL")
                    statusOblAtrNr = i;
            }
            // The record count is read again from the handle's nRecords, and the loop uses this
            // value.
            recordCount = inDbf.nRecords;

            int actProcStep = 0;
            int newProStep;

            for (int i = 0; i < recordCount; i++)
            {
                // This is the integer percent done, and the callback fires only when it rises. For
                // example, with 50 records i = 1 gives 2, so one call covers the step from 0 to 2;
                // a full run makes at most 99 calls.
                newProStep = (int)((double)i / (double)recordCount*100.0);
                if (newProStep > actProcStep)
                {
                    actProcStep = newProStep;
                    this.progressStepProc();
                }

                string atrId = "";
                int amId = 0;
                // The null check tests ADR_LES, the same field that is read here. A record
                // with a null ADR_LES leaves atrId empty, and Substring(6, 1) then throws.
                if (!gsl.DBFIsAttributeNULL(inDbf, i, adresFoTmlAtrNr))
                    atrId = gsl.DBFReadStringAttribute(inDbf, i, adresFoTmlAtrNr);
                string foDist = atrId.Substring(6, 1);

                // amId stays 0 when ID_ADRES is null and is passed to ComputeSubarea as it is.
                if (!gsl.DBFIsAttributeNULL(inDbf, i, adresIdAtrNr))
                    amId = gsl.DBFReadIntegerAttribute(inDbf, i, adresIdAtrNr);

                double pow = 0;
                string subareaStatus = "";
                string mapId = "";
                int standCategory = 0;
                int categoryChanged = 0;
                int agriculturalShort;
                int maxWidth;
                bool maxValues;
                int cuttingObligatory;
                string desc;
                int cuttingInFactSubregion;

                // The status, measure code (mapId), area and flags all come back as out values.
                // Both dictionary lookups throw KeyNotFoundException when the record's digit was
                // not loaded from F_ARODES.
                computeCuttingDesginer.ComputeSubarea(amId, cuttingConfigurators[foDist], 
                    dictarodesinrnum[foDist], false, out subareaStatus, out mapId, out pow,
                    out standCategory, out categoryChanged, out agriculturalShort,
                    out cuttingInFactSubregion, out desc, out cuttingObligatory, out maxValues, out maxWidth);

                // Poszukanie parametrów rębni wystąpienia dla aktualnego oddziału
                string sql = "SELECT MAX_WIDTH, MAX_AREA, MAX_WIDTH_O, MAX_AREA_O FROM F_CUTTING_CONDITION WHERE ARODES_INT_NUM = "
                    + dictarodesinrnum[foDist].ToString() + " AND MEASURE_CD = '" + mapId.Replace("'", "''") + "'";

                // Limits are looked up by the district ARODES_INT_NUM and the measure code, with
                // single quotes in mapId doubled for the SQL literal; only the first row is read.
                IDataReader dtrSubarea = dbManager.Connection.ExecuteReader(sql);
                double maxArea = 0;
                int maxWdth = 0;
                if (dtrSubarea.Read())
                {
                    // maxValues selects MAX_WIDTH_O and MAX_AREA_O (columns 2 and 3) instead of
                    // MAX_WIDTH and MAX_AREA; null columns, or no row at all, leave 0.
                    if (maxValues)
                    {
                        if (dtrSubarea.GetValue(2) != System.DBNull.Value)
                            maxWdth = Convert.ToInt32(dtrSubarea.GetValue(2));
                        if (dtrSubarea.GetValue(3) != System.DBNull.Value)
                            maxArea = Convert.ToDouble(dtrSubarea.GetValue(3));
                    }
                    else
                    {
                        if (dtrSubarea.GetValue(0) != System.DBNull.Value)
                            maxWdth = Convert.ToInt32(dtrSubarea.GetValue(0));
                        if (dtrSubarea.GetValue(1) != System.DBNull.Value)
                            maxArea = Convert.ToDouble(dtrSubarea.GetValue(1));
                    }
                }
                dtrSubarea.Close();
                // A zero width or area, which includes a missing condition row, turns any
                // non-empty status into 'b', except for measure codes V and IVD in any letter
                // case. For example, status 'p' with mapId 'II' and a null MAX_AREA becomes 'b',
                // while the same case with mapId 'ivd' stays 'p'.
                if ((maxWdth == 0) || (maxArea == 0))
                {
                    if ((subareaStatus.Length > 0) && (mapId.ToUpper() != "V") && (mapId.ToUpper()!= "IVD"))
                        subareaStatus = "b";
                }

                // With the starting values of 0, the limits are written as 0 rather than null when
                // no condition row was found.
                if ((maxWdth >= 0) && (maxSzerAtrNr >= 0))
                    gsl.DBFWriteIntegerAttribute(inDbf, i, maxSzerAtrNr, maxWdth);
                else
                    gsl.DBFWriteNULLAttribute(inDbf, i, maxSzerAtrNr);
                if ((maxArea >= 0) && (maxPowAtrNr >= 0))
                    gsl.DBFWriteDoubleAttribute(inDbf, i, maxPowAtrNr, maxArea);
                else
                    gsl.DBFWriteNULLAttribute(inDbf, i, maxPowAtrNr);

                string s = "";
                string admStatus = "";

                // The four tests exclude each other and map the one-letter status to its Polish
                // label and the STATUS_OBL value. Any other status leaves both strings empty, and
                // the two fields are not written.
                if (subareaStatus == "r")
                {
                    nGZ++;
                    s = "rezerwowy";
                    admStatus = "r";
                }

                if (subareaStatus == "p")
                {
                    nGPZ++;
                    s = "potencjalny";
                    admStatus = "p";
                }

                if (subareaStatus == "o")
                {
                    nGO++;
                    s = "obligatoryjny";
                    admStatus = "o";
                }

                if (subareaStatus == "b")
                {
                    nError++;
                    s = "błąd";
                    admStatus = "b";
                }

                if ((statusTxtAtrNr >= 0) && (s.Length > 0))
                    gsl.DBFWriteStringAttribute(inDbf, i, statusTxtAtrNr, s);
                if ((statusOblAtrNr >= 0) && (admStatus.Length > 0))
                    gsl.DBFWriteStringAttribute(inDbf, i, statusOblAtrNr, admStatus);

                // An empty status is counted as invalid and clears STATUS to null; a non-empty
                // one, including a 'b' set above, is written unchanged.
                if (subareaStatus == "")
                    nInvalid++;

                if (subareaStatus.Length > 0)
                    gsl.DBFWriteStringAttribute(inDbf, i, statusAtrNr, subareaStatus);
                else
                    gsl.DBFWriteNULLAttribute(inDbf, i, statusAtrNr);
                // An empty mapId, and a zero or negative nawrot or okr_odn, are stored as null
                // rather than as an empty string or 0.
                if (rebniaAtrNr >= 0)
                {
                    if (mapId.Length > 0)
                        gsl.DBFWriteStringAttribute(inDbf, i, rebniaAtrNr, mapId);
                    else
                        gsl.DBFWriteNULLAttribute(inDbf, i, rebniaAtrNr);
                }
                if (nawrotAtrNr >= 0)
                {
                    if (standCategory > 0)
                        gsl.DBFWriteIntegerAttribute(inDbf, i, nawrotAtrNr, standCategory);
                    else
                        gsl.DBFWriteNULLAttribute(inDbf, i, nawrotAtrNr);
                }
                if (okrOdnAtrNr >= 0)
                {
                    if (categoryChanged > 0)
                        gsl.DBFWriteIntegerAttribute(inDbf, i, okrOdnAtrNr,  categoryChanged);
                    else
                        gsl.DBFWriteNULLAttribute(inDbf, i, okrOdnAtrNr);
                }
                // is_hal, is_ac and ostrzez are one-digit integer fields in createWydzReb, and
                // they are written with whatever value ComputeSubarea returned.
                if (isHalAtrNr >= 0)
                    gsl.DBFWriteIntegerAttribute(inDbf, i, isHalAtrNr,  agriculturalShort);

                if (isAcAtrNr >= 0)
                    gsl.DBFWriteIntegerAttribute(inDbf, i, isAcAtrNr, cuttingInFactSubregion);

                if (opisAtrNr >= 0)
                    gsl.DBFWriteStringAttribute(inDbf, i, opisAtrNr, desc);
                if (ostrzezAtrNr >= 0)
                    gsl.DBFWriteIntegerAttribute(inDbf, i, ostrzezAtrNr, cuttingObligatory);

                // The area from ComputeSubarea overwrites POW on every record.
                gsl.DBFWriteDoubleAttribute(inDbf, i, powAtrNr, pow);
            }

            // Closing the handle ends the in-place update before the ostęp copy below reads
            // tempLayer.
            gsl.DBFClose(inDbf);

            //
            // W przypadku ostępu przepisanie warstwy do końcowo-właściwej
            //
            if ((nrOst >= 0) && (inputWydzLayer != null) && (inputOddzLayer != null))
            {
                // ostęp
                string finalLayer = Path.GetTempFileName().Replace(".tmp", ".shp");
                // This second merge carries the computed attributes from tempLayer and again
                // replaces the output layer.
                CopyObjectToLayerByAttributes(tempLayer, outputLayerWydzReb, finalLayer, "ADR_LES", listRekOddz, 17);

                RemoveMapLayer("wydz_reb.shp");
                CopyLayer(finalLayer, outputLayerWydzReb);

                // Both modes return the single output path.
                outputLayers.Add(outputLayerWydzReb);

                return outputLayers;
            }

            outputLayers.Add(outputLayerWydzReb);

            return outputLayers;
        }

        /// <summary>
        /// Tworzy warstwę wydz_reb jako kopię warstwy wydzieleń uzupełnioną o atrybuty planu cięć
        /// </summary>
        /// <param name="inputLayer">Ścieżka do warstwy wejściowej - wydz_pol.shp</param>
        /// <param name="outputLayer">Ścieżka do warstwy wyjściowej - wydz_reb.shp</param>
        /// <returns>Czy operacja zakończona powodzeniem</returns>
        private bool createWydzReb(string inputLayer, string outputLayer)
        {
            GISShapeLib gsl = new GISShapeLib();

            // Each failed open or create below closes the handles already open and returns false.
            SHPHandle inShp = gsl.SHPOpen(inputLayer, FileMode.Open, FileAccess.Read);
            if (inShp == null)
                return false;

            DBFHandle inDbf = gsl.DBFOpen(inputLayer, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (inDbf == null)
            {
                gsl.SHPClose(inShp);
                return false;
            }

            double[] minBounds = new double[4];
            double[] maxBounds = new double[4];
            int shapeType = 0;
            int numberOfRecords = 0;
            // The header gives the record count and the shape type, and the output is created with
            // the same type.
            gsl.SHPGetInfo(inShp, ref numberOfRecords, ref shapeType, ref minBounds, ref maxBounds);

            SHPHandle outShp = gsl.SHPCreate(outputLayer, shapeType);
            if (outShp == null)
            {
                gsl.SHPClose(inShp);
                gsl.DBFClose(inDbf);

                return false;
            }

            DBFHandle outDbf = gsl.DBFCreate(outputLayer);
            if (outDbf == null)
            {
                gsl.SHPClose(inShp);
                gsl.DBFClose(inDbf);

                gsl.SHPClose(outShp);

                return false;
            }

            string atrName = "";
            int width = 0;
            int decimals = 0;

            // ac is the number of copied fields. The added fields follow at index ac and above, so
            // each copied value keeps its field index in the output.
            int ac = gsl.DBFGetFieldCount(inDbf);
            DBFFieldType atrType = DBFFieldType.FTInteger;

            for (int i = 0; i < ac; i++)
            {
                atrType = gsl.DBFGetFieldInfo(inDbf, i, ref atrName, ref width, ref decimals);

                gsl.DBFAddField(outDbf, atrName, atrType, width, decimals);
            }

            // These extra fields are filled later by RunWizardThread, which finds them by
            // upper-cased name. All of the names fit the 10-character DBF field-name limit;
            // status_txt is exactly 10.
            gsl.DBFAddField(outDbf, "rebnia", DBFFieldType.FTString, 9, 0);
            gsl.DBFAddField(outDbf, "pow", DBFFieldType.FTDouble, 10, 2);
            gsl.DBFAddField(outDbf, "max_szer", DBFFieldType.FTInteger, 10, 0);
            gsl.DBFAddField(outDbf, "status", DBFFieldType.FTString, 1, 0);
            gsl.DBFAddField(outDbf, "nawrot", DBFFieldType.FTInteger, 10, 0);
            gsl.DBFAddField(outDbf, "okr_odn", DBFFieldType.FTInteger, 10, 0);
            gsl.DBFAddField(outDbf, "max_pow", DBFFieldType.FTDouble, 10, 2);
            gsl.DBFAddField(outDbf, "is_hal", DBFFieldType.FTInteger, 1, 0);
            gsl.DBFAddField(outDbf, "is_ac", DBFFieldType.FTInteger, 1, 0); 
            gsl.DBFAddField(outDbf, "opis", DBFFieldType.FTString, 200, 0);
            gsl.DBFAddField(outDbf, "ostrzez", DBFFieldType.FTInteger, 1, 0); 
            gsl.DBFAddField(outDbf, "status_txt", DBFFieldType.FTString, 13, 0);
            gsl.DBFAddField(outDbf, "status_obl", DBFFieldType.FTString, 1, 0);


            SHPObject shape = null;
            int recNo = 0;
            // Shapes that cannot be read, or whose type differs from the header type, are skipped,
            // so recNo (the output index) can fall behind i. Attributes are read at i and written
            // at recNo to keep shapes and records aligned; for example, if input 2 is skipped,
            // input 3 becomes output 2.
            for (int i = 0; i < numberOfRecords; i++)
            {
                shape = gsl.SHPReadObject(inShp, i);
                if (shape != null)
                {
                    if (shape.nSHPType == shapeType)
                    {
                        gsl.SHPWriteObject(outShp, -1, shape);

                        for (int j = 0; j < ac; j++)
                        {
                            // Field info is read again only to get each field's type; fields of
                            // any type other than double, integer and string are not copied.
                            atrType = gsl.DBFGetFieldInfo(inDbf, j, ref atrName, ref width, ref decimals);

                            switch (atrType)
                            {
                                case DBFFieldType.FTDouble:
                                    gsl.DBFWriteDoubleAttribute(outDbf, recNo, j, gsl.DBFReadDoubleAttribute(inDbf, i, j));
                                    break;
                                case DBFFieldType.FTInteger:
                                    gsl.DBFWriteIntegerAttribute(outDbf, recNo, j, gsl.DBFReadIntegerAttribute(inDbf, i, j));
                                    break;
                                case DBFFieldType.FTString:
                                    gsl.DBFWriteStringAttribute(outDbf, recNo, j, gsl.DBFReadStringAttribute(inDbf, i, j));
                                    break;
                                default:
                                    break;
                            }
                        }

                        recNo++;
                    }
                }
            }

            // All four handles are closed on success, before RunWizardThread reopens the output
            // DBF for writing.
            gsl.SHPClose(inShp);
            gsl.DBFClose(inDbf);

            gsl.SHPClose(outShp);
            gsl.DBFClose(outDbf);

            return true;
        }
    }
}
