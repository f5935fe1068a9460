using System;

namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Enumulated field types.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public enum MapLegendFieldType
    {
        /// <summary>
        /// Indicates the long integer type.
        /// </summary>
        Integer,
        /// <summary>
        /// Indicates the double type.
        /// </summary>
        Double,
        /// <summary>
        /// Indicates the boolean type.
        /// </summary>
        Boolean,
        /// <summary>
        /// Indicates the string type.
        /// </summary>
        String,
        /// <summary>
        /// Indicates the Date type.
        /// </summary>
        Date,
        Float = Double
    }
}
