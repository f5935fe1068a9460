namespace TalvaVo.TML.Windows
{
	using System;

	/// <summary>
    /// Provides data for the <see cref="TMLMapView.MapToolWriteAttributes"/> event.
    /// </summary>
	public class MapToolWriteAttributesEventArgs
	{
        /// <summary>
        /// Map tool edit attributes canceled indicator.
        /// </summary>
		private bool m_canceled;
        /// <summary>
        /// List of edited fields.
        /// </summary>
        private System.Collections.ArrayList m_fields;
        /// <summary>
        /// List of edited field values.
        /// </summary>
        private System.Collections.ArrayList m_fieldValues;
        /// <summary>
        /// Edited field value modification indicator.
        /// </summary>
        private System.Collections.ArrayList m_fieldModified;
        /// <summary>
        /// Editing layer name
        /// </summary>
        private string m_layerName;
        /// <summary>
        /// Editing <see cref="TMLVectorLayer"/>.
        /// </summary>
        private TMLVectorLayerShapefile vectorLayer;
        /// <summary>
        /// Edited shape index in the editing <see cref="TMLVectorLayer"/>.
        /// </summary>
		private int shapeIndex;

        /// <summary>
        /// Gets the editing layer.
        /// </summary>
        public TMLVectorLayerShapefile Layer
        {
            get
            {
                return this.vectorLayer;
            }
        }
        /// <summary>
        /// Gets the edited shape index.
        /// </summary>
        public int ShapeIndex
		{
			get 
			{
				return this.shapeIndex;
			}
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="MapToolWriteAttributesEventArgs"/> class.
        /// </summary>
        /// <param name="vectorLayer">Editing <see cref="TMLVectorLayer"/>.</param>
        /// <param name="shapeIndex">Edited shape index in the editing <see cref="TMLVectorLayer"/>.</param>
		public MapToolWriteAttributesEventArgs(TMLVectorLayerShapefile vectorLayer, int shapeIndex)
		{
			this.m_canceled = false;
			this.m_fields = new System.Collections.ArrayList();
            this.m_fieldValues = new System.Collections.ArrayList();
            this.m_fieldModified = new System.Collections.ArrayList();
            // The layer name is read once here; renaming the layer later does not change
            // LayerName.
            this.m_layerName = vectorLayer.GetName();
            this.shapeIndex = shapeIndex;
            this.vectorLayer = vectorLayer;

			int fieldsCount = vectorLayer.GetDbfFieldsCount();
			for (int f = 0; f < fieldsCount; f++)
			{
				TMLField field = vectorLayer.GetField(f);
				m_fields.Add(field);
                // DBNull.Value marks a null attribute. GetValueIsNull and the SetValue methods
                // depend on this marker, not on a C# null.
                object fieldValue = DBNull.Value;
				if (!vectorLayer.ReadIsNullAttribute(shapeIndex, f))
				{
					switch (field.FieldType)
					{
						case TMLFieldType.String:
                            fieldValue = vectorLayer.ReadStringAttribute(shapeIndex, f);
                            break;
						case TMLFieldType.Double:
                            fieldValue = vectorLayer.ReadDoubleAttribute(shapeIndex, f);
                            break;
						case TMLFieldType.Integer:
                            fieldValue = vectorLayer.ReadIntegerAttribute(shapeIndex, f);
                            break;
						// Field types not listed above are read as strings.
						default:
                            fieldValue = vectorLayer.ReadStringAttribute(shapeIndex, f);
                            break;
					}
                }
				// Values, fields and modified flags are appended together, so one fieldIndex lines
				// up across all three lists.
				m_fieldValues.Add(fieldValue);
                m_fieldModified.Add(false);
            }
		}

        /// <summary>
        /// Rejects edited values and cancels map tool editing attributes procedure.
        /// </summary>
        public void Cancel()
		{
			this.m_canceled = true;
		}

        /// <summary>
        /// Reads Map tool edit attributes canceled indicator.
        /// </summary>
        public bool Canceled
		{
			get
			{
				return this.m_canceled;
			}
		}
        /// <summary>
        /// Gets a number of edited attributes fields.
        /// </summary>
        public int FieldsCount
		{
			get
			{
				return this.m_fields.Count;
			}
		}
        /// <summary>
        /// Gets a <see cref="TMLField"/> by index.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <returns>Edited attributes field</returns>
        public TMLField GetField(int fieldIndex)
		{
			return this.m_fields[fieldIndex] as TMLField;
		}
        /// <summary>
        /// Gets edited value of an attribute.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <returns>Edited value.</returns>
        public object GetValue(int fieldIndex)
		{
            return this.m_fieldValues[fieldIndex];
		}
        /// <summary>
        /// Gets edited value of an attribute as <see cref="System.Double"/> value.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <returns>Edited value.</returns>
        public double GetValueAsDouble(int fieldIndex)
		{
            return Convert.ToDouble(this.m_fieldValues[fieldIndex]);
		}
        /// <summary>
        /// Gets edited value of an attribute as <see cref="System.Int32"/> value.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <returns>Edited value.</returns>
        public int GetValueAsInteger(int fieldIndex)
		{
            // This is an unboxing cast: it works only when the stored value is a boxed int, and it
            // throws on DBNull or any other type.
            return (int) this.m_fieldValues[fieldIndex];
		}
        /// <summary>
        /// Gets edited value of an attribute as <see cref="System.String"/> value.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <returns>Edited value.</returns>
        public string GetValueAsString(int fieldIndex)
		{
            // Gives null for DBNull or any value that is not a string.
            return this.m_fieldValues[fieldIndex] as string;
		}
        /// <summary>
        /// Gets the null indicator of edited values.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <returns>True if the edited attribute is null, otherwise false.</returns>
        public bool GetValueIsNull(int fieldIndex)
		{
            return this.m_fieldValues[fieldIndex] == DBNull.Value;
		}
        /// <summary>
        /// Gets editing layer name
        /// </summary>
        public string LayerName
		{
			get
			{
				return this.m_layerName;
			}
		}
        /// <summary>
        /// Sets null value as the editing value of an attribute.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        public void SetValueIsNull(int fieldIndex)
		{
            // A modified flag stays true once set; putting back the original value does not clear
            // it.
            bool modif = (bool)this.m_fieldModified[fieldIndex];
            if (this.m_fieldValues[fieldIndex] != DBNull.Value) modif = true;
            this.m_fieldValues[fieldIndex] = DBNull.Value;
            this.m_fieldModified[fieldIndex] = modif;
        }
        /// <summary>
        /// Sets a <see cref="TMLField"/> edited value.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <param name="val">Value.</param>
	    public void SetValue(int fieldIndex, double val)
        {
            bool modif = (bool)this.m_fieldModified[fieldIndex];
            // Replacing a null always counts as a change. Otherwise the cast expects a boxed
            // double and throws for any other stored type.
            if (this.m_fieldValues[fieldIndex] == DBNull.Value) modif = true;
            else if (val != (double) this.m_fieldValues[fieldIndex]) modif = true;
            this.m_fieldValues[fieldIndex] = val;
            this.m_fieldModified[fieldIndex] = modif;
		}
        /// <summary>
        /// Sets a <see cref="TMLField"/> edited value.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <param name="val">Value.</param>
        public void SetValue(int fieldIndex, int val)
        {
            bool modif = (bool)this.m_fieldModified[fieldIndex];
            // Convert.ToInt32 accepts a stored double or string, so the comparison also works on
            // non-int fields.
            if (this.m_fieldValues[fieldIndex] == DBNull.Value) modif = true;
            else if (val != Convert.ToInt32(this.m_fieldValues[fieldIndex])) modif = true;
            this.m_fieldValues[fieldIndex] = val;
            this.m_fieldModified[fieldIndex] = modif;
        }
        /// <summary>
        /// Sets a <see cref="TMLField"/> edited value.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <param name="val">Value.</param>
        public void SetValue(int fieldIndex, string val)
        {
            bool modif = (bool)this.m_fieldModified[fieldIndex];
            // String comparison is by value, so storing an equal string does not set the modified
            // flag.
            if (this.m_fieldValues[fieldIndex] == DBNull.Value) modif = true;
            else if (val != this.m_fieldValues[fieldIndex] as string) modif = true;
            this.m_fieldValues[fieldIndex] = val;
            this.m_fieldModified[fieldIndex] = modif;
        }
        /// <summary>
        /// Gets the indicator of attribute values modification.
        /// </summary>
        /// <param name="fieldIndex">Edited attributes field index.</param>
        /// <returns>True, if edited attribute values was modified, otherwise false.</returns>
        public bool WasModified(int fieldIndex)
        {
            return (bool) m_fieldModified[fieldIndex];
        }
	}
}
