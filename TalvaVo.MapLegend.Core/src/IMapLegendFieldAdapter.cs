namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Define the methods for retrieving field attribute.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public interface IMapLegendFieldAdapter
    {
        /// <summary>
        /// Returns the field name.
        /// </summary>
        string FieldName { get; }

        /// <summary>
        /// Returns the field type.
        /// </summary>
        MapLegendFieldType FieldType { get; }
        /// <summary>
        /// Returns the field's minimum and maximum through the out parameters; the result reports
        /// whether they were obtained.
        /// </summary>
        bool GetMinMaxValues(out double min, out double max);
        /// <summary>
        /// Returns the distinct field values as strings.
        /// </summary>
        string[] GetUniqueValues();
    }
}
