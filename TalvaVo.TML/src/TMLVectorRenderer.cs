/*
 * Wraps a native vector-layer renderer and its default symbol. FromPointer asks the native side
 * for the renderer type and builds the matching wrapper: a TMLVectorUniqueRenderer or
 * TMLVectorRangeRenderer where that type applies, and a plain renderer for any other type. Each
 * wrapper keeps the owning layer, whose byte encoding subclasses use for ANSI text, and the
 * renderer pointer that every native call receives. A nonzero result or a zero symbol pointer from
 * tmldll.dll throws TMLException.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    /// <summary>
    /// Renderer of a vector layer. This class is the simple renderer, which draws every shape with
    /// the default symbol; the unique and range renderers derive from it.
    /// </summary>
    public class TMLVectorRenderer
    {
        [DllImport("tmldll.dll")]
        static extern int TMLVectorRendererGetRendererType(IntPtr rendererPtr, out int rendererType);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorRendererGetDefaultSymbol(IntPtr rendererPtr);

        [DllImport("tmldll.dll")]
        static extern IntPtr TMLVectorRendererCreateDefaultSymbol(IntPtr rendererPtr, TMLSymbolType symbolType);

        [DllImport("tmldll.dll")]
        static extern int TMLVectorRendererSetTransparency(IntPtr rendererPtr, bool transparent);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLVectorRendererGetName(IntPtr rendererPtr, StringBuilder name, int bufferLength);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLVectorRendererSetName(IntPtr rendererPtr, string name);

        IntPtr rendererPtr;
        TMLVectorLayerBase vectorLayer;
        /// <summary>
        /// Fixed at construction from the type FromPointer chose; GetRendererType returns it
        /// without asking the native side again.
        /// </summary>
        TMLRendererType rendererType;

        protected TMLVectorRenderer(TMLVectorLayerBase vectorLayer, IntPtr rendererPtr, TMLRendererType rendererType)
        {
            // Only the renderer pointer is checked. vectorLayer may be null, which matters only to
            // code that reads VectorLayer.
            if (rendererPtr == IntPtr.Zero)
                throw new ArgumentException("The pointer can not be a null value!");

            this.vectorLayer = vectorLayer;
            this.rendererPtr = rendererPtr;
            this.rendererType = rendererType;
        }

        protected IntPtr RendererPtr
        {
            get { return rendererPtr; }
        }

        /// <summary>
        /// The layer the renderer belongs to; its encoding is used by the *AsAnsi methods.
        /// </summary>
        protected TMLVectorLayerBase VectorLayer
        {
            get { return vectorLayer; }
        }

        /// <summary>
        /// Picks the wrapper class from the native renderer type.
        /// </summary>
        public static TMLVectorRenderer FromPointer(TMLVectorLayerBase vectorLayer, IntPtr rendererPtr)
        {
            int type;
            if (TMLVectorRendererGetRendererType(rendererPtr, out type) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            // Any type other than Unique or Range, including a number with no enum name, falls to
            // the default branch.
            switch ((TMLRendererType)type)
            {
                case TMLRendererType.Unique:
                    return TMLVectorUniqueRenderer.FromPointer(vectorLayer, rendererPtr);
                case TMLRendererType.Range:
                    return TMLVectorRangeRenderer.FromPointer(vectorLayer, rendererPtr);
                default:
                    // Simple is passed here whatever the native value was, so in this branch
                    // GetRendererType can report a different type than the native side does.
                    return new TMLVectorRenderer(vectorLayer, rendererPtr, TMLRendererType.Simple);
            }
        }

        public TMLRendererType GetRendererType()
        {
            return rendererType;
        }

        public TMLSymbol GetDefaultSymbol()
        {
            // A zero pointer throws TMLException instead of returning null, unlike the unique
            // renderer's AddSymbol.
            IntPtr symbolPtr = TMLVectorRendererGetDefaultSymbol(rendererPtr);
            if (symbolPtr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLSymbol.FromPointer(symbolPtr);
        }

        /// <summary>
        /// Replaces the default symbol with a new one of the given type.
        /// </summary>
        public TMLSymbol CreateDefaultSymbol(TMLSymbolType symbolType)
        {
            IntPtr symbolPtr = TMLVectorRendererCreateDefaultSymbol(rendererPtr, symbolType);
            if (symbolPtr == IntPtr.Zero)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return TMLSymbol.FromPointer(symbolPtr);
        }

        public void SetTransparency(bool transparent)
        {
            if (TMLVectorRendererSetTransparency(rendererPtr, transparent) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        public string GetName()
        {
            // Renderer names use the field-value capacity, plus one char for the terminator.
            StringBuilder name = new StringBuilder(TMLConstants.FIELD_VALUE_LENGTH_CAPACITY + 1);
            if (TMLVectorRendererGetName(rendererPtr, name, TMLConstants.FIELD_VALUE_LENGTH_CAPACITY) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return name.ToString();
        }

        public void SetName(string name)
        {
            if (TMLVectorRendererSetName(rendererPtr, name) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }
    }
}
