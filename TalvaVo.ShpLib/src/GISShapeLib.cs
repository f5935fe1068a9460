/*
 * Reads and writes shapefile geometry (.shp with its .shx index) and dBASE tables (.dbf) through
 * handle objects that callers open, use and close. For geometry the .shx index is loaded into
 * offset and size lists on open, records are read by seeking into .shp, writes append or overwrite
 * records and widen the file bounds, and both file headers are rewritten from the handle on close.
 * For tables one record is cached in the handle; writes change that buffer, which is written back
 * when another record is loaded or on close, and the field layout may change only while the table
 * has no records. Closing each handle matters: shape headers, the table's record count and the
 * last cached record reach the files only then.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace TalvaVo.ShpLib
{
    /// <summary>
    /// Odczyt i zapis plików shape (.shp/.shx) i tabel dBASE III (.dbf), wzorowany na shapelib.
    /// Teksty w DBF są w stronie kodowej Windows-1250.
    /// </summary>
    public class GISShapeLib
    {
        /// <summary>
        /// Długość porównania wartości pola (0 = cała wartość, N = pierwsze N znaków).
        /// </summary>
        public static class MakeFieldType
        {
            public const int Integer = 0;
            // Prefiks adresu leśnego aż do numeru oddziału.
            public const int String = 17;
        }

        /// <summary>
        /// All text field reads and writes go through this encoding, so field widths are byte
        /// counts in this code page.
        /// </summary>
        private static readonly Encoding dbfEncoding = Encoding.GetEncoding(1250);
        /// <summary>
        /// Matches the leading number of a value as C atof would: optional spaces and sign, digits
        /// with an optional decimal point or a point followed by digits, and an optional exponent;
        /// '12.5e2x' yields 1250.
        /// </summary>
        private static readonly Regex atofRegex = new Regex(@"^\s*[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?");

        // Ścieżka pliku o danym rozszerzeniu: małymi literami, a jeśli takiego nie ma - wielkimi.
        private static string FilePath(string path, string ext)
        {
            // Example: for 'plots.shp' and '.dbf', 'plots.dbf' is returned unless only 'plots.DBF'
            // exists; when neither exists the lower-case name is returned and the open fails on
            // it.
            string name = Path.ChangeExtension(path, ext);
            string upper = Path.ChangeExtension(path, ext.ToUpperInvariant());
            return !File.Exists(name) && File.Exists(upper) ? upper : name;
        }

        #region SHP

        public SHPHandle SHPOpen(string path, FileMode mode, FileAccess access)
        {
            SHPHandle h = new SHPHandle();
            try
            {
                // Only IOException is caught; if the .shx open fails, the already opened .shp
                // stream is closed before returning null.
                h.fpSHP = new FileStream(FilePath(path, ".shp"), mode, access, FileShare.ReadWrite);
                h.fpSHX = new FileStream(FilePath(path, ".shx"), mode, access, FileShare.ReadWrite);
            }
            catch (IOException)
            {
                if (h.fpSHP != null)
                    h.fpSHP.Close();
                return null;
            }
            byte[] head = new byte[100];
            // The index header must be 100 bytes long and begin with 9994 read big-endian;
            // otherwise both streams are closed and null is returned.
            if (h.fpSHX.Read(head, 0, 100) != 100 || BigInt(head, 0) != 9994)
            {
                SHPClose(h);
                return null;
            }
            // nFileSize is kept in bytes and becomes the offset of the next appended record.
            h.nFileSize = (int)h.fpSHP.Length;
            h.nShapeType = BitConverter.ToInt32(head, 32);
            // adBounds trzymają kolejno x, y, z, m; w nagłówku są: xmin ymin xmax ymax zmin zmax mmin mmax.
            double[] b = new double[8];
            for (int i = 0; i < 8; i++)
                b[i] = BitConverter.ToDouble(head, 36 + i * 8);
            h.adBoundsMin = new double[] { b[0], b[1], b[4], b[6] };
            h.adBoundsMax = new double[] { b[2], b[3], b[5], b[7] };

            // The .shx length field counts 16-bit words and each index entry takes 8 bytes after
            // the 100-byte header, e.g. a length of 62 words gives (124 - 100) / 8 = 3 records.
            int records = (BigInt(head, 24) * 2 - 100) / 8;
            byte[] index = new byte[records * 8];
            h.fpSHX.Read(index, 0, index.Length);
            for (int i = 0; i < records; i++)
            {
                // Offsets and content sizes are stored in words, so both are doubled to bytes; the
                // size excludes the 8-byte record header.
                h.panRecOffset.Add(BigInt(index, i * 8) * 2);
                h.panRecSize.Add(BigInt(index, i * 8 + 4) * 2);
            }
            return h;
        }

        public SHPHandle SHPCreate(string path, int shapeType)
        {
            SHPHandle h = new SHPHandle();
            try
            {
                h.fpSHP = new FileStream(Path.ChangeExtension(path, ".shp"), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                h.fpSHX = new FileStream(Path.ChangeExtension(path, ".shx"), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
            catch (IOException)
            {
                if (h.fpSHP != null)
                    h.fpSHP.Close();
                return null;
            }
            h.nShapeType = shapeType;
            h.nFileSize = 100;
            SHPWriteHeader(h);
            return h;
        }

        public void SHPClose(SHPHandle h)
        {
            // Headers are rewritten only when bUpdated is set, which SHPWriteObject does, so
            // closing a handle that was only read leaves the files unchanged.
            if (h.bUpdated)
                SHPWriteHeader(h);
            h.fpSHP.Close();
            h.fpSHX.Close();
        }

        public void SHPGetInfo(SHPHandle h, ref int entities, ref int shapeType, ref double[] minBound, ref double[] maxBound)
        {
            entities = h.nRecords;
            shapeType = h.nShapeType;
            // Null arrays are allocated; otherwise the given arrays must hold at least four
            // values, filled as x, y, z, m.
            if (minBound == null)
                minBound = new double[4];
            if (maxBound == null)
                maxBound = new double[4];
            Array.Copy(h.adBoundsMin, minBound, 4);
            Array.Copy(h.adBoundsMax, maxBound, 4);
        }

        public SHPObject SHPReadObject(SHPHandle h, int shape)
        {
            // Out-of-range numbers return null; the seek skips the 8-byte record header to the
            // content, whose first four bytes are the shape type.
            if (shape < 0 || shape >= h.nRecords)
                return null;
            byte[] rec = new byte[h.panRecSize[shape]];
            h.fpSHP.Seek(h.panRecOffset[shape] + 8, SeekOrigin.Begin);
            h.fpSHP.Read(rec, 0, rec.Length);

            SHPObject obj = new SHPObject();
            obj.nShapeId = shape;
            obj.nSHPType = rec.Length >= 4 ? BitConverter.ToInt32(rec, 0) : 0;
            int type = obj.nSHPType;
            bool hasZ = type == 11 || type == 13 || type == 15 || type == 18 || type == 31;
            bool hasM = hasZ || type == 21 || type == 23 || type == 25 || type == 28;
            // A type 0 record yields an object with no vertices and no parts.
            if (type == 0)
                return obj;
            int pos;
            // Types 1, 11 and 21 carry one point: x at byte 4, y at byte 12, then Z and M only for
            // the types flagged above; extents are computed from that single vertex.
            if (type == 1 || type == 11 || type == 21)
            {
                SetVertices(obj, 1);
                obj.padfX[0] = BitConverter.ToDouble(rec, 4);
                obj.padfY[0] = BitConverter.ToDouble(rec, 12);
                pos = 20;
                if (hasZ)
                {
                    obj.padfZ[0] = BitConverter.ToDouble(rec, pos);
                    pos += 8;
                }
                if (hasM && rec.Length >= pos + 8)
                    obj.padfM[0] = BitConverter.ToDouble(rec, pos);
                SHPComputeExtents(ref obj);
                return obj;
            }
            obj.dfXMin = BitConverter.ToDouble(rec, 4);
            obj.dfYMin = BitConverter.ToDouble(rec, 12);
            obj.dfXMax = BitConverter.ToDouble(rec, 20);
            obj.dfYMax = BitConverter.ToDouble(rec, 28);
            // Multi-point types have no part count, so the vertex count sits at byte 36 and the
            // points start at 40; other types read parts at 36, vertices at 40 and part starts
            // from 44.
            bool multiPoint = type == 8 || type == 18 || type == 28;
            int parts = multiPoint ? 0 : BitConverter.ToInt32(rec, 36);
            int n = BitConverter.ToInt32(rec, multiPoint ? 36 : 40);
            pos = multiPoint ? 40 : 44;
            obj.nParts = parts;
            obj.panPartStart = new int[parts];
            obj.panPartType = new int[parts];
            for (int i = 0; i < parts; i++)
            {
                obj.panPartStart[i] = BitConverter.ToInt32(rec, pos + i * 4);
                // Part types default to 5 and are read from the file only for type 31, which
                // stores them after the part starts.
                obj.panPartType[i] = 5;
            }
            pos += parts * 4;
            if (type == 31)
            {
                for (int i = 0; i < parts; i++)
                    obj.panPartType[i] = BitConverter.ToInt32(rec, pos + i * 4);
                pos += parts * 4;
            }
            // Each vertex takes 16 bytes, x then y; e.g. with 2 parts and 5 vertices the points
            // start at 44 + 8 = 52 and end at 52 + 80 = 132.
            SetVertices(obj, n);
            for (int i = 0; i < n; i++)
            {
                obj.padfX[i] = BitConverter.ToDouble(rec, pos + i * 16);
                obj.padfY[i] = BitConverter.ToDouble(rec, pos + i * 16 + 8);
            }
            pos += n * 16;
            if (hasZ)
            {
                obj.dfZMin = BitConverter.ToDouble(rec, pos);
                obj.dfZMax = BitConverter.ToDouble(rec, pos + 8);
                for (int i = 0; i < n; i++)
                    obj.padfZ[i] = BitConverter.ToDouble(rec, pos + 16 + i * 8);
                pos += 16 + n * 8;
            }
            // Wartości M są opcjonalne: czytane tylko, gdy rekord je zawiera.
            if (hasM && rec.Length >= pos + 16 + n * 8)
            {
                obj.dfMMin = BitConverter.ToDouble(rec, pos);
                obj.dfMMax = BitConverter.ToDouble(rec, pos + 8);
                for (int i = 0; i < n; i++)
                    obj.padfM[i] = BitConverter.ToDouble(rec, pos + 16 + i * 8);
            }
            return obj;
        }

        /// <summary>
        /// Zapisuje kształt; shapeId = -1 dopisuje go na końcu. Zwraca numer zapisanego rekordu.
        /// </summary>
        public int SHPWriteObject(SHPHandle h, int shapeId, SHPObject obj)
        {
            int type = obj.nSHPType;
            bool hasZ = type == 11 || type == 13 || type == 15 || type == 18 || type == 31;
            bool hasM = hasZ || type == 21 || type == 23 || type == 25 || type == 28;
            bool point = type == 1 || type == 11 || type == 21;
            bool multiPoint = type == 8 || type == 18 || type == 28;
            // Points and multi-points write no part list; other types take the part count from
            // obj.nParts.
            int n = obj.nVertices, parts = point || multiPoint ? 0 : obj.nParts;

            // The content is built in memory first so its exact length is known before choosing
            // where it goes in the file; BinaryWriter writes little-endian values.
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(type);
            // A point record with neither Z nor M is 4 + 8 + 8 = 20 bytes, written with a header
            // length of 10 words.
            if (point)
            {
                w.Write(obj.padfX[0]);
                w.Write(obj.padfY[0]);
                if (hasZ)
                    w.Write(obj.padfZ != null ? obj.padfZ[0] : 0.0);
                if (hasM)
                    w.Write(obj.padfM != null ? obj.padfM[0] : 0.0);
            }
            else if (type != 0)
            {
                w.Write(obj.dfXMin);
                w.Write(obj.dfYMin);
                w.Write(obj.dfXMax);
                w.Write(obj.dfYMax);
                if (!multiPoint)
                    w.Write(parts);
                w.Write(n);
                for (int i = 0; i < parts; i++)
                    w.Write(obj.panPartStart[i]);
                for (int i = 0; type == 31 && i < parts; i++)
                    w.Write(obj.panPartType[i]);
                for (int i = 0; i < n; i++)
                {
                    w.Write(obj.padfX[i]);
                    w.Write(obj.padfY[i]);
                }
                if (hasZ)
                {
                    w.Write(obj.dfZMin);
                    w.Write(obj.dfZMax);
                    for (int i = 0; i < n; i++)
                        w.Write(obj.padfZ != null ? obj.padfZ[i] : 0.0);
                }
                if (hasM)
                {
                    w.Write(obj.dfMMin);
                    w.Write(obj.dfMMax);
                    for (int i = 0; i < n; i++)
                        w.Write(obj.padfM != null ? obj.padfM[i] : 0.0);
                }
            }
            w.Flush();
            byte[] content = ms.ToArray();

            // Nowy rekord, a także dłuższy od zastępowanego, trafia na koniec pliku.
            if (shapeId == -1)
            {
                // Appending uses the current record count as the new zero-based id and the current
                // file size as its offset; the file grows by the content plus its 8-byte header.
                shapeId = h.nRecords;
                h.panRecOffset.Add(h.nFileSize);
                h.panRecSize.Add(content.Length);
                h.nFileSize += content.Length + 8;
            }
            else
            {
                // A replacement that fits is written over the old record in place; a longer one
                // moves to the end of the file and the old bytes stay unused.
                if (content.Length > h.panRecSize[shapeId])
                {
                    h.panRecOffset[shapeId] = h.nFileSize;
                    h.nFileSize += content.Length + 8;
                }
                h.panRecSize[shapeId] = content.Length;
            }
            byte[] head = new byte[8];
            // The record header holds the one-based record number and the content length in words,
            // both big-endian.
            PutBigInt(head, 0, shapeId + 1);
            PutBigInt(head, 4, content.Length / 2);
            h.fpSHP.Seek(h.panRecOffset[shapeId], SeekOrigin.Begin);
            h.fpSHP.Write(head, 0, 8);
            h.fpSHP.Write(content, 0, content.Length);

            // Zasięg pliku: pierwszy zapisany kształt go ustala, kolejne poszerzają.
            bool first = h.nRecords == 1;
            h.bUpdated = true;
            // Bounds only widen: when the handle holds one record its first vertex resets them,
            // and every other vertex can only lower the minimums or raise the maximums. Z and M
            // enter as 0.0 for types without them, and type 0 records leave the bounds unchanged.
            for (int i = 0; type != 0 && i < n; i++)
            {
                double[] v = { obj.padfX[i], obj.padfY[i], hasZ && obj.padfZ != null ? obj.padfZ[i] : 0.0, hasM && obj.padfM != null ? obj.padfM[i] : 0.0 };
                for (int k = 0; k < 4; k++)
                {
                    if ((first && i == 0) || v[k] < h.adBoundsMin[k])
                        h.adBoundsMin[k] = v[k];
                    if ((first && i == 0) || v[k] > h.adBoundsMax[k])
                        h.adBoundsMax[k] = v[k];
                }
            }
            return shapeId;
        }

        public void SHPComputeExtents(ref SHPObject obj)
        {
            int n = obj.nVertices;
            // Extents start from the first vertex, so an object with no vertices gets an all-zero
            // box.
            obj.dfXMin = obj.dfXMax = n > 0 ? obj.padfX[0] : 0.0;
            obj.dfYMin = obj.dfYMax = n > 0 ? obj.padfY[0] : 0.0;
            obj.dfZMin = obj.dfZMax = n > 0 && obj.padfZ != null ? obj.padfZ[0] : 0.0;
            obj.dfMMin = obj.dfMMax = n > 0 && obj.padfM != null ? obj.padfM[0] : 0.0;
            for (int i = 0; i < n; i++)
            {
                obj.dfXMin = Math.Min(obj.dfXMin, obj.padfX[i]);
                obj.dfYMin = Math.Min(obj.dfYMin, obj.padfY[i]);
                obj.dfXMax = Math.Max(obj.dfXMax, obj.padfX[i]);
                obj.dfYMax = Math.Max(obj.dfYMax, obj.padfY[i]);
                // SetVertices always allocates Z and M arrays, so for objects whose arrays come
                // from it these branches always run and zero values count toward the Z and M
                // ranges.
                if (obj.padfZ != null)
                {
                    obj.dfZMin = Math.Min(obj.dfZMin, obj.padfZ[i]);
                    obj.dfZMax = Math.Max(obj.dfZMax, obj.padfZ[i]);
                }
                if (obj.padfM != null)
                {
                    obj.dfMMin = Math.Min(obj.dfMMin, obj.padfM[i]);
                    obj.dfMMax = Math.Max(obj.dfMMax, obj.padfM[i]);
                }
            }
        }

        /// <summary>
        /// Tworzy kształt z kopii podanych tablic; bez podziału na części (linia, wielokąt) jest jedna
        /// część, a typ części domyślnie to pierścień (5). Z i M puste dają zera.
        /// </summary>
        public SHPObject SHPCreateObject(int shapeType, int shapeId, int parts, int[] partStart, int[] partType, int vertices, double[] x, double[] y, double[] z, double[] m)
        {
            SHPObject obj = new SHPObject();
            obj.nSHPType = shapeType;
            obj.nShapeId = shapeId;
            // Only types 3, 5, 13, 15, 23, 25 and 31 get a part list. The first part start is
            // forced to 0 whatever partStart says, so vertex 0 always belongs to part 0.
            if (shapeType == 3 || shapeType == 5 || shapeType == 13 || shapeType == 15 || shapeType == 23 || shapeType == 25 || shapeType == 31)
            {
                obj.nParts = Math.Max(1, parts);
                obj.panPartStart = new int[obj.nParts];
                obj.panPartType = new int[obj.nParts];
                for (int i = 0; i < obj.nParts; i++)
                {
                    obj.panPartStart[i] = partStart != null && i < parts ? partStart[i] : 0;
                    obj.panPartType[i] = partType != null && i < parts ? partType[i] : 5;
                }
                obj.panPartStart[0] = 0;
            }
            SetVertices(obj, vertices);
            Array.Copy(x, obj.padfX, vertices);
            Array.Copy(y, obj.padfY, vertices);
            if (z != null)
                Array.Copy(z, obj.padfZ, vertices);
            if (m != null)
                Array.Copy(m, obj.padfM, vertices);
            SHPComputeExtents(ref obj);
            return obj;
        }

        public SHPObject SHPCreateSimpleObject(int shapeType, int vertices, double[] x, double[] y, double[] z)
        {
            // No parts are given, so for part-based types SHPCreateObject makes a single part
            // starting at vertex 0.
            return SHPCreateObject(shapeType, -1, 0, null, null, vertices, x, y, z, null);
        }

        public void SHPDestroyObject(SHPObject obj)
        {
        }

        private static void SetVertices(SHPObject obj, int n)
        {
            obj.nVertices = n;
            obj.padfX = new double[n];
            obj.padfY = new double[n];
            obj.padfZ = new double[n];
            obj.padfM = new double[n];
        }

        private static void SHPWriteHeader(SHPHandle h)
        {
            byte[] head = new byte[100];
            // The same 100-byte header goes to both files with only the length field changed: the
            // .shp length is the file size in words, and the .shx length is 50 words of header
            // plus 4 words per record, e.g. 3 records give 62.
            PutBigInt(head, 0, 9994);
            BitConverter.GetBytes(1000).CopyTo(head, 28);
            BitConverter.GetBytes(h.nShapeType).CopyTo(head, 32);
            // Bounds are laid out as xmin, ymin, xmax, ymax, zmin, zmax, mmin, mmax, the order
            // SHPOpen reads back.
            double[] b = { h.adBoundsMin[0], h.adBoundsMin[1], h.adBoundsMax[0], h.adBoundsMax[1], h.adBoundsMin[2], h.adBoundsMax[2], h.adBoundsMin[3], h.adBoundsMax[3] };
            for (int i = 0; i < 8; i++)
                BitConverter.GetBytes(b[i]).CopyTo(head, 36 + i * 8);

            PutBigInt(head, 24, h.nFileSize / 2);
            h.fpSHP.Seek(0, SeekOrigin.Begin);
            h.fpSHP.Write(head, 0, 100);

            PutBigInt(head, 24, 50 + h.nRecords * 4);
            byte[] index = new byte[h.nRecords * 8];
            for (int i = 0; i < h.nRecords; i++)
            {
                // The whole index is rewritten from the handle lists, with offsets and sizes
                // halved to words.
                PutBigInt(index, i * 8, h.panRecOffset[i] / 2);
                PutBigInt(index, i * 8 + 4, h.panRecSize[i] / 2);
            }
            h.fpSHX.Seek(0, SeekOrigin.Begin);
            h.fpSHX.Write(head, 0, 100);
            h.fpSHX.Write(index, 0, index.Length);
            h.fpSHP.Flush();
            h.fpSHX.Flush();
        }

        private static int BigInt(byte[] b, int pos)
        {
            // Big-endian: the first byte is the most significant, so bytes 00 00 01 00 give 256.
            return (b[pos] << 24) | (b[pos + 1] << 16) | (b[pos + 2] << 8) | b[pos + 3];
        }

        private static void PutBigInt(byte[] b, int pos, int value)
        {
            b[pos] = (byte)(value >> 24);
            b[pos + 1] = (byte)(value >> 16);
            b[pos + 2] = (byte)(value >> 8);
            b[pos + 3] = (byte)value;
        }

        #endregion

        #region DBF

        public DBFHandle DBFOpen(string path, FileMode mode, FileAccess access, FileShare share)
        {
            DBFHandle h = new DBFHandle();
            try
            {
                // Only IOException is caught; a header shorter than 32 bytes also closes the
                // stream and returns null.
                h.fp = new FileStream(FilePath(path, ".dbf"), mode, access, share);
            }
            catch (IOException)
            {
                return null;
            }
            byte[] head = new byte[32];
            if (h.fp.Read(head, 0, 32) != 32)
            {
                h.fp.Close();
                return null;
            }
            // The record count, header length and record length come from fixed offsets 4, 8 and
            // 10; the rest of the header up to nHeaderLength holds the 32-byte field descriptors.
            h.nRecords = BitConverter.ToInt32(head, 4);
            h.nHeaderLength = BitConverter.ToUInt16(head, 8);
            h.nRecordLength = BitConverter.ToUInt16(head, 10);
            h.pszHeader = new byte[Math.Max(0, h.nHeaderLength - 32)];
            h.fp.Read(h.pszHeader, 0, h.pszHeader.Length);

            // Pola kończą się bajtem 0x0D (albo końcem nagłówka).
            int fields = 0;
            while (fields * 32 + 32 <= h.pszHeader.Length && h.pszHeader[fields * 32] != 0x0D)
                fields++;
            h.nFields = fields;
            h.panFieldOffset = new int[fields];
            h.panFieldSize = new int[fields];
            h.panFieldDecimals = new int[fields];
            h.pachFieldType = new byte[fields];
            // Field offsets start at 1 because byte 0 of each record is the deletion flag; e.g.
            // widths 18, 50 and 18 give offsets 1, 19 and 69 and a record length of 87.
            for (int i = 0, offset = 1; i < fields; i++)
            {
                byte type = h.pszHeader[i * 32 + 11];
                // Decimal counts are kept only for N and F fields; other types get 0.
                int size = h.pszHeader[i * 32 + 16], decimals = type == 'N' || type == 'F' ? h.pszHeader[i * 32 + 17] : 0;
                h.pachFieldType[i] = type;
                h.panFieldSize[i] = size;
                h.panFieldDecimals[i] = decimals;
                h.panFieldOffset[i] = offset;
                offset += size;
            }
            h.nCurrentRecord = -1;
            h.pszCurrentRecord = new byte[h.nRecordLength];
            return h;
        }

        public DBFHandle DBFCreate(string path)
        {
            DBFHandle h = new DBFHandle();
            try
            {
                h.fp = new FileStream(Path.ChangeExtension(path, ".dbf"), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
            catch (IOException)
            {
                return null;
            }
            // An empty table: a record length of 1 for the deletion flag and a header of 32 bytes
            // plus the 0x0D terminator. bNoHeader delays the header until a record is written or
            // the table is closed, so fields can still be added.
            h.nRecordLength = 1;
            h.nHeaderLength = 33;
            h.pszHeader = new byte[0];
            h.panFieldOffset = new int[0];
            h.panFieldSize = new int[0];
            h.panFieldDecimals = new int[0];
            h.pachFieldType = new byte[0];
            h.nCurrentRecord = -1;
            h.pszCurrentRecord = new byte[1];
            h.bNoHeader = true;
            return h;
        }

        /// <summary>
        /// Tworzy pustą tabelę o polach tabeli source.
        /// </summary>
        public DBFHandle DBFCloneEmpty(DBFHandle source, string path)
        {
            DBFHandle h = DBFCreate(path);
            if (h == null)
                return null;
            h.nFields = source.nFields;
            h.nRecordLength = source.nRecordLength;
            // The header length is recomputed from the field count and only the field descriptors
            // are taken from source; the header is written at once.
            h.nHeaderLength = 32 + source.nFields * 32 + 1;
            h.pszHeader = new byte[source.nFields * 32];
            Array.Copy(source.pszHeader, h.pszHeader, h.pszHeader.Length);
            h.panFieldOffset = (int[])source.panFieldOffset.Clone();
            h.panFieldSize = (int[])source.panFieldSize.Clone();
            h.panFieldDecimals = (int[])source.panFieldDecimals.Clone();
            h.pachFieldType = (byte[])source.pachFieldType.Clone();
            h.pszCurrentRecord = new byte[h.nRecordLength];
            DBFWriteHeader(h);
            return h;
        }

        public void DBFClose(DBFHandle h)
        {
            if (h.bNoHeader)
                DBFWriteHeader(h);
            DBFFlushRecord(h);
            if (h.bUpdated)
            {
                // Liczba rekordów w nagłówku i znak końca pliku.
                h.fp.Seek(4, SeekOrigin.Begin);
                h.fp.Write(BitConverter.GetBytes(h.nRecords), 0, 4);
                // The end marker goes at header length plus records times record length, e.g. 129
                // + 2 × 87 = 303.
                h.fp.Seek(h.nHeaderLength + (long)h.nRecords * h.nRecordLength, SeekOrigin.Begin);
                h.fp.WriteByte(0x1A);
            }
            h.fp.Close();
        }

        /// <summary>
        /// Dodaje pole do tabeli bez rekordów; zwraca numer pola albo -1.
        /// </summary>
        public int DBFAddField(DBFHandle h, string name, DBFFieldType type, int width, int decimals)
        {
            // Fields can be added only while the table has no records, since existing records
            // would not match the new layout; a width below 1 is rejected and widths above 255 are
            // capped, as the descriptor stores width in one byte.
            if (h.nRecords > 0 || width < 1)
                return -1;
            width = Math.Min(width, 255);
            if (type == DBFFieldType.FTString)
                decimals = 0;
            int i = h.nFields;
            h.nFields++;
            h.panFieldOffset = Grow(h.panFieldOffset, h.nRecordLength);
            h.panFieldSize = Grow(h.panFieldSize, width);
            h.panFieldDecimals = Grow(h.panFieldDecimals, decimals);
            // Integer and double fields are both stored as N; DBFGetFieldInfo tells them apart by
            // decimals, so an FTDouble field added with 0 decimals reads back as FTInteger.
            byte code = (byte)(type == DBFFieldType.FTString ? 'C' : 'N');
            byte[] types = h.pachFieldType;
            Array.Resize(ref types, h.nFields);
            types[i] = code;
            h.pachFieldType = types;
            h.nRecordLength += width;
            // Each field adds 32 descriptor bytes; three fields give 32 + 96 + 1 = 129.
            h.nHeaderLength = 32 + h.nFields * 32 + 1;

            byte[] header = h.pszHeader;
            Array.Resize(ref header, h.nFields * 32);
            byte[] fieldName = Encoding.ASCII.GetBytes(name);
            // Names are written as ASCII and cut to 10 bytes; the rest of the descriptor stays
            // zero.
            Array.Copy(fieldName, 0, header, i * 32, Math.Min(10, fieldName.Length));
            header[i * 32 + 11] = code;
            header[i * 32 + 16] = (byte)width;
            header[i * 32 + 17] = (byte)decimals;
            h.pszHeader = header;
            // The record buffer is reallocated for the new length and bNoHeader is set so the next
            // write or close rewrites the header.
            h.pszCurrentRecord = new byte[h.nRecordLength];
            h.bNoHeader = true;
            return i;
        }

        private static int[] Grow(int[] array, int value)
        {
            Array.Resize(ref array, array.Length + 1);
            array[array.Length - 1] = value;
            return array;
        }

        public int DBFGetFieldCount(DBFHandle h)
        {
            return h.nFields;
        }

        public int DBFGetRecordCount(DBFHandle h)
        {
            return h.nRecords;
        }

        public DBFFieldType DBFGetFieldInfo(DBFHandle h, int field, ref string name, ref int width, ref int decimals)
        {
            if (field < 0 || field >= h.nFields)
                return DBFFieldType.FTInvalid;
            // The 11-byte name is cut at the first zero byte and trailing spaces are removed.
            name = Encoding.ASCII.GetString(h.pszHeader, field * 32, 11).Split('\0')[0].TrimEnd(' ');
            width = h.panFieldSize[field];
            decimals = h.panFieldDecimals[field];
            byte type = h.pachFieldType[field];
            // N and F fields with decimals report FTDouble, without them FTInteger; every other
            // type code reports FTString.
            if (type == 'N' || type == 'F')
                return decimals > 0 ? DBFFieldType.FTDouble : DBFFieldType.FTInteger;
            return DBFFieldType.FTString;
        }

        public int DBFReadIntegerAttribute(DBFHandle h, int record, int field)
        {
            // The cast truncates toward zero: '7.9' gives 7 and '-7.9' gives -7; an empty or
            // non-numeric value gives 0.
            return (int)DBFReadDoubleAttribute(h, record, field);
        }

        /// <summary>
        /// Liczba z początku wartości pola (jak atof), 0 gdy jej brak.
        /// </summary>
        public double DBFReadDoubleAttribute(DBFHandle h, int record, int field)
        {
            string value = DBFReadStringAttribute(h, record, field);
            // A null result from DBFReadStringAttribute becomes an empty string, so bad record or
            // field numbers also yield 0.
            Match match = atofRegex.Match(value ?? "");
            return match.Success ? double.Parse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : 0.0;
        }

        /// <summary>
        /// Wartość pola bez spacji z obu stron; null dla złego numeru rekordu lub pola.
        /// </summary>
        public string DBFReadStringAttribute(DBFHandle h, int record, int field)
        {
            // Loading the record may first write back a modified cached record; the field's bytes
            // are decoded, cut at the first zero byte and trimmed of spaces only.
            if (field < 0 || field >= h.nFields || !DBFLoadRecord(h, record))
                return null;
            string value = dbfEncoding.GetString(h.pszCurrentRecord, h.panFieldOffset[field], h.panFieldSize[field]);
            return value.Split('\0')[0].Trim(' ');
        }

        /// <summary>
        /// Pole liczbowe jest puste, gdy zaczyna się od '*' albo ma same spacje; inne - gdy ma same spacje.
        /// </summary>
        public bool DBFIsAttributeNULL(DBFHandle h, int record, int field)
        {
            string value = DBFReadStringAttribute(h, record, field);
            if (value == null)
                return true;
            byte type = h.pachFieldType[field];
            // The value is already trimmed, so a numeric field with spaces before the asterisks
            // still counts as empty.
            if ((type == 'N' || type == 'F') && value.StartsWith("*"))
                return true;
            return value.Length == 0;
        }

        public bool DBFWriteIntegerAttribute(DBFHandle h, int record, int field, int value)
        {
            return DBFWriteDoubleAttribute(h, record, field, value);
        }

        /// <summary>
        /// Liczba wyrównana do prawej, z kropką dziesiętną; za długa jest obcinana (wynik false).
        /// </summary>
        public bool DBFWriteDoubleAttribute(DBFHandle h, int record, int field, double value)
        {
            if (field < 0 || field >= h.nFields)
                return false;
            // Formatted with the field's decimal count in the invariant culture, e.g. 3.14159 in a
            // field of width 8 with 2 decimals becomes '    3.14'.
            string text = value.ToString("F" + h.panFieldDecimals[field], CultureInfo.InvariantCulture);
            return DBFWriteField(h, record, field, text.PadLeft(h.panFieldSize[field]));
        }

        public bool DBFWriteStringAttribute(DBFHandle h, int record, int field, string value)
        {
            if (value == null)
                return DBFWriteNULLAttribute(h, record, field);
            if (field < 0 || field >= h.nFields)
                return false;
            byte type = h.pachFieldType[field];
            // Numeric fields get the trimmed value right-aligned; text fields are left as given
            // and padded on the right by DBFWriteField.
            return DBFWriteField(h, record, field, type == 'N' || type == 'F' ? value.Trim().PadLeft(h.panFieldSize[field]) : value);
        }

        /// <summary>
        /// Pusta wartość: gwiazdki w polu liczbowym, spacje w znakowym.
        /// </summary>
        public bool DBFWriteNULLAttribute(DBFHandle h, int record, int field)
        {
            if (field < 0 || field >= h.nFields)
                return false;
            byte type = h.pachFieldType[field];
            char fill = type == 'N' || type == 'F' ? '*' : ' ';
            return DBFWriteField(h, record, field, new string(fill, h.panFieldSize[field]));
        }

        /// <summary>
        /// Kopia całego rekordu (z bajtem znacznika usunięcia); null dla złego numeru.
        /// </summary>
        public byte[] DBFReadTuple(DBFHandle h, int record)
        {
            if (!DBFLoadRecord(h, record))
                return null;
            return (byte[])h.pszCurrentRecord.Clone();
        }

        public bool DBFWriteTuple(DBFHandle h, int record, byte[] tuple)
        {
            if (!DBFPrepareWrite(h, record))
                return false;
            // The tuple must hold at least nRecordLength bytes, including the deletion flag at
            // byte 0.
            Array.Copy(tuple, h.pszCurrentRecord, h.nRecordLength);
            h.bCurrentRecordModified = true;
            h.bUpdated = true;
            return true;
        }

        // Zapis tekstu do pola: dopełniony spacjami albo obcięty do szerokości pola.
        private bool DBFWriteField(DBFHandle h, int record, int field, string text)
        {
            if (!DBFPrepareWrite(h, record))
                return false;
            int size = h.panFieldSize[field];
            byte[] bytes = dbfEncoding.GetBytes(text);
            // Bytes beyond the field width are dropped and a short value is padded with spaces,
            // e.g. 'ABC' in a 5-byte field becomes 'ABC  '. The write goes to the cached buffer,
            // not yet to the file.
            for (int i = 0; i < size; i++)
                h.pszCurrentRecord[h.panFieldOffset[field] + i] = i < bytes.Length ? bytes[i] : (byte)' ';
            h.bCurrentRecordModified = true;
            h.bUpdated = true;
            return bytes.Length <= size;
        }

        // Ładuje rekord do zapisu; rekord o numerze nRecords jest dopisywany jako pusty.
        private bool DBFPrepareWrite(DBFHandle h, int record)
        {
            // Record numbers up to nRecords are accepted: a number below it loads that record for
            // update, and nRecords itself appends a new record filled with spaces.
            if (record < 0 || record > h.nRecords)
                return false;
            // A pending header is written first, so the field layout in the file is in place
            // before any record data follows it.
            if (h.bNoHeader)
                DBFWriteHeader(h);
            if (record < h.nRecords)
                return DBFLoadRecord(h, record);
            DBFFlushRecord(h);
            h.nRecords++;
            for (int i = 0; i < h.nRecordLength; i++)
                h.pszCurrentRecord[i] = (byte)' ';
            h.nCurrentRecord = record;
            return true;
        }

        private bool DBFLoadRecord(DBFHandle h, int record)
        {
            if (record < 0 || record >= h.nRecords)
                return false;
            // Only one record is cached; switching records writes back a modified one first, and
            // asking for the cached record again reads nothing from the file.
            if (h.nCurrentRecord != record)
            {
                DBFFlushRecord(h);
                h.fp.Seek(h.nHeaderLength + (long)record * h.nRecordLength, SeekOrigin.Begin);
                h.fp.Read(h.pszCurrentRecord, 0, h.nRecordLength);
                h.nCurrentRecord = record;
            }
            return true;
        }

        private void DBFFlushRecord(DBFHandle h)
        {
            if (!h.bCurrentRecordModified || h.nCurrentRecord < 0)
                return;
            h.bCurrentRecordModified = false;
            // Record n starts at nHeaderLength + n × nRecordLength; the long cast keeps the
            // product from overflowing int for large files.
            h.fp.Seek(h.nHeaderLength + (long)h.nCurrentRecord * h.nRecordLength, SeekOrigin.Begin);
            h.fp.Write(h.pszCurrentRecord, 0, h.nRecordLength);
        }

        // Nagłówek dBASE III: wersja, data, liczba rekordów, długości, strona kodowa (0xC8 = Windows-1250), opisy pól.
        private void DBFWriteHeader(DBFHandle h)
        {
            h.bNoHeader = false;
            byte[] head = new byte[32];
            head[0] = 0x03;
            head[1] = 95;
            head[2] = 7;
            head[3] = 26;
            BitConverter.GetBytes(h.nRecords).CopyTo(head, 4);
            BitConverter.GetBytes((ushort)h.nHeaderLength).CopyTo(head, 8);
            BitConverter.GetBytes((ushort)h.nRecordLength).CopyTo(head, 10);
            head[29] = 0xC8;
            h.fp.Seek(0, SeekOrigin.Begin);
            h.fp.Write(head, 0, 32);
            h.fp.Write(h.pszHeader, 0, h.pszHeader.Length);
            // The descriptors end with the 0x0D terminator, which DBFOpen uses to count fields.
            h.fp.WriteByte(0x0D);
            h.bUpdated = true;
        }

        #endregion
    }
}
