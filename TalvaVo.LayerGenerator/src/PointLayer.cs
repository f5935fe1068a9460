/*
 * Builds point layers, each a .shp geometry file plus a .dbf attribute table written through
 * shpLib, for a fixed set of layer names, using rows from database queries. MakeLayer takes the
 * layer kind from the upper-cased file name in layerName. It runs query, plus Query2–Query4 for
 * OD_PKT and OW_PKT, then passes the resulting tables to one of five writers. ProcessShape2,
 * ProcessShape3 and ProcessShapeOwlPkt take coordinates from query columns. ProcessShapeOdPkt and
 * ProcessShapeOwPkt instead read positions from the existing DBF named by baseLayerName and join
 * its ADR_FOR address to the query tables. All writers report through LayerCreateProgressChange
 * using one shared ProgressChangeEventArgs, scaling from the percent MakeLayer had reached toward
 * 100.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using TalvaVo.ShpLib;
using TalvaVo.DBManager;
using TalvaVo.Events;
using TalvaVo.Logging;

namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// Point-layer generator driven by MakeLayer. The layer kind comes from the upper-cased
    /// destination file name, so a file named od_pkt.shp and one named OD_PKT.SHP produce the same
    /// layer.
    /// </summary>
    public class PointLayer : DerLayer
    {
        /// <summary>
        /// Extra query texts used only by OD_PKT (query2) and by OW_PKT (query2, query3, query4).
        /// They must be set before MakeLayer for those layers, because a null or empty table from
        /// any of them aborts the build.
        /// </summary>
        protected string query2;
        protected string query3;
        protected string query4;

        /// <summary>
        /// For OD_PKT, rows are searched by ADRES and column 1 fills G_M. For OW_PKT, rows are
        /// searched by adres_les and give the tree description.
        /// </summary>
        public string Query2
        {
            get
            {
                return query2;
            }
            set
            {
                query2 = value;
            }
        }

        /// <summary>
        /// Used by OW_PKT only. Rows are matched on adres_les and ordered by goal_rank_order
        /// ascending, and column 3 supplies the description code for the eight special ground
        /// codes.
        /// </summary>
        public string Query3
        {
            get
            {
                return query3;
            }
            set
            {
                query3 = value;
            }
        }

        /// <summary>
        /// Used by OW_PKT only. Rows are matched on arodes_int_num against the ID found in the main
        /// query, and column 1 is appended to G_L for codes R, PS, PS-H and Ł.
        /// </summary>
        public string Query4
        {
            get
            {
                return query4;
            }
            set
            {
                query4 = value;
            }
        }

        /// <summary>
        /// A single event-args instance is reused for every progress report. Each report changes
        /// ProgressValue and raises the same object, so a handler that keeps the reference will
        /// later see newer values.
        /// </summary>
        private ProgressChangeEventArgs progress;

        /// <summary>
        /// -1 means no filter, and MakeLayer then runs query unchanged. Any other value replaces
        /// query for OD_PKT and OW_PKT with a Querys template formatted with this number; Obreb can
        /// only be set, not read.
        /// </summary>
        private int obreb = -1;

        public int Obreb
        {
            set
            {
                obreb = value;
            }
        }

        /// <summary>
        /// Backing delegate for LayerCreateProgressChange. Every raise site checks it for null
        /// first, because a build may run with no handler attached.
        /// </summary>
        private event ProgressChangeEventHandler progressChange;
        /// <summary>
        /// Overrides the base event with explicit accessors, so subscriptions land on the private
        /// progressChange field that the writers below invoke.
        /// </summary>
        public override event ProgressChangeEventHandler LayerCreateProgressChange
        {
            add
            {
                progressChange += value;
            }

            remove
            {
                progressChange -= value;
            }
        }

        /// <summary>
        /// Prepares the shared progress args. Setting OffsetForCodes to 0 means ProcessShape2
        /// places repeated-ID points at the same X unless a caller changes it afterwards.
        /// </summary>
        public PointLayer() 
        {
            progress = new ProgressChangeEventArgs(100);
            OffsetForCodes = 0;
        }

        /// <summary>
        /// Returns false when a required query gives no rows, when the layer name matches no case,
        /// or when the chosen writer fails. Returns true only when the writer completes; parse
        /// failures inside the writers throw instead of returning false. Progress is set to 10
        /// before the main query, 15 before query2, and 20 and 30 around query3 and query4. The
        /// last value set becomes the start percent passed to the writer.
        /// </summary>
        public override bool MakeLayer()
        {
            bool ret = false;
            int xPos = 0;
            int yPos = 1;
            DBFDescriptor[] fields = null;
            // Copies the inherited progressInfo into the shared args, so every report from this
            // build carries it.
            progress.ProgressInfo = progressInfo;
            // Only the file name matters, not its folder or extension. For example,
            // "out/ow_pkt.shp" gives "OW_PKT".
            string destLayerName = Path.GetFileNameWithoutExtension(layerName).ToUpper();


            DataTable t = null;
            DataTable t2 = null;
            DataTable t3 = null;
            DataTable t4 = null;

            progress.ProgressValue = 10;
            if (progressChange != null)
                progressChange(this, progress);

            // Only OD_PKT and OW_PKT use Obreb; every other layer always runs query unchanged.
            if (destLayerName == "OD_PKT")
                t = GetRecordsFromQuery(obreb == -1 ? query : string.Format(Querys.SELECT_COMP_DSC_ACCESS_OBREB, obreb));
            else if (destLayerName == "OW_PKT")
                t = GetRecordsFromQuery(obreb == -1 ? query : string.Format(Querys.SELECT_SUBC_DSC_ACCESS_OBREB, obreb));
            else
                t = GetRecordsFromQuery(query);

            // An empty main result aborts before any output file is created.
            if (t == null || t.Rows == null || t.Rows.Count <= 0)
            {
                Logger.Error(String.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", destLayerName, query));
                return false;
            }


            // OD_PKT needs one lookup table; its G_M value is read from column 1 of the query2 row
            // whose ADRES matches.
            if (destLayerName == "OD_PKT")
            {
                progress.ProgressValue = 15;
                if (progressChange != null)
                    progressChange(this, progress);
                t2 = GetRecordsFromQuery(query2);
                if (t2 == null || t2.Rows == null || t2.Rows.Count <= 0)
                {
                    Logger.Error(String.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", destLayerName, query2));
                    return false;
                }
            }

            // OW_PKT needs all three extra tables here. Any empty one aborts the layer, even
            // though the writer itself would accept an empty t2, t3 or t4.
            if (destLayerName == "OW_PKT")
            {
                progress.ProgressValue = 15;
                if (progressChange != null)
                    progressChange(this, progress);
                t2 = GetRecordsFromQuery(query2);
                if (t2 == null || t2.Rows == null || t2.Rows.Count <= 0)
                {
                    Logger.Error(String.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", destLayerName, query2));
                    return false;
                }
                progress.ProgressValue = 20;
                if (progressChange != null)
                    progressChange(this, progress);
                t3 = GetRecordsFromQuery(query3);
                if (t3 == null || t3.Rows == null || t3.Rows.Count <= 0)
                {
                    Logger.Error(String.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", destLayerName, query3));
                    return false;
                }
                progress.ProgressValue = 30;
                if (progressChange != null)
                    progressChange(this, progress);
                t4 = GetRecordsFromQuery(query4);
                if (t4 == null || t4.Rows == null || t4.Rows.Count <= 0)
                {
                    Logger.Error(String.Format("Błąd tworzenia '{0}' - brak danych z zapytania '{1}'", destLayerName, query4));
                    return false;
                }
            }

            // Dispatches on the upper-cased name; an unlisted name leaves ret false and writes no
            // file. Plain layers start at 10 percent, OD_PKT at 15 and OW_PKT at 30.
            switch (destLayerName)
            {
                case "OD_PKT":
                    // baseLayerName is the existing DBF that supplies the positions; layerName is
                    // the file to create.
                    ret = ProcessShapeOdPkt(baseLayerName, layerName, t, progress.ProgressValue, t2);
                    break;
                case "OW_PKT":
                    ret = ProcessShapeOwPkt(baseLayerName, layerName, t, progress.ProgressValue, t2, t3, t4);
                    break;
                case "OWL_PKT":
                    // OWL_PKT defines its four DBF fields inside the writer, so no descriptor
                    // array is built here.
                    ret = ProcessShapeOwlPkt(layerName, t, progress.ProgressValue);
                    break;
                case "OLIN_PKT":
                    // OLIN_PKT query columns: 0 is the ID, 1 and 2 are label parts, 3 is the
                    // angle, 4 and 5 are base X and Y, and 6 and 7 are shifts added to them.
                    fields = new DBFDescriptor[4];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "ETYKIETA", 16, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTInteger, "KAT_NACH", 3, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    ret = ProcessShape3(layerName, t, progress.ProgressValue, fields, 4, 5, 6, 7);
                    break;
                case "OS_P_PKT":
                    // For ProcessShape2 layers, DBF field jj (from 1 to Length-2) is filled from
                    // query column jj, so the query must return attribute columns in the same
                    // order as this array. Field 0 gets a running counter, and the last field is
                    // never written.
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_ADRES", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTInteger, "OSOB_NR", 9, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "OSOB_KOD", 8, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "GR_PKT":
                    // X and Y sit at descriptor indexes 5 and 6 and are also the coordinate
                    // columns. The same query values therefore become both the point and its X and
                    // Y attributes.
                    fields = new DBFDescriptor[9];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "NR_GRAN", 50, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "OSNOWA", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTInteger, "KLASA", 1, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTString, "STAB", 1, 0);
                    fields[5] = new DBFDescriptor(DBFFieldType.FTDouble, "X", 16, 2);
                    fields[6] = new DBFDescriptor(DBFFieldType.FTDouble, "Y", 16, 2);
                    fields[7] = new DBFDescriptor(DBFFieldType.FTDouble, "WYS", 7, 2);
                    fields[8] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 5;
                    yPos = 6;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "WYS_PKT":
                    // Column 3 is X and column 4 is Y here; only columns 1 and 2 (KOD_OB and WYS)
                    // are copied as attributes.
                    fields = new DBFDescriptor[4];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTDouble, "WYS", 7, 2);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 3;
                    yPos = 4;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "TPS_PKT":
                    // With three fields, only column 1 (KOD_TYPU) is copied; columns 2 and 3 are
                    // the coordinates.
                    fields = new DBFDescriptor[3];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_TYPU", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 2;
                    yPos = 3;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "OPRZ_PKT":
                    // This five-field layout, with coordinates in columns 4 and 5, is repeated
                    // unchanged for every following case through PPOZ_PKT. Columns 1 to 3 fill
                    // KOD_OB, NZW_OB and NR_INW.
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "NZW_OB", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "NR_INW", 12, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "OL_PKT":
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "NZW_OB", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "NR_INW", 12, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "GEN_PKT":
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "NZW_OB", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "NR_INW", 12, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "INZ_PKT":
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "NZW_OB", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "NR_INW", 12, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "LOW_PKT":
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "NZW_OB", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "NR_INW", 12, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "TUR_PKT":
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "NZW_OB", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "NR_INW", 12, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "SYT_PKT":
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "NZW_OB", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "NR_INW", 12, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
                case "PPOZ_PKT":
                    fields = new DBFDescriptor[5];
                    fields[0] = new DBFDescriptor(DBFFieldType.FTInteger, "ID_OB", 9, 0);
                    fields[1] = new DBFDescriptor(DBFFieldType.FTString, "KOD_OB", 10, 0);
                    fields[2] = new DBFDescriptor(DBFFieldType.FTString, "NZW_OB", 50, 0);
                    fields[3] = new DBFDescriptor(DBFFieldType.FTString, "NR_INW", 12, 0);
                    fields[4] = new DBFDescriptor(DBFFieldType.FTInteger, "RYS", 9, 0);
                    xPos = 4;
                    yPos = 5;
                    ret = ProcessShape2(layerName, t, progress.ProgressValue, fields, xPos, yPos);
                    break;
            }

            // Reached only after dispatch; the early returns above skip this disposal.
            if (t != null)
            {
                t.Dispose();
                t = null;
            }
            if (t2 != null)
            {
                t2.Dispose();
                t2 = null;
            }
            if (t3 != null)
            {
                t3.Dispose();
                t3 = null;
            }
            if (t4 != null)
            {
                t4.Dispose();
                t4 = null;
            }
            
            return ret;
        }

        /// <summary>
        /// Writes one point per row whose column 0, X and Y are non-null. Returns false only when
        /// the table is empty or a file cannot be created. Skipped rows do not leave gaps in the
        /// DBF, since currentRecord counts written points only.
        /// </summary>
        private bool ProcessShape2(string file, DataTable t, int startPercent, DBFDescriptor[] fields, int xPos, int yPos)
        {
            if (t == null || t.Rows == null || t.Rows.Count <= 0)
                return false;

            SHPHandle shpHandle;
            DBFHandle dbfHandle;

            DataRow row = null;
            double[] padfX, padfY;
            int percent, lastPercent = 0;
            int count = t.Rows.Count;
            int currentRecord = 0;

            // Holds the ID of the last written row and the running X shift for consecutive rows
            // that share that ID.
            int prevKodFid = -1;
            int offsetCounter = 0;

            // The SHP and DBF use the same base name so that their records pair by index. If
            // creating the DBF fails, the SHP handle is closed before returning.
            shpHandle = shpLib.SHPCreate(file, (int)ShapeType.Point);
            if (shpHandle == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + file);
                return false;
            }
            dbfHandle = shpLib.DBFCreate(file);
            if (dbfHandle == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + file);
                shpLib.SHPClose(shpHandle);
                return false;
            }

            // DBF columns are created in array order, which fixes the field indexes jj used when
            // writing attributes.
            foreach (DBFDescriptor field in fields)
                shpLib.DBFAddField(dbfHandle, field.fieldName, field.fieldType, field.fieldLength, field.fieldDecimals);

            // Scales row progress into the range left after startPercent. With startPercent 10,
            // coeff is 0.9, so 50 percent of the rows reports 10 + 45 = 55.
            double coeff = (100.0f - startPercent) / 100.0f;

            for (int ii = 0; ii < t.Rows.Count; ii++)
            {
                if ((row = t.Rows[ii]) != null)
                {
                    // A boxed DBNull marks a database null. Only the key and coordinates are
                    // required; null attribute columns are simply left unwritten.
                    if (row.ItemArray[0].GetType() != typeof(DBNull) && row.ItemArray[xPos].GetType() != typeof(DBNull) && row.ItemArray[yPos].GetType() != typeof(DBNull))
                    {
                        // Consecutive rows with the same column-0 value are spread along X. With
                        // OffsetForCodes 2 and three adjacent rows of ID 7, the offsets are 0, 2
                        // and 4. A different ID, or the first row, resets the offset to 0.
                        if (prevKodFid == int.Parse(row.ItemArray[0].ToString()))
                        {
                            offsetCounter += (int)OffsetForCodes;
                        } 
                        else
                        {
                            offsetCounter = 0;
                        }

                        // Shape index -1 appends a new shape. Values go through ToString and back
                        // through double.Parse under the current culture. NumberStyles.Number
                        // allows signs and thousands separators but not exponents, so a value
                        // printed in exponent form fails to parse.
                        shpLib.SHPWriteObject(
                            shpHandle,
                            -1,
                            shpLib.SHPCreateSimpleObject(
                                (int)ShapeType.Point,
                                1,
                                padfX = new double[] { double.Parse(row.ItemArray[xPos].ToString(), NumberStyles.Number) + offsetCounter },
                                padfY = new double[] { double.Parse(row.ItemArray[yPos].ToString(), NumberStyles.Number) },
                                null
                            )
                        );
                        // ID_OB receives the running output record number, not the value in query
                        // column 0.
                        shpLib.DBFWriteIntegerAttribute(dbfHandle, currentRecord, 0, currentRecord);
                        // Stops at Length-2, so the last descriptor (RYS in every layout above)
                        // stays empty. Column types other than int, short, double, decimal and
                        // string, such as long, are skipped without notice.
                        for (int jj = 1; jj < fields.Length - 1; jj++)
                        {
                            // Strings pass through IsoLatin2ToWindows1250 before writing. Decimals
                            // are written as doubles after a round trip through text.
                            if (row.ItemArray[jj].GetType() != typeof(DBNull))
                                if (row.ItemArray[jj].GetType() == typeof(int) || row.ItemArray[jj].GetType() == typeof(short))
                                    shpLib.DBFWriteIntegerAttribute(dbfHandle, currentRecord, jj, int.Parse(row.ItemArray[jj].ToString()));
                                else if (row.ItemArray[jj].GetType() == typeof(double))
                                    shpLib.DBFWriteDoubleAttribute(dbfHandle, currentRecord, jj, double.Parse(row.ItemArray[jj].ToString()));
                                else if (row.ItemArray[jj].GetType() == typeof(decimal))
                                    shpLib.DBFWriteDoubleAttribute(dbfHandle, currentRecord, jj, double.Parse(row.ItemArray[jj].ToString()));
                                else if (row.ItemArray[jj].GetType() == typeof(string))
                                    shpLib.DBFWriteStringAttribute(dbfHandle, currentRecord, jj, IsoLatin2ToWindows1250((string)row.ItemArray[jj]));
                        }
                        currentRecord++;

                        // The percent uses the row index, including skipped rows, so it tracks
                        // position in the table rather than written points. With 200 rows, index
                        // 100 gives 50.
                        percent = (100 * ii) / count;
                        if (percent - lastPercent >= 1)
                        {
                            lastPercent = percent;
                            progress.ProgressValue = (int)(startPercent + (percent * coeff));
                            // A report is sent only when the percent rises by at least one whole
                            // point, and the <= 100 check keeps values above 100 from reaching
                            // handlers.
                            if (progressChange != null && progress.ProgressValue <= 100)
                                progressChange(this, progress);
                        }
                        // Updated only for written rows, so a skipped row does not break a run of
                        // equal IDs.
                        prevKodFid = int.Parse(row.ItemArray[0].ToString());
                    }
                }
            }
            // A final 100 is always sent on success, even if the loop already reported a nearby
            // value.
            progress.ProgressValue = 100;
            if (progressChange != null)
                progressChange(this, progress);

            shpLib.SHPClose(shpHandle);
            shpLib.DBFClose(dbfHandle);
            // Forces a full collection and waits for pending finalizers, so objects released
            // during writing are finalized before returning.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }

        /// <summary>
        /// Writes label-style points, each at its base X and Y plus a shift. The DBF gets the
        /// source ID, a text label and an integer angle. A row is written only when columns 0 to 3,
        /// both base coordinates and both shifts are all non-null.
        /// </summary>
        private bool ProcessShape3(string file, DataTable t, int startPercent, DBFDescriptor[] fields, int xPos, int yPos, int xShift, int yShift)
        {
            if (t == null || t.Rows == null || t.Rows.Count <= 0)
                return false;

            SHPHandle shpHandle;
            DBFHandle dbfHandle;

            DataRow row = null;
            double[] padfX, padfY;
            int percent, lastPercent = 0;
            int count = t.Rows.Count;
            int currentRecord = 0;

            shpHandle = shpLib.SHPCreate(file, (int)ShapeType.Point);
            if (shpHandle == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + file);
                return false;
            }
            dbfHandle = shpLib.DBFCreate(file);
            if (dbfHandle == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + file);
                shpLib.SHPClose(shpHandle);
                return false;
            }

            foreach (DBFDescriptor field in fields)
                shpLib.DBFAddField(dbfHandle, field.fieldName, field.fieldType, field.fieldLength, field.fieldDecimals);

            double coeff = (100.0f - startPercent) / 100.0f;

            for (int ii = 0; ii < t.Rows.Count; ii++)
            {
                if ((row = t.Rows[ii]) != null)
                {
                    if (row.ItemArray[0].GetType() != typeof(DBNull) && row.ItemArray[xPos].GetType() != typeof(DBNull) && row.ItemArray[yPos].GetType() != typeof(DBNull) &&
                            row.ItemArray[xShift].GetType() != typeof(DBNull) && row.ItemArray[yShift].GetType() != typeof(DBNull) &&
                                row.ItemArray[1].GetType() != typeof(DBNull) && row.ItemArray[2].GetType() != typeof(DBNull) && row.ItemArray[3].GetType() != typeof(DBNull))
                    {
                        // For example, X 1000.5 with shift -2.5 and Y 200 with shift 3 gives the
                        // point (998, 203).
                        shpLib.SHPWriteObject(
                            shpHandle,
                            -1,
                            shpLib.SHPCreateSimpleObject(
                                (int)ShapeType.Point,
                                1,
                                padfX = new double[] { double.Parse(row.ItemArray[xPos].ToString(), NumberStyles.Number) + double.Parse(row.ItemArray[xShift].ToString(), NumberStyles.Number) },
                                padfY = new double[] { double.Parse(row.ItemArray[yPos].ToString(), NumberStyles.Number) + double.Parse(row.ItemArray[yShift].ToString(), NumberStyles.Number) },
                                null
                            )
                        );
                        // Unlike ProcessShape2, ID_OB keeps the query's own ID from column 0,
                        // which must parse as an int or the call throws.
                        shpLib.DBFWriteIntegerAttribute(dbfHandle, currentRecord, 0, int.Parse(row.ItemArray[0].ToString()));
                        // The label is column 1 trimmed, a space, column 2 as text under the
                        // current culture, and an "m" suffix. For example, " P12 " and 4 give "P12
                        // 4m".
                        shpLib.DBFWriteStringAttribute(dbfHandle, currentRecord, 1, row.ItemArray[1].ToString().Trim() + " " + row.ItemArray[2].ToString() + "m");
                        // Column 3 goes to KAT_NACH; the RYS descriptor at index 3 is never
                        // written.
                        shpLib.DBFWriteIntegerAttribute(dbfHandle, currentRecord, 2, int.Parse(row.ItemArray[3].ToString()));
                        currentRecord++;

                        // Uses the same index-based progress scaling as ProcessShape2, including
                        // the <= 100 check.
                        percent = (100 * ii) / count;
                        if (percent - lastPercent >= 1)
                        {
                            lastPercent = percent;
                            progress.ProgressValue = (int)(startPercent + (percent * coeff));
                            if (progressChange != null && progress.ProgressValue <= 100)
                                progressChange(this, progress);
                        }
                    }
                }
            }
            progress.ProgressValue = 100;
            if (progressChange != null)
                progressChange(this, progress);

            shpLib.SHPClose(shpHandle);
            shpLib.DBFClose(dbfHandle);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }

        /// <summary>
        /// Writes points from six required columns: the ID (0), column 1 cast to string, base X and
        /// Y (2 and 3) and shifts (4 and 5). Column 6 is an optional area. Unlike the other
        /// writers, it logs nothing when a file cannot be created and sends no final 100 report.
        /// </summary>
        private bool ProcessShapeOwlPkt(string file, DataTable t, int startPercent)
        {
            if (t == null || t.Rows.Count <= 0)
                return false;

            SHPHandle shpHandle;
            DBFHandle dbfHandle;
            SHPObject sHPObject = null;

            double[] padfX, padfY;
            int currentRecord = 0;

            int objId = 0;
            double x = 0.0;
            double y = 0.0;
            string pow = "";

            int percent, lastPercent = 0;
            int count = t.Rows.Count;

            double coeff = (100.0f - startPercent) / 100.0f;

            if ((shpHandle = shpLib.SHPCreate(file, (int)ShapeType.Point)) == null)
                return false;

            if ((dbfHandle = shpLib.DBFCreate(file)) == null)
            {
                shpLib.SHPClose(shpHandle);
                return false;
            }
            shpLib.DBFAddField(dbfHandle, "ID_OB", DBFFieldType.FTInteger, 9, 0);
            shpLib.DBFAddField(dbfHandle, "ID_ADRES", DBFFieldType.FTInteger, 10, 0);
            shpLib.DBFAddField(dbfHandle, "POW", DBFFieldType.FTDouble, 10, 0);
            shpLib.DBFAddField(dbfHandle, "RYS", DBFFieldType.FTInteger, 9, 0);

            foreach (DataRow row in t.Rows)
            {
                // Rows missing any of columns 0 to 5 are skipped and do not advance the record
                // counter.
                if (!row.IsNull(0) && !row.IsNull(1) && !row.IsNull(2) && !row.IsNull(3) && !row.IsNull(4) && !row.IsNull(5))
                {
                    objId = row.IsNull(0) ? 0 : int.Parse(row[0].ToString());
                    string adres = (string)(row[1]);
                    // X is column 2 plus column 4 and Y is column 3 plus column 5; for example,
                    // 500 plus 1.5 gives 501.5.
                    x = double.Parse(row[2].ToString(), NumberStyles.Number) + double.Parse(row[4].ToString(), NumberStyles.Number);
                    y = double.Parse(row[3].ToString(), NumberStyles.Number) + double.Parse(row[5].ToString(), NumberStyles.Number);
                    // The area text uses two decimals with the current culture's separator, so
                    // 12.3 becomes "12.30". A null column 6 becomes "0.00".
                    pow = row.IsNull(6) ? "0.00" : string.Format("{0:F2}", row[6]);

                    // Uses the full SHPCreateObject form with shape id -1, no parts and one
                    // vertex. The object is written as a new shape and destroyed right after, so
                    // only one object exists per iteration.
                    sHPObject = shpLib.SHPCreateObject(
                        (int)ShapeType.Point,
                        -1,
                        0,
                        null,
                        null,
                        1,
                        padfX = new double[1] { x },
                        padfY = new double[1] { y },
                        null,
                        null
                    );
                    shpLib.SHPWriteObject(shpHandle, -1, sHPObject);
                    shpLib.SHPDestroyObject(sHPObject);

                    // ID_OB gets the record counter, ID_ADRES gets the query's column 0, and POW
                    // gets the formatted area text. RYS is never written.
                    shpLib.DBFWriteIntegerAttribute(dbfHandle, currentRecord, 0, currentRecord);
                    shpLib.DBFWriteIntegerAttribute(dbfHandle, currentRecord, 1, objId);
                    shpLib.DBFWriteStringAttribute(dbfHandle, currentRecord, 2, pow);
                    currentRecord++;

                    // Progress counts written records, not rows read, so skipped rows make it lag.
                    // With 50 rows, start 10 and 25 written, the value is 10 + (int)(50 * 0.9) =
                    // 55.
                    percent = (100 * currentRecord) / count;
                    if (percent - lastPercent >= 1)
                    {
                        lastPercent = percent;
                        progress.ProgressValue = startPercent + (int)(percent * coeff);
                        if (progressChange != null)
                            progressChange(this, progress);
                    }
                }
            }
            shpLib.SHPClose(shpHandle);
            shpLib.DBFClose(dbfHandle);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            return true;
        }

        /// <summary>
        /// Builds OD_PKT from an existing DBF instead of from query coordinates. Each source record
        /// whose ADR_FOR passes the checks and matches a row of t becomes a point at X_POS +
        /// X_MOVE, Y_POS + Y_MOVE. t supplies the ID by ADRES and t2 supplies the G_M value.
        /// Returns false if t is empty, the source cannot be opened, a required field is missing or
        /// an output file cannot be created.
        /// </summary>
        private bool ProcessShapeOdPkt(string srcFile, string destFile, DataTable t, int startPercent, DataTable t2)
        {
            SHPHandle shpHandle;
            DBFHandle dbfHandle, dbfHandle2;

            DataRow[] adresFindRow = null;
            DataRow[] adresFindRow2 = null;

            SHPObject sHPObject = null;

            double[] padfX, padfY;

            if (t == null || t.Rows.Count <= 0)
                return false;



            // The source is opened read-only with shared read access, so other readers may keep it
            // open during the build.
            if ((dbfHandle = shpLib.DBFOpen(srcFile, FileMode.Open, FileAccess.Read, FileShare.Read)) == null)
            {
                Logger.Error("Błąd otwarcia pliku DBF " + srcFile);
                return false;
            }

            // Field indexes are found by name; -1 means the field has not been seen yet.
            int fadr = -1;
            int fx = -1;
            int fy = -1;
            int fxm = -1;
            int fym = -1;

            string fieldName = "";
            int fieldWidth = 0;
            int precision = 0;
            int dbfFieldCount = shpLib.DBFGetFieldCount(dbfHandle);
            // Names compare case-insensitively through ToUpper; if a name occurs twice, the later
            // field wins.
            for (int ii = 0; ii < dbfFieldCount; ii++)
            {
                shpLib.DBFGetFieldInfo(dbfHandle, ii, ref fieldName, ref fieldWidth, ref precision);
                if (fieldName.ToUpper().CompareTo("ADR_FOR") == 0)
                    fadr = ii;
                if (fieldName.ToUpper().CompareTo("X_POS") == 0)
                    fx = ii;
                if (fieldName.ToUpper().CompareTo("Y_POS") == 0)
                    fy = ii;
                if (fieldName.ToUpper().CompareTo("X_MOVE") == 0)
                    fxm = ii;
                if (fieldName.ToUpper().CompareTo("Y_MOVE") == 0)
                    fym = ii;
            }

            // All five fields are required, and the source handle is closed before this early
            // return.
            if (fadr == -1 || fx == -1 || fy == -1 || fxm == -1 || fym == -1)
            {
                Logger.Error("Brak wymaganych pól w pliku DBF " + srcFile);
                shpLib.DBFClose(dbfHandle);
                return false;
            }

            if ((shpHandle = shpLib.SHPCreate(destFile, (int)ShapeType.Point)) == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + destFile);
                shpLib.DBFClose(dbfHandle);
                return false;
            }
            if ((dbfHandle2 = shpLib.DBFCreate(destFile)) == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + destFile);
                shpLib.DBFClose(dbfHandle);
                shpLib.SHPClose(shpHandle);
                return false;
            }

            // Output layout is ID_OB, ID_ADRES, G_L, G_M and RYS, at the indexes 0 to 4 used
            // below.
            shpLib.DBFAddField(dbfHandle2, "ID_OB", DBFFieldType.FTInteger, 9, 0);
            shpLib.DBFAddField(dbfHandle2, "ID_ADRES", DBFFieldType.FTInteger, 10, 0);
            shpLib.DBFAddField(dbfHandle2, "G_L", DBFFieldType.FTString, 6, 0);
            shpLib.DBFAddField(dbfHandle2, "G_M", DBFFieldType.FTString, 10, 0);
            shpLib.DBFAddField(dbfHandle2, "RYS", DBFFieldType.FTInteger, 9, 0);

            sHPObject = null;
            int currentRecord = 0;

            int intIdcell = 0;
            string adresFor = "";
            double x = 0.0;

            double coeff = (100.0f - startPercent) / 100.0f;
            int calcPercent = 0;
            int percent = 0;
            int recordCount = shpLib.DBFGetRecordCount(dbfHandle);

            // Iterates over the source records. A record that fails the checks or has no match
            // produces nothing, and currentRecord counts only written points.
            for (int ii = 0; ii < recordCount; ii++)
            {
                intIdcell = -1;
                adresFor = shpLib.DBFReadStringAttribute(dbfHandle, ii, fadr);
                // Piece 6 of ADR_FOR, as returned by GetStringDataAt with a "-" separator, must be
                // blank. Together with the 18-character minimum, this decides which records become
                // OD_PKT points.
                if (adresFor.Length >= 18 && GetStringDataAt(adresFor, 6, "-").Trim().Length == 0)
                {
                    // Lookup uses only the first 18 characters of ADR_FOR; shorter values are skipped
                    // above. A quote inside the address would break the Select filter expression.
                    adresFindRow = t.Select(string.Format("ADRES = '{0}'", adresFor.Substring(0, 18)));
                    // Only the first matching row counts; a null ID in column 0 is treated as no
                    // match.
                    if (adresFindRow != null && adresFindRow.Length > 0 && !adresFindRow[0].IsNull(0))
                        intIdcell = int.Parse(adresFindRow[0].ItemArray[0].ToString(), NumberStyles.Number);

                    // continue also skips the progress update below for this record.
                    if (intIdcell == -1)
                        continue;

                    // The position comes from the source DBF, not from the query. For example,
                    // X_POS 100 and X_MOVE -3 give a point X of 97.
                    sHPObject = shpLib.SHPCreateObject(
                        (int)ShapeType.Point,
                        -1,
                        0,
                        null,
                        null,
                        1,
                        padfX = new double[1] { shpLib.DBFReadDoubleAttribute(dbfHandle, ii, fx) + shpLib.DBFReadDoubleAttribute(dbfHandle, ii, fxm) },
                        padfY = new double[1] { shpLib.DBFReadDoubleAttribute(dbfHandle, ii, fy) + shpLib.DBFReadDoubleAttribute(dbfHandle, ii, fym) },
                        null,
                        null
                    );

                    shpLib.SHPWriteObject(shpHandle, -1, sHPObject);
                    shpLib.SHPDestroyObject(sHPObject);

                    // ID_OB is the output record number; ID_ADRES is the ID found in t.
                    shpLib.DBFWriteIntegerAttribute(dbfHandle2, currentRecord, 0, currentRecord);
                    shpLib.DBFWriteIntegerAttribute(dbfHandle2, currentRecord, 1, intIdcell);
                    // G_L holds piece 5 of ADR_FOR, trimmed.
                    shpLib.DBFWriteStringAttribute(dbfHandle2, currentRecord, 2, GetStringDataAt(adresFor, 5, "-").Trim());

                    x = 0.0;
                    // G_M defaults to 0.00 when t2 has no row for the address or its column 1 is
                    // null. Otherwise column 1 is formatted with two decimals in the current
                    // culture, so 3.5 becomes "3.50".
                    adresFindRow2 = t2.Select(string.Format("ADRES = '{0}'", adresFor.Substring(0, 18)));
                    if (adresFindRow2 != null && adresFindRow2.Length > 0 && !adresFindRow2[0].IsNull(1))
                        x = double.Parse(adresFindRow2[0].ItemArray[1].ToString(), NumberStyles.Number);
                    shpLib.DBFWriteStringAttribute(dbfHandle2, currentRecord, 3, string.Format("{0:F2}", x));

                    // RYS is always 0 for this layer.
                    shpLib.DBFWriteIntegerAttribute(dbfHandle2, currentRecord, 4, 0);
                    currentRecord++;
                }

                // Progress uses the source record index, and this writer sends no final 100. If
                // recordCount is 0, the loop never runs, so the division is never reached.
                percent = 100 * ii / recordCount;
                if (percent - calcPercent >= 1)
                {
                    calcPercent = percent;
                    progress.ProgressValue = (int)(startPercent + percent * coeff);
                    if (progressChange != null)
                        progressChange(this, progress);
                }
            }

            // The output SHP and DBF are closed before the source DBF.
            shpLib.SHPClose(shpHandle);
            shpLib.DBFClose(dbfHandle2);
            shpLib.DBFClose(dbfHandle);
            adresFindRow = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();

            return true;
        }

        /// <summary>
        /// Builds OW_PKT from the same five source fields as ProcessShapeOdPkt. A record qualifies
        /// when pieces 6 and 7 of ADR_FOR are both non-blank and the whole ADR_FOR equals ADRES in
        /// t. Besides the ID and position, it writes six text fields built from t, t2, t3 and t4.
        /// </summary>
        private bool ProcessShapeOwPkt(string srcFile, string destFile, DataTable t, int startPercent, DataTable t2, DataTable t3, DataTable t4)
        {
            SHPHandle shpHandle;
            DBFHandle dbfHandle, dbfHandle2;

            DataRow[] adresFindRow = null;

            DataRow[] opisFindRow = null;
            DataRow[] goalFindRow = null;
            DataRow[] drzewoFindRow = null;

            SHPObject sHPObject = null;

            double[] padfX, padfY;

            if (t == null || t.Rows.Count <= 0)
                return false;


            // Uses the same read-only open and field-index search as ProcessShapeOdPkt, and
            // requires the same five names.
            if ((dbfHandle = shpLib.DBFOpen(srcFile, FileMode.Open, FileAccess.Read, FileShare.Read)) == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + srcFile);
                return false;
            }

            int fadr = -1;
            int fx = -1;
            int fy = -1;
            int fxm = -1;
            int fym = -1;

            string fieldName = "";
            int fieldWidth = 0;
            int precision = 0;
            int dbfFieldCount = shpLib.DBFGetFieldCount(dbfHandle);
            for (int ii = 0; ii < dbfFieldCount; ii++)
            {
                shpLib.DBFGetFieldInfo(dbfHandle, ii, ref fieldName, ref fieldWidth, ref precision);
                if (fieldName.ToUpper().CompareTo("ADR_FOR") == 0)
                    fadr = ii;
                if (fieldName.ToUpper().CompareTo("X_POS") == 0)
                    fx = ii;
                if (fieldName.ToUpper().CompareTo("Y_POS") == 0)
                    fy = ii;
                if (fieldName.ToUpper().CompareTo("X_MOVE") == 0)
                    fxm = ii;
                if (fieldName.ToUpper().CompareTo("Y_MOVE") == 0)
                    fym = ii;
            }

            if (fadr == -1 || fx == -1 || fy == -1 || fxm == -1 || fym == -1)
            {
                Logger.Error("Brak wymaganych pól w pliku DBF " + srcFile);
                shpLib.DBFClose(dbfHandle);
                return false;
            }

            if ((shpHandle = shpLib.SHPCreate(destFile, (int)ShapeType.Point)) == null)
            {
                Logger.Error("Błąd tworzenia pliku SHP " + destFile);
                shpLib.DBFClose(dbfHandle);
                return false;
            }
            if ((dbfHandle2 = shpLib.DBFCreate(destFile)) == null)
            {
                Logger.Error("Błąd tworzenia pliku DBF " + destFile);
                shpLib.SHPClose(shpHandle);
                shpLib.DBFClose(dbfHandle);
                return false;
            }

            // Field indexes 0 to 8 here match the DBFWrite calls below; RYS at index 8 is never
            // written.
            shpLib.DBFAddField(dbfHandle2, "ID_OB", DBFFieldType.FTInteger, 9, 0);
            shpLib.DBFAddField(dbfHandle2, "ID_ADRES", DBFFieldType.FTInteger, 10, 0);
            shpLib.DBFAddField(dbfHandle2, "G_L", DBFFieldType.FTString, 10, 0);
            shpLib.DBFAddField(dbfHandle2, "G_M", DBFFieldType.FTString, 10, 0);
            shpLib.DBFAddField(dbfHandle2, "GP_L", DBFFieldType.FTString, 25, 0);
            shpLib.DBFAddField(dbfHandle2, "GP_M", DBFFieldType.FTString, 10, 0);
            shpLib.DBFAddField(dbfHandle2, "P_L", DBFFieldType.FTString, 4, 0);
            shpLib.DBFAddField(dbfHandle2, "P_M", DBFFieldType.FTString, 15, 0);
            shpLib.DBFAddField(dbfHandle2, "RYS", DBFFieldType.FTInteger, 9, 0);

            sHPObject = null;
            int currentRecord = 0;

            int intIdcell = 0;
            string adresFor = "", l = "", kodOpisu = "", r_opis_of = "", r_ilosc_of = "", t5 = "", l4 = "", l5 = "", l6 = "", l7 = "",
                    ida_db = "", auga_db = "", pw = "", adresDb = "", c1 = "";
            double x = 0.0;

            double coeff = (100.0f - startPercent) / 100.0f;
            int calcPercent = 0;
            int percent = 0;
            int recordCount = shpLib.DBFGetRecordCount(dbfHandle);

            // Index of the last row among the ranked t3 matches; it stays 0 when there are none.
            int goalFindRowMap;
            for (int ii = 0; ii < recordCount; ii++)
            {
                // Per-record flags. czyOpisDrzew means t2 has a row for this address, and opis1
                // means the code from t column 3 is one of eight special codes. czyDrzew means t3
                // has rows, and czyDrzwi means the t2 row's column 4 is not one of four excluded
                // kinds.
                bool czyOpisDrzew = false;
                bool opis1 = false;
                bool czyDrzew = false;
                bool czyDrzwi = false;

                // Per-record strings and lookups are reset so nothing carries over from the
                // previous record. pw, ida_db and auga_db are instead assigned before each use.
                l = kodOpisu = r_opis_of = r_ilosc_of = t5 = l4 = l5 = l6 = l7 = adresDb = c1 = "";
                intIdcell = -1;
                goalFindRowMap = 0;

                opisFindRow = null;
                drzewoFindRow = null;
                goalFindRow = null;
                x = 0.0;

                adresFor = shpLib.DBFReadStringAttribute(dbfHandle, ii, fadr);
                if (GetStringDataAt(adresFor, 6, "-").Trim().Length != 0 && GetStringDataAt(adresFor, 7, "-").Trim().Length != 0)
                {
                    // Unlike OD_PKT, the whole ADR_FOR string is the key, not its first 18
                    // characters.
                    adresFindRow = t.Select(string.Format("ADRES = '{0}'", adresFor));
                    if (adresFindRow != null && adresFindRow.Length > 0 && !adresFindRow[0].IsNull(0))
                    {
                        intIdcell = int.Parse(adresFindRow[0].ItemArray[0].ToString(), NumberStyles.Number);
                    }

                    // If t has no ID for the address, there is no point and no progress update for
                    // this record.
                    if (intIdcell == -1)
                        continue;

                    sHPObject = shpLib.SHPCreateObject(
                        (int)ShapeType.Point,
                        -1,
                        0,
                        null,
                        null,
                        1,
                        padfX = new double[1] { shpLib.DBFReadDoubleAttribute(dbfHandle, ii, fx) + shpLib.DBFReadDoubleAttribute(dbfHandle, ii, fxm) },
                        padfY = new double[1] { shpLib.DBFReadDoubleAttribute(dbfHandle, ii, fy) + shpLib.DBFReadDoubleAttribute(dbfHandle, ii, fym) },
                        null,
                        null
                    );

                    shpLib.SHPWriteObject(shpHandle, -1, sHPObject);
                    shpLib.SHPDestroyObject(sHPObject);

                    shpLib.DBFWriteIntegerAttribute(dbfHandle2, currentRecord, 0, currentRecord);
                    shpLib.DBFWriteIntegerAttribute(dbfHandle2, currentRecord, 1, intIdcell);

                    // The same ADRES filter runs again here; column 3 gives the code l, which
                    // drives opis1 and the G_L suffix.
                    adresFindRow = t.Select(string.Format("ADRES = '{0}'", adresFor));
                    if (adresFindRow != null && adresFindRow.Length > 0 && !adresFindRow[0].IsNull(3))
                        l = adresFindRow[0].ItemArray[3].ToString();

                    // t2 and t3 are optional here; a null or empty table just leaves the related
                    // flags false.
                    if (t2 != null && t2.Rows.Count > 0)
                    {
                        opisFindRow = t2.Select(string.Format("adres_les = '{0}'", adresFor));
                        if (opisFindRow != null && opisFindRow.Length > 0)
                            czyOpisDrzew = true;
                    }

                    // t3 matches are sorted ascending by goal_rank_order.
                    if (t3 != null && t3.Rows.Count > 0)
                    {
                        goalFindRow = t3.Select(string.Format("adres_les = '{0}'", adresFor), "goal_rank_order ASC");
                        if (goalFindRow != null && goalFindRow.Length > 0)
                        {
                            goalFindRowMap = goalFindRow.Length - 1;
                            czyDrzew = true;
                        }
                    }

                    // These eight code values switch the description source from t2 to t3.
                    if (l == "HAL" || l == "PŁAZ" || l == "PLAN CH" || l == "POL ŁOW" || l == "ZRĄB" || l == "SUKCESJA" || l == "SZCZ CHR" || l == "DO WYŁ")
                        opis1 = true;

                    // czyDrzwi needs a t2 row whose column 4, trimmed and upper-cased, is none of
                    // ZADRZEW, PLANT, ZAKRZEW or SAMOS. A null column 4 gives an empty string,
                    // which counts as allowed.
                    if (czyOpisDrzew)
                    {
                        if (opisFindRow != null && opisFindRow[0] != null)
                        {
                            pw = opisFindRow[0].IsNull(4) ? "" : opisFindRow[0].ItemArray[4].ToString().Trim().ToUpper();
                            if (pw != "ZADRZEW" && pw != "PLANT" && pw != "ZAKRZEW" && pw != "SAMOS")
                                czyDrzwi = true;
                        }
                    }
                    else
                        czyDrzwi = false;

                    // For ordinary codes, the description code is column 6 of the first t2 row.
                    if (czyDrzwi && !opis1)
                    {
                        if (opisFindRow != null && opisFindRow[0] != null)
                            kodOpisu = opisFindRow[0].IsNull(6) ? "" : opisFindRow[0].ItemArray[6].ToString().Trim();
                    }

                    // For the eight special codes, the description code comes from column 3 of the
                    // t3 matches instead, and only when t3 has rows.
                    if (opis1)
                    {
                        if (czyDrzew)
                        {
                            if (goalFindRow != null && goalFindRow[0] != null)
                                kodOpisu = goalFindRow[goalFindRowMap].IsNull(3) ? "" : goalFindRow[0].ItemArray[3].ToString().Trim();
                        }
                    }

                    // Normalises the code to capitalised form: "SO" becomes "So" and "b" becomes
                    // "B".
                    if (kodOpisu.Length > 0)
                    {
                        if (kodOpisu.Length > 1)
                            kodOpisu = Char.ToString(kodOpisu[0]).ToUpper() + kodOpisu.Substring(1).ToLower();
                        else
                            kodOpisu = Char.ToString(kodOpisu[0]).ToUpper();
                    }

                    // Only ordinary codes with an allowed t2 row get the long GP_L and P_M texts.
                    // Otherwise GP_L is just piece 6 and P_M stays empty.
                    if (czyDrzwi && !opis1)
                    {
                        if (opisFindRow != null && opisFindRow[0] != null)
                        {
                            r_opis_of = opisFindRow[0].IsNull(2) ? "" : opisFindRow[0].ItemArray[2].ToString().Trim();
                            try
                            {
                                // Column 7 is used as a count only when it parses as an int below
                                // 10. A null, non-numeric or larger value gives an empty count,
                                // and the catch turns parse failures into that empty string.
                                if (!opisFindRow[0].IsNull(7) && int.Parse(opisFindRow[0].ItemArray[7].ToString().Trim()) < 10)
                                    r_ilosc_of = opisFindRow[0].ItemArray[7].ToString().Trim();
                                else
                                    r_ilosc_of = "";
                            }
                            catch
                            {
                                r_ilosc_of = "";
                            }

                            t5 = opisFindRow[0].IsNull(5) ? "" : opisFindRow[0].ItemArray[5].ToString().Trim();

                            ida_db = opisFindRow[0].IsNull(8) ? "" : opisFindRow[0].ItemArray[8].ToString().Trim();

                            auga_db = opisFindRow[0].IsNull(2) ? "" : opisFindRow[0].ItemArray[2].ToString().Trim();
                            // pw is reused to hold column 7 as raw text; a null column becomes an
                            // empty string through DBNull's ToString.
                            pw = opisFindRow[0].ItemArray[7].ToString().Trim();
                            // GP_L example: piece 6 "a", count "3", code "So", column 8 "12" and
                            // column 5 "IV" give "a 3So12-IV". For KO and KDO the tail is column 2
                            // instead. That equals r_opis_of, so the text ends in "-KO" or "-KDO".
                            if (r_opis_of == "KO" || r_opis_of == "KDO")
                                l5 = GetStringDataAt(adresFor, 6, "-").Trim() + " " + r_ilosc_of + kodOpisu + ida_db + "-" + auga_db;
                            else
                                l5 = GetStringDataAt(adresFor, 6, "-").Trim() + " " + r_ilosc_of + kodOpisu + ida_db + "-" + t5;

                            // P_M includes the count only under the same below-10 rule, as in
                            // "3So12". Otherwise it is the code plus column 8, as in "So12".
                            try
                            {
                                if (!opisFindRow[0].IsNull(7) && int.Parse(opisFindRow[0].ItemArray[7].ToString().Trim()) < 10)
                                    l7 = pw + kodOpisu + ida_db;
                                else
                                    l7 = kodOpisu + ida_db;
                            }
                            catch
                            {
                                l7 = kodOpisu + ida_db;
                            }
                        }
                    }
                    else
                        l5 = GetStringDataAt(adresFor, 6, "-").Trim();

                    // For codes R, PS, PS-H and Ł, the code is appended after pieces 6 and 7,
                    // capitalised like kodOpisu, so PS-H becomes "Ps-h". t4 can then append its
                    // column 1 directly after it, with no space.
                    if (l == "R" || l == "PS" || l == "PS-H" || l == "Ł")
                    {
                        if (l.Length > 0)
                        {
                            if (l.Length > 1)
                                l = Char.ToString(l[0]).ToUpper() + l.Substring(1).ToLower();
                            else
                                l = Char.ToString(l[0]).ToUpper();
                        }
                        adresDb = GetStringDataAt(adresFor, 6, "-").Trim() + " " + GetStringDataAt(adresFor, 7, "-").Trim() + " " + l;
                        if (t4 != null && t4.Rows.Count > 0)
                        {
                            // t4 is looked up by the ID found in t, quoted in the filter; only the
                            // first match counts.
                            drzewoFindRow = t4.Select(string.Format("arodes_int_num = '{0}'", intIdcell));
                            if (drzewoFindRow != null && drzewoFindRow.Length > 0)
                                if (!drzewoFindRow[0].IsNull(1))
                                    adresDb += drzewoFindRow[0].ItemArray[1].ToString().Trim();
                        }
                    }
                    else
                        adresDb = GetStringDataAt(adresFor, 6, "-").Trim() + " " + GetStringDataAt(adresFor, 7, "-").Trim();

                    // P_L holds piece 6 on its own.
                    c1 = GetStringDataAt(adresFor, 6, "-").Trim();

                    // Third ADRES lookup, this time for column 4. G_M and GP_M both get this
                    // value, defaulting to "0.00" when the row or value is missing.
                    adresFindRow = t.Select(string.Format("ADRES = '{0}'", adresFor));
                    if (adresFindRow != null && adresFindRow.Length > 0 && !adresFindRow[0].IsNull(4))
                        x = double.Parse(adresFindRow[0].ItemArray[4].ToString(), NumberStyles.Number);

                    l4 = l6 = string.Format("{0:F2}", x);

                    // Writes fields 2 to 7 in layout order: G_L, G_M, GP_L, GP_M, P_L and P_M.
                    shpLib.DBFWriteStringAttribute(dbfHandle2, currentRecord, 2, adresDb);
                    shpLib.DBFWriteStringAttribute(dbfHandle2, currentRecord, 3, l4);
                    shpLib.DBFWriteStringAttribute(dbfHandle2, currentRecord, 4, l5);
                    shpLib.DBFWriteStringAttribute(dbfHandle2, currentRecord, 5, l6);
                    shpLib.DBFWriteStringAttribute(dbfHandle2, currentRecord, 6, c1);
                    shpLib.DBFWriteStringAttribute(dbfHandle2, currentRecord, 7, l7);
                    currentRecord++;
                }
                // Same index-based progress as ProcessShapeOdPkt; records dropped by continue skip
                // this update.
                percent = 100 * ii / recordCount;
                if (percent - calcPercent >= 1)
                {
                    calcPercent = percent;
                    progress.ProgressValue = (int)(startPercent + percent * coeff);
                    if (progressChange != null)
                        progressChange(this, progress);
                }
            }
            // Unlike ProcessShapeOdPkt, this writer sends a final 100 report.
            progress.ProgressValue = 100;
            if (progressChange != null)
                progressChange(this, progress);

            shpLib.DBFClose(dbfHandle);
            shpLib.SHPClose(shpHandle);
            shpLib.DBFClose(dbfHandle2);
            opisFindRow = null;
            adresFindRow = null;
            drzewoFindRow = null;
            goalFindRow = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();

            return true;
        }
    }
}
