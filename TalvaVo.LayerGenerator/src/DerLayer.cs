/*
 * Base for the shapefile layer generators. It holds the settings a generator needs: a database
 * connection, the layer and base layer names, the query texts and a text-conversion switch. It
 * also supplies shared helpers. Query results come back as DataTables through the connection, and
 * strings can be re-encoded from database text. Helpers copy or delete the three files of a layer,
 * split delimited address strings, and copy one DBF record field by field between open tables.
 * MakeLayer is the virtual entry point that subclasses override to build a layer from these
 * pieces.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Collections;

using TalvaVo.DBManager;
using TalvaVo.ShpLib;
using TalvaVo.Logging;
using TalvaVo.Events;

namespace TalvaVo.LayerGenerator
{
    public class DerLayer : IDerLayer
    {
        /// <summary>
        /// Callback type that hands an int progress value back to managed code; PolygonLayer passes
        /// it to its native import.
        /// </summary>
        protected delegate void ProgressCallbackDelegate(int val);

        #region Pola prywatne
        /// <summary>
        /// Shared shape and DBF library instance used by the helpers; RewriteDBFRecord makes its
        /// own instead.
        /// </summary>
        protected GISShapeLib shpLib = new GISShapeLib();

        /// <summary>
        /// Must be set before GetRecordsFromQuery is called, as that method uses it without a null
        /// check.
        /// </summary>
        protected IDBMConnection silpConnection;
        protected bool isODBC;
        /// <summary>
        /// When false, IsoLatin2ToWindows1250 returns strings unchanged.
        /// </summary>
        protected bool isDBStringConvForced;

        protected string layerName;
        protected string baseLayerName;
        protected string query;
        protected string progressInfo;
        protected decimal offsetForCodes;
        #endregion

        #region Zdarzenia

        /// <summary>
        /// Virtual so a subclass can override it; an overriding field-like event keeps its own
        /// subscriber list.
        /// </summary>
        public virtual event ProgressChangeEventHandler LayerCreateProgressChange;

        #endregion

        #region Konstruktory i inicjalizery
        public DerLayer() { }

        #endregion

        #region Właściwości
        public IDBMConnection SILPConnection
        {
            set { silpConnection = value; }
            get { return silpConnection; }
        }

        public decimal OffsetForCodes
        {
            set { offsetForCodes = value; }
            get { return offsetForCodes; }
        }

        public bool IsODBC
        {
            set { isODBC = value; }
            get { return isODBC; }
        }

        public bool IsDBStringConvForced
        {
            set { isDBStringConvForced = value; }
            get { return isDBStringConvForced; }
        }

        public string LayerName
        {
            set { layerName = value; }
            get { return layerName; }
        }

        public string BaseLayerName
        {
            set { baseLayerName = value; }
            get { return baseLayerName; }
        }

        public string Query
        {
            set { query = value; }
            get { return query; }
        }


        public string ProgressInfo
        {
            set { progressInfo = value; }
            get { return progressInfo; }
        }
        #endregion

        #region Metody wirtualne
        /// <summary>
        /// Base version builds nothing and reports success.
        /// </summary>
        public virtual bool MakeLayer() { return true; }

        
        #endregion

        #region Metody prywatne

        /// <summary>
        /// The three layer files are located from the directory and base name of file, so any
        /// extension passed in is ignored. File.Delete does not throw for a missing file, so an
        /// absent .SHX is not an error. Any failure stops the remaining deletes and is rethrown as
        /// a bare IOException without the original exception.
        /// </summary>
        protected void DeleteLayer(string file)
        {
            string folderName = Path.GetDirectoryName(file);
            string name = Path.GetFileNameWithoutExtension(file);

            string shp = Path.Combine(folderName, name + ".SHP");
            string shx = Path.Combine(folderName, name + ".SHX");
            string dbf = Path.Combine(folderName, name + ".DBF");

            try
            {
                File.Delete(shp);
                File.Delete(shx);
                File.Delete(dbf);
            }
            catch
            {
                throw new IOException();
            }
        }
        /// <summary>
        /// Copies .SHP, .SHX and .DBF in that order and overwrites existing targets. If one copy
        /// fails, the earlier ones stay done and a bare IOException is thrown.
        /// </summary>
        protected void CopyLayer(string oldFile, string newFile)
        {
            string oldFolderName = Path.GetDirectoryName(oldFile);
            string oldName = Path.GetFileNameWithoutExtension(oldFile);

            string shp = Path.Combine(oldFolderName, oldName + ".SHP");
            string shx = Path.Combine(oldFolderName, oldName + ".SHX");
            string dbf = Path.Combine(oldFolderName, oldName + ".DBF");

            string newFolderName = Path.GetDirectoryName(newFile);
            string newName = Path.GetFileNameWithoutExtension(newFile);

            string shp1 = Path.Combine(newFolderName, newName + ".SHP");
            string shx1 = Path.Combine(newFolderName, newName + ".SHX");
            string dbf1 = Path.Combine(newFolderName, newName + ".DBF");

            try
            {
                File.Copy(shp, shp1, true);
                File.Copy(shx, shx1, true);
                File.Copy(dbf, dbf1, true);
            }
            catch
            {
                throw new IOException();
            }
        }
        /// <summary>
        /// Any failure from the connection is logged and wrapped in LayerGeneratorException, so
        /// callers see only that type.
        /// </summary>
        protected DataTable GetRecordsFromQuery(string Query)
        {
            DataTable dtRecordLoaded = new DataTable();
            try
            {
                silpConnection.Fill(Query, dtRecordLoaded);
            }
            catch (Exception e)
            {
                Logger.Error("Błąd wykonania kwerendy", e);
                throw new LayerGeneratorException("Błąd wykonania kwerendy", e);
            }

            return dtRecordLoaded;
        }

        /// <summary>
        /// Null or empty input gives "", even when conversion is off. Otherwise the text is encoded
        /// to code page 1250 bytes and those bytes are read back as ISO-8859-2, so each character
        /// is reinterpreted rather than translated.
        /// </summary>
        protected string IsoLatin2ToWindows1250(string str)
        {
            if (str == null || str.Length == 0)
                return "";

            if (!isDBStringConvForced)
                return str;

            Encoding encoding = Encoding.GetEncoding(1250);
            Encoding srcEncoding = Encoding.GetEncoding("ISO-8859-2");

            byte[] bytes = encoding.GetBytes(str);
            return srcEncoding.GetString(bytes);
        }


        /// <summary>
        /// Splits at every occurrence of the delimiter and keeps empty pieces, so "-a-b" gives "",
        /// "a" and "b", and "a--b" gives "a", "" and "b".
        /// </summary>
        private static string[] GetDelimitedData(string str, string delim)
        {
            ArrayList holder = new ArrayList();
            int idx = 0;
            // An empty delimiter skips the loop and returns the whole string as the only piece.
            while (delim.Length > 0 && (idx = str.IndexOf(delim, StringComparison.Ordinal)) >= 0)
            {
                holder.Add(str.Substring(0, idx));
                str = str.Substring(idx + delim.Length);
            }

            // The text after the last delimiter is always added, so the result has one more piece
            // than there are delimiters.
            holder.Add(str);
            string[] arr = new string[holder.Count];
            holder.CopyTo(arr);
            holder = null;
            return arr;
        }

        /// <summary>
        /// pos is 1-based, and the piece is trimmed. A pos outside 1..count gives an empty string.
        /// For example, ("12- 03 -a", 2, "-") gives "03".
        /// </summary>
        protected static string GetStringDataAt(string str, int pos, string delim)
        {
            string[] splitString = GetDelimitedData(str, delim);
            if (splitString == null)
                return string.Empty;

            if (pos < 1 || pos > splitString.Length)
                return string.Empty;

            return splitString[pos - 1].Trim();
        }

        /// <summary>
        /// Copies field i of the old record into field i of the new record. The new table must
        /// therefore have the same field order and compatible types. Only double, integer and
        /// string fields are copied; other types are skipped, and those fields stay unwritten in
        /// the new record.
        /// </summary>
        protected void RewriteDBFRecord(DBFHandle oldDBF, DBFHandle newDBF, int oldRecord, int newRecord)
        {
            GISShapeLib shpLib = new GISShapeLib();

            string szAttrName = "";
            int nWidth = 0, nDecimals = 0;
            DBFFieldType eType = DBFFieldType.FTInvalid;
            for (int i = 0; i < shpLib.DBFGetFieldCount(oldDBF); i++)
            {
                eType = shpLib.DBFGetFieldInfo(oldDBF, i, ref szAttrName, ref nWidth, ref nDecimals);

                switch (eType)
                {
                    case DBFFieldType.FTDouble:
                        {
                            shpLib.DBFWriteDoubleAttribute(newDBF, newRecord, i,
                                shpLib.DBFReadDoubleAttribute(oldDBF, oldRecord, i));
                            break;

                        }
                    case DBFFieldType.FTInteger:
                        {
                            shpLib.DBFWriteIntegerAttribute(newDBF, newRecord, i,
                                shpLib.DBFReadIntegerAttribute(oldDBF, oldRecord, i));
                            break;
                        }
                    case DBFFieldType.FTString:
                        {
                            shpLib.DBFWriteStringAttribute(newDBF, newRecord, i,
                                shpLib.DBFReadStringAttribute(oldDBF, oldRecord, i));
                            break;
                        }
                    default:
                        {
                            continue;
                        }

                }
            }
        }
        #endregion

    }
}
