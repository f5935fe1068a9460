/*
 * Wraps a native tmldll field handle as a field that can also report its decimal count. Instances
 * come only from FromPointer, which hands the layer and pointer to the TMLField base.
 * FieldDecimals then queries the native library on each read through the base's FieldPtr.
 */
using System;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    public class TMLDbfField : TMLField
    {
        //–==================================================================–\
        // |                                                                  |
        // |                         Imports from tmldll                      |
        // |                                                                  |
        //–==================================================================–/

        [DllImport("tmldll.dll")]
        private static extern int TMLDbfFieldGetFieldDecimals(IntPtr fieldPtr, out int fieldDecimals);

        //–==================================================================–\
        // |                                                                  |
        // |                   public properties and methods                  |
        // |                                                                  |
        //–==================================================================–/

        private TMLDbfField(TMLVectorLayerBase vectorLayer, IntPtr fieldPtr) :
            base(vectorLayer, fieldPtr)
        {
        }

        /// <summary>
        /// Fetched from tmldll on every read and never cached. A nonzero status throws TMLException
        /// instead of returning a value.
        /// </summary>
        public int FieldDecimals
        {
            get
            {
                int fieldDecimals;
                int result = TMLDbfFieldGetFieldDecimals(FieldPtr, out fieldDecimals);
                if (result != 0)
                {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return fieldDecimals;
            }
        }

        /// <summary>
        /// This is the only way to create an instance, because the constructor is private. The
        /// layer and pointer reach the TMLField base unchanged.
        /// </summary>
        public static TMLDbfField FromPointer(TMLVectorLayerBase vectorLayer, IntPtr fieldPtr)
        {
            return new TMLDbfField(vectorLayer, fieldPtr);
        }
    }
}
