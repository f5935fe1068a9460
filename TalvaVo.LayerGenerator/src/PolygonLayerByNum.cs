/*
 * Builds a polygon layer in which polygons grouped by Num are merged into one. MakeLayer runs the
 * steps in order. First, CreateTempLayer queries the database, optionally limited by Obreb, and
 * ProcessTempLayer copies matching shapes from the base layer into a temporary shapefile. That
 * file is then loaded back into memory, sorted by Num and scanned for duplicates. Finally, the
 * Aggregate call merges the polygons into layerName. Progress goes through one shared
 * ProgressChangeEventArgs, which is set directly to 10, 15, 20 and 30 and afterwards fed by the
 * library through the callback event.
 */
namespace TalvaVo.LayerGenerator
{
    #region using

    using System;
    using System.IO;
    using System.Data;
    using TalvaVo.Logging;
    using TalvaVo.Events;
    using TalvaVo.ShpLib;

    #endregion

    public class PolygonLayerByNum : PolygonLayer
    {
        #region Zmienne prywatne

        /// <summary>
        /// One args object is reused for every report, and ProgressValue is overwritten before each
        /// raise, so handlers should read it at once rather than keep the reference.
        /// </summary>
        private ProgressChangeEventArgs progress = null;
        /// <summary>
        /// The value -1 means no filter: CreateTempLayer then runs the inherited query instead of
        /// SELECT_SUBAREA_ACCESS_OBREB.
        /// </summary>
        private int obreb = -1;

        #endregion

        #region Informowanie o postępie

        // Zdarzenie informujące o postępie
        public override event ProgressChangeEventHandler LayerCreateProgressChange;

        // Metoda obsługująca postęp z biblioteki
        private void ProgressCallbackHandler(int val)
        {
            // Called by Aggregate through the callback event; val is stored as it comes, replacing
            // the fixed step values set in MakeLayer.
            progress.ProgressValue = val;

            if (LayerCreateProgressChange != null)
                LayerCreateProgressChange(this, progress);
        }

        // Obiekt delegata 
        event DerLayer.ProgressCallbackDelegate callback;

        #endregion

        #region Konstruktor

        public PolygonLayerByNum()
            : base()
        {
            progress = new ProgressChangeEventArgs(100);
            // Attached once here and detached only at the end of a MakeLayer that throws nothing,
            // so a later MakeLayer on the same instance hands Aggregate a callback with no
            // handler.
            callback += new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
        }

        #endregion

        #region Właściwości

        /// <summary>
        /// Write-only; it must be set before MakeLayer for the value to reach the query.
        /// </summary>
        public int Obreb
        {
            set { obreb = value; }
        }

        #endregion

        #region Generacja

        /// <summary>
        /// Every failure before aggregation is logged and thrown as LayerGeneratorException, so
        /// false is returned only when Aggregate yields 0 or less.
        /// </summary>
        public override bool MakeLayer()
        {
            #region 1. Utworzenie warstwy przejściowej

            progress.ProgressInfo = this.progressInfo;
            // The file name is fixed, and the same path serves as the source for duplicate search
            // and aggregation below.
            string tempLayer = Path.Combine(Path.GetTempPath(), "temp.shp");

            if (!CreateTempLayer(tempLayer))
            {
                Logger.Error("Błąd tworzenia warstwy przejściowej");
                throw new LayerGeneratorException("Błąd tworzenia warstwy przejściowej");
            }

            progress.ProgressValue = 20;

            if (LayerCreateProgressChange != null)
                LayerCreateProgressChange(this, progress);

            #endregion

            #region 2. Załadowanie danych z pliku

            SHPObjectExt[] shpEx;

            // The temp file is deleted in both branches right after loading, because the next
            // steps work from shpEx until FindAndSaveDuplicates is given the path again.
            if (!LoadData(tempLayer, out shpEx))
            {
                DeleteLayer(tempLayer);
                Logger.Error("Błąd ładowania danych z pliku przejściowego");
                throw new LayerGeneratorException("Błąd ładowania danych z pliku przejściowego");
            }
            DeleteLayer(tempLayer);

            // This also catches ProcessTempLayer writing no shapes, which that method reports as
            // success.
            if (shpEx == null || shpEx.Length == 0)
            {
                Logger.Error("Brak danych z pliku przejściowego");
                throw new LayerGeneratorException("Brak danych z pliku przejściowego");
            }

            #endregion

            #region 3. Posortowanie danych po numerze raportu

            // The flag is static and shared by every SHPObjectExt; false makes CompareTo order by
            // Num, and it stays false after this method.
            SHPObjectExt.CmpByStr = false;
            Array.Sort(shpEx);

            #endregion

            #region 4. Znalezienie duplikatów wielokątów

            // For example, a layerName ending in Layer1.shp gives LAYER1.
            string objLayerName = Path.GetFileNameWithoutExtension(this.layerName).ToUpper();
            int[] dupIndex = null;

            progress.ProgressValue = 30;

            if (LayerCreateProgressChange != null)
                LayerCreateProgressChange(this, progress);

            if (!FindAndSaveDuplicates(tempLayer, shpEx, out dupIndex, objLayerName, null, null))
            {
                DeleteLayer(tempLayer);
                Logger.Error("Błąd poszukiwania duplikatów warstwy przejściowej");
                throw new LayerGeneratorException("Błąd poszukiwania duplikatów warstwy przejściowej");
            }

            // Aggregate needs dupIndex and takes its length as the count.
            if (dupIndex == null)
            {
                Logger.Error("Brak indeksów agregacji");
                throw new LayerGeneratorException("Brak indeksów agregacji");
            }

            // Zwalnianie pamięci
            shpEx = null;
            // Dropping shpEx and forcing a full collection frees the loaded shapes before
            // aggregation starts.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            #endregion

            #region 5. Ostateczne łączenie poligonów w jeden wg numeru raportu

            int ret = 0;

            try
            {
                // Reads tempLayer and writes layerName; callback routes the library's progress
                // reports to ProgressCallbackHandler.
                ret = PolygonLayer.Aggregate(tempLayer, this.layerName, dupIndex, dupIndex.Length, 30, callback);
            }
            catch (System.DllNotFoundException ex1)
            {
                // DllNotFoundException is caught before the general Exception so a missing library
                // gets its own message; both keep the original as the inner exception.
                Logger.Error("Brak biblioteki PolygonClipper", ex1);
                throw new LayerGeneratorException("Brak biblioteki PolygonClipper", ex1);
            }
            catch (Exception ex2)
            {
                Logger.Error("Błąd biblioteki PolygonClipper", ex2);
                throw new LayerGeneratorException("Błąd biblioteki PolygonClipper", ex2);
            }

            // Usunięcie tymczasowej warstwy :)
            DeleteLayer(tempLayer);

            // Zwalnianie pamięci
            dupIndex = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();

            #endregion

            callback -= new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
            // Any positive value from Aggregate counts as success.
            return (ret > 0);
        }

