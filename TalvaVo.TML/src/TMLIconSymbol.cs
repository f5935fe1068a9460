/*
 * Wraps a native icon symbol. It reads and writes the symbol's image file path and sets a bitmap
 * handle, each through one tmldll.dll call on the pointer held by the TMLSymbol base. A nonzero
 * native result on any of these calls throws TMLException with the shared message.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    /// <summary>
    /// Symbol that draws an image (from a file or a bitmap handle) at each point.
    /// </summary>
    public class TMLIconSymbol : TMLSymbol
    {
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLIconSymbolGetIconFilePath(IntPtr symbolPtr, StringBuilder filePath, int bufferLength);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLIconSymbolSetIconFilePath(IntPtr symbolPtr, string filePath);

        [DllImport("tmldll.dll")]
        static extern int TMLIconSymbolSetHBitmap(IntPtr symbolPtr, IntPtr hBitmap);

        /// <summary>
        /// Protected, so instances come from FromPointer; the base receives the pointer together
        /// with the Icon symbol type.
        /// </summary>
        protected TMLIconSymbol(IntPtr symbolPtr) : base(symbolPtr, TMLSymbolType.Icon)
        {
        }

        public static TMLIconSymbol FromPointer(IntPtr symbolPtr)
        {
            return new TMLIconSymbol(symbolPtr);
        }

        public string IconFilePath
        {
            get
            {
                // The builder is one char larger than the length passed to the native call, which
                // leaves room for a terminating null.
                StringBuilder filePath = new StringBuilder(TMLConstants.FILE_PATH_LENGTH_CAPACITY + 1);
                if (TMLIconSymbolGetIconFilePath(SymbolPtr, filePath, TMLConstants.FILE_PATH_LENGTH_CAPACITY) != 0)
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

                return filePath.ToString();
            }
            set
            {
                if (TMLIconSymbolSetIconFilePath(SymbolPtr, value) != 0)
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        /// Bitmap drawn instead of the file image; IntPtr.Zero clears it.
        /// </summary>
        public IntPtr HBitmap
        {
            set
            {
                // The property has no getter, so a bitmap set here cannot be read back through
                // this wrapper.
                if (TMLIconSymbolSetHBitmap(SymbolPtr, value) != 0)
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }
    }
}
