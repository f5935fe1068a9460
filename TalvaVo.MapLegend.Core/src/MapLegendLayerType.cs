namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Enumerated map legend (map layer) types.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public enum MapLegendLayerType
    {
        /// <summary>
        /// Indicates the raster map layer type.
        /// </summary>
        RasterLayer = 0,
        /// <summary>
        /// Indicates the vector map layer type.
        /// </summary>
        VectorLayer = 1,
        Vector = VectorLayer
    }
}
