namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Enumerated line symbol styles.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public enum LineSymbolStyle : short
    {
        /// <summary>
        /// Indicates a solid line style.
        /// </summary>
        SolidLine = 0,
        /// <summary>
        /// Indicates a dash line style.
        /// </summary>
        DashLine,
        /// <summary>
        /// Indicates a dot line style.
        /// </summary>
        DotLine,
        /// <summary>
        /// Indicates a dash dot line style.
        /// </summary>
        DashDotLine,
        /// <summary>
        /// Indicates a dash dot dot line style.
        /// </summary>
        DashDotDotLine,
        Solid = SolidLine, Dotted = DotLine
    }
}
