namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Enumerated map legend shapes.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public enum MapLegendShapeType
    {
        /// <summary>
        /// Indicates the point shape.
        /// </summary>
        PointShape = 0,
        /// <summary>
        /// Indicates the line shape.
        /// </summary>
        LineShape = 1,
        /// <summary>
        /// Indicates the polygon shape.
        /// </summary>
        PolygonShape = 2
    }
}
