using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;

namespace TalvaVo.TML {
    
    /// <summary>
	/// Provides common properties and methods for symbols of the TML vector layers.
	/// </summary>
    /// <remarks>
	/// This class is the base class for all TML symbols. For more information on symbols, see the
	/// Symbols Overview and the Symbolization of Features Topic. To draw and print a <see cref="TMLSymbol"  />
	/// it,  use the  <see cref="NMFMap.VectorLayers" />,  <see cref="NMFMap.Draw" /> methods.
    /// </remarks>
    /// <seealso cref="TMLFontSymbol" />
    /// <seealso cref="TMLIconSymbol" />
    /// <seealso cref="TMLLineSymbol" />
    /// <seealso cref="TMLPointSymbol" />
    /// <seealso cref="TMLPolygonSymbol" />
    /// <seealso cref="TMLVectorLayer.Symbols" />
    public abstract class TMLSymbol {
        /// <summary>
        /// Constructs a <see cref="TMLSymbol"  /> with a pointer to a TML standard library structure and a type of a TML symbol.
        /// </summary>
        /// <param name="symbolPtr"> A pointer to a TML standard library structure.</param>
        /// <param name="symbolType"> The type of a symbol.</param>
        /// <exception cref="ArgumentException">Parameter <em>symbolPtr</em> is the zero value.</exception>
        /// <exception cref="TMLException">Parameter <em>symbolType</em> differs from the type of the symbol.</exception>
        /// <remarks>
        /// See also the  <see cref="TMLSymbol.FromPointer"  /> method.
        /// </remarks>
        protected TMLSymbol(IntPtr symbolPtr, TMLSymbolType symbolType) { 
            // A symbol wrapper never holds a zero pointer. The symbol type is checked against the
            // native object, so a subclass can't wrap the wrong kind of symbol.
            if (symbolPtr == IntPtr.Zero) {
                throw new ArgumentException("The pointer can not be a null value!");
            }
            if (symbolType != GetSymbolType(symbolPtr)) {
                throw new TMLException("The type of symbol and layerType are not the same!");
            }
            this.symbolPtr = symbolPtr;
            this.symbolType = symbolType;
        }

        /// <summary>
        /// Determines whether the specified <see cref="TMLSymbol"  /> object is equal to the current <see cref="TMLSymbol"  />.
        /// </summary>
        /// <param name="symbol"> The <see cref="TMLSymbol"  /> object to compare with the current instance.</param>
		/// <returns><see langword="true" /> if <em>symbol</em> is a <see cref="TMLSymbol"  /> object with the same value; otherwise, <see langword="false" />.</returns>
		public bool Equals(TMLSymbol symbol) { 
            if (symbol == null) {
                return false;
            }
            // Equality is pointer identity. Two wrappers are equal only when they wrap the same
            // native symbol, not when their settings match.
            return ((IntPtr) this.symbolPtr == symbol.SymbolPtr);
        }


        /// <summary>
        /// Constructs a TMLFontSymbol, TMLIconSymbol, TMLLineSymbol, TMLPointSymbol or TMLPolygonSymbol object
        /// from a pointer to a TML standard library structure.
        /// </summary>
        /// <param name="symbolPtr">A pointer to a TML standard library structure.</param>
        /// <returns>
        /// The TMLFontSymbol, TMLIconSymbol, TMLLineSymbol, TMLPointSymbol or TMLPolygonSymbol object
        /// constructed from a pointer to a TML standard library structure according to the type of the symbol.
        /// </returns>
        public static TMLSymbol FromPointer(IntPtr symbolPtr) {
            // Dispatch is based on the native type code. Codes outside the five known types throw.
            TMLSymbolType type = GetSymbolType(symbolPtr);
            switch (type) {
                case TMLSymbolType.Font :
                    return TMLFontSymbol.FromPointer(symbolPtr);
                case TMLSymbolType.Icon :
                    return TMLIconSymbol.FromPointer(symbolPtr);
                case TMLSymbolType.Line :
                    return TMLLineSymbol.FromPointer(symbolPtr);
                case TMLSymbolType.Point :
                    return TMLPointSymbol.FromPointer(symbolPtr);
                case TMLSymbolType.Polygon :
                    return TMLPolygonSymbol.FromPointer(symbolPtr);
                default :
                    throw new ArgumentException("The pointer to symbol has unknown symbol type!");
            }
        }


