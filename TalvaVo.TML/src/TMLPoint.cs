namespace TalvaVo.TML
{
    /// <summary>
    /// A point in map or screen coordinates. The fields are public because native calls fill them
    /// through out parameters.
    /// </summary>
    public struct TMLPoint
    {
        public static readonly TMLPoint Zero = new TMLPoint(0.0, 0.0);

        public double X;
        public double Y;

        public TMLPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