        /// <summary>
        /// Returns false when the query gives no rows or ProcessTempLayer fails; the DataTable is
        /// disposed in either case once processing ends.
        /// </summary>
        private bool CreateTempLayer(string tempLayer)
        {
            DataTable records = null;

            #region Odczyt danych z bazy

            progress.ProgressValue = 10;

            if (LayerCreateProgressChange != null)
                LayerCreateProgressChange(this, progress);

            // For example, Obreb 12 is inserted at {0} of SELECT_SUBAREA_ACCESS_OBREB, while -1
            // keeps the inherited query unchanged.
            records = GetRecordsFromQuery(this.obreb == -1 ? this.query : String.Format(Querys.SELECT_SUBAREA_ACCESS_OBREB, this.obreb));

            // A null table, null Rows or zero rows all count as no data, and then no temp layer is
            // created.
            if (records == null || records.Rows == null || records.Rows.Count <= 0)
            {
                Logger.Error(String.Format("Brak danych z zapytania '{0}'", this.query));
                return (false);
            }

            progress.ProgressValue = 15;

            if (LayerCreateProgressChange != null)
                LayerCreateProgressChange(this, progress);

            #endregion

            #region Poszukiwanie zgodności pliku SHP i danych z bazy

            // baseLayerName is the source shapefile and tempLayer the destination.
            bool ret = ProcessTempLayer(this.baseLayerName, tempLayer, records);

            if (records != null)
            {
                records.Dispose();
                records = null;
            }

            #endregion

            return (ret);
        }

        /// <summary>
        /// Copies each shape of file whose ADR_FOR value passes the filter below and has a matching
        /// row in t into fileDest, which has the same shape type. Each early return closes exactly
        /// the handles opened up to that point.
        /// </summary>
        bool ProcessTempLayer(String file, String fileDest, DataTable t)
        {
            SHPHandle shpSrc = null, shpDest = null;
            DBFHandle dbfSrc = null, dbfDest = null;

            // Otwarcie warstwy
            shpSrc = shpLib.SHPOpen(file, FileMode.Open, FileAccess.Read);
            if (shpSrc == null)
            {
                Logger.Error("Błąd otwarcia pliku SHP " + file);
                return (false);
            }

            // Otwarcie pliku DBF
            dbfSrc = shpLib.DBFOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (dbfSrc == null)
            {
                Logger.Error("Błąd otwarcia pliku DBF " + file);
                shpLib.SHPClose(shpSrc);
                return (false);
            }

            // Pozyskanie informacji o warstwie
            double[] adfMinBound = new double[4];
            double[] adfMaxBound = new double[4];
            int nShapeType = 0, nEntities = 0;

            // Only nEntities and nShapeType are used from here.
            shpLib.SHPGetInfo(shpSrc, ref nEntities, ref nShapeType, ref adfMinBound, ref adfMaxBound);

            // Utworzenie warstwy przejściowej
            shpDest = shpLib.SHPCreate(fileDest, nShapeType);
            if (shpDest == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + fileDest);
                shpLib.SHPClose(shpSrc);
                shpLib.DBFClose(dbfSrc);
                return (false);
            }

