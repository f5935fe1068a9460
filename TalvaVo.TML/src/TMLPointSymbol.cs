/*
 * Wraps a native point symbol and adds marker size and style to the outline and fill settings it
 * inherits from TMLPolygonSymbol. Each property read or write is one tmldll.dll call on SymbolPtr,
 * and a nonzero result throws TMLException.
 */
using System;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    /// <summary>
    /// Symbol of point shapes: a marker of the given style and size, outlined and filled like a
    /// polygon symbol.
    /// </summary>
    public class TMLPointSymbol : TMLPolygonSymbol
    {
        [DllImport("tmldll.dll")]
        static extern int TMLPointSymbolGetPointSize(IntPtr symbolPtr, out int pointSize);

        [DllImport("tmldll.dll")]
        static extern int TMLPointSymbolSetPointSize(IntPtr symbolPtr, int pointSize);

        [DllImport("tmldll.dll")]
        static extern int TMLPointSymbolGetPointStyle(IntPtr symbolPtr, out int pointStyle);

        [DllImport("tmldll.dll")]
        static extern int TMLPointSymbolSetPointStyle(IntPtr symbolPtr, int pointStyle);

        /// <summary>
        /// The Point symbol type is handed to the TMLPolygonSymbol constructor together with the
        /// pointer.
        /// </summary>
        protected TMLPointSymbol(IntPtr symbolPtr) : base(symbolPtr, TMLSymbolType.Point)
        {
        }

        /// <summary>
        /// The new modifier hides TMLPolygonSymbol.FromPointer, so the class named at the call site
        /// decides which wrapper is built.
        /// </summary>
        public static new TMLPointSymbol FromPointer(IntPtr symbolPtr)
        {
            return new TMLPointSymbol(symbolPtr);
        }

        /// <summary>
        /// Marker size in pixels.
        /// </summary>
        public int PointSize
        {
            get
            {
                int pointSize;
                if (TMLPointSymbolGetPointSize(SymbolPtr, out pointSize) != 0)
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

                return pointSize;
            }
            set
            {
                if (TMLPointSymbolSetPointSize(SymbolPtr, value) != 0)
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        public TMLSymbolPointStyle PointStyle
        {
            get
            {
                int pointStyle;
                if (TMLPointSymbolGetPointStyle(SymbolPtr, out pointStyle) != 0)
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

                // The native int is cast without a range check. A style number outside
                // TMLSymbolPointStyle comes back as an unnamed enum value rather than an error.
                return (TMLSymbolPointStyle)pointStyle;
            }
            set
            {
                // The enum is sent to the native setter as its underlying int.
                if (TMLPointSymbolSetPointStyle(SymbolPtr, (int)value) != 0)
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }
    }
}
