using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalvaVo.TML {

    /// <summary>
    /// Wraps a native field pointer owned by the layer. Every property reads its value through the
    /// native library on each call, except FieldSource, which is read once in the constructor.
    /// </summary>
    public class TMLField : IDisposable {

        #region dll functions
        [DllImport("tmldll.dll")]
        private static extern int TMLFieldGetFieldLength(IntPtr fieldPtr, out Int32 length);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        private static extern int TMLFieldGetFieldName(IntPtr fieldPtr, StringBuilder fieldNameBuffer, Int32 bufferLength);

        [DllImport("tmldll.dll")]
        private static extern int TMLFieldGetFieldSource(IntPtr fieldPtr, out int fieldSource);

        [DllImport("tmldll.dll")]
        private static extern int TMLFieldGetFieldType(IntPtr fieldPtr, out int fieldType);
        #endregion

        /// <summary>
        /// Derived types are built through FromPointer, which picks TMLDbfField or TMLForeignField
        /// from the native field source.
        /// </summary>
        protected TMLField(TMLVectorLayerBase vectorLayer, IntPtr fieldPtr) {
            if (vectorLayer == null) {
                throw new ArgumentNullException("vectorLayer");
            }
            if (fieldPtr == IntPtr.Zero) {
                throw new ArgumentException("The field pointer can not be a null value!");
            }

            // The native source is read before any field is assigned. If the native call fails,
            // the constructor throws and no half-built object exists.
            this.fieldSource = GetFieldSource(fieldPtr);
            this.fieldPtr = fieldPtr;
            this.vectorLayer = vectorLayer;
        }

        /// <summary>
        /// This only drops the layer reference. It does not release fieldPtr, and later calls that
        /// use VectorLayer will see null.
        /// </summary>
        public virtual void Dispose() {
            this.vectorLayer = null;
        }


        /// <summary>
        /// Gets the TML field length.
        /// </summary>
        /// <value>The field's length.</value>
        public int FieldLength{
            get{
                Int32 fieldLength;
                // A nonzero native result means failure and always becomes a TMLException. No
                // partial length is returned.
                Int32 result = TMLFieldGetFieldLength(this.fieldPtr, out fieldLength);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }

                return fieldLength;
            }
        }

        /// <summary>
        /// Gets the TML field's name.
        /// </summary>
        /// <value>The name of the field.</value>
        public string FieldName{
            get{
                // One extra slot is reserved beyond the declared capacity, so a 30-character name
                // plus the native terminator fits. Only 30 is passed as the buffer length.
                StringBuilder fieldNameBuffer = new  StringBuilder(TMLConstants.FIELD_NAME_LENGTH_CAPACITY + 1);
                Int32 result =  TMLFieldGetFieldName(this.fieldPtr, fieldNameBuffer, TMLConstants.FIELD_NAME_LENGTH_CAPACITY);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }

                return fieldNameBuffer.ToString();
            }
        }

       	/// <summary>
		/// Provides direct access to the <see cref="IntPtr"  />
		/// object that represents the TML field.
		/// </summary>
		/// <returns>The <see cref="IntPtr"  /> object that represents this field.</returns>
        protected IntPtr FieldPtr
        {
            get
            {
                return this.fieldPtr;
            }
        }

        /// <summary>
        /// The source of field values.
        /// </summary>
        /// <value>The source of field values.</value>
        public TMLFieldSource FieldSource{
            get{
                return this.fieldSource;
            }
        }

        /// <summary>
        ///              Gets the TML field's type.
        /// </summary>                
        /// <value>The type of the field.</value>
        public TMLFieldType FieldType{
            get{
                Int32 fieldTypeInt;
                Int32 result = TMLFieldGetFieldType(this.fieldPtr, out fieldTypeInt);
                if (result != 0) {
                    throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
                }

                // The cast is unchecked, so a native code with no matching enum member still comes
                // back as a TMLFieldType value.
                return ToFieldType(fieldTypeInt);
            }
        }

        /// <summary>
        /// Provides creation TMLDbfField or TMLForeignField instance from the that depends on a field's source.
        /// </summary>
        /// <param name="vectorLayer">The vectot layer.</param>
        /// <param name="fieldPtr"> The IntPtr value that represents the TML field.</param>
        /// <returns> The TMLDbfField or TMLForeignField object that represents the field with type TMLField.</returns>
        public static TMLField FromPointer(TMLVectorLayerBase vectorLayer, IntPtr fieldPtr) {
            // Only Dbf and Foreign sources map to wrapper types. Any other source throws rather
            // than returning a bare TMLField.
            TMLFieldSource fieldSource = TMLField.GetFieldSource(fieldPtr);
            if (fieldSource == TMLFieldSource.Dbf) {
                return TMLDbfField.FromPointer(vectorLayer, fieldPtr);
            }
            if (fieldSource == TMLFieldSource.Foreign) {
                return TMLForeignField.FromPointer(vectorLayer, fieldPtr);
            }
            throw new ArgumentException("An unknown type of the field!", "fieldPtr");
        }

        /// <summary>
        /// Gets the source of a field's values.
        /// </summary>
        /// <param name="fieldPtr">The pointer to TML field.</param>
        /// <returns>TML field source.</returns>
        public static TMLFieldSource GetFieldSource(IntPtr fieldPtr) {
            Int32 fieldSource;
            Int32 result = TMLFieldGetFieldSource(fieldPtr, out fieldSource);
            if (result != 0) {
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
            }

            return ToFieldSource(fieldSource);
        }

        /// <summary>
        ///              Converts the specified value to a TMLFieldSource value.
        /// </summary>
        /// <param name="fieldSource">The Int32 value that must to convert.</param>
        /// <returns> Corresponding TMLFieldSource value.</returns>
        public static TMLFieldSource ToFieldSource(int fieldSource) {
            // The cast is unchecked. FromPointer is where unknown codes are turned into an
            // exception.
            return (TMLFieldSource)fieldSource;
        }


        /// <summary>
        ///              Converts the specified value to a  value.
        /// </summary>
        /// <param name="fieldType">The Int32 value that must be convert to a TMLFieldType value that represents a TML field type.</param>
        /// <returns> Corresponding to TMLFieldType value.</returns>
		public static TMLFieldType ToFieldType(int fieldType)
		{
			return (TMLFieldType) fieldType;
		}

		protected TMLVectorLayerBase VectorLayer
		{
			get
			{
				return this.vectorLayer;
			}
		}

		#region private fields
		private IntPtr fieldPtr;
        private TMLFieldSource fieldSource;
        private TMLVectorLayerBase vectorLayer;
        #endregion
    }    
}
