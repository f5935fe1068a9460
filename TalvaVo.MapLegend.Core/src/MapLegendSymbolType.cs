namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Enumerated map legend symbol types.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public enum MapLegendSymbolType : short
    {
        /// <summary>
        /// Indicates the symbol is a marker symbol.
        /// </summary>
        PointSymbol = 0,
        /// <summary>
        /// Indicates the symbol is a line symbol.
        /// </summary>
        LineSymbol = 1,
        /// <summary>
        /// Indicates the symbol is a fill symbol.
        /// </summary>
        FillSymbol = 2,
        Point = PointSymbol, Line = LineSymbol, Fill = FillSymbol
    }
}
