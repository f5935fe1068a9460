/*
 * Turns each polygon of the baseLayerName shapefile into one centroid point in a new layerName
 * shapefile, for the layer names OD_PKT and OW_PKT. Attributes for each point come from DataTables
 * that MakeLayer fills from database queries. MakeLayer first runs the main query. Depending on
 * the upper-cased destination file name, it then runs one or three more queries and passes the
 * tables to the matching Process method. Each Process method keeps only polygons whose address has
 * a row in the main table and writes a centroid point plus its attributes. A shared
 * ProgressChangeEventArgs is raised through LayerCreateProgressChange as progress rises to 100.
 */
using System;
using System.Data;
using System.IO;
using TalvaVo.DBManager;
using TalvaVo.Events;
using TalvaVo.Logging;
using TalvaVo.ShpLib;

namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// Klasa reprezentująca tworzenie punktowej warstwy
    /// (OD_PKT, OW_PKT)
    /// </summary>
    public class PointLayerOther : DerLayer
    {
        #region Private Fields

        /// <summary>
        /// Dodatkowe zapytanie do bazy danych
        /// </summary>
        protected string query2;
        /// <summary>
        /// Read only for OW_PKT. Its rows reach ProcessShapeOwPkt as sukcUsun, where they are
        /// selected by adres_les and sorted by goal_rank_order.
        /// </summary>
        protected string query3;
        /// <summary>
        /// Read only for OW_PKT. Its rows reach ProcessShapeOwPkt as gc, which is looked up by
        /// arodes_int_num, and MakeLayer fails if this query returns no rows.
        /// </summary>
        protected string query4;

        /// <summary>
        /// One shared event-args object: every report mutates ProgressValue on it and raises it
        /// again, so handlers receive the same instance with a changing value.
        /// </summary>
        private ProgressChangeEventArgs progress;
        #endregion

        #region Public Properties

        /// <summary>
        /// Pobiera/ustawia treść zapytania do bazy danych nr 2
        /// </summary>
        public string Query2
        {
            get { return query2; }
            set { query2 = value; }
        }

        /// <summary>
        /// The result of this query is passed to ProcessShapeOwPkt as sukcUsun and is used only
        /// when building OW_PKT.
        /// </summary>
        public string Query3
        {
            get { return query3; }
            set { query3 = value; }
        }

        /// <summary>
        /// The result of this query is passed to ProcessShapeOwPkt as gc and must contain rows for
        /// OW_PKT to be built.
        /// </summary>
        public string Query4
        {
            get { return query4; }
            set { query4 = value; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Konstruktor
        /// </summary>
        public PointLayerOther()
        {
            // Created once and reused by every MakeLayer call on this instance; ProgressInfo on it
            // is overwritten at the start of each run.
            progress = new ProgressChangeEventArgs(100);
            OffsetForCodes = 0;

        }

        #endregion

        #region Events

        /// <summary>
        /// Backing delegate for the explicit event accessors; every raise in this class reads it
        /// and skips the call when no handler is attached.
        /// </summary>
        private ProgressChangeEventHandler layerCreateProgressChange;
        /// <summary>
        /// Zdarzenie występuje przy zmianie paska postępu tworzenia warstwy
        /// </summary>
        public override event ProgressChangeEventHandler LayerCreateProgressChange
        {
            add { layerCreateProgressChange += value; }
            remove { layerCreateProgressChange -= value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Tworzy warstwę
        /// </summary>
        /// <returns>true - jeżeli operacja tworzenia warstwy zakończyła się powodzeniem, false - jeżeli operacja tworzenia warstwy zakończyła się niepowodzeniem</returns>
        public override bool MakeLayer()
        {
            // result stays false when the upper-cased layer name matches neither case of the
            // switch below, so any other name yields false after the tables are disposed.
            bool result = false;
            DataTable table = null;
            DataTable table3 = null;
            DataTable table4 = null;
            DataTable table2 = null;

            progress.ProgressInfo = progressInfo;
            // The layer type is chosen from the destination file name alone, so a path ending in
            // od_pkt.shp gives "OD_PKT".
            string strLayerName = Path.GetFileNameWithoutExtension(layerName).ToUpper();

            progress.ProgressValue = 10;
            if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);
            // The main query must return at least one row for either layer type; otherwise the
            // error is logged and false is returned before any file is opened.
            table = GetRecordsFromQuery(query);
            if (table == null || table.Rows == null || table.Rows.Count <= 0)
            {
                Logger.Error(string.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", strLayerName, query));
                return false;
            }

            if (strLayerName == "OD_PKT")
            {
                progress.ProgressValue = 15;
                if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);
                // For OD_PKT this second query must return rows, unlike OW_PKT, where an empty
                // query2 result is still accepted.
                table3 = GetRecordsFromQuery(query2);
                if (table3 == null || table3.Rows == null || table3.Rows.Count <= 0)
                {
                    Logger.Error(string.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", strLayerName, query2));
                    return false;
                }
            }

            if (strLayerName == "OW_PKT")
            {
                progress.ProgressValue = 15;
                if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);
                table3 = GetRecordsFromQuery(query2);
                // Only a null result fails here; an empty query2 or query3 table passes, and
                // ProcessShapeOwPkt checks Rows.Count before selecting from it, so it simply finds
                // no matches.
                if (table3 == null || table3.Rows == null)
                {
                    Logger.Error(string.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", strLayerName, query2));
                    return false;
                }
                progress.ProgressValue = 20;
                if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);
                table4 = GetRecordsFromQuery(query3);
                if (table4 == null || table4.Rows == null)
                {
                    Logger.Error(string.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", strLayerName, query3));
                    return false;
                }
                progress.ProgressValue = 30;
                if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);
                table2 = GetRecordsFromQuery(query4);
                // Unlike the two queries before it, query4 must return at least one row.
                if (table2 == null || table2.Rows == null || table2.Rows.Count <= 0)
                {
                    Logger.Error(string.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", strLayerName, query4));
                    return false;
                }
            }

            // progress.ProgressValue is 15 for OD_PKT and 30 for OW_PKT at this point, and it
            // becomes startPercent, the floor from which per-shape progress climbs to 100.
            switch (strLayerName)
            {
                case "OD_PKT":
                    result = ProcessShapeOdPkt(baseLayerName, layerName, table, progress.ProgressValue, table3);
                    break;
                case "OW_PKT":
                    // The argument order maps table3 to wydz, table4 to sukcUsun and table2 to gc.
                    result = ProcessShapeOwPkt(baseLayerName, layerName, table, progress.ProgressValue, table3, table4, table2);
                    break;
            }

            // Every table that was filled is disposed here, whether or not processing succeeded.
            if (table != null)
            {
                table.Dispose();
                table = null;
            }
            if (table3 != null)
            {
                table3.Dispose();
                table3 = null;
            }
            if (table4 != null)
            {
                table4.Dispose();
                table4 = null;
            }
            if (table2 != null)
            {
                table2.Dispose();
                table2 = null;
            }

            return result;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Metoda służy do przetworzenia zawartości pliku BASE_LAYERNAME do pliku LAYERNAME (gdy LAYERIDENTIFIER == "OD_PKT")
        /// </summary>
        /// <param name="srcFile">Ścieżka pliku źródłowego</param>
        /// <param name="destFile">Ścieżka pliku destynacyjnego</param>
        /// <param name="t">Obiekt table wynikowy</param>
        /// <param name="startPercent">Wskaźnik postepu</param>
        /// <param name="t2">Obiekt table zawierający powierzchnię powiększoną o obwódkę</param>
        /// <returns>True - jeżeli dane zostały przetworzone bez błędów, False - jeżeli wystąpił błąd</returns>
        private bool ProcessShapeOdPkt(string srcFile, string destFile, DataTable t, int startPercent, DataTable t2)
        {
            // With an empty main table no polygon can match, so no output file is created.
            if (t == null || t.Rows.Count <= 0) return false;

            //otwórz plik source
            SHPHandle srcSHP = shpLib.SHPOpen(srcFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            if (srcSHP == null)
            {
                Logger.Error("Błąd otwarcia pliku SHP " + srcFile);
                return false;
            }
            double[] pfnMinBound = new double[4];
            double[] pfnMaxBound = new double[4];
            Int32 pnEntities = 0, pnShapeType = 0;
            // pnEntities receives the number of shapes in the source file and bounds the main
            // loop; the two bounds arrays are only filled.
            shpLib.SHPGetInfo(srcSHP, ref pnEntities, ref pnShapeType, ref pfnMinBound, ref pfnMaxBound);

            //informacje o plikach
            DBFHandle srcDBF = shpLib.DBFOpen(srcFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            if (srcDBF == null)
            {
                Logger.Error("Błąd otwarcia pliku DBF " + srcFile);
                shpLib.SHPClose(srcSHP);
                return false;
            }

            int pnFldADRES = -1;
            string pszFieldName1 = "";
            int pnWidth1 = 0;
            int pnDecimals1 = 0;
            // Field names are compared case-insensitively, and if ADR_LES occurs more than once,
            // the last one wins.
            int N1 = shpLib.DBFGetFieldCount(srcDBF);
            for (int i = 0; i < N1; i++)
            {
                shpLib.DBFGetFieldInfo(srcDBF, i, ref pszFieldName1, ref pnWidth1, ref pnDecimals1);
                if (pszFieldName1.ToUpper().CompareTo("ADR_LES") == 0)
                {
                    pnFldADRES = i;
                }
            }

            if (pnFldADRES == -1)
            {
                Logger.Error("Brak wymaganych pól w pliku DBF " + srcFile);
                shpLib.SHPClose(srcSHP);
                shpLib.DBFClose(srcDBF);
                return false;
            }

            //utw. pliku dest
            SHPHandle destSHP = shpLib.SHPCreate(destFile, Convert.ToInt32(ShapeType.SHPT_POINT));
            // Each failure path closes exactly the handles opened before it.
            if (destSHP == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + destFile);
                shpLib.SHPClose(srcSHP);
                shpLib.DBFClose(srcDBF);
                return false;
            }
            //pliki informacyjne
            DBFHandle destDBF = shpLib.DBFCreate(destFile);
            if (destDBF == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + destFile);
                shpLib.SHPClose(srcSHP);
                shpLib.DBFClose(srcDBF);
                shpLib.SHPClose(destSHP);
                return false;
            }
            // These five fields sit at indexes 0 to 4, which are the field numbers used by the
            // DBFWrite calls below, so adding or reordering fields here must be matched there.
            shpLib.DBFAddField(destDBF, "ID_OB", DBFFieldType.FTInteger, 9, 0);
            shpLib.DBFAddField(destDBF, "ID_ADRES", DBFFieldType.FTInteger, 10, 0);
            shpLib.DBFAddField(destDBF, "G_L", DBFFieldType.FTString, 6, 0);
            shpLib.DBFAddField(destDBF, "G_M", DBFFieldType.FTString, 10, 0);
            shpLib.DBFAddField(destDBF, "RYS", DBFFieldType.FTInteger, 9, 0);

            //obiekty i atrybuty
            SHPObject psCShape = null, ncp = null;
            int pnRecordI = 0, countProc = 0;
            double gepTaks = 0.0; string adres = "";
            double ctX = 0, ctY = 0, ctArea = 0;
            // percent scales the loop's 0 to 100 into the remaining range; with startPercent 15 it
            // is 0.85, so 40% through the shapes reports 15 + 34 = 49.
            double percent = (100f - startPercent) / 100f;
            int currentPercent = 0, percentAdd = 0;
            DataRow[] subrow2;
            for (int i = 0; i < pnEntities; i++)
            {
                // Reset for each shape so that a polygon without a matching row is skipped instead
                // of reusing the previous id.
                pnRecordI = -1;
                psCShape = shpLib.SHPReadObject(srcSHP, i);
                adres = shpLib.DBFReadStringAttribute(srcDBF, i, pnFldADRES);

                // Only addresses of at least 18 characters whose piece returned by GetStringDataAt
                // for position 6 is blank become points. The lookup uses just the first 18
                // characters, so every longer address with the same prefix matches the same row.
                if (adres.Length >= 18 && GetStringDataAt(adres, 6, "-").Trim().Length == 0)
                {
                    subrow2 = t.Select(string.Format("ADRES = '{0}'", adres.Substring(0, 18)));
                    if (subrow2 != null && subrow2.Length != 0)
                    {
                        if (!subrow2[0].IsNull(0))
                        {
                            // Column 0 of the first matching row is parsed as the integer written
                            // to ID_ADRES; any further matching rows are ignored.
                            pnRecordI = Int32.Parse(subrow2[0].ItemArray[0].ToString(), System.Globalization.NumberStyles.Number);
                        }
                    }
                    if (pnRecordI == -1)
                        continue;
                    // Only the first part's vertices are passed: with two or more parts
                    // panPartStart[1] is part 0's vertex count, otherwise all vertices are used. A
                    // nonzero result skips the shape without writing anything.
                    if (Geom.PolyCentroid(psCShape.padfX, psCShape.padfY, psCShape.nParts > 1 ? psCShape.panPartStart[1] : psCShape.nVertices, ref ctX, ref ctY, ref ctArea) != 0)
                        continue;
                    ncp = shpLib.SHPCreateSimpleObject(Convert.ToInt32(ShapeType.SHPT_POINT), 1, new double[] { ctX }, new double[] { ctY }, null);
                    // Index -1 appends a new shape. Because countProc grows only after a shape is
                    // written, DBF record countProc stays paired with this appended point.
                    shpLib.SHPWriteObject(destSHP, -1, ncp);

                    // ID_OB is the running output index starting at 0, not the source shape index,
                    // so skipped polygons leave no gaps.
                    shpLib.DBFWriteIntegerAttribute(destDBF, countProc, 0, countProc);
                    shpLib.DBFWriteIntegerAttribute(destDBF, countProc, 1, pnRecordI);
                    // G_L holds the trimmed piece GetStringDataAt returns for position 5 of the
                    // address.
                    shpLib.DBFWriteStringAttribute(destDBF, countProc, 2, GetStringDataAt(adres, 5, "-").Trim());
                    gepTaks = 0.0;
                    subrow2 = t2.Select(string.Format("ADRES = '{0}'", adres.Substring(0, 18)));
                    if (subrow2 != null && subrow2.Length != 0)
                    {
                        if (!subrow2[0].IsNull(1))
                        {
                            // gepTaks is set only when t2 has a non-null column 1 for this
                            // address. Otherwise it stays 0.00, because it is reset for each area.
                            gepTaks = Double.Parse(subrow2[0].ItemArray[1].ToString(), System.Globalization.NumberStyles.Number);
                        }
                    }
                    // G_M is text with two decimals in the current culture's format, so a value of
                    // 12.3 is written as 12.30 and a missing value as 0.00.
                    shpLib.DBFWriteStringAttribute(destDBF, countProc, 3, string.Format("{0:F2}", gepTaks));
                    // RYS is always written as 0 for OD_PKT.
                    shpLib.DBFWriteIntegerAttribute(destDBF, countProc, 4, 0);

                    countProc += 1;
                }

                // Integer percentage of shapes visited. An event is raised only when it rises by
                // at least one point, so a run raises about 100 events at most. With pnEntities 0
                // the loop never runs and this division is never reached.
                percentAdd = (100 * i) / pnEntities;
                if ((percentAdd - currentPercent) >= 1)
                {
                    currentPercent = percentAdd;
                    progress.ProgressValue = (int)(startPercent + (percentAdd * percent));
                    if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);
                }
            }

            // The final 100 is reported even if no polygon produced a point.
            progress.ProgressValue = 100;
            if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);

            //zapis zmian, zamknięcie plików
            shpLib.SHPClose(srcSHP);
            // All four handles are closed only after the loop, so the destination files stay open
            // for the whole run.
            shpLib.DBFClose(srcDBF);
            shpLib.SHPClose(destSHP);
            shpLib.DBFClose(destDBF);

            subrow2 = null;
            // Forces a full collection and waits for finalizers once every handle has been closed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }


        /// <summary>
        /// Builds OW_PKT with the same open, create, loop and close steps as ProcessShapeOdPkt.
        /// Matching uses the full address, requires non-blank position 6 and 7 pieces, and builds
        /// text labels from t, wydz (matched by adres_les), sukcUsun (matched by adres_les, sorted
        /// by goal_rank_order) and gc (matched by arodes_int_num). Returns false for an empty t or
        /// any file failure, otherwise true.
        /// </summary>
        private bool ProcessShapeOwPkt(string srcFile, string destFile, DataTable t, int startPercent, DataTable wydz, DataTable sukcUsun, DataTable gc)
        {
            if (t == null || t.Rows.Count <= 0) return false;

            //otwórz plik source
            SHPHandle srcSHP = shpLib.SHPOpen(srcFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            if (srcSHP == null)
            {
                Logger.Error("Błąd otwarcia pliku SHP " + srcFile);
                return false;
            }
            double[] pfnMinBound = new double[4];
            double[] pfnMaxBound = new double[4];
            Int32 pnEntities = 0, pnShapeType = 0;
            shpLib.SHPGetInfo(srcSHP, ref pnEntities, ref pnShapeType, ref pfnMinBound, ref pfnMaxBound);
            
            //informacje o plikach
            DBFHandle srcDBF = shpLib.DBFOpen(srcFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            if (srcDBF == null)
            {
                Logger.Error("Błąd otwarcia pliku DBF " + srcFile);
                shpLib.SHPClose(srcSHP);
                return false;
            }

            int pnFldADRES = -1;
            string pszFieldName1 = "";
            int pnWidth1 = 0;
            int pnDecimals1 = 0;
            int N1 = shpLib.DBFGetFieldCount(srcDBF);
            for (int i = 0; i < N1; i++)
            {
                shpLib.DBFGetFieldInfo(srcDBF, i, ref pszFieldName1, ref pnWidth1, ref pnDecimals1);
                // Either ADR_LES or ADRES is accepted as the address field; if both exist,
                // whichever comes later in field order wins.
                if (pszFieldName1.ToUpper().CompareTo("ADR_LES") == 0 || pszFieldName1.ToUpper().CompareTo("ADRES") == 0)
                {
                    pnFldADRES = i;
                }
            }

            if (pnFldADRES == -1)
            {
                Logger.Error("Brak wymaganych pól w pliku DBF " + srcFile);
                shpLib.SHPClose(srcSHP);
                shpLib.DBFClose(srcDBF);
                return false;
            }
            
            //utw. pliku dest
            SHPHandle destSHP = shpLib.SHPCreate(destFile, Convert.ToInt32(ShapeType.SHPT_POINT));
            if (destSHP == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + destFile);
                shpLib.SHPClose(srcSHP);
                shpLib.DBFClose(srcDBF);
                return false;
            }
            //pliki informacyjne
            DBFHandle destDBF = shpLib.DBFCreate(destFile);
            if (destDBF == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + destFile);
                shpLib.SHPClose(destSHP);
                shpLib.SHPClose(srcSHP);
                shpLib.DBFClose(srcDBF);
                return false;
            }
            // Nine fields at indexes 0 to 8, and the DBFWrite calls below depend on this order;
            // RYS at index 8 is never written in the loop.
            shpLib.DBFAddField(destDBF, "ID_OB", DBFFieldType.FTInteger, 9, 0);
            shpLib.DBFAddField(destDBF, "ID_ADRES", DBFFieldType.FTInteger, 10, 0);
            shpLib.DBFAddField(destDBF, "G_L", DBFFieldType.FTString, 10, 0);
            shpLib.DBFAddField(destDBF, "G_M", DBFFieldType.FTString, 10, 0);
            shpLib.DBFAddField(destDBF, "GP_L", DBFFieldType.FTString, 25, 0);
            shpLib.DBFAddField(destDBF, "GP_M", DBFFieldType.FTString, 10, 0);
            shpLib.DBFAddField(destDBF, "P_L", DBFFieldType.FTString, 4, 0);
            shpLib.DBFAddField(destDBF, "P_M", DBFFieldType.FTString, 15, 0);
            shpLib.DBFAddField(destDBF, "RYS", DBFFieldType.FTInteger, 9, 0);

            SHPObject psCShape = null, ncp = null;
            int pnRecordI = 0, countProc = 0;
            double gepTaks = 0.0; 
            string adres = "";
            string grupaPowierzchniLa = "";
            string gatunek = "";
            string growthPhase = "";
            string grupaGatunku = "";
            string grupaPowierzchni = "";
            string gatunekWdbl = "";
            string growthPhaseWdbl = "";
            string gatunekM = "";
            string gatunekScal = "";
            string gepTaksStr = "";
            double percent = (100f - startPercent) / 100f;
            int currentPercent = 0, percentAdd = 0;
            double ctX = 0, ctY = 0, ctArea = 0;
            DataRow[] subrow2 = null;
            DataRow[] subrow26 = null;
            DataRow[] subrow27 = null;
            DataRow[] subrow28 = null;
            bool pnFor1 = false;
            bool checkSukc = false;
            bool checkWyd = false;
            bool checkGos = false;
            int rowGosNum = 0;

            for (int i = 0; i < pnEntities; i++)
            {
                // Every per-shape value is reset at the top of the loop so nothing carries over
                // from a previous or skipped shape.
                checkGos = false;
                checkWyd = false;
                checkSukc = false;
                pnFor1 = false;
                gatunekScal = "";
                gatunekM = "";
                growthPhaseWdbl = "";
                growthPhase = "";
                gepTaksStr = "";
                grupaPowierzchni = "";
                grupaPowierzchniLa = "";
                gatunekWdbl = "";
                gatunek = "";
                grupaGatunku = "";
                subrow2 = null;
                subrow26 = null;
                subrow27 = null;
                subrow28 = null;
                rowGosNum = 0;
                gepTaks = 0.0; 
                pnRecordI = -1;
                adres = shpLib.DBFReadStringAttribute(srcDBF, i, pnFldADRES);
                psCShape = shpLib.SHPReadObject(srcSHP, i);

                // Unlike OD_PKT, both the position 6 and position 7 pieces must be non-blank, and
                // the whole address must match ADRES in t exactly.
                if (GetStringDataAt(adres, 6, "-").Trim().Length != 0 && GetStringDataAt(adres, 7, "-").Trim().Length != 0)
                {
                    subrow26 = t.Select(string.Format("ADRES = '{0}'", adres));
                    if (subrow26 != null && subrow26.Length != 0)
                    {
                        if (!subrow26[0].IsNull(0))
                        {
                            pnRecordI = Int32.Parse(subrow26[0].ItemArray[0].ToString(), System.Globalization.NumberStyles.Number);
                        }
                    }
                    if (pnRecordI == -1)
                        continue;
                    if (Geom.PolyCentroid(psCShape.padfX, psCShape.padfY, psCShape.nParts > 1 ? psCShape.panPartStart[1] : psCShape.nVertices, ref ctX, ref ctY, ref ctArea) != 0)
                        continue;
                    ncp = shpLib.SHPCreateSimpleObject(Convert.ToInt32(ShapeType.SHPT_POINT), 1, new double[] { ctX }, new double[] { ctY }, null);
                    shpLib.SHPWriteObject(destSHP, -1, ncp);

                    shpLib.DBFWriteIntegerAttribute(destDBF, countProc, 0, countProc);
                    shpLib.DBFWriteIntegerAttribute(destDBF, countProc, 1, pnRecordI);
                    // t is queried again for the same address. Column 3 gives grupaPowierzchni,
                    // which is compared below with case-sensitive literals before any
                    // capitalization.
                    subrow26 = t.Select(string.Format("ADRES = '{0}'", adres));
                    if (subrow26 != null && subrow26.Length != 0)
                    {
                        if (!subrow26[0].IsNull(3))
                        {
                            grupaPowierzchni = subrow26[0].ItemArray[3].ToString();
                        }
                    }
                    if (wydz != null && wydz.Rows.Count > 0)
                    {
                        // pnFor1 becomes true when wydz has at least one row for this address; a
                        // null or empty wydz leaves it false.
                        subrow2 = wydz.Select(string.Format("adres_les = '{0}'", adres));
                        if (subrow2 != null && subrow2.Length > 0)
                        {
                            pnFor1 = true;
                        }
                    }
                    if (sukcUsun != null && sukcUsun.Rows.Count > 0)
                    {
                        // Matches are sorted by goal_rank_order ascending, and rowGosNum points at
                        // the last one, the row with the largest rank value.
                        subrow27 = sukcUsun.Select(string.Format("adres_les = '{0}'", adres), "goal_rank_order ASC");
                        if (subrow27 != null && subrow27.Length > 0)
                        {
                            rowGosNum = subrow27.Length -1;
                            checkGos = true;
                        }
                    }

                    // checkSukc marks the surface groups in this literal list. It sends the
                    // species lookup to sukcUsun and keeps the shape out of the detailed label
                    // branch below.
                    if (grupaPowierzchni == "HAL" || grupaPowierzchni == "PŁAZ" || grupaPowierzchni == "PLAN CH" || grupaPowierzchni == "POL ŁOW" || grupaPowierzchni == "ZRĄB" || grupaPowierzchni == "SUKCESJA" || grupaPowierzchni == "SZCZ CHR" || grupaPowierzchni == "DO WYŁ")
                    {
                        checkSukc = true;
                    }
                    if (pnFor1)
                    {
                        if (subrow2 != null && subrow2[0] != null)
                        {
                            string fSub = subrow2[0].IsNull(4) ? "" : subrow2[0].ItemArray[4].ToString().Trim().ToUpper();
                            // checkWyd needs a wydz row whose trimmed, upper-cased column 4 is
                            // none of the four excluded values; a null column 4 becomes "" and
                            // therefore counts as allowed.
                            if (fSub != "ZADRZEW" && fSub != "PLANT" && fSub != "ZAKRZEW" && fSub != "SAMOS")
                            {
                                checkWyd = true;
                            }
                        }
                    }
                    else
                    {
                        checkWyd = false;
                    }
                    // gatunekWdbl comes from wydz column 6 only when checkWyd holds and checkSukc
                    // does not. When checkSukc holds it can come from sukcUsun instead, so the two
                    // sources never both apply.
                    if (checkWyd && !checkSukc)
                    {
                        if (subrow2 != null && subrow2[0] != null)
                        {
                            gatunekWdbl = subrow2[0].IsNull(6) ? "" : subrow2[0].ItemArray[6].ToString().Trim();
                        }
                    }
                    if (checkSukc)
                    {
                        if (checkGos)
                        {
                            if (subrow27!= null && subrow27[0] != null)
                            {
                                gatunekWdbl = subrow27[rowGosNum].IsNull(3) ? "" : subrow27[0].ItemArray[3].ToString().Trim();
                            }
                        }
                    }
                    // The first letter is upper-cased and the rest lower-cased, so "ABC" becomes
                    // "Abc" and a single letter is just upper-cased.
                    if(gatunekWdbl.Length>0)
                    {
                        if(gatunekWdbl.Length>1)
                            gatunekWdbl = gatunekWdbl[0].ToString().ToUpper() + gatunekWdbl.Substring(1).ToLower();
                        else
                            gatunekWdbl = gatunekWdbl[0].ToString().ToUpper();
                    }

                    if (checkWyd && !checkSukc)
                    {
                        if (subrow2 != null && subrow2[0] != null)
                        {
                            gatunekScal = subrow2[0].IsNull(2) ? "" : subrow2[0].ItemArray[2].ToString().Trim();
                            try
                            {
                                // Column 7 counts as a growth phase only if it parses as an
                                // integer below 10: "3" is kept, while "12" or non-numeric text
                                // gives "".
                                if (!subrow2[0].IsNull(7) && Int32.Parse(subrow2[0].ItemArray[7].ToString().Trim()) < 10)
                                {
                                    growthPhase = subrow2[0].ItemArray[7].ToString().Trim();
                                }
                                else
                                    growthPhase = "";
                            }
                            catch
                            {
                                growthPhase = "";
                            }
                            gatunek = subrow2[0].IsNull(5) ? "" : subrow2[0].ItemArray[5].ToString().Trim();
                            string ag = subrow2[0].IsNull(8) ? "" : subrow2[0].ItemArray[8].ToString().Trim();
                            string wrongNStr = subrow2[0].IsNull(2) ? "" : subrow2[0].ItemArray[2].ToString().Trim();
                            string gpSt = subrow2[0].ItemArray[7].ToString().Trim();
                            // For gatunekScal KO or KDO the label ends with column 2 instead of
                            // column 5. With piece "a", phase "3", gatunekWdbl "Abc", ag "x" and
                            // column 5 "y", the label is "a 3Abcx-y".
                            if (gatunekScal == "KO" || gatunekScal == "KDO")
                            {
                                gatunekM = GetStringDataAt(adres, 6, "-").Trim() + " " + growthPhase + gatunekWdbl + ag + "-" + wrongNStr;
                            }
                            else
                            {
                                gatunekM = GetStringDataAt(adres, 6, "-").Trim() + " " + growthPhase + gatunekWdbl + ag + "-" + gatunek;
                            }
                            try
                            {
                                // The same below-10 test decides whether the raw column 7 text is
                                // prefixed. With "3", "Abc" and "x" the result is "3Abcx"; with
                                // "12" it is "Abcx".
                                if (!subrow2[0].IsNull(7) && Int32.Parse(subrow2[0].ItemArray[7].ToString().Trim()) < 10)
                                {
                                    growthPhaseWdbl = gpSt + gatunekWdbl + ag;
                                }
                                else
                                    growthPhaseWdbl = gatunekWdbl + ag;
                            }
                            catch
                            {
                                growthPhaseWdbl = gatunekWdbl + ag;
                            }
                        }
                    }
                    else
                    {
                        // Shapes without a qualifying wydz row, or with checkSukc set, get only
                        // the position 6 piece as gatunekM, and growthPhaseWdbl stays empty.
                        gatunekM = GetStringDataAt(adres, 6, "-").Trim();
                    }

                    // Only these four groups add the group name to the label after capitalization:
                    // "PS-H" becomes "Ps-h", and "Ł" stays "Ł".
                    if (grupaPowierzchni == "R" || grupaPowierzchni == "PS" || grupaPowierzchni == "PS-H" || grupaPowierzchni == "Ł")
                    {
                        if(grupaPowierzchni.Length>0)
                        {
                            if(grupaPowierzchni.Length>1)
                                grupaPowierzchni = grupaPowierzchni[0].ToString().ToUpper() + grupaPowierzchni.Substring(1).ToLower();
                            else
                                grupaPowierzchni = grupaPowierzchni[0].ToString().ToUpper();
                        }
                        grupaPowierzchniLa = GetStringDataAt(adres, 6, "-").Trim() + " " + GetStringDataAt(adres, 7, "-").Trim() + " " + grupaPowierzchni;
                        if (gc != null && gc.Rows.Count > 0)
                        {
                            // gc is keyed by the integer record id taken from t, not by address.
                            // Column 1 of the first match is appended directly, with no separator.
                            subrow28 = gc.Select(string.Format("arodes_int_num = '{0}'", pnRecordI));
                            if (subrow28 != null && subrow28.Length > 0 && !subrow28[0].IsNull(1))
                            {
                                grupaPowierzchniLa = grupaPowierzchniLa + subrow28[0].ItemArray[1].ToString().Trim();
                            }
                        }
                    }
                    else
                    {
                        // Every other group gets only the position 6 and 7 pieces, joined by a
                        // space.
                        grupaPowierzchniLa = GetStringDataAt(adres, 6, "-").Trim() + " " + GetStringDataAt(adres, 7, "-").Trim();
                    }

                    grupaGatunku = GetStringDataAt(adres, 6, "-").Trim();
                    // Column 4 of the first matching row supplies gepTaks; if it is null, gepTaks
                    // stays 0.0 and is written as "0.00".
                    subrow26 = t.Select(string.Format("ADRES = '{0}'", adres));
                    if (subrow26 != null && subrow26.Length != 0)
                    {
                        if (!subrow26[0].IsNull(4))
                        {
                            gepTaks = Double.Parse(subrow26[0].ItemArray[4].ToString(), System.Globalization.NumberStyles.Number);
                        }
                    }
                    gepTaksStr = gepTaks.ToString("F2");
                    // The same gepTaksStr fills both G_M and GP_M. P_L gets the position 6 piece,
                    // and P_M gets growthPhaseWdbl.
                    shpLib.DBFWriteStringAttribute(destDBF, countProc, 2, grupaPowierzchniLa);
                    shpLib.DBFWriteStringAttribute(destDBF, countProc, 3, gepTaksStr);
                    shpLib.DBFWriteStringAttribute(destDBF, countProc, 4, gatunekM);
                    shpLib.DBFWriteStringAttribute(destDBF, countProc, 5, gepTaksStr);
                    shpLib.DBFWriteStringAttribute(destDBF, countProc, 6, grupaGatunku);
                    shpLib.DBFWriteStringAttribute(destDBF, countProc, 7, growthPhaseWdbl);

                    countProc += 1;
                }
                
                // Same progress scheme as OD_PKT. With the OW_PKT startPercent of 30, percent is
                // 0.7, so halfway through the shapes reports 30 + 35 = 65.
                percentAdd = (100 * i) / pnEntities;
                if ((percentAdd - currentPercent) >= 1)
                {
                    currentPercent = percentAdd;
                    progress.ProgressValue = (int)(startPercent + (percentAdd * percent));
                    if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);
                }
            }

            // The final 100 is reported even if no polygon produced a point.
            progress.ProgressValue = 100;
            if (layerCreateProgressChange != null) layerCreateProgressChange(this, progress);

            //zapis zmian, zamknięcie plików
            shpLib.SHPClose(srcSHP);
            shpLib.DBFClose(srcDBF);
            shpLib.SHPClose(destSHP);
            shpLib.DBFClose(destDBF);

            subrow2 = null;
            subrow27 = null;
            subrow28 = null;
            subrow26 = null;

            // Forces a full collection and waits for finalizers once every handle has been closed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }

        #endregion
    }
}
