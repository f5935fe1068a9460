using System;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Klasa bazowa narzędzi lupy
	/// </summary>
	public abstract class MapToolZoom : MapTool
	{
		#region skladowe

		/// <summary>
		/// Maksymalny dopuszczalny ruch narzędziem przy zoomie
		/// </summary>
		protected const int ZoomMouseMoveTolerance = 2;
		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		protected MapToolZoom(TMLMapView mapView) : base(mapView)
		{
		}

		/// <summary>
		/// Metoda rysowania
		/// </summary>
		/// <param name="graphics">obiekt graphics na którym malujemy czerwone elementy</param>
		protected override void AfterPaint(System.Drawing.Graphics graphics)
		{
			// An empty move point means the mouse has not moved since press, so no rectangle is
			// drawn.
			if (this.mouseMovePoint != System.Drawing.Point.Empty)
			{
				//narysuj prostokąt zaznaczenia
				graphics.DrawRectangle(trackingPen, Math.Min(mouseDownPoint.X, mouseMovePoint.X), 
					Math.Min(mouseDownPoint.Y,mouseMovePoint.Y), 
					Math.Abs(mouseMovePoint.X - mouseDownPoint.X), 
					Math.Abs(mouseMovePoint.Y - mouseDownPoint.Y));
			}

		}

	}

	/// <summary>
	/// Narzędzie - powiększ obraz
	/// </summary>
	public class MapToolZoomIn : MapToolZoom
	{

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolZoomIn(TMLMapView mapView) : base(mapView)
		{
		}

		/// <summary>
		/// Wykonanie zakończenia narzędzia powiększającego
		/// </summary>
		/// <param name="mouseUp">Punkt na ekranie, gdzie zakończono operacje narzędziem</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseUp(System.Drawing.Point mouseUp)
		{
			// Compute the absolute mouse point move in pixels
			Point PixelMouseMove = new Point(Math.Abs(mouseUp.X - mouseDownPoint.X), Math.Abs(mouseUp.Y - mouseDownPoint.Y));

			// get map window size
			TMLPoint windowSizePoint = mapView.Map.GetWindowSize();

			// get map current scale
			double scale = mapView.Map.GetScale();

			// A zero scale means the view is not set up, so nothing is zoomed.
			if (scale != 0)
			{
				//jeżeli ruch myszy jest w tolerancji - jest to klikniecie
				if (PixelMouseMove.X <= MapToolZoom.ZoomMouseMoveTolerance && PixelMouseMove.Y <= MapToolZoom.ZoomMouseMoveTolerance)
				{
					//zwieksz 2x
					mapView.Map.ZoomIn2xView(this.mouseDownPoint.X, this.mouseDownPoint.Y);
				}
				else
				{
					//powiększ okno
					mapView.Map.ZoomInView(mouseDownPoint.X, mouseDownPoint.Y, mouseUp.X, mouseUp.Y);
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Narzędzie - pomniejsz obraz
	/// </summary>
	public class MapToolZoomOut : MapToolZoom
	{

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolZoomOut(TMLMapView mapView) : base(mapView)
		{
		}

		/// <summary>
		/// Wykonanie zakończenia narzędzia pomniejszającego
		/// </summary>
		/// <param name="mouseUp">Punkt na ekranie, gdzie zakończono operacje narzędziem</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseUp(System.Drawing.Point mouseUp)
		{
			//policz różnice w położeniu względem punktu startowego
			Point PixelMouseMove = new Point(Math.Abs(mouseUp.X - mouseDownPoint.X), Math.Abs(mouseUp.Y - mouseDownPoint.Y));

			// get map window size
			TMLPoint windowSizePoint = mapView.Map.GetWindowSize();

			// get map current scale
			double scale = mapView.Map.GetScale();
			// A zero scale also guards the division by window size below.
			if (scale != 0)
			{
				//jeżeli ruch myszy jest w tolerancji - jest to klikniecie
				if (PixelMouseMove.X <= MapToolZoom.ZoomMouseMoveTolerance && PixelMouseMove.Y <= MapToolZoom.ZoomMouseMoveTolerance)
				{
					//zmniejsz 2x
					mapView.Map.ZoomOut2xView(this.mouseDownPoint.X, this.mouseDownPoint.Y);
				}
				else
				{
					//stosunek zaznaczonego prostokąta do wielkości okna
					double x = ((double)PixelMouseMove.X) / windowSizePoint.X;
					// The factor is the larger share of the window, for example a 200 by 100 box
					// in an 800 by 600 window gives max(0.25, 0.17) = 0.25.
					double y = ((double)PixelMouseMove.Y) / windowSizePoint.Y;

					//zmien skale
					mapView.Map.ZoomByFactor(Math.Max(x, y));
				}
			}
			return true;
		}
	}
}
