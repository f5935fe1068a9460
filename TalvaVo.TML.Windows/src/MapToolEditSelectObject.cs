using System;
using System.Drawing;
using System.Windows.Forms;


namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Delegata do powiadamiania o wykonaniu zaznaczenia w mapie
	/// </summary>
	public delegate void MapToolAfterSelectionEventHandler(Object sender, MapToolAfterSelectionEventArgs e);

	/// <summary>
	/// Argumenty metody do powiadamiania o wykonaniu zaznaczenia w mapie
	/// </summary>
	public class MapToolAfterSelectionEventArgs : EventArgs
	{

		#region skladowe

		/// <summary>
		/// Ilośc zaznaczonych
		/// </summary>
		private int totalSelectionCount;

		/// <summary>
		/// Informacja na jednej linii o zaznaczonych obiektach
		/// </summary>
		private string totalSelectionInfo;
		#endregion

		#region wlasciwosci

		/// <summary>
		/// ilość zaznaczonych objektów
		/// </summary>
		public int TotalSelectionCount
		{
			get { return this.totalSelectionCount; }
		}

		#endregion //wlasciwosci

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="layerName">Nazwa warstwy</param>
		/// <param name="selectionCount">ilość zaznaczonych z tej warstwy</param>
		public MapToolAfterSelectionEventArgs(string layerName, int selectionCount)
		{
			this.totalSelectionCount = selectionCount;
			// The info line always holds the layer name and count; with no active layer the name
			// is empty and the count 0.
			this.totalSelectionInfo = string.Format("Warstwa: {0}, Ilość zaznaczonych: {1}", layerName, selectionCount);
		}

		/// <summary>
		/// Metoda udostępniająca informację zaznaczonych obiektach 
		/// </summary>
		/// <returns>Informacja na jednej linii o zaznaczonych obiektach</returns>
		public string GetTotalSelectionInfo()
		{
			return this.totalSelectionInfo;
		}

	}

	/// <summary>
	/// Narzedzie - selekcja obiektów
	/// </summary>
	public class MapToolEditSelectObject : MapToolZoom
	{
		#region skladowe

		/// <summary>
		/// Poprzedni obiekt rysujący zaznaczenia
		/// </summary>
		private TMLVectorRenderer prevSelectionRenderer;

		/// <summary>
		/// Zdarzenie informujące zainteresowane elementy, że wykonano selcekę i można jej odczytać wybrane elementy itd
		/// </summary>
		public event MapToolAfterSelectionEventHandler MapToolAferSelectionEventQuery;

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolEditSelectObject(TMLMapView mapView)
			: base(mapView)
		{
			// The renderer is captured once at creation, from whatever layer is active then.
			TMLVectorLayerBase activeLayer = this.mapView.Map.GetActiveLayer();
			if (activeLayer != null)
				this.prevSelectionRenderer = activeLayer.GetSelectionVectorRenderer();
			else
				this.prevSelectionRenderer = null;
		}

		/// <summary>
		/// Wykonanie zakończenia narzędzia zaznaczajacego
		/// </summary>
		/// <param name="mouseUp">Punkt na ekranie, gdzie zakończono operacje narzędziem</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseUp(System.Drawing.Point mouseUp)
		{

			//utwórz obiekt warst wektorowej
			TMLVectorLayerBase activeLayer = this.mapView.Map.GetActiveLayer();
			if (activeLayer != null)
			{

				//bez Ctrl i Shift zaznaczenie zaczyna się od nowa
				if (Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift)
					activeLayer.ClearSelection();

				//zabezpieczenie przed pustym prostokątem
				if (this.mouseDownPoint == mouseUp)
				{
					// A plain click is widened to a 1 pixel rectangle so the selection area is
					// never empty.
					mouseUp.X = this.mouseDownPoint.X + 1;
					mouseUp.Y = this.mouseDownPoint.Y + 1;
				}
				//zaznacz obiekty w prostokącie
				TMLRectangle mouseSpaceRectangle = new TMLRectangle(this.mapView.Map.ScreenToRealPoint(this.mouseDownPoint.X, this.mouseDownPoint.Y),
					this.mapView.Map.ScreenToRealPoint(mouseUp.X, mouseUp.Y));
				activeLayer.AddSelectionByRectangle(mouseSpaceRectangle);

				//zdarzenie powiadamiające o wykonaniu zmiany zaznaczeń
				int totalSelectionCount = activeLayer.GetSelectionCount();
				// Subscribers are notified after every release, even when the selection did not
				// change.
				if (MapToolAferSelectionEventQuery != null)
				{
					string layerName = activeLayer.GetName();
					MapToolAferSelectionEventQuery(this, new MapToolAfterSelectionEventArgs(layerName, totalSelectionCount));
				}
			}
			else
			{
				//zdarzenie powiadamiające o wykonaniu zmiany zaznaczeń
				if (MapToolAferSelectionEventQuery != null)
				{
					MapToolAferSelectionEventQuery(this, new MapToolAfterSelectionEventArgs("", 0));
				}
			}
			// This tool, like the zoom tools it derives from, ends after one rectangle.
			return true;
		}
	}
}
