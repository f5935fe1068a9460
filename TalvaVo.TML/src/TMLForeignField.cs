using System.Runtime.InteropServices;
using System.Text;
using System;

namespace TalvaVo.TML
{
    /// <summary>
    /// A class that represents a TML foreign field value.
    /// </summary>
    public class TMLForeignField : TMLField
    {
        #region dll functions
        /// <summary>
        /// The plain entry points marshal strings as UTF-16. The AsAnsi entry points take bytes
        /// produced by the layer's EncodeStringToBytes, so both keys and values must pass through
        /// that same encoder.
        /// </summary>
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLForeignFieldAddValue(IntPtr fieldPtr, string relatedValue, string valueStr);

        [DllImport("tmldll.dll")]
        private static extern int TMLForeignFieldAddValueAsAnsi(IntPtr fieldPtr, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] relatedValue, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] valueStr);

        [DllImport("tmldll.dll")]
        private static extern int TMLForeignFieldAddValuesAsAnsi(IntPtr fieldPtr, IntPtr[] relatedValues, IntPtr[] values, Int32 count);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLForeignFieldClearValues(IntPtr fieldPtr);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLForeignFieldContainsValue(IntPtr fieldPtr, string relatedValue, out bool contains);

        [DllImport("tmldll.dll")]
        private static extern int TMLForeignFieldContainsValueAsAnsi(IntPtr fieldPtr, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] relatedValue, out bool contains); 

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLForeignFieldGetFieldName(IntPtr fieldPtr, StringBuilder relatedValue, Int32 bufferLength); 
        
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLForeignFieldGetFieldType(IntPtr fieldPtr, out Int32 fieldType); 

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLForeignFieldGetRelatedFieldIndex(IntPtr fieldPtr, out Int32 fieldIndex);

        [DllImport("tmldll.dll", CharSet = CharSet.Ansi)]
        private static extern int TMLForeignFieldGetRelatedValueAsAnsi(IntPtr fieldPtr, Int32 valueIndex, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] valueBuffer, Int32 bufferLength);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLForeignFieldGetValue(IntPtr fieldPtr, string relatedValue, StringBuilder valueStr, Int32 bufferLength);

        [DllImport("tmldll.dll")]
        private static extern int TMLForeignFieldGetValueAsAnsi(IntPtr fieldPtr, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] relatedValue, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] valueStr, Int32 bufferLength);

        [DllImport("tmldll.dll")]
        private static extern int TMLForeignFieldGetValuesCount(IntPtr fieldPtr, out Int32 valuesCount);
        #endregion

        /// <summary>
        /// The related-values cache starts empty and is filled lazily by RelatedValues.
        /// </summary>
        private TMLForeignField(TMLVectorLayerBase vectorLayer, IntPtr fieldPtr) : base(vectorLayer, fieldPtr) {
            m_relatedValuesCache = new string[0];
        }

        /// <summary>
        ///              Adds a replacing relationship between a related value and a value.
        /// </summary>
        /// <param name="relatedValue">A related value.</param>
        /// <param name="valueStr">A replacing value.</param>
        public void AddValue(string relatedValue, string valueStr) {
            // The cache is cleared before the result is checked. A failed native add still
            // invalidates it, because the native table may have changed partway.
            Int32 result = TMLForeignFieldAddValue(this.FieldPtr, relatedValue, valueStr);
            m_relatedValuesCache = new string[0];
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        ///            Adds a replacing relationship between a related value and a value saved in ANSI encoding.
        /// </summary>
        /// <param name="relatedValue">A related value saved in ANSI encoding.</param>
        /// <param name="valueStr">A replacing value saved in ansi encoding.</param>
        /// <remarks>
        /// The parameters <em>relatedValue</em>, <em>value</em> must be created by the same function VectorLayer.EncodeStringToBytes.
        /// </remarks>
        public void AddValueAsAnsi(string relatedValue, string valueStr ) {
            // Both strings go through the layer's encoder, so the native side compares them in the
            // layer's byte encoding. A string encoded any other way would not match stored keys.
            Byte[] relatedValueBuffer = this.VectorLayer.EncodeStringToBytes(relatedValue);
            Byte[] valueBuffer = this.VectorLayer.EncodeStringToBytes(valueStr);

            Int32 result = TMLForeignFieldAddValueAsAnsi(this.FieldPtr, relatedValueBuffer, valueBuffer);
            m_relatedValuesCache = new string[0];
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        /// Adds a range of relationships between related values and a values saved in ANSI encoding.
        /// </summary>
        /// <param name="relatedValues">A related values saved in ANSI encoding.</param>
        /// <param name="values">A replacing values saved in ANSI encoding.</param>
        /// <param name="count">The count of pairs that must be added.</param>
        public void AddValueRangeAsAnsi(string[] relatedValues, string[] values, Int32 count) {
            // Only the first count pairs are sent, and longer arrays are allowed. A negative count
            // passes this check but makes the array allocation below throw. Null arrays throw on
            // the Length access.
            if (count > relatedValues.Length || count > values.Length) {
                throw new ArgumentException("The values count is greater than number of the values!", "count");
            }
            // These are jagged arrays of per-item byte buffers, marshalled to the native side as
            // an array of pointers, with count telling it how many to read.
            Byte[][] relatedValuesBytes = new Byte[count][];
            Byte[][] valuesBytes = new Byte[count][];

            for (Int32 i = 0; i < count; i++){
                relatedValuesBytes[i] = this.VectorLayer.EncodeStringToBytes(relatedValues[i]);
                valuesBytes[i] = this.VectorLayer.EncodeStringToBytes(values[i]);
            }

            GCHandle[] handles = new GCHandle[2 * count];
            IntPtr[] relatedValuePtrs = new IntPtr[count];
            IntPtr[] valuePtrs = new IntPtr[count];
            Int32 result;
            try {
                for (Int32 i = 0; i < count; i++) {
                    handles[2 * i] = GCHandle.Alloc(relatedValuesBytes[i], GCHandleType.Pinned);
                    relatedValuePtrs[i] = handles[2 * i].AddrOfPinnedObject();
                    handles[2 * i + 1] = GCHandle.Alloc(valuesBytes[i], GCHandleType.Pinned);
                    valuePtrs[i] = handles[2 * i + 1].AddrOfPinnedObject();
                }
                result = TMLForeignFieldAddValuesAsAnsi(this.FieldPtr, relatedValuePtrs, valuePtrs, count);
            } finally {
                foreach (GCHandle handle in handles) {
                    if (handle.IsAllocated) {
                        handle.Free();
                    }
                }
            }
            // The cache is reset whether or not the native batch succeeded.
            m_relatedValuesCache = new string[0];
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        ///              Removes all relationships between related values and values.
        /// </summary>
        public void ClearValues() {
            // The cache is emptied even if clearing fails natively, so the next RelatedValues read
            // rebuilds from the native table.
            Int32 result = TMLForeignFieldClearValues(this.FieldPtr);       
            m_relatedValuesCache = new string[0];
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
        }

        /// <summary>
        ///              Checks, whether the relationships between related values and values contain a relationship with the related value specified.
        /// </summary>
        /// <param name="relatedValue">A related value that must be checked.</param>
        /// <returns> Returns true if the function executed successfully and relationship exists; otherwise false.</returns>
        public bool ContainsValue(string relatedValue) {
            bool contains;
            // The contains flag is only meaningful when the result is zero. Otherwise the method
            // throws instead of returning it.
            Int32 result = TMLForeignFieldContainsValue(this.FieldPtr, relatedValue, out contains);
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
            return contains;
        }

        /// <summary>
        ///              Checks, whether the relationships between related values and values contain a relationship with the related value specified saved in ANSI encoding.
        /// </summary>
        /// <param name="relatedValue">A related value that must be checked.</param>
        /// <returns> Returns true if the function executed successfully and relationship exists; otherwise false.</returns>
        /// <remarks> The function encodes relatedValue to ANSI encoding.</remarks>
        public bool ContainsValueAsAnsi(string relatedValue) {
            // Lookup uses the layer's encoder, so it matches entries added with AddValueAsAnsi or
            // AddValueRangeAsAnsi.
            Byte[] relatedValueBytes = this.VectorLayer.EncodeStringToBytes(relatedValue);
            bool contains;
            Int32 result = TMLForeignFieldContainsValueAsAnsi(this.FieldPtr, relatedValueBytes, out contains);
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
            return contains;
        }

        /// <summary>
        /// Provides creation TMLForeignField instance from the specified IntPtr value that represents the TML field.
        /// </summary>
        /// <param name="vectorLayer">The vector layer.</param>
        /// <param name="fieldPtr"> The IntPtr value that represents the TML field.</param>
        /// <returns> The TMLForeignField object that represents the field of the type TMLField.</returns>
        /// <remarks>
        /// Parameter <em>fieldPtr</em> must a value returned from a TML standard library function.
        /// </remarks>
        public static TMLForeignField FromPointer(TMLVectorLayerBase vectorLayer, IntPtr fieldPtr) {
            // No type check is done here. The caller must pass a pointer whose source is Foreign,
            // as TMLField.FromPointer does.
            return new TMLForeignField(vectorLayer, fieldPtr);
        }

        /// <summary>
        /// Gets the related value by the index specified.
        /// </summary>
        /// <param name="valueIndex">An index of a related value in the field.</param>
        /// <returns>The related value with the index specified.</returns>
        public string GetRelatedValue(Int32 valueIndex) {
            // The fixed 255-byte buffer matches FIELD_VALUE_LENGTH_CAPACITY. The whole buffer,
            // including any trailing bytes after the value, is handed to the layer's decoder.
            Byte[] relatedValueBytes = new Byte[255];
            Int32 result = TMLForeignFieldGetRelatedValueAsAnsi(this.FieldPtr, valueIndex, relatedValueBytes, relatedValueBytes.Length);
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }

            return this.VectorLayer.EncodeBytesToString(relatedValueBytes);
        }

        /// <summary>
        /// Gets the value by the related value specified.
        /// </summary>
        /// <param name="relatedValue">A related value in the field.</param>
        /// <returns>The value that replaces the related value specified.</returns>
        public string GetValue(string relatedValue) {
            // As with field names, one extra slot beyond the capacity is allocated while the
            // native side is told the capacity itself, leaving room for the terminator.
            StringBuilder valueStr = new StringBuilder(TMLConstants.FIELD_VALUE_LENGTH_CAPACITY + 1);
            // The related value is passed as UTF-16 here, unlike GetRelatedValue, which reads
            // bytes.
            Int32 result = TMLForeignFieldGetValue(this.FieldPtr, relatedValue, valueStr, TMLConstants.FIELD_VALUE_LENGTH_CAPACITY);
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }
            return valueStr.ToString();
        }
        
        /// <summary>
        /// Gets the index of the field with related values.
        /// </summary>
        /// <value>The index of the field with related values.</value>
        public Int32 RelatedFieldIndex {
            get {
                Int32 relatedFieldIndex;
                Int32 result = TMLForeignFieldGetRelatedFieldIndex(this.FieldPtr, out relatedFieldIndex);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return relatedFieldIndex;
            }
        }

        /// <summary>
        /// Returns the related keys in native index order. Each call queries ValuesCount from the
        /// native side first.
        /// </summary>
        public string[] RelatedValues {
            get {
                string[] values = new string[this.ValuesCount];
                // The cache is reused only when its length equals the current native count. Every
                // mutating method in this class empties it, so a changed table is re-read. The
                // array returned is always a copy, so callers cannot alter the cache.
                if (m_relatedValuesCache.Length == values.Length) {
                    Array.Copy(m_relatedValuesCache, values, m_relatedValuesCache.Length);
                    return values;
                }

                // The cache is replaced before the loop. If GetRelatedValue throws partway
                // through, the cache keeps the right length but holds null entries for the values
                // not yet read.
                m_relatedValuesCache = new string[values.Length];

                for (Int32 i = 0; i < values.Length; i++) {
                    string relatedValue = GetRelatedValue(i);
                    values[i] = relatedValue;
                    m_relatedValuesCache[i] = relatedValue;
                }
                return values;
            }
        }

        /// <summary>
        /// Gets the count of the values that save relationships between related values and values.
        /// </summary>
        public Int32 ValuesCount {
            get {
                Int32 count;
                Int32 result = TMLForeignFieldGetValuesCount(this.FieldPtr, out count);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }
                return count;
            }
        }

        /// <summary>
        /// Holds the last-read related values. An empty array means "not loaded", which also
        /// matches a genuinely empty table, since the count is then 0.
        /// </summary>
        private string[] m_relatedValuesCache;
    }
}
