/*
 * Builds a compartment layer from a stand layer in stages. ProcessTempLayer copies the shapes
 * whose addresses the query returned into a temporary shapefile keyed by an 18-character address
 * prefix, the loaded shapes are sorted, FindAndSaveDuplicates produces the index of shapes to
 * merge, and PolygonLayer.Aggregate joins each group into one polygon in the output layer.
 * Progress goes through one shared ProgressChangeEventArgs, set directly by MakeLayer and by
 * Aggregate through the callback delegate. Query3 and Query4 are read only in MakeLayer, so they
 * must be set before it runs; Obreb may stay at -1.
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

    /// <summary>
    /// Buduje warstwę oddziałów: wydzielenia warstwy źródłowej (o_podst: ADR_FOR i ID albo wydz_pol: ADR_LES
    /// i ID_ADRES) są grupowane po adresie oddziału (pierwsze 18 znaków adresu) i łączone w jeden wielokąt.
    /// </summary>
    public class PolygonLayerByAdress : PolygonLayer
    {
        #region Zmienne prywatne

        /// <summary>
        /// One instance is reused for every report: each call overwrites ProgressValue, so handlers
        /// should read it during the event rather than keep the object.
        /// </summary>
        private ProgressChangeEventArgs progress = null;
        private int obreb = -1;
        private string query3;
        private string query4;

        #endregion

        #region Informowanie o postępie

        public override event ProgressChangeEventHandler LayerCreateProgressChange;

        /// <summary>
        /// Called directly by MakeLayer with 10, 20 and 30 and through the callback by Aggregate;
        /// the value is stored even when no handler is attached.
        /// </summary>
        private void ProgressCallbackHandler(int val)
        {
            progress.ProgressValue = val;

            if (LayerCreateProgressChange != null)
                LayerCreateProgressChange(this, progress);
        }

        // Obiekt delegata
        event DerLayer.ProgressCallbackDelegate callback;

        #endregion

        #region Konstruktor

        public PolygonLayerByAdress()
            : base()
        {
            progress = new ProgressChangeEventArgs(100);
            callback += new DerLayer.ProgressCallbackDelegate(ProgressCallbackHandler);
        }

        #endregion

        #region Właściwości

        /// <summary>
        /// Zapytanie o powierzchnie oddziałów (ADRES, POW).
        /// </summary>
        public string Query3
        {
            set { query3 = value; }
        }

        /// <summary>
        /// Zapytanie o numery ostępów oddziałów (ARODES_INT_NUM, ADRES, FOREST_BELT).
        /// </summary>
        public string Query4
        {
            set { query4 = value; }
        }

        /// <summary>
        /// -1 oznacza brak filtra obrębu.
        /// </summary>
        public int Obreb
        {
            set { obreb = value; }
        }

        #endregion

        #region Generacja

        public override bool MakeLayer()
        {
            progress.ProgressInfo = this.progressInfo;
            // The temporary shapefile always has the same name in the temp folder, and the create
            // calls overwrite it on each run.
            string tempLayer = Path.Combine(Path.GetTempPath(), "temp.shp");

            #region 1. Utworzenie warstwy przejściowej

            ProgressCallbackHandler(10);
            // With Obreb at -1 the configured query is used unchanged; otherwise the Obreb value
            // is formatted into the filtered query. These rows become t in ProcessTempLayer and
            // the query2 rows become t2.
            DataTable records = GetRecordsFromQuery(this.obreb == -1 ? this.query : String.Format(Querys.SELECT_COMPARTM_ACCESS_OBREB, this.obreb));
            DataTable compartments = GetRecordsFromQuery(this.query2);

            // The checks short-circuit: when either query returns no rows ProcessTempLayer is not
            // called, and all three failures raise the same exception.
            if (records.Rows.Count <= 0 || compartments.Rows.Count <= 0 || !ProcessTempLayer(this.baseLayerName, tempLayer, records, compartments))
            {
                Logger.Error("Błąd tworzenia warstwy przejściowej");
                throw new LayerGeneratorException("Błąd tworzenia warstwy przejściowej");
            }

            ProgressCallbackHandler(20);

            #endregion

            #region 2. Załadowanie danych i posortowanie po adresie oddziału

            SHPObjectExt[] shpEx;

            if (!LoadData(tempLayer, out shpEx) || shpEx.Length == 0)
            {
                Logger.Error("Brak danych z pliku przejściowego");
                throw new LayerGeneratorException("Brak danych z pliku przejściowego");
            }

            // CmpByStr is static, so setting it here affects every later comparison of
            // SHPObjectExt objects; it is set before Array.Sort so the sort uses that mode.
            SHPObjectExt.CmpByStr = true;
            Array.Sort(shpEx);

            #endregion

            #region 3. Znalezienie duplikatów wielokątów

            ProgressCallbackHandler(30);
            int[] dupIndex = null;
            string objLayerName = Path.GetFileNameWithoutExtension(this.layerName).ToUpper();

            if (!FindAndSaveDuplicates(tempLayer, shpEx, out dupIndex, objLayerName, GetRecordsFromQuery(this.query3), GetRecordsFromQuery(this.query4)))
            {
                Logger.Error("Błąd poszukiwania duplikatów warstwy przejściowej");
                throw new LayerGeneratorException("Błąd poszukiwania duplikatów warstwy przejściowej");
            }

            #endregion

            #region 4. Łączenie poligonów w jeden wg adresu oddziału

            int ret = 0;

            try
            {
                ret = PolygonLayer.Aggregate(tempLayer, this.layerName, dupIndex, dupIndex.Length, 30, callback);
            }
            catch (System.DllNotFoundException ex1)
            {
                // A missing native library is reported apart from other failures; both are logged
                // and rethrown as LayerGeneratorException with the original as inner exception.
                Logger.Error("Brak biblioteki PolygonClipper", ex1);
                throw new LayerGeneratorException("Brak biblioteki PolygonClipper", ex1);
            }
            catch (Exception ex2)
            {
                Logger.Error("Błąd biblioteki PolygonClipper", ex2);
                throw new LayerGeneratorException("Błąd biblioteki PolygonClipper", ex2);
            }

            // The temporary layer is removed only after Aggregate returns; when an exception is
            // thrown above, it stays on disk until the next run overwrites it.
            DeleteLayer(tempLayer);

            #endregion

            return (ret > 0);
        }

        /// <summary>
        /// Przepisuje do warstwy przejściowej (ID, ADRES, ARODES_INT) kształty, których adres jest w t;
        /// ADRES to adres oddziału, ARODES_INT jego numer z t2 (-1, gdy brak).
        /// </summary>
        bool ProcessTempLayer(string file, string fileDest, DataTable t, DataTable t2)
        {
            SHPHandle shpSrc = shpLib.SHPOpen(file, FileMode.Open, FileAccess.Read);
            DBFHandle dbfSrc = shpLib.DBFOpen(file, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (shpSrc == null || dbfSrc == null)
            {
                Logger.Error("Błąd otwarcia pliku " + file);
                if (shpSrc != null) shpLib.SHPClose(shpSrc);
                if (dbfSrc != null) shpLib.DBFClose(dbfSrc);
                return (false);
            }

            int iAdr = -1, iId = -1;
            string fieldName = "";
            int fieldWidth = 0, fieldDecimals = 0;

            // Field names are compared upper-cased; when a table has both ADR_FOR and ADR_LES, or
            // both ID and ID_ADRES, the later field wins.
            for (int i = 0; i < shpLib.DBFGetFieldCount(dbfSrc); ++i)
            {
                shpLib.DBFGetFieldInfo(dbfSrc, i, ref fieldName, ref fieldWidth, ref fieldDecimals);
                string name = fieldName.ToUpper();
                if (name == "ADR_FOR" || name == "ADR_LES")
                    iAdr = i;
                if (name == "ID" || name == "ID_ADRES")
                    iId = i;
            }

            if (iAdr == -1 || iId == -1)
            {
                Logger.Error("Brak wymaganych pól w pliku DBF " + file);
                shpLib.SHPClose(shpSrc);
                shpLib.DBFClose(dbfSrc);
                return (false);
            }

            double[] adfMinBound = new double[4];
            double[] adfMaxBound = new double[4];
            int nShapeType = 0, nEntities = 0;
            shpLib.SHPGetInfo(shpSrc, ref nEntities, ref nShapeType, ref adfMinBound, ref adfMaxBound);

            // The temporary shapefile keeps the source shape type, and its table gets exactly
            // three fields whose indices 0, 1 and 2 are used in the writes below.
            SHPHandle shpDest = shpLib.SHPCreate(fileDest, nShapeType);
            DBFHandle dbfDest = shpLib.DBFCreate(fileDest);
            shpLib.DBFAddField(dbfDest, "ID", DBFFieldType.FTInteger, 18, 0);
            shpLib.DBFAddField(dbfDest, "ADRES", DBFFieldType.FTString, 50, 0);
            shpLib.DBFAddField(dbfDest, "ARODES_INT", DBFFieldType.FTInteger, 18, 0);

            int iElem = 0;
            for (int i = 0; i < nEntities; i++)
            {
                string adres = shpLib.DBFReadStringAttribute(dbfSrc, i, iAdr);
                // Addresses shorter than 18 characters are skipped, as is any address not found
                // exactly in the ADRES column of t; single quotes are doubled so DataTable.Select
                // reads them as literal text.
                if (adres.Length < 18 || t.Select("ADRES = '" + adres.Replace("'", "''") + "'").Length == 0)
                    continue;

                // The key is the first 18 characters, so every stand whose address shares that
                // prefix gets the same ADRES value and can later be merged with the others.
                string oddz = adres.Substring(0, 18);
                DataRow[] rows = t2.Select("ADRES = '" + oddz.Replace("'", "''") + "'");

                // iElem counts only copied shapes, so table row n pairs with the n-th shape
                // appended here with -1.
                shpLib.SHPWriteObject(shpDest, -1, shpLib.SHPReadObject(shpSrc, i));
                shpLib.DBFWriteIntegerAttribute(dbfDest, iElem, 0, shpLib.DBFReadIntegerAttribute(dbfSrc, i, iId));
                shpLib.DBFWriteStringAttribute(dbfDest, iElem, 1, oddz);
                // The first column of the first matching t2 row, converted with Convert.ToInt32,
                // or -1 when the prefix has no row in t2.
                shpLib.DBFWriteIntegerAttribute(dbfDest, iElem, 2, rows.Length > 0 ? Convert.ToInt32(rows[0][0]) : -1);
                ++iElem;
            }

            shpLib.SHPClose(shpSrc);
            shpLib.DBFClose(dbfSrc);
            shpLib.SHPClose(shpDest);
            shpLib.DBFClose(dbfDest);

            return (true);
        }

        #endregion
    }
}
