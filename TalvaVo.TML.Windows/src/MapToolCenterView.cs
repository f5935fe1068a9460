using System.Drawing;
using System.Drawing.Drawing2D;

namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Narzedzie - wysrodkuj obraz
	/// </summary>
	public class MapToolCenterView : MapTool
	{
		#region skladowe

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolCenterView(TMLMapView mapView)
			: base(mapView)
		{
		}

		/// <summary>
		/// Wykonanie zakończenia narzędzia
		/// </summary>
		/// <param name="mouseUp">Punkt na ekranie, gdzie zakończono operacje narzędziem</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseUp(System.Drawing.Point mouseUp)
		{
			//wycentruj mape
			mapView.Map.CenterView(mouseUp.X, mouseUp.Y);
			// The click point is passed in screen pixels; the tool reports itself as finished
			// after a single centring.
			return true;
		}

	}
}
