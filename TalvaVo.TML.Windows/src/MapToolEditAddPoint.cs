using System.Drawing;
using System.Drawing.Drawing2D;


namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Narzedzie - punkt w polu
	/// </summary>
	public class MapToolEditAddPoint : MapTool
	{
		/// <summary>
		/// Indeks konturu, do którego dodawane są punkty
		/// </summary>
		private int editedPartIndex;

		/// <summary>
		/// Zmienna pioroa do narysowania kola ograniczającego przyciąganie
		/// </summary>
		private Pen snapPen;

		/// <summary>
		/// Tryb przyciagania
		/// </summary>
		private SnappingModeEnum snappingMode;

		/// <summary>
		/// Promien w którym szuka sie punktów do przyciagania
		/// </summary>
		private int snapR;

		#region wlasciwosci

		/// <summary>
		/// Tryb przyciagania 0-bez przyciagania, 1-do biezacej warstwy, 2-do wszystkich warstw
		/// </summary>
		public SnappingModeEnum SnappingMode
		{
			get { return this.snappingMode; }
			set { this.snappingMode = value; }
		}

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolEditAddPoint(TMLMapView mapView)
			: base(mapView)
		{
			//ustaw wartość początkową
			snapR = 11;               //promień przyciągania
			snappingMode = SnappingModeEnum.None;     // tryb do przyciagania punktów bez przyciagania
			editedPartIndex = -1;      // brak edytowanego konturu

			//do narysowania kola ograniczającego przyciąganie
			snapPen = new Pen(Color.Orange);
			snapPen.DashStyle = DashStyle.Dash;

			//jeśli zaznaczono więcej niż jeden obiekt, wyczyść zaznaczenie
			TMLVectorLayerBase activeLayer = this.mapView.Map.GetActiveLayer();
			if (activeLayer != null)
			{
				// With more than one object selected, the first click would create a new shape
				// instead of a new part.
				if (activeLayer.GetSelectionCount() > 1)
					activeLayer.ClearSelection();
			}
		}

		/// <summary>
		/// Wykonanie akcji po przyciśnięciu przycisku myszy
		/// </summary>
		/// <param name="mouseDown">Punkt na ekranie ktory odpowiada przyciśnięciu przycisku myszy</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseDown(Point mouseDown)
		{
			return false;
		}

		/// <summary>
		/// Wykonanie czynności po puszczeniu przycisku myszy
		/// </summary>
		/// <param name="mouseUp">Bieżacy kursorp unkt na ekranie</param>
		/// <returns>Powiadomienie o tym czy wykonano akcję planowaną - pracowano z warstwą</returns>
		protected override bool AfterMouseUp(Point mouseUp)
		{
			//zdobądź warstwę aktywną, jeśli nie prawda to zakoncz
			TMLVectorLayerBase activeLayer = mapView.Map.GetActiveLayer();
			if (activeLayer != null)
			{
				//jeśli warstwa nie jest edytowana, rozpocznij edycję
				if (activeLayer.GetEditMode() == TMLVectorLayerEditMode.editModeView)
				{
					//przeczytaj liczbe wszystkichh zaznaczeń
					if (activeLayer.GetSelectionCount() == 1)
					{
						//opcja 1 - dodaj nowy kontur do zaznaczonego kształtu
						//edycja, wczytaj edytowalny kształt
						int recordIndex = activeLayer.GetSelectionShapeIndex(0);

						//nowy kontur zostanie dodany za istniejącymi
						this.editedPartIndex = activeLayer.GetShape(recordIndex).GetPartsCount();

						//włącz edycję kształtu
						activeLayer.ClearSelection();
						activeLayer.EditShape(recordIndex);
					}
					else
					{
						//opcja 2 - utwórz nowy kształt
						activeLayer.ClearSelection();
						activeLayer.AddNewShape();
						this.editedPartIndex = 0;       // pierwszy kontur nowego kształtu
					}
				}

				//jeżeli jest tryb edycji to zdobądz punkt
				if (activeLayer.GetEditMode() != TMLVectorLayerEditMode.editModeView)
				{
					//wczytaj nowy point
					TMLPoint newPoint = mapView.Map.ScreenToRealPoint(mouseUp.X, mouseUp.Y);
					if (snappingMode == SnappingModeEnum.SnapCurrent)
					{
						//przyciągnij do warstwy
						newPoint = FindSnapPoint(snapR, mouseUp.X, mouseUp.Y);
					}
					if (snappingMode == SnappingModeEnum.SnapAll)
					{
						//przyciągnij do warstwy
						newPoint = FindAllLayerSnapPoint(snapR, mouseUp.X, mouseUp.Y);
					}

					//dodaj point do konturu
					if (activeLayer.GetEditableShape().GetPartsCount() < (this.editedPartIndex + 1))
					{
						//kontura nie istnieje
						activeLayer.GetEditableShape().AddPart(newPoint);
					}
					else
					{
						activeLayer.GetEditableShape().AddPoint(editedPartIndex, newPoint);
					}
				}

				//flaga zmiany
				this.wasChanged = true;
			}
			// True ends the click; each release adds one point.
			return true;
		}

		/// <summary>
		/// Metoda do zapisu zmian
		/// </summary>
		/// <returns>Czy udało się zmienić</returns>
		public override bool SaveChanges()
		{
			//flaga zmiany
			this.wasChanged = false;
			// The flag is cleared before saving, so it stays false even if saving fails.
			return this.SaveEditedObject();
		}

		/// <summary>
		/// Metoda do anulowania zmian
		/// </summary>
		/// <returns>Czy udało się anulować</returns>
		public override bool CancelChanges()
		{
			//flaga zmiany
			this.wasChanged = false;
			return this.CancelEditedObject();
		}

		/// <summary>
		/// Metoda do rysowania akcji narzędzia
		/// </summary>
		/// <param name="graphics">obiekt graphics na którym malujemy czerwone elementy</param>
		protected override void AfterPaint(Graphics graphics)
		{
			//rysuj ograniczenie przyciągania jeżeli zaznaczono
			if (this.snappingMode != SnappingModeEnum.None && !this.mouseMovePoint.IsEmpty)
				graphics.DrawEllipse(snapPen, this.mouseMovePoint.X - this.snapR, this.mouseMovePoint.Y - this.snapR, 2 * this.snapR, 2 * this.snapR);
		}

	}
}
