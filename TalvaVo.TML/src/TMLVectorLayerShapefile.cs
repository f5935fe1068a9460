/*
 * Wraps a shapefile vector layer. It reaches individual data sets through GetShapefileData and
 * converts DBF text between .NET strings and null-terminated code page 1250 bytes. The unique
 * renderer's AsAnsi methods call these two conversions through the layer. TMLShapefileData holds a
 * raw data-set pointer and only reads its file name.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    /// <summary>
    /// Vector layer read from a shapefile (.shp, .shx, .dbf).
    /// </summary>
    public class TMLVectorLayerShapefile : TMLVectorLayer
    {
        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorLayerShapefileGetShapefileData(IntPtr layerPtr, int index);

        TMLVectorLayerShapefile(IntPtr layerPtr)
            : base(layerPtr, TMLVectorLayerType.Shapefile)
        {
        }

        public static new TMLVectorLayerShapefile FromPointer(IntPtr layerPtr)
        {
            return new TMLVectorLayerShapefile(layerPtr);
        }

        public TMLShapefileData GetShapefileData(int index)
        {
            // A zero pointer becomes TMLException, so every returned TMLShapefileData holds a
            // nonzero pointer.
            IntPtr ptr = TMLVectorLayerShapefileGetShapefileData(LayerPtr, index);
            if (ptr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return new TMLShapefileData(ptr);
        }

        public int GetDbfFieldsCount()
        {
            return GetFieldsCount();
        }

        /// <summary>
        /// DBF text of the shapefiles is in code page 1250.
        /// </summary>
        public override string EncodeBytesToString(byte[] bytes)
        {
            // Decoding stops at the first zero byte; if there is none, the whole array is decoded.
            // For example, bytes {0x41, 0x42, 0, 0} give length 2 and the string "AB".
            int length = Array.IndexOf(bytes, (byte)0);
            return Encoding.GetEncoding(1250).GetString(bytes, 0, length < 0 ? bytes.Length : length);
        }

        public override byte[] EncodeStringToBytes(string dbfString)
        {
            // Appending "\0" before encoding makes the bytes null-terminated for the native side.
            // An empty or null string gives a single zero byte, because null + "\0" is "\0".
            return Encoding.GetEncoding(1250).GetBytes(dbfString + "\0");
        }
    }

    /// <summary>
    /// Older name of the vector layer class, kept as the base of the shapefile layer.
    /// </summary>
    public abstract class TMLVectorLayer : TMLVectorLayerBase
    {
        protected TMLVectorLayer(IntPtr layerPtr, TMLVectorLayerType vectorLayerType)
            : base(layerPtr, vectorLayerType)
        {
        }
    }

    /// <summary>
    /// One data set (file) of a shapefile layer.
    /// </summary>
    public class TMLShapefileData
    {
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLShapefileDataGetFileName(IntPtr dataPtr, StringBuilder fileName, int bufferLength);

        IntPtr dataPtr;

        internal TMLShapefileData(IntPtr dataPtr)
        {
            this.dataPtr = dataPtr;
        }

        public string GetFileName()
        {
            // File names use the file-name capacity, plus one char for the terminator.
            StringBuilder fileName = new StringBuilder(TMLConstants.FILE_NAME_LENGTH_CAPACITY + 1);
            if (TMLShapefileDataGetFileName(dataPtr, fileName, TMLConstants.FILE_NAME_LENGTH_CAPACITY) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return fileName.ToString();
        }
    }
}
