/*
 * Wraps a native polygon symbol handle and exposes its fill color, fill style and bitmap brush
 * path as properties backed by tmldll.dll functions. Every getter, setter and SetFillParams passes
 * the inherited SymbolPtr to the native function and throws a TMLException when the call returns a
 * nonzero result. Colors cross the boundary as integers through TMLSymbol's ToTMLColor and
 * FromTMLColor. Instances come from FromPointer, or from subclasses through the protected
 * constructor.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;

namespace TalvaVo.TML
{
    public class TMLPolygonSymbol : TMLLineSymbol
    {
        /// <summary>
        /// The native side writes the path into the caller's StringBuilder, which holds up to
        /// bufferLength characters; CharSet.Unicode marshals it as UTF-16.
        /// </summary>
        [DllImport( "tmldll.dll", CharSet = CharSet.Unicode )]
        private static extern Int32 TMLPolygonSymbolGetBitmapBrush( IntPtr symbolPtr, StringBuilder filePathStrBld, Int32 bufferLength );

        [DllImport( "tmldll.dll" )]
        private static extern Int32 TMLPolygonSymbolGetFillColor( IntPtr symbolPtr, out Int32 fillColor );

        [DllImport( "tmldll.dll" )]
        private static extern Int32 TMLPolygonSymbolGetFillStyle( IntPtr symbolPtr, out Int32 fillStyle );

        [DllImport( "tmldll.dll" )]
        private static extern IntPtr TMLPolygonSymbolInitialize();

        [DllImport( "tmldll.dll", CharSet = CharSet.Unicode )]
        private static extern Int32 TMLPolygonSymbolSetBitmapBrush( IntPtr symbolPtr, string bitmapPath );

        [DllImport( "tmldll.dll" )]
        private static extern Int32 TMLPolygonSymbolSetFillColor( IntPtr symbolPtr, Int32 fillColor );

        [DllImport( "tmldll.dll" )]
        private static extern Int32 TMLPolygonSymbolSetFillParams( IntPtr symbolPtr, Int32 fillColor, Int32 fillStyle );

        [DllImport( "tmldll.dll" )]
        private static extern Int32 TMLPolygonSymbolSetFillStyle( IntPtr symbolPtr, Int32 fillStyle );

        /// <summary>
        /// Fixes the symbol type to Polygon; FromPointer is the only caller here.
        /// </summary>
        private TMLPolygonSymbol( IntPtr symbolPtr ) : base( symbolPtr, TMLSymbolType.Polygon )
        {
        }

        /// <summary>
        /// Lets derived symbol classes reuse the fill members while passing their own symbol type
        /// to the base.
        /// </summary>
        protected TMLPolygonSymbol( IntPtr symbolPtr, TMLSymbolType symbolType ) : 
            base( symbolPtr, symbolType )
        { 
        }

        public string BitmapBrush
        {
            set
            {
                string bitmapFilePath = value;

                Int32 result = TMLPolygonSymbolSetBitmapBrush( SymbolPtr, bitmapFilePath );
                if ( result != 0 ) {
                    throw new TMLException( TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE );
                }
            }

            get
            {
                //
                //  max complete path length
                //  
                StringBuilder filePathStrBld = new StringBuilder( 4095 );

                // The length passed must match the builder's capacity above, so change both
                // together.
                Int32 result = TMLPolygonSymbolGetBitmapBrush( SymbolPtr, filePathStrBld, 4095 );
                if ( result != 0 ) {
                    throw new TMLException( TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE );
                }

                return filePathStrBld.ToString();
            }
        }

        public Color FillColor
        {
            get
            {
                Int32 colorLong;

                Int32 result = TMLPolygonSymbolGetFillColor( SymbolPtr, out colorLong );
                if ( result != 0 ) {
                    throw new TMLException( TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE );
                }

                // The native call reports the color as an integer, which FromTMLColor turns back
                // into a Color.
                return TMLSymbol.FromTMLColor( colorLong );
            }
            set
            {
                Int32 colorLong = TMLSymbol.ToTMLColor( value );

                Int32 result = TMLPolygonSymbolSetFillColor( SymbolPtr, colorLong );

                if ( result != 0 )
                {
                    throw new TMLException( TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE );
                }
            }
        }

        public TMLSymbolFillStyle FillStyle
        {
            get
            {
                Int32 fillStyleLong;

                Int32 result = TMLPolygonSymbolGetFillStyle( SymbolPtr, out fillStyleLong );
                if ( result != 0 ) {
                    throw new TMLException( TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE );
                }

                // The native value is mapped by FromTMLFillStyle rather than cast back to the
                // enum.
                return FromTMLFillStyle( fillStyleLong );
            }
            set
            {
                TMLSymbolFillStyle fillStyle = value;

                // The enum's numeric value is passed unchanged, while the getter reads the value
                // back by its sign only.
                Int32 result = TMLPolygonSymbolSetFillStyle( SymbolPtr, (Int32)fillStyle );
                if ( result != 0 ) {
                    throw new TMLException( TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE );
                }
            }
        }

        public static TMLPolygonSymbol FromPointer( IntPtr symbolPtr )
        {
            // Wraps an existing native pointer; no native object is created here.
            return new TMLPolygonSymbol( symbolPtr );
        }

        public void SetFillParams( Color fillColor, TMLSymbolFillStyle fillStyle )
        {
            Int32 colorLong = TMLSymbol.ToTMLColor( fillColor );

            // Sets color and style in one native call instead of two separate property setters.
            Int32 result = TMLPolygonSymbolSetFillParams( SymbolPtr, colorLong, (Int32)fillStyle );

            if ( result != 0 ) {
                throw new TMLException( TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE );
            }
        }

        /// <summary>
        /// Only the sign decides the result: for example, -1 gives Transparent, while 0 or 5 gives
        /// Solid.
        /// </summary>
        protected static TMLSymbolFillStyle FromTMLFillStyle( Int32 fillStyle )
        {
            if ( fillStyle < 0 )
                return TMLSymbolFillStyle.Transparent;
            
            return TMLSymbolFillStyle.Solid;
        }
    }
}
