namespace TalvaVo.ShpLib
{
    /// <summary>
    /// Stałe typów kształtów (jak w shapelib).
    /// </summary>
    public static class SHPConsts
    {
        public const int SHPT_ARC = 3;
        public const int SHPT_POLYGON = 5;
    }
}
