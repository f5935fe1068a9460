using TalvaVo.MapLegend.Core;
using System;
using System.Collections;
using TalvaVo.TML;

namespace TalvaVo.TML.MapLegendProvider
{
    /// <summary>
    /// Implements a valid field's adapter for the Map Legend module based on TML.NET's fields.
    /// </summary>
    public class TMLLegendFieldAdapter : IMapLegendFieldAdapter, IDisposable
    {
        #region Private Members

        /// <summary> Actual field's index in the layer. </summary>
        private int fieldIndex;
        /// <summary> Actual field's name. </summary>
        private string fieldName;
        /// <summary> Type of the field. </summary>
        private MapLegendFieldType fieldType;
        /// <summary> Minimum value in the layer. </summary>
        private double min;
        /// <summary> Maximum value in the layer. </summary>
        private double max;
        /// <summary> Array of unique values. </summary>
        private string[] uniqueValues;
        /// <summary> Vector layer to manage. </summary>
        private TMLVectorLayerShapefile vectorLayer;
        /// <summary> If false, a min'max request has not been processed yet. </summary>
        private bool wasMinMaxCalculated;

        #endregion
        #region Construction

        /// <summary>
        /// Creates an instance of the adapter.
        /// </summary>
        /// <param name="vectorLayer">A valid layer.</param>
        /// <param name="fieldIndex">A valid index to a valid field in the layer.</param>
        /// <exception cref="System.ArgumentNullException">If vectorLayer is null (nothing in VB).</exception>
        /// <exception cref="TalvaVo.TML.TMLValidationException">If fieldIndex is incorrect or the field is of incorrect type.</exception>
        public TMLLegendFieldAdapter(TMLVectorLayerShapefile vectorLayer, int fieldIndex)
        {
            // GetField throws for an invalid index before any state is set, so a failed
            // construction leaves no half-built adapter.
            if (vectorLayer == null)
                throw new ArgumentNullException("vectorLayer");
            TMLField field = vectorLayer.GetField(fieldIndex);
            this.fieldName = field.FieldName;
            // The field type is worked out once, when the adapter is built. Later schema changes
            // are not reflected.
            this.fieldType = TMLMapLegendConverter.ToMapLegendFieldType(field);
            this.fieldIndex = fieldIndex;
            this.max = 0;
            this.min = 0;
            this.uniqueValues = null;
            this.vectorLayer = vectorLayer;
            this.wasMinMaxCalculated = false;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets the field's name.
        /// </summary>
        public string FieldName
        {
            get { return fieldName; }
        }

        /// <summary>
        /// Gets minimum and maximum values in the field.
        /// </summary>
        /// <param name="min">Minimum value in the field.</param>
        /// <param name="max">Maximum value in the field.</param>
        public bool GetMinMaxValues(out double min, out double max)
        {
            // The summary is recomputed on every call, and the results are cached in the fields. A
            // count of 0 means the field has no values, so 0 and 0 are returned along with false.
            int valuesCount = vectorLayer.CalculateFieldSummarize(this.fieldIndex, out this.min, out this.max);
            if (valuesCount == 0)
            {
                min = 0;
                max = 0;
                return false;
            }
            else
            {
                wasMinMaxCalculated = true;
                min = this.min;
                max = this.max;
                return true;
            }
        }

        /// <summary>
        /// Gets an array of unique values existing in the field.
        /// </summary>
        /// <remarks>The method can be slow for bigger vector layers.</remarks>
        public string[] GetUniqueValues()
        {
            // The Hashtable acts as a set, so each distinct string is kept once. Key order is not
            // preserved, so the result is unordered.
            Hashtable ht = new Hashtable(32);
            int count = vectorLayer.GetShapesCount();
            for (int i = 0; i < count; i++)
            {
                // Values are read as ANSI strings whatever the field type. Numbers and dates are
                // therefore compared by their text form.
                string wrVal = vectorLayer.ReadStringAttributeAsAnsi(i, this.fieldIndex);
                if (!ht.Contains(wrVal))
                    ht.Add(wrVal, null);
            }
            // A layer with no shapes gives an empty array, not null. CopyTo is skipped in that
            // case.
            uniqueValues = new string[ht.Keys.Count];
            if (uniqueValues.Length > 0)
                ht.Keys.CopyTo(uniqueValues, 0);
            return uniqueValues;
        }

        /// <summary>
        /// Gets the type of current field.
        /// </summary>
        public MapLegendFieldType FieldType
        {
            get { return fieldType; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clears all the references to resources used by the adapter.
        /// </summary>
        public void Dispose()
        {
            // Dispose only drops the layer reference. Calling any member after that throws because
            // vectorLayer is null.
            this.vectorLayer = null;
        }

        #endregion
    }
}
