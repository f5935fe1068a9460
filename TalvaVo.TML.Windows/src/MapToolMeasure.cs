using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Delegata do powiadamiania o wyniku pomiaru
	/// </summary>
	public delegate void MapToolMeasureEventHandler(Object sender, MapToolMeasureEventArgs e);

	/// <summary>
	/// Argumenty metody do powiadamiania o wyniku pomiaru
	/// </summary>
	public class MapToolMeasureEventArgs : EventArgs
	{

		#region skladowe

		/// <summary>
		/// Wiadomośc do wyswietlenia dla usera
		/// </summary>
		private string message;

		#endregion
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="message">informacja o pomiarze</param>
		public MapToolMeasureEventArgs(string message)
		{
			this.message = message;
		}

		/// <summary>
		/// Pole odczytu informacji o pomiarze
		/// </summary>
		/// <returns>Wiadomośc do wyświetlenia dla usera</returns>
		public string GetMessage()
		{
			return this.message;
		}

	}

	/// <summary>
	/// Narzedzie - pomiar
	/// </summary>
	public class MapToolMeasure : MapTool
	{
		#region skladowe

		/// <summary>
		/// Zdarzenie informujące zainteresowane elementy o wyniku pomiaru
		/// </summary>
		public event MapToolMeasureEventHandler MapToolMeasureEventQuery;

		#endregion

		/// <summary>
		/// Pioro do rysowania odcinków pomiaru
		/// </summary>
		protected Pen shapePen = new Pen(Color.Yellow, 2.0f);

		/// <summary>
		/// pioro do rysowania znaczników punktów
		/// </summary>
		protected Pen pointMarkPen = new Pen(Color.Black, 1.0f);

		/// <summary>
		/// tabela pixeli przechowująca wszystkie punkty
		/// </summary>
		protected ArrayList pointList = new ArrayList();

		#region konstruktor

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolMeasure(TMLMapView mapView) : base(mapView)
  			{
				// stwoz liste punktów
				pointList = new System.Collections.ArrayList();
			}

		#endregion

		/// <summary>
		/// Czyszczenie gumki przy zmianie warstwy
		/// </summary>
		public void ClearMeasure()
		{
			// Points are screen pixels, so after any pan or zoom the stored path no longer matches
			// the map.
			if(this.pointList.Count > 0)
				this.pointList.Clear();

			//powiadom zaintresowanych aby usunęli pole statusowe
			if (MapToolMeasureEventQuery != null)
			{
				// An empty message tells listeners to clear the status field.
				String message = "";
				MapToolMeasureEventQuery(this, new MapToolMeasureEventArgs(message));
			}
		}

 		/// <summary>
		/// Wykonanie akcji po puszczeniu przycisku myszy
		/// </summary>
		/// <param name="mouseUp">Punkt na ekranie ktory odpowiada puszczeniu przycisku myszy</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseUp(Point mouseUp)
		{
			//dodaj wskazany punkt
			pointList.Add(mouseUp);

			//powiadom zainteresowanych o wyniku pomiaru
			if (MapToolMeasureEventQuery != null)
			{
				String message = GetMeasureAsString();
				MapToolMeasureEventQuery(this, new MapToolMeasureEventArgs(message));
			}

			// False keeps the tool alive so each click extends the same path.
			return false;
		}

		/// <summary>
		/// Wykonanie akcji po ruchu myszy
		/// </summary>
		/// <param name="mouseMove">Bieżący punkt myszy na ekranie</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseMove(Point mouseMove)
		{
			return true;
		}

		/// <summary>
		/// Metoda do rysowania zawartości w postaci tekstowej
		/// </summary>
		/// <returns>zawartośc tekstowa narzędzia np długość, powierzchnia itp</returns>
		protected virtual string GetMeasureAsString()
		{
			return "";
		}
	}

 	/// <summary>
	/// Narzędzie - odległość między punktami
	/// </summary>
	public class MapToolMeasureLength : MapToolMeasure
	{
		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolMeasureLength(TMLMapView mapView) : base(mapView)
		{
		}

		/// <summary>
		/// Metoda do rysowania akcji narzędzia
		/// </summary>
		/// <param name="graphics">obiekt graphics na którym malujemy czerwone elementy</param>
		protected override void AfterPaint(Graphics graphics)
		{
			//narysuj odcinek i ostatniego punktu do aktualnego położenia myszy
			if(!this.mouseMovePoint.IsEmpty && pointList.Count > 0)
				graphics.DrawLine(this.trackingPen, ((Point)pointList[pointList.Count-1]).X, ((Point)pointList[pointList.Count-1]).Y, this.mouseMovePoint.X, this.mouseMovePoint.Y);

			//narysuj wszystkie wyznaczone odcinki
			for (int i = 0; i < pointList.Count - 1; i++)
				graphics.DrawLine(this.shapePen, (Point)pointList[i], (Point)pointList[i+1]);

			//narysuj znacznik początkowy i końcowy
			if (pointList.Count > 0)
			{
				// Small 3 pixel crosses mark the first point and, with two or more points, the
				// last.
				graphics.DrawLine(pointMarkPen, ((Point)pointList[0]).X, ((Point)pointList[0]).Y - 3, ((Point)pointList[0]).X, ((Point)pointList[0]).Y + 3);
				graphics.DrawLine(pointMarkPen, ((Point)pointList[0]).X - 3, ((Point)pointList[0]).Y, ((Point)pointList[0]).X + 3, ((Point)pointList[0]).Y);
			}

			if (pointList.Count > 1)
			{
				int i = pointList.Count - 1;
				graphics.DrawLine(pointMarkPen, ((Point)pointList[i]).X, ((Point)pointList[i]).Y - 3, ((Point)pointList[i]).X, ((Point)pointList[i]).Y + 3);
				graphics.DrawLine(pointMarkPen, ((Point)pointList[i]).X - 3, ((Point)pointList[i]).Y, ((Point)pointList[i]).X + 3, ((Point)pointList[i]).Y);
			}

		}

		/// <summary>
		/// Metoda do rysowania zawartości w postaci tekstowej
		/// </summary>
		/// <returns>zawartośc tekstowa narzędzia np długość, powierzchnia itp</returns>
		protected override string GetMeasureAsString()
		{
			//suma odcikow
			double sumLength = 0;

			// Each stored pixel pair is converted to map units on demand, for example points 3 and
			// 4 units apart give 5; one point or none gives 0.
			for (int i = 0; i < pointList.Count-1; i++)
			{
				//wczytaj punkty w układzie mapy
				TMLPoint dp1 = mapView.Map.ScreenToRealPoint(((Point)pointList[i]).X, ((Point)pointList[i]).Y);
				TMLPoint dp2 = mapView.Map.ScreenToRealPoint(((Point)pointList[i + 1]).X, ((Point)pointList[i + 1]).Y);
				sumLength = sumLength + Math.Sqrt((dp1.X - dp2.X) * (dp1.X - dp2.X) + (dp1.Y - dp2.Y) * (dp1.Y - dp2.Y));
			}

			//zwróć wynik
			return sumLength.ToString("0.00") + " m";
		}
	}
}
