namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// Prostokatny zasieÈ obiektu.
    /// </summary>
	public struct BBox
	{
		/// <summary>
		/// The constructor does not check that the minimum is not larger than the maximum.
		/// </summary>
		public double Xmin, Ymin, Xmax, Ymax;

        /// <summary>
        /// Konstruktor. 
        /// </summary>
        /// <param name="x1"></param> Minimalna wartosc wspolrzednej X.
        /// <param name="y1"></param> Minimalna wartosc wspolrzednej Y.
        /// <param name="x2"></param> Maksymalna wartosc wspolrzednej X.
        /// <param name="y2"></param> Maksymalna wartosc wspolrzednej Y.
		public BBox(double x1, double y1, double x2, double y2)
		{
			this.Xmin = x1;
			this.Ymin = y1;
			this.Xmax = x2;
			this.Ymax = y2;
		}
	}
}
