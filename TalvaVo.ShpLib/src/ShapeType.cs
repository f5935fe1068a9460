namespace TalvaVo.ShpLib
{
    /// <summary>
    /// Typ kształtów pliku shape (wartości jak w shapelib).
    /// </summary>
    public enum ShapeType
    {
        SHPT_POINT = 1,
        SHPT_POLYGON = 5,
        Point = SHPT_POINT
    }
}
