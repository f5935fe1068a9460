/*
 * Wraps the unique-value renderer. It adds and lists key/symbol pairs by index and reports the
 * field that keys are matched against. Adding and reading keys each come in two forms: a UTF-16
 * form with CharSet.Unicode strings, and an AsAnsi form that passes byte arrays converted by the
 * owning layer's EncodeStringToBytes and EncodeBytesToString. The AddSymbol methods return null
 * when the native add gives a zero pointer, while the getters throw TMLException.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    /// <summary>
    /// Renderer that draws each shape with the symbol of its value (the per-shape render value if
    /// set, otherwise the value of the renderer's field). Shapes without a matching key use the
    /// default symbol.
    /// </summary>
    public class TMLVectorUniqueRenderer : TMLVectorRenderer
    {
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr TMLVectorRendererUniqueAddSymbol(IntPtr rendererPtr, string value, TMLSymbolType symbolType);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorRendererUniqueAddSymbolAsAnsi(IntPtr rendererPtr, byte[] value, TMLSymbolType symbolType);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorRendererUniqueGetCount(IntPtr rendererPtr, out int count);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLVectorRendererUniqueGetFieldName(IntPtr rendererPtr, StringBuilder fieldName, int bufferLength);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLVectorRendererUniqueGetKey(IntPtr rendererPtr, int index, StringBuilder key, int bufferLength);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorRendererUniqueGetKeyAsAnsi(IntPtr rendererPtr, int index, byte[] key, int bufferLength);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorRendererUniqueGetSymbol(IntPtr rendererPtr, int index);

        /// <summary>
        /// Private, so instances are created only through FromPointer, called directly or from
        /// TMLVectorRenderer.FromPointer.
        /// </summary>
        private TMLVectorUniqueRenderer(TMLVectorLayerBase vectorLayer, IntPtr rendererPtr)
            : base(vectorLayer, rendererPtr, TMLRendererType.Unique)
        {
        }

        public static new TMLVectorUniqueRenderer FromPointer(TMLVectorLayerBase vectorLayer, IntPtr rendererPtr)
        {
            return new TMLVectorUniqueRenderer(vectorLayer, rendererPtr);
        }

        /// <summary>
        /// Adds a new symbol of the given type for the key and returns it.
        /// </summary>
        public TMLSymbol AddSymbol(string key, TMLSymbolType symbolType)
        {
            IntPtr symbolPtr = TMLVectorRendererUniqueAddSymbol(RendererPtr, key, symbolType);
            // A zero pointer from the native add gives null instead of an exception, so callers
            // must check the result.
            if (symbolPtr == IntPtr.Zero)
                return null;

            return TMLSymbol.FromPointer(symbolPtr);
        }

        /// <summary>
        /// As AddSymbol, with the key encoded as the layer encodes its DBF text.
        /// </summary>
        public TMLSymbol AddSymbolAsAnsi(string key, TMLSymbolType symbolType)
        {
            // VectorLayer must be set, because it encodes the key; for a shapefile layer the bytes
            // are code page 1250 with a trailing zero.
            IntPtr symbolPtr = TMLVectorRendererUniqueAddSymbolAsAnsi(RendererPtr, VectorLayer.EncodeStringToBytes(key), symbolType);
            if (symbolPtr == IntPtr.Zero)
                return null;

            return TMLSymbol.FromPointer(symbolPtr);
        }

        public int GetCount()
        {
            int count;
            if (TMLVectorRendererUniqueGetCount(RendererPtr, out count) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return count;
        }

        public string GetFieldName()
        {
            StringBuilder fieldName = new StringBuilder(TMLConstants.FIELD_NAME_LENGTH_CAPACITY + 1);
            if (TMLVectorRendererUniqueGetFieldName(RendererPtr, fieldName, TMLConstants.FIELD_NAME_LENGTH_CAPACITY) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return fieldName.ToString();
        }

        public string GetKey(int index)
        {
            // One char over the length passed to the native call, for the terminator, as in the
            // other string getters.
            StringBuilder key = new StringBuilder(TMLConstants.FIELD_VALUE_LENGTH_CAPACITY + 1);
            if (TMLVectorRendererUniqueGetKey(RendererPtr, index, key, TMLConstants.FIELD_VALUE_LENGTH_CAPACITY) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return key.ToString();
        }

        public string GetKeyAsAnsi(int index)
        {
            // The byte buffer is exactly the capacity and its full length is passed, unlike the
            // UTF-16 getter, which keeps one spare char. EncodeBytesToString then cuts at the
            // first zero byte, or decodes the whole buffer if there is none.
            byte[] key = new byte[TMLConstants.FIELD_VALUE_LENGTH_CAPACITY];
            if (TMLVectorRendererUniqueGetKeyAsAnsi(RendererPtr, index, key, key.Length) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return VectorLayer.EncodeBytesToString(key);
        }

        public TMLSymbol GetSymbol(int index)
        {
            // A zero pointer throws here, while AddSymbol returns null in the same case.
            IntPtr symbolPtr = TMLVectorRendererUniqueGetSymbol(RendererPtr, index);
            if (symbolPtr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLSymbol.FromPointer(symbolPtr);
        }
    }
}