        /// <summary>
        /// Converts the specified TML color to a Color value. A TML color is a 3-bits byte color used in TML.
        /// </summary>
        /// <param name="tmlColor">The TML color which must be converted to a Color value.</param>
        /// <returns>specified Color value with R-channel from the blue channel of a TML color.</returns>
        public static Color FromTMLColor(Int32 tmlColor) {
            // The native color keeps red in the low byte. Color.FromArgb(int) reads the low byte
            // as blue, so B and R are swapped back. For example, 0x0000FF becomes opaque red (255,
            // 0, 0), since the three-argument FromArgb always sets alpha to 255.
            Color temp = Color.FromArgb(tmlColor);
            return Color.FromArgb(temp.B, temp.G, temp.R);
        }

        /// <summary>
        /// Gets or sets the path of the pattern brush file of the symbol.
        /// </summary>
        /// <value>The path of the pattern brush file.</value>
        [Obsolete("Method was obsolated temporary.", true)]
        public string PatternBrushFile {
            get {
                // Marked Obsolete with error=true, so any use of this property fails to compile.
                // Callers use GetPatternBrushFile instead.
                return GetPatternBrushFile(TMLConstants.FILE_PATH_LENGTH_CAPACITY);
            }
            set {
                Int32 result = TMLSymbolSetPatternBrush(this.symbolPtr, value);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Gets the bump-map file that determines the pattern of layer's symbol on the map.
        /// </summary>
        /// <param name="fileBufferLength">The file path buffer's length.</param>
        /// <returns>The bump-map file path.</returns>
        /// <remarks>
        /// The procedure returns file path through the buffer.
        /// </remarks>
        public string GetPatternBrushFile(Int32 fileBufferLength) {
            // The caller chooses the buffer size. A path longer than fileBufferLength is limited
            // by what the native side writes into that length.
            StringBuilder fileBuffer = new StringBuilder(fileBufferLength);
            Int32 result = TMLSymbolGetPatternBrush(this.symbolPtr, fileBuffer, fileBufferLength);
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
            return fileBuffer.ToString();
        }

        public bool IsPatternBrush() {
            bool result;
            // The flag is only returned when the native call reports success.
            Int32 execResult = TMLSymbolIsPatternBrush(this.symbolPtr, out result);

            if (execResult != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
            return result;
        }


        /// <summary>
        /// Gets the TMLSymbolType value that represents the type of the symbol.
        /// </summary>
        /// <value>The TMLSymbolType value that represents the type of the symbol.</value>
        public TMLSymbolType SymbolType {
            get {
                return this.symbolType;
            }
        }

        /// <summary>
        /// Gets the TMLSymbolType value that represents the type of the symbol.
        /// </summary>
        /// <param name="symbolPtr"> The IntPtr value that represents the symbol we want to know the type.</param>
        /// <returns> The TMLSymbolType value that represents the type of the symbol.</returns>
        protected static TMLSymbolType GetSymbolType(IntPtr symbolPtr) {
            Int32 symbolType;
            // This is also used before the constructor stores the pointer, so it takes the pointer
            // as an argument instead of reading the field.
            Int32 result = TMLSymbolGetSymbolType(symbolPtr, out symbolType);
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
            return (TMLSymbolType)symbolType;
        }

        /// <summary>
        /// Provides direct access to the object that represents the TML symbol.
        /// </summary>
        /// <returns>The  object that represents this symbol.</returns>
        protected IntPtr SymbolPtr {
            get {
                return this.symbolPtr;
            }
        }

        /// <summary>
        /// Converts the specified Color value to a TML color. A TML color is a 3-bits byte color in SI TML.
        /// </summary>
        /// <param name="color">The color which must be converted to a TML color.</param>
        /// <returns>specified TML color with blue channel from R-channel of the Color.</returns>
        public static Int32 ToTMLColor(Color color) {
            // This is the inverse of FromTMLColor. R and B are swapped, and the mask drops alpha.
            // For example, red (255, 0, 0) gives 0xFF0000FF, which becomes 0x0000FF after masking.
            return Color.FromArgb(color.B, color.G, color.R).ToArgb() & 0xFFFFFF;
        }

        private IntPtr symbolPtr;
        private TMLSymbolType symbolType;

        #region dll functions
        [DllImport("tmldll.dll")]
        private static extern int TMLSymbolGetSymbolType(IntPtr symbolPtr, out Int32 symbolType);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLSymbolGetPatternBrush(IntPtr symbolPtr, StringBuilder fileBuffer, Int32 bufferLength);

        [DllImport("tmldll.dll")]
        private static extern int TMLSymbolIsPatternBrush(IntPtr symbolPtr, out bool isPatternBrush);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLSymbolSetPatternBrush(IntPtr symbolPtr, string patternBrushFile);
        #endregion
    }
}