            // Utworzenie pliku DBF dla warstwy przejściowej
            dbfDest = shpLib.DBFCreate(fileDest);
            if (dbfDest == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + fileDest);
                shpLib.SHPClose(shpSrc);
                shpLib.DBFClose(dbfSrc);
                shpLib.SHPClose(shpDest);
                return (false);
            }

            // Poszukiwanie potrzebnych pól z warstwy wejściowej 
            int iAdrF = -1, iIdField = -1;

            #region Indeksy wymaganych pól

            string fieldName = "";
            int fieldWidth = 0, fieldDecimals = 0;
            int fieldCount = shpLib.DBFGetFieldCount(dbfSrc);

            // Names are compared upper-cased, so adr_for or Id also match; if a name repeats, the
            // last index wins.
            for (int i = 0; i < fieldCount; ++i)
            {
                shpLib.DBFGetFieldInfo(dbfSrc, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
                if (fieldName.ToUpper().CompareTo("ADR_FOR") == 0)
                    iAdrF = i;
                if (fieldName.ToUpper().CompareTo("ID") == 0)
                    iIdField = i;
            }

            if (iAdrF == -1 || iIdField == -1)
            {
                Logger.Error("Brak wymaganych pól w pliku DBF " + file);
                shpLib.SHPClose(shpSrc);
                shpLib.DBFClose(dbfSrc);
                shpLib.SHPClose(shpDest);
                shpLib.DBFClose(dbfDest);
                return (false);
            }

            #endregion

            #region Utworzenie pól warstwy przejściowej

            // The order of these fields fixes the indices 0, 1 and 2 used when attributes are
            // written below.
            shpLib.DBFAddField(dbfDest, "ID", DBFFieldType.FTInteger, 18, 0);
            shpLib.DBFAddField(dbfDest, "ADRES", DBFFieldType.FTString, 50, 0);
            shpLib.DBFAddField(dbfDest, "ARODES_INT", DBFFieldType.FTInteger, 18, 0);

            #endregion

            // Odczyt kształtu
            SHPObject shape = null;
            int iElem = 0; String adrf = "";
            DataRow[] row = null;
            int arodes = 0;

            for (int i = 0; i < nEntities; i++)
            {
                shape = shpLib.SHPReadObject(shpSrc, i);

                // The DBF record is chosen by shape.nShapeId rather than by i.
                String adrFor = shpLib.DBFReadStringAttribute(dbfSrc, shape.nShapeId, iAdrF);
                adrf = adrFor;
                // Non-empty values must start with two digits, or Substring or Int32.Parse throws
                // out of this method. For example, 07 gives 7 and the shape is kept, while 23 is
                // skipped.
                if (adrFor != "" && Int32.Parse(adrf.Substring(0, 2)) < 20)
                {
                    // Single quotes are doubled so the value forms a valid DataTable filter
                    // literal: O'K becomes 'O''K'. Only the first matching row is used.
                    row = t.Select("ADRESS_FOREST = '" + adrf.Replace("'", "''") + "'");
                    if (row != null && row.Length > 0)
                    {
                        // Both column 0 and column 1 must be non-null; column 0 is unboxed with
                        // (int), so it has to hold an Int32.
                        if (!row[0].IsNull(1) && !row[0].IsNull(0))
                        {
                            arodes = (int)row[0].ItemArray[0];

                            // Zapis kształtu do pliku
                            shpLib.SHPWriteObject(shpDest, -1, shape);

                            // Przepisanie atrybutów do pliku DBF
                            shpLib.DBFWriteIntegerAttribute(dbfDest, iElem, 0, shpLib.DBFReadIntegerAttribute(dbfSrc, shape.nShapeId, iIdField));
                            shpLib.DBFWriteStringAttribute(dbfDest, iElem, 1, adrf);
                            shpLib.DBFWriteIntegerAttribute(dbfDest, iElem, 2, arodes);

                            // iElem grows only after a write, so DBF record numbers stay aligned
                            // with the shapes appended through index -1.
                            ++iElem;
                        }
                    }
                }
            }

            #region Zamknięcie plików

            shpLib.SHPClose(shpSrc);
            shpLib.DBFClose(dbfSrc);
            shpLib.SHPClose(shpDest);
            shpLib.DBFClose(dbfDest);

            #endregion

            // Also returns true when no shape matched; MakeLayer rejects that empty result after
            // loading.
            return (true);
        }

        #endregion

    }
}
