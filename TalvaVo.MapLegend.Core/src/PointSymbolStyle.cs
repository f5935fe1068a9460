namespace TalvaVo.MapLegend.Core
{
    /// <summary>
    /// Enumerated point symbol styles.
    /// <para><b>Release:</b> Ver. 1.0</para>
    /// </summary>
    public enum PointSymbolStyle : short
    {
        /// <summary>
        /// Indicates the circle point style.
        /// </summary>
        CirclePoint = 0,
        /// <summary>
        /// Indicates the square point style.
        /// </summary>
        SquarePoint = 1,
        /// <summary>
        /// Indicates the triangle point style.
        /// </summary>
        TrianglePoint = 2,
        /// <summary>
        /// Indicates the cross point style.
        /// </summary>
        CrossPoint = 3,
        /// <summary>
        /// Indicates the TrueType point style.
        /// </summary>
        TrueTypePoint = 4,
        Circle = CirclePoint, Square = SquarePoint, Character = TrueTypePoint,
        Star = 5
    }
}
