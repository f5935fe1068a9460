using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TalvaVo.TML {
    
    /// <summary>
	/// Provides properties and methods for a TML line symbol.
	/// </summary>
    /// <remarks>
    /// <para>It is always recommended to work with copies of symbols, which are supplied by the layer.</para>
    /// <para>See the Symbols Overview and the Symbolization of Features Topic. To draw and print symbols, use <see cref="{NMFMap.PrinterExport(); NMFMap.Draw();}"  />.</para>
    /// </remarks> 
    /// <seealso cref="TMLFontSymbol" /> 
    /// <seealso cref="TMLIconSymbol" />
    /// <seealso cref="TMLLineSymbol" />
    /// <seealso cref="TMLMultiLineLabelSymbol" />
    /// <seealso cref="TMLPointSymbol" />
    /// <seealso cref="TMLPolygonSymbol" />
    /// <seealso cref="TMLSymbolManager" />
    /// <seealso cref="TMLSymbol" />
    /// <seealso cref="TMLSymbolLineStyle" />
    /// <seealso cref="TMLVectorLayer" />
    public class TMLLineSymbol : TMLSymbol {

        #region dll functions
        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolGetLineColor(IntPtr symbolPtr, out Int32 lineColor);

        [DllImport("tmldll.dll")]
        private static extern Int32 TMLLineSymbolGetLineStyle(IntPtr symbolPtr, out Int32 lineStyle);

        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolGetLineWidth(IntPtr symbolPtr, out Int32 lineWidth);

        /// <summary>
        /// TMLLineSymbolInitialize is declared but not called in this class.
        /// </summary>
        [DllImport("tmldll.dll")]
        private static extern IntPtr TMLLineSymbolInitialize();

        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolSetLineColor(IntPtr symbol, Int32 lineColor);

        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolSetLineParams(IntPtr symbol, Int32 lineColor, Int32 lineWidth, Int32 lineStyle);

        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolSetLineStyle(IntPtr symbol, Int32 lineStyle);

        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolSetLineWidth(IntPtr symbol, Int32 lineWidth);
        
        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolSetLineEnding(IntPtr symbol, Int32 type, Int32 size);
        
        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolSetLineBegining(IntPtr symbol, Int32 type, Int32 size);
        
        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolGetLineEndingType(IntPtr symbol, out Int32 type);
        
        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolGetLineBeginingType(IntPtr symbol, out Int32 type);
        
        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolGetLineEndingSize(IntPtr symbol, out Int32 size);
        
        [DllImport("tmldll.dll")]
        private static extern int TMLLineSymbolGetLineBeginingSize(IntPtr symbol, out Int32 size);

        #endregion

        /// <summary>
        /// Returns a new instance of the <see cref="TMLLineSymbol"  /> structure from the IntPtr structure that represents the
        /// symbol.
        /// </summary>
        /// <param name="symbolPtr">The pointer to the TML standard library structure.</param>
        /// <returns><see cref="TMLLineSymbol"  /> object created form the specified pointer.</returns>
        /// <remarks>
        /// The <see cref="TMLLineSymbol"  /> derives from the <see cref="TMLSymbol"  /> class.
        /// </remarks>
        public static TMLLineSymbol FromPointer(IntPtr symbolPtr) {
            // Goes through the private constructor, which passes TMLSymbolType.Line. The base
            // class then throws if the native symbol is not a line.
            return new TMLLineSymbol(symbolPtr);
        }

        /// <summary>
        /// Constructs a <see cref="TMLLineSymbol"  /> with a pointer to a TML standard library structure.
        /// </summary>
        /// <param name="symbolPtr"> A pointer to a TML standard library structure.</param>
        /// <remarks>
        /// The <see cref="TMLLineSymbol"  /> derives from the  <see cref="TMLSymbol"  /> class. 
        /// </remarks>
        private TMLLineSymbol(IntPtr symbolPtr) : base(symbolPtr, TMLSymbolType.Line) { }

        /// <summary>
        /// Lets derived symbol types reuse the line properties while declaring their own native
        /// symbol type for the base check.
        /// </summary>
        protected TMLLineSymbol(IntPtr symbolPtr, TMLSymbolType symbolType) : base(symbolPtr, symbolType) { }

		/// <summary>
		/// Gets or sets the <see cref="Color"/> value that represents the color of the line.
		/// </summary>
		/// <value>Returns or sets the example of the Color object that represents the color of a line.</value>
		public Color LineColor
        {
			get {
                int lineColor;
                int result = TMLLineSymbolGetLineColor(this.SymbolPtr, out lineColor);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                // The native color is in swapped channel order and is converted back to a Color
                // with full alpha. Any alpha set earlier is not preserved.
                return TMLSymbol.FromTMLColor(lineColor);
			}
			set {
                // ToTMLColor discards alpha, so transparency cannot be stored in a line color.
                int result = TMLLineSymbolSetLineColor(this.SymbolPtr, TMLSymbol.ToTMLColor(value));
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
		}
        
		/// <summary>
		/// Gets or sets the <see cref="TMLSymbolLineStyle"  /> value that represents the style to draw the line.
		/// </summary>
        /// <value>Returns or sets a value of <see cref="TMLSymbolLineStyle"  /> type that represents the style of a line.</value>
		/// <remarks>
		/// For more information on the <see cref="TMLSymbolLineStyle"  /> enumeration, see the <see cref="TMLSymbolLineStyle"  /> Enumeration Topic.
		/// </remarks>
		public TMLSymbolLineStyle LineStyle
        {
			get {
                int lineStyle;
                int result = TMLLineSymbolGetLineStyle(this.SymbolPtr, out lineStyle);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                // Reading maps only codes 1 and 5 to Dash and Null. Every other code reads back as
                // Solid.
                return TMLLineSymbol.FromTMLLineStyle(lineStyle);
			}
			set {
                // The enum value is sent as its raw integer. Reading it back goes through
                // FromTMLLineStyle, so a style that code does not map to 1 or 5 returns as Solid.
                int result = TMLLineSymbolSetLineStyle(this.SymbolPtr, (int)value);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
		}
        
		/// <summary>
		/// Gets or sets the value of <em>LineWidth</em> property which determines the width of the lines used to render the symbol.
		/// </summary>
		/// <value>Returns or sets a value of the line width.</value>
		public int LineWidth
        {
			get {
                int lineWidth;
                int result = TMLLineSymbolGetLineWidth(this.SymbolPtr, out lineWidth);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return lineWidth;
			}
			set {
                // Zero and negative widths are rejected before reaching the native library, so the
                // width is always at least 1 on this path.
                if (value <= 0) {
                    throw new ArgumentException("The LineWidth can not be less than one!");
                }
                int result = TMLLineSymbolSetLineWidth(this.SymbolPtr, value);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
		}

		/// <summary>
		/// Sets the <em>LineColor</em>, <em>LineWidth</em> and <em>LineStyle</em> parameters of the line with values specified.
		/// </summary>
		/// <param name="lineColor">The new <em>LineColor</em> parameter that must be set.</param>
		/// <param name="lineWidth">The new <em>LineWidth</em> parameter that must be set.</param>
        /// <param name="lineStyle">The new <em>LineStyle</em> parameter that must be set.</param>
		public void SetLineParams(Color lineColor, Int32 lineWidth, TMLSymbolLineStyle lineStyle) {
            // Uses the same width rule as LineWidth. All three values go to the native side in one
            // call, so nothing is set if the width is rejected.
            if (lineWidth <= 0) {
                throw new ArgumentException("The lineWidth can not be less than one!");
            }
            int result = TMLLineSymbolSetLineParams(this.SymbolPtr, TMLSymbol.ToTMLColor(lineColor), lineWidth, (int)lineStyle);
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

		/// <summary>
		/// Converts the specified Int32 value to the TMLSymbolLineStyle value.
		/// </summary>
        /// <param name="lineStyle">The TML line style that must be converted to a TMLSymbolLineStyle value.</param>
		/// <returns> A Corresponding TMLSymbolLineStyle value.</returns>
		protected static TMLSymbolLineStyle FromTMLLineStyle(int lineStyle)
		{
			TMLSymbolLineStyle ret;

			// Only 1 and 5 are recognised. Unknown codes fall back to Solid instead of throwing.
			if (lineStyle == 1) {
				ret = TMLSymbolLineStyle.Dash;
			}
			else if (lineStyle == 5) {
				ret = TMLSymbolLineStyle.Null;
			}
			else {
				ret = TMLSymbolLineStyle.Solid;
			}

			return ret;
		}
		
		/// <summary>
		/// Converts the specified Int32 value to the TMLLineEndingType
		/// </summary>
        /// <param name="lineEndingType">The TML line ending type that must be converted to a TMLLineEndingType value.</param>
		/// <returns> A Corresponding TMLLineEndingType value.</returns>
		protected static TMLLineEndingType FromTMLLineEndingType(int lineEndingType)
		{
			TMLLineEndingType ret;
			// 0 gives None and 1 gives Arrow. Every other code, including unknown ones, reads back
			// as Circle.
			if (lineEndingType == 0) {
				ret = TMLLineEndingType.None;
			}
			else if (lineEndingType == 1) {
				ret = TMLLineEndingType.Arrow;
			}
			else
            {
				ret = TMLLineEndingType.Circle;
			}
			
			return ret;
		}

        /// <summary>
        /// Gets the current line ending style of the line symbol
        /// </summary>
        public TMLLineEndingStyle GetLineEnding()
        {
            Int32 size;
            Int32 type;
            // The native result codes from these two calls are not checked, unlike the property
            // getters above.
            TMLLineSymbolGetLineEndingType(this.SymbolPtr, out type);
            TMLLineSymbolGetLineEndingSize(this.SymbolPtr, out size);
            TMLLineEndingStyle style = new TMLLineEndingStyle(FromTMLLineEndingType(type), size);
            return style;
        }

        /// <summary>
        /// Sets the current line ending style of the line symbol to the specified TMLLineEndingStyle value.
        /// </summary>
        /// <param name="lineEndingStyle">The TMLLineEndingStyle value which must be set to the current line ending of the line symbol.</param>
        public void SetLineEnding(TMLLineEndingStyle lineEndingStyle)
        {
            // The enum is sent as its raw integer together with the size in pixels. The native
            // result is not checked, so failures are not raised here.
            TMLLineSymbolSetLineEnding(this.SymbolPtr, (int)lineEndingStyle.LineEndingType, lineEndingStyle.Size);
        }

        /// <summary>
        /// Sets the current line endnig style of the line symbol to the specified TMLLineEndingType value and the size equal to the specified size.
        /// </summary>
        /// <param name="lineEndingType">The TMLLineEndingType value which must be set to the current line ending of the line symbol.</param>
        /// <param name="size">The size of the line ending in pixels.</param>
        public void SetLineEnding(TMLLineEndingType lineEndingType, int size)
        {
            // This overload just packs the values into a style and delegates, so both overloads
            // behave the same.
            TMLLineEndingStyle style = new TMLLineEndingStyle(lineEndingType, size);
            SetLineEnding(style);
        }

        /// <summary>
        /// Gets the current line begining style of the line symbol.
        /// </summary>
        public TMLLineEndingStyle GetLineBegining()
        {
            Int32 size;
            Int32 type;
            // The beginning marker uses the same type mapping and size handling as the ending
            // marker.
            TMLLineSymbolGetLineBeginingType(this.SymbolPtr, out type);
            TMLLineSymbolGetLineBeginingSize(this.SymbolPtr, out size);
            TMLLineEndingStyle style = new TMLLineEndingStyle(FromTMLLineEndingType(type), size);
            return style;
        }

        /// <summary>
        /// Sets the current line begining style of the line symbol to the specified TMLLineEndingStyle value.
        /// </summary>
        /// <param name="lineBeginingStyle">The TMLLineEndingStyle value which must be set to the current line begining of the line symbol.</param>
        public void SetLineBegining(TMLLineEndingStyle lineBeginingStyle)
        {
            // This mirrors SetLineEnding for the start of the line. Its native result is not
            // checked either.
            TMLLineSymbolSetLineBegining(this.SymbolPtr, (int)lineBeginingStyle.LineEndingType, lineBeginingStyle.Size);
        }

        /// <summary>
        /// Sets the current line begining style of the line symbol to the specified TMLLineEndingType value and the size equal to the specified size.
        /// </summary>
        /// <param name="lineBeginingType">The TMLLineEndingType value which must be set to the current line begining of the line symbol.</param>
        /// <param name="size">The size of the line ending in pixels.</param>
        public void SetLineBegining(TMLLineEndingType lineBeginingType, int size)
        {
            // This overload packs the type and size into a style and delegates to
            // SetLineBegining(TMLLineEndingStyle).
            TMLLineEndingStyle style = new TMLLineEndingStyle(lineBeginingType, size);
            SetLineBegining(style);
        }
    }
}
