/*
 * Builds derived forest-division shapefiles (wydz_pol, oddz_pol and, optionally, the ow_pkt and
 * od_pkt point layers), either from a base o_podst shapefile or from polygon geometry read from
 * the database. AskDialog picks the source: a non-empty inputLayer1 leads to the shapefile form,
 * otherwise to the database form, and the chosen paths and flags are stored in fields.
 * RunWizardThread then dispatches on bFromDB to runOPodstCreator or runDbGeomCreator. Those
 * methods call LayerGenerator steps in sequence, and each step runs only while the previous one
 * returned true. Generator progress events feed the shared smallStep/procStep counters, which turn
 * them into percentage callbacks, so AskDialog must complete before RunWizardThread reads the
 * fields it filled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using System.Windows.Forms;
using TalvaVo.TML;
using TalvaVo.Events;
using TalvaVo.LayerGenerator;
using TalvaVo.ShpLib;
using CuttingDesigner.Forms;
using System.IO;
using System.Globalization;

namespace CuttingDesigner
{
    class CuttingDesignerGenerateDerivedLayes : CuttingDesignerWizard
    {
        /// <summary>
        /// Set by AskDialog; RunWizardThread uses it to choose the database creator (true) or the
        /// shapefile creator (false).
        /// </summary>
        private bool bFromDB = false;

        /// <summary>
        /// smallStep counts progress events received from the generator, and procStep holds the
        /// last whole percentage passed to progressStepProc; runOPodstCreator resets both to zero.
        /// </summary>
        private int smallStep;
        private int procStep;

        string inputLayerOPodst = "";
        string inputLayerOpLok = "";

        string outputLayerWydzPol = "";
        string outputLayerOddzPol = "";
        string outputLayerOwPkt = "";
        string outputLayerOdPkt = "";

        /// <summary>
        /// Flags taken from the dialog: the first requests point layers built from the op_loc
        /// layer, the second point layers built from the generated polygon layers; the database
        /// path reads only the second.
        /// </summary>
        bool bGenerateOwOdPktOpLoc;
        bool bGenerateOwOdPktCentroid;

        public CuttingDesignerGenerateDerivedLayes(TMLMap tmlMap) : base(tmlMap)
        {
        }

        public override string InputLayerDefaultName1
        {
            get
            {
                return "o_podst.shp";
            }
        }

        public override string InputLayerDefaultName2
        {
            get
            {
                return "op_loc.shp";
            }
        }

        public override string Discription
        {
            get
            {
                return "Generowanie warstw pochodnych";
            }
        }

        /// <summary>
        /// Each event advances smallStep against a fixed expected total of 200, or 400 when point
        /// layers are requested, and calls progressStepProc only when the whole percentage rises.
        /// Example with 400: event 6 gives 1.5, cut to 1, which exceeds procStep 0, so one callback
        /// fires; event 7 gives 1.75, still 1, so nothing is reported.
        /// </summary>
        private void derivedLayers_LayerGeneratorCreateProgressChange(object sender, ProgressChangeEventArgs ea)
        {
            // Events arriving before a run method has stored the callback are ignored entirely,
            // counters included.
            if (progressStepProc != null)
            {
                smallStep++;

                int step = 200;
                if (bGenerateOwOdPktOpLoc || bGenerateOwOdPktCentroid)
                {
                    step = 400;
                }

                int percentage = (int)(((double)smallStep / (double)step) * 100);
                if (percentage > procStep)
                {
                    procStep = percentage;
                    progressStepProc();
                }
            }
        }

        public override bool AskDialog()
        {
            // A set base-layer path means the shapefile source; an empty one switches to the
            // database source.
            if(inputLayer1.Length > 0)
            { 
                bFromDB = false;

                ObPodstWizardForm obPodstWizardForm = new ObPodstWizardForm();

                obPodstWizardForm.OPodst = inputLayer1;
                obPodstWizardForm.OpLok = inputLayer2;
                // The default output paths sit next to the base input layer, and the user can edit
                // them in the form before confirming.
                obPodstWizardForm.WydzPol = Path.Combine(Path.GetDirectoryName(inputLayer1), "wydz_pol.shp");
                obPodstWizardForm.OddzPol = Path.Combine(Path.GetDirectoryName(inputLayer1), "oddz_pol.shp");
                obPodstWizardForm.OwPkt = Path.Combine(Path.GetDirectoryName(inputLayer1), "ow_pkt.shp");
                obPodstWizardForm.OdPkt = Path.Combine(Path.GetDirectoryName(inputLayer1), "od_pkt.shp");

                // On cancel the method returns false before any stored path or flag is
                // overwritten.
                if (obPodstWizardForm.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                // Processes pending window messages so the closed dialog is cleared before the
                // long-running work starts.
                Application.DoEvents();
                bGenerateOwOdPktOpLoc = obPodstWizardForm.GenerateOwOdOpLoc;
                bGenerateOwOdPktCentroid = obPodstWizardForm.GenerateOwOdCentroid;
                inputLayerOPodst = obPodstWizardForm.OPodst;
                inputLayerOpLok = obPodstWizardForm.OpLok;
                outputLayerWydzPol = obPodstWizardForm.WydzPol;
                outputLayerOddzPol = obPodstWizardForm.OddzPol;
                outputLayerOwPkt = obPodstWizardForm.OwPkt;
                outputLayerOdPkt = obPodstWizardForm.OdPkt;
            }
            else
            {
                bFromDB = true;

                DbGeomWizardForm dbGeomWizardForm = new DbGeomWizardForm();

                // The database form starts with empty output paths, so the user has to supply
                // every target file.
                dbGeomWizardForm.WydzPol = "";
                dbGeomWizardForm.OddzPol = "";
                dbGeomWizardForm.OwPkt = "";
                dbGeomWizardForm.OdPkt = "";

                if (dbGeomWizardForm.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                Application.DoEvents();

                // Only the centroid flag comes from this form; bGenerateOwOdPktOpLoc keeps
                // whatever value it already had.
                bGenerateOwOdPktCentroid = dbGeomWizardForm.GenerateOwOdCentroid;

                outputLayerWydzPol = dbGeomWizardForm.WydzPol;
                outputLayerOddzPol = dbGeomWizardForm.OddzPol;
                outputLayerOwPkt = dbGeomWizardForm.OwPkt;
                outputLayerOdPkt = dbGeomWizardForm.OdPkt;
            }
            return true;
        }

        public override List<string> RunWizardThread(ProgressStepDelegate progressStepProc)
        {
            if(bFromDB == true)
            {
                 return runDbGeomCreator(progressStepProc);

            }
            
            return runOPodstCreator(progressStepProc);
        }

        /// <summary>
        /// Writes wydz_pol directly from the database and then derives oddz_pol from that file;
        /// when requested, it adds centroid point layers for both. If createWydzPol fails the list
        /// is empty; otherwise the paths are listed even when a later step returned false.
        /// </summary>
        public List<string> runDbGeomCreator(ProgressStepDelegate progressStepProc)
        {
            this.progressStepProc = progressStepProc;

            List<string> files = new List<string>();

            bool success = true;

            // forestDist comes from the base class ForestDist setter and filters which database
            // rows are exported.
            success = createWydzPol(outputLayerWydzPol, forestDist);

            if(success == true)
            {
                ILayerGenerator iLayerGenerator = new LayerGenerator();
                iLayerGenerator.LayerGeneratorCreateProgressChange += new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
                iLayerGenerator.IsODBC = false;
                // The generator is given the same database connection the wizard already uses
                // through dbManager.
                iLayerGenerator.SILPConnection = dbManager.Connection;
                iLayerGenerator.IsDBStringConvForced = false;

                // Here oddz_pol is built from the freshly written wydz_pol file, whereas
                // runOPodstCreator builds it from o_podst.
                success = iLayerGenerator.MakeOddz_Pol(outputLayerWydzPol, outputLayerOddzPol, forestDist);                

                files.Add(outputLayerWydzPol);
                files.Add(outputLayerOddzPol);

                if (bGenerateOwOdPktCentroid == true)
                {                    
                    if (success == true)
                    {
                        success = iLayerGenerator.MakeOw_Pkt_FromWydz(outputLayerWydzPol, outputLayerOwPkt);
                    }

                    if (success == true)
                    {
                        success = iLayerGenerator.MakeOd_Pkt_FromOddz(outputLayerOddzPol, outputLayerOdPkt);
                    }
                    files.Add(outputLayerOwPkt);
                    files.Add(outputLayerOdPkt);
                }
            }

            return files;
        }

        /// <summary>
        /// Wraps MakeOddz_Pol with the same generator setup as the run methods; any exception is
        /// caught and true is returned in every case, without reading the generator's result.
        /// </summary>
        private bool createOddzPol(string wydzFile, string oddzFile)
        {
            ILayerGenerator iLayerGenerator = new LayerGenerator();
            iLayerGenerator.LayerGeneratorCreateProgressChange += new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
            iLayerGenerator.IsODBC = false;
            iLayerGenerator.SILPConnection = dbManager.Connection;
            iLayerGenerator.IsDBStringConvForced = false;

            try
            {
                iLayerGenerator.MakeOddz_Pol(wydzFile, oddzFile, forestDist);
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Creates a polygon shapefile (type 5) with ID_OB, ID_ADRES, ADR_LES and RYS fields, and
        /// fills it with one shape per database row whose geometry is MULTIPOLYGON WKT. Returns
        /// false only when the .shp or .dbf cannot be created. Because the filter compares a single
        /// character with forestDist.ToString(), only values 0 to 9 can match any row.
        /// </summary>
        private bool createWydzPol(string fileDest, int forestDist)
        {
            GISShapeLib shpLib = new GISShapeLib();

            //***Create output shapefile***//            
            SHPHandle hSHPDest = shpLib.SHPCreate(fileDest, 5);
            if (hSHPDest == null)
            {                
                return false;
            }
            DBFHandle hDBFDest = shpLib.DBFCreate(fileDest);
            if (hDBFDest == null)
            {                
                // The already created .shp handle is closed before failing so no file stays open.
                shpLib.SHPClose(hSHPDest);
                return false;
            }
            // Field order fixes the column indices 0 to 3 used by the attribute writes below.
            shpLib.DBFAddField(hDBFDest, "ID_OB", DBFFieldType.DBFInteger, 18, 0);
            shpLib.DBFAddField(hDBFDest, "ID_ADRES", DBFFieldType.DBFInteger, 18, 0);
            shpLib.DBFAddField(hDBFDest, "ADR_LES", DBFFieldType.DBFString, 50, 0);
            shpLib.DBFAddField(hDBFDest, "RYS", DBFFieldType.DBFInteger, 18, 0);


            // Joins each stand row to its subarea geometry, keeping rows whose TEMP_ADRESS_FOREST
            // has the forestDist digit as its single character at position 7.
            IDataReader reader = dbManager.Connection.ExecuteReader("SELECT F_ARODES.ARODES_INT_NUM, ADRESS_FOREST, SUBAREA_GEOM FROM F_ARODES INNER JOIN G_SUBAREA ON F_ARODES.ARODES_INT_NUM = G_SUBAREA.ARODES_INT_NUM WHERE MID(f_arodes.TEMP_ADRESS_FOREST, 7, 1)= '" + forestDist.ToString() + "'");
            while (reader.Read())
            {
                int Id = reader.GetInt32(0);
                string Adress = reader.GetString(1);
                string wkt = reader.GetString(2);
                // Only MULTIPOLYGON WKT is handled; other rows are skipped.
                if (wkt.StartsWith("MULTIPOLYGON ("))
                {
                    // Drops the 14-character "MULTIPOLYGON (" prefix and the final ")". Example
                    // "MULTIPOLYGON (((1 2, 3 4, 1 2)),((5 6, 7 8, 5 6)))" becomes "((1 2, 3 4, 1
                    // 2)),((5 6, 7 8, 5 6))", then "1 2, 3 4, 1 2#5 6, 7 8, 5 6" after the
                    // replacements, and splits into two rings.
                    int len = wkt.Length;
                    wkt = wkt.Substring(14, len - 15);
                    wkt = wkt.Replace(")),((", "#");
                    // Inner-ring separators also become "#", so every polygon and every hole turns
                    // into one part of a single shape.
                    wkt = wkt.Replace("),(", "#");
                    wkt = wkt.Replace("((", "");
                    wkt = wkt.Replace("))", "");
                    string[] shapes = wkt.Split('#');
                    SHPObject singleShape = Polygon2SHPObject(shapes, shapes.Length);
                    // Extents are computed before the write so the stored shape carries its
                    // bounding box.
                    shpLib.SHPComputeExtents(ref singleShape);
                    int iObject = shpLib.SHPWriteObject(hSHPDest, -1, singleShape);
                    // Uses the shape index iObject as the dbf row, so attributes and shapes
                    // stay lined up when non-multipolygon rows are skipped.
                    shpLib.DBFWriteIntegerAttribute(hDBFDest, iObject, 0, iObject + 1);
                    // Column 0 gets a 1-based sequence number, column 1 the stand's internal
                    // number, and column 2 its forest address; RYS is not written.
                    shpLib.DBFWriteIntegerAttribute(hDBFDest, iObject, 1, Id);
                    shpLib.DBFWriteStringAttribute(hDBFDest, iObject, 2, Adress);
                }
            }

            
            // Closing the handles writes out the files; nothing is guaranteed complete on disk
            // before this.
            shpLib.SHPClose(hSHPDest);
            shpLib.DBFClose(hDBFDest);

            return true;
        }

        /// <summary>
        /// Turns ring strings of "x y, x y, ..." pairs into one polygon SHPObject with flat X/Y
        /// arrays and one part per ring. Example: rings "1 2, 3 4, 1 2" and "5 6, 7 8, 9 9, 5 6"
        /// give 7 vertices with panPartStart [0, 3]. ringsCount must be at least 1 and no more than
        /// rings.Length.
        /// </summary>
        public SHPObject Polygon2SHPObject(string[] rings, int ringsCount)
        {
            SHPObject oSHPObject = new SHPObject();
            oSHPObject.nSHPType = 5; //polygon
            oSHPObject.nParts = ringsCount;
            oSHPObject.panPartStart = new int[ringsCount];
            oSHPObject.panPartType = new int[ringsCount];

            string[] points;
            int nVertices;
            int i;
            int startIndex;
            double x, y;

            string strRing = rings[0];
            string[] pnts = strRing.Split(',');

            nVertices = pnts.Length;
            oSHPObject.padfX = new double[nVertices];
            oSHPObject.padfY = new double[nVertices];

            for (i = 0; i < pnts.Length; i++)
            {
                string pnt = pnts[i].TrimStart();
                string[] coors = pnt.Split(' ');
                x = System.Convert.ToDouble(coors[0].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                y = System.Convert.ToDouble(coors[1].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                oSHPObject.padfX[i] = x;
                oSHPObject.padfY[i] = y;
            }

            oSHPObject.panPartStart[0] = 0;
            oSHPObject.panPartType[0] = 5; //ring

            // startIndex is the running offset in the flat arrays where the next ring's first
            // vertex goes.
            startIndex = nVertices;
            for (int r = 1; r < ringsCount; r++)
            {
                strRing = rings[r];
                points = strRing.Split(',');

                nVertices = points.Length;
                // The arrays are resized through Utils.Realloc to startIndex plus the new ring's
                // vertex count before that ring is written at offset startIndex.
                oSHPObject.padfX = Utils.Realloc(oSHPObject.padfX, nVertices+startIndex);
                oSHPObject.padfY = Utils.Realloc(oSHPObject.padfY, nVertices+startIndex);

                for (i = 0; i < points.Length; i++)
                {
                    string pnt = points[i].TrimStart();
                    string[] coors = pnt.Split(' ');
                    x = System.Convert.ToDouble(coors[0].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    y = System.Convert.ToDouble(coors[1].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    oSHPObject.padfX[i + startIndex] = x;
                    oSHPObject.padfY[i + startIndex] = y;
                }

                oSHPObject.panPartStart[r] = startIndex;
                oSHPObject.panPartType[r] = 5; // RING

                startIndex += nVertices;
            }

            // After the loop the running offset equals the total number of vertices over all
            // rings.
            oSHPObject.nVertices = startIndex;

            // M and Z arrays are sized to the vertex count and keep their default zeros.
            oSHPObject.padfM = new double[startIndex];
            oSHPObject.padfZ = new double[startIndex];

            return oSHPObject;
        }

        /// <summary>
        /// Resets the progress counters, then builds wydz_pol and oddz_pol from o_podst and, when
        /// requested, the point layers, with each step running only while the previous one
        /// succeeded. With both flags set, the op_loc step writes to the same point-layer paths
        /// after the centroid step. Exceptions propagate to the caller, but the finally block still
        /// detaches the progress handler.
        /// </summary>
        public List<string> runOPodstCreator(ProgressStepDelegate progressStepProc)
        {
            this.progressStepProc = progressStepProc;

            List<string> files = new List<string>();

            procStep = 0;
            smallStep = 0;

            ILayerGenerator iLayerGenerator = new LayerGenerator();
            iLayerGenerator.LayerGeneratorCreateProgressChange += new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
            iLayerGenerator.IsODBC = false;
            iLayerGenerator.SILPConnection = dbManager.Connection;
            iLayerGenerator.IsDBStringConvForced = false;

            try
            {
                bool success = iLayerGenerator.MakeWydz_Pol(inputLayerOPodst, outputLayerWydzPol, forestDist);

                if (success == true)
                {
                    // oddz_pol is also built from o_podst, not from the wydz_pol just produced.
                    success = iLayerGenerator.MakeOddz_Pol(inputLayerOPodst, outputLayerOddzPol, forestDist);
                }

                if (bGenerateOwOdPktCentroid == true)
                {
                    if (success == true)
                    {
                        success = iLayerGenerator.MakeOw_Pkt_FromWydz(outputLayerWydzPol, outputLayerOwPkt);
                    }

                    if (success == true)
                    {
                        success = iLayerGenerator.MakeOd_Pkt_FromOddz(outputLayerOddzPol, outputLayerOdPkt);
                    }
                }

                if (bGenerateOwOdPktOpLoc == true)
                {
                    if (success == true)
                    {
                        success = iLayerGenerator.MakeOw_Pkt(inputLayerOpLok, outputLayerOwPkt, forestDist);
                    }

                    if (success == true)
                    {
                        success = iLayerGenerator.MakeOd_Pkt(inputLayerOpLok, outputLayerOdPkt, forestDist);
                    }
                }                
            }
            finally
            {
                iLayerGenerator.LayerGeneratorCreateProgressChange -= new ProgressChangeEventHandler(derivedLayers_LayerGeneratorCreateProgressChange);
            }

            // The paths are listed whether or not the generation steps succeeded; the list carries
            // no status.
            files.Add(outputLayerWydzPol);
            files.Add(outputLayerOddzPol);

            if (bGenerateOwOdPktOpLoc == true || bGenerateOwOdPktCentroid == true)
            {
                files.Add(outputLayerOwPkt);
                files.Add(outputLayerOdPkt);
            }

            return files;
        }
    }
}
