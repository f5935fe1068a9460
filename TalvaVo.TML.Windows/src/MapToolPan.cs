using System.Drawing;
using System.Drawing.Drawing2D;

namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Narzędzie - przesuwanie mapy
	/// </summary>
	public class MapToolPan : MapTool
	{
		#region skladowe

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolPan(TMLMapView mapView)
			: base(mapView)
		{
		}

		/// <summary>
		/// Wykonanie akcji po przyciśnięciu przycisku myszy
		/// </summary>
		/// <param name="mouseDown">Punkt na ekranie ktory odpowiada przyciśnięciu przycisku myszy</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseDown(Point mouseDown)
		{
			//tryb przesuwania obrazu mapy
			this.mapView.PanImage = true;
			// Returning false keeps the tool alive across the drag; the view only shifts its image
			// until release.
			return false;
		}

		/// <summary>
		/// Wykonanie czynności po poruszeniu myszą
		/// </summary>
		/// <param name="mouseMove">Bieżacy kursorp unkt na ekranie</param>
		/// <returns>Powiadomienie o tym, czy wykonano akcję planowaną</returns>
		protected override bool AfterMouseMove(Point mouseMove)
		{
			//przesuwanie panOfset
			this.mapView.PanImageMove = new System.Drawing.Point(this.mouseMovePoint.X - this.mouseDownPoint.X, this.mouseMovePoint.Y - this.mouseDownPoint.Y);
			// The image offset equals the drag distance from the press point in pixels.
			return base.AfterMouseMove(mouseMove);
		}

		/// <summary>
		/// Wykonanie akcji po puszczeniu przycisku myszy
		/// </summary>
		/// <param name="mouseUp">Punkt na ekranie ktory odpowiada puszczeniu przycisku myszy</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseUp(Point mouseUp)
		{
			//jeżeli było przesuwanie to przesuń mapę
			if (this.mouseMovePoint != System.Drawing.Point.Empty && this.mouseMovePoint != this.mouseDownPoint)
				this.mapView.Map.PanView(-this.mouseMovePoint.X + this.mouseDownPoint.X, this.mouseMovePoint.Y - this.mouseDownPoint.Y);

			// The image offset mode must be cleared even when no pan was applied.
			this.mapView.PanImage = false;
			return false;
		}
	}
}
