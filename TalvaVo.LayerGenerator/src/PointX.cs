namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// Wspolrzedne punktu.
    /// </summary>
    public struct PointX
    {
        /// <summary>
        /// Wspolrzedna X.
        /// </summary>
        public double X;

        /// <summary>
        /// Wspolrzedna Y.
        /// </summary>
        public double Y;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public PointX(double x, double y)
        {
            // This is a value type, so assigning a PointX copies both coordinates.
            this.X = x;
            this.Y = y;
        }
    }
}
