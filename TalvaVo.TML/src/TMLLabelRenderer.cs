/*
 * Exposes the label settings of a native tmldll renderer as .NET properties and methods: field
 * name, font face, size and style flags, color, scale limits, reference scale, visibility and
 * name. Every member works on the pointer given to FromPointer and calls the native library
 * directly, so nothing is cached and each read reflects the native state at that moment. Each
 * native call returns a status where 0 means success. Any other value becomes a TMLException with
 * the shared message from TMLDll. GetFont and SetFont convert these values to and from
 * System.Drawing.Font.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;

namespace TalvaVo.TML
{
    public class TMLLabelRenderer
    {
        //–==================================================================–\
        // |                                                                  |
        // |                         Imports from tmldll                      |
        // |                                                                  |
        //–==================================================================–/

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetFieldName(IntPtr rendererPtr,
            StringBuilder fieldName, int bufferLength);

        /// <summary>
        /// The getter imports share one shape: an out parameter receives the value and the int
        /// return is the status, which the wrapping property checks against 0.
        /// </summary>
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetFontBold(IntPtr rendererPtr, out bool fontBold);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetFontColor(IntPtr rendererPtr, out int fontColor);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetFontItalic(IntPtr rendererPtr, out bool fontItalic);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetFontName(IntPtr rendererPtr, StringBuilder fontName, int bufferLength);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetFontSize(IntPtr rendererPtr, out int fontSize);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetFontUnderline(IntPtr rendererPtr, out bool fontUnderline);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetMaxScale(IntPtr rendererPtr, out double maxScale);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetMinScale(IntPtr rendererPtr, out double minScale);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetName(IntPtr labelRendererPtr, 
            StringBuilder name, int bufferLength);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetRefScale(IntPtr rendererPtr, out double refScale);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererGetShowLabel(IntPtr rendererPtr, out bool showLabel);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetFieldName(IntPtr rendererPtr, 
            [MarshalAs(UnmanagedType.LPWStr)] string fieldName);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetFontBold(IntPtr rendererPtr, bool fontBold);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetFontColor(IntPtr rendererPtr, int fontColor);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetFontItalic(IntPtr rendererPtr, bool fontItalic);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetFontName(IntPtr rendererPtr,
            [MarshalAs(UnmanagedType.LPWStr)] string fontName);

        /// <summary>
        /// Sets the name, size and all three style flags in one native call, so SetFont needs a
        /// single call instead of one per property.
        /// </summary>
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetFontParams(IntPtr rendererPtr,
            [MarshalAs(UnmanagedType.LPWStr)] string fontName, int fontSize,
                [MarshalAs(UnmanagedType.Bool)] bool fontBold, bool fontItalic, bool fontUnderline);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetFontSize(IntPtr rendererPtr, int fontSize);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetFontUnderline(IntPtr rendererPtr, bool fontUnderline);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetMaxScale(IntPtr rendererPtr, double maxScale);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetMinMaxScale(IntPtr rendererPtr, 
            double minScale, double maxScale);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetMinScale(IntPtr rendererPtr, double minScale);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetName(IntPtr rendererPtr, 
            [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetRefScale(IntPtr rendererPtr, double refScale);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLLabelRendererSetShowLabel(IntPtr rendererPtr, bool showLabel);

        /// <summary>
        /// These limits are passed to the native getters. Each matching StringBuilder is allocated
        /// one larger (16, 128 and 256). FONT_NAME_LENGTH_MAX is also the upper bound that the
        /// FontName setter enforces.
        /// </summary>
        private const int FIELD_NAME_LENGTH_MAX = 15;
        private const int FONT_NAME_LENGTH_MAX = 127;
        private const int RENDERER_NAME_LENGTH_MAX = 255;

        /// <summary>
        /// The native renderer handle. It is set once in the constructor and used unchanged by
        /// every member.
        /// </summary>
        private IntPtr rendererPtr;

        /// <summary>
        /// Private, so instances come only from FromPointer. The pointer is stored as given,
        /// without a check for IntPtr.Zero.
        /// </summary>
        private TMLLabelRenderer(IntPtr labelRendererPtr)
        {
            rendererPtr = labelRendererPtr;
        }

        /// <summary>
        /// Read-only here. The value is read into a StringBuilder of capacity 16 while the native
        /// side is told the limit is 15.
        /// </summary>
        public string FieldName
        {
            get
            {
                var name = new StringBuilder(16);
                int result = TMLLabelRendererGetFieldName(rendererPtr, name, FIELD_NAME_LENGTH_MAX);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return name.ToString();
            }
        }

        /// <summary>
        /// FontBold, FontItalic and FontUnderline each map to one native flag. GetFont combines
        /// them into a single FontStyle.
        /// </summary>
        public bool FontBold
        {
            get
            {
                bool fontBold;
                int result = TMLLabelRendererGetFontBold(rendererPtr, out fontBold);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return fontBold;
            }

            set
            {
                int result = TMLLabelRendererSetFontBold(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        public bool FontItalic
        {
            get
            {
                bool fontItalic;
                int result = TMLLabelRendererGetFontItalic(rendererPtr, out fontItalic);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return fontItalic;
            }

            set
            {
                int result = TMLLabelRendererSetFontItalic(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        /// <summary>
        /// The getter's 128-capacity buffer matches the 127-character limit that the setter
        /// enforces.
        /// </summary>
        public string FontName
        {
            get
            {
                var name = new StringBuilder(128);
                int result = TMLLabelRendererGetFontName(rendererPtr, name, FONT_NAME_LENGTH_MAX);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return name.ToString();
            }

            set
            {
                // Null is rejected before marshalling. After that, a 127-character name is
                // accepted and a 128-character name throws ArgumentException, all before any
                // native call.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                if (value.Length > FONT_NAME_LENGTH_MAX)
                {
                    throw new ArgumentException(String.Format("The font name can not be longer than {0} " +
                        "characters!", FONT_NAME_LENGTH_MAX));
                }
                var result = TMLLabelRendererSetFontName(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Stored on the native side as a whole number. GetFont uses it as the em size of the Font,
        /// and SetFont rounds a fractional size up before storing it.
        /// </summary>
        public int FontSize
        {
            get
            {
                int fontSize;
                int result = TMLLabelRendererGetFontSize(rendererPtr, out fontSize);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return fontSize;
            }

            set
            {
                int result = TMLLabelRendererSetFontSize(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        public bool FontUnderline
        {
            get
            {
                bool fontUnderline;
                int result = TMLLabelRendererGetFontUnderline(rendererPtr, out fontUnderline);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return fontUnderline;
            }

            set
            {
                int result = TMLLabelRendererSetFontUnderline(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Each call creates a new wrapper. Two wrappers made from the same pointer therefore read
        /// and change the same native state.
        /// </summary>
        public static TMLLabelRenderer FromPointer(IntPtr rendererPtr)
        {
            return new TMLLabelRenderer(rendererPtr);
        }

        /// <summary>
        /// Starts from Regular and ORs in Bold, Italic and Underline for each flag that is set. For
        /// example, bold and underline set gives Bold | Underline. The font is built from five
        /// separate native reads, and any of them can throw TMLException.
        /// </summary>
        public Font GetFont()
        {
            var fontStyle = FontStyle.Regular;
            if (FontBold)
            {
                fontStyle |= FontStyle.Bold;
            }
            if (FontItalic)
            {
                fontStyle |= FontStyle.Italic;
            }
            if (FontUnderline)
            {
                fontStyle |= FontStyle.Underline;
            }
            // The int size is widened to the float em size. This Font constructor uses points as
            // its unit.
            return new Font(FontName, FontSize, fontStyle);
        }

        /// <summary>
        /// Read into a 256-capacity buffer with 255 passed as the limit. Write it through SetName.
        /// </summary>
        public string GetName()
        {
            var name = new StringBuilder(256);
            int result = TMLLabelRendererGetName(rendererPtr, name, RENDERER_NAME_LENGTH_MAX);
            if (result != 0)
            {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
            return name.ToString();
        }

        /// <summary>
        /// The native side holds the color as an int. TMLSymbol.FromTMLColor and
        /// TMLSymbol.ToTMLColor convert between that int and Color.
        /// </summary>
        public Color LabelColor
        {
            get
            {
                int fontColor;
                int result = TMLLabelRendererGetFontColor(rendererPtr, out fontColor);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return TMLSymbol.FromTMLColor(fontColor);
            }

            set
            {
                // The Color is converted to the native int form before the call, so the native
                // side never sees a Color.
                var labelColor = TMLSymbol.ToTMLColor(value);
                var result = TMLLabelRendererSetFontColor(rendererPtr, labelColor);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Reads the color through LabelColor and converts it back with TMLSymbol.ToTMLColor. The
        /// value comes from one native read followed by two conversions.
        /// </summary>
        public int LaberColorAsInt32
        {
            get
            {
                return TMLSymbol.ToTMLColor(LabelColor);
            }
        }

        /// <summary>
        /// The setter rejects negative values and accepts zero. It does not compare the value with
        /// MinScale; only SetMinMaxScale checks the order of the pair.
        /// </summary>
        public double MaxScale
        {
            get
            {
                double maxScale;
                int result = TMLLabelRendererGetMaxScale(rendererPtr, out maxScale);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return maxScale;
            }

            set
            {
                // The check runs before the native call, so a rejected value leaves the native
                // state untouched.
                if (value < 0)
                {
                    throw new ArgumentException("The scale value should not be less than zero!");
                }
                int result = TMLLabelRendererSetMaxScale(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Follows the same rule as MaxScale: a negative value throws ArgumentException before any
        /// native call, and the setter makes no comparison with MaxScale.
        /// </summary>
        public double MinScale
        {
            get
            {
                double minScale;
                int result = TMLLabelRendererGetMinScale(rendererPtr, out minScale);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return minScale;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("The scale value should not be less than zero!");
                }
                int result = TMLLabelRendererSetMinScale(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Follows the same non-negative rule as MinScale and MaxScale, independent of both.
        /// </summary>
        public double RefScale
        {
            get
            {
                double refScale;
                int result = TMLLabelRendererGetRefScale(rendererPtr, out refScale);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return refScale;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("The scale value should not be less than zero!");
                }
                int result = TMLLabelRendererSetRefScale(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }

        /// <summary>
        /// Copies a Font into the native renderer through SetFontParams. The size is rounded up to
        /// a whole number, so 10.5 becomes 11 and 11.0 stays 11. Each style flag is tested by
        /// masking, so other FontStyle bits such as Strikeout are not passed on. Passing a null
        /// font throws NullReferenceException when font.Name is read.
        /// </summary>
        public void SetFont(Font font)
        {
            SetFontParams(font.Name, (int)Math.Ceiling(font.Size), 
                (font.Style & FontStyle.Bold) == FontStyle.Bold, 
                (font.Style & FontStyle.Italic) == FontStyle.Italic, 
                (font.Style & FontStyle.Underline) == FontStyle.Underline);
        }

        /// <summary>
        /// The arguments go straight to the native call. A nonzero status throws TMLException.
        /// </summary>
        public void SetFontParams(string fontName, int fontSize, bool fontBold, bool fontItalic,
            bool fontUnderline)
        {
            int result = TMLLabelRendererSetFontParams(rendererPtr, fontName, fontSize, fontBold,
                 fontItalic, fontUnderline);
            if (result != 0)
            {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        /// Sets both limits in one native call after checking their order. For example, (100, 5000)
        /// and (5000, 5000) pass, while (5000, 100) throws ArgumentException before the native side
        /// is touched.
        /// </summary>
        public void SetMinMaxScale(double minScale, double maxScale)
        {
            if (minScale > maxScale)
            {
                throw new ArgumentException("A minScale can not be greater than a maxScale!");
            }

            int result = TMLLabelRendererSetMinMaxScale(rendererPtr, minScale, maxScale);
            if (result != 0)
            {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        /// Sets the name that GetName reads. The string is marshalled as a UTF-16 pointer.
        /// </summary>
        public void SetName(string name)
        {
            int result = TMLLabelRendererSetName(rendererPtr, name);
            if (result != 0)
            {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        /// Visibility flag for the labels, read and written directly on the native renderer without
        /// caching.
        /// </summary>
        public bool ShowLabel
        {
            get
            {
                bool showLabel;
                int result = TMLLabelRendererGetShowLabel(rendererPtr, out showLabel);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return showLabel;
            }

            set
            {
                int result = TMLLabelRendererSetShowLabel(rendererPtr, value);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
            }
        }
    }
}
