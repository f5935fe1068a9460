using System.Drawing;
using System.Drawing.Drawing2D;

namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Narzedzie - wskaźnik
	/// </summary>
	public class MapToolPointer : MapTool
	{

		#region enumeratory

		#endregion

		#region skladowe

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolPointer(TMLMapView mapView)
			: base(mapView)
		{
		}

		/// <summary>
		/// Wykonanie zakończenia narzedzia wskaźnika
		/// </summary>
		/// <param name="mouseUp">Punkt na ekranie, gdzie zakończono operacje narzędziem</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseUp(System.Drawing.Point mouseUp)
		{
			// The pointer does nothing and ends on every release.
			return true;
		}

	}
}
