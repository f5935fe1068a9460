using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Media;


namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Narzedzie - przesun punkt
	/// </summary>
	public class MapToolEditMovePoint : MapTool
	{
		#region enumeratory

		/// <summary>
		/// Tryby edycji punktu
		/// </summary>
		public enum EditPointModeEnum : byte
		{
			/// <summary>
			/// Przemieszczanie punktu 
			/// </summary>
			MovePoint = 0,

			/// <summary>
			/// Przemieszczanie punktu z zachowaniem topologii układu liniowego
			/// </summary>
			MovePointTopology = 1,

			/// <summary>
			/// Usuwanie punktu
			/// </summary>
			DeletePoint = 2,

		};
		#endregion //enumeratory

		#region skladowe

		/// <summary>
		/// Promien kola oznaczajacego srodki odcinkow
		/// </summary>
		private const int circleR = 4;

		/// <summary>
		/// Tryb edycji punktów
		/// </summary>
		private EditPointModeEnum editPointMode;

		/// <summary>
		/// Tryb przyciagania
		/// </summary>
		private SnappingModeEnum snappingMode;

		/// <summary>
		/// Identyfikator konturu podczas edycji
		/// </summary>
		private int m_editedPartIndex;

		/// <summary>
		/// Identyfikator segmentu podczas edycji (leży między punktami)
		/// </summary>
		private int m_editedSegmentIndex;

		/// <summary>
		/// identyfikator wierzchołka podczas edycji
		/// </summary>
		private int m_editedPointIndex;

		/// <summary>
		/// Zmienna pioroa do narysowania kola ograniczającego przyciąganie
		/// </summary>
		private Pen snapPen;


		/// <summary>
		/// Promien w jakim znajdują się punkty przyciągane do zmienianego kształtu - w pikselach
		/// </summary>
		private int snapR;

		/// <summary>
		/// Edytowany kształt
		/// </summary>
		TMLGGeometry m_shape;

		#endregion //skladowe

		#region wlasciwosci

		/// <summary>
		/// Tryb edycji punktów
		/// </summary>
		public EditPointModeEnum EditPointMode
		{
			get { return this.editPointMode; }
			set { this.editPointMode = value; }
		}

		/// <summary>
		/// Tryb przyciagania 0-bez przyciagania, 1-do biezacej warstwy, 2-do wszystkich warstw
		/// </summary>
		public SnappingModeEnum SnappingMode
		{
			get { return this.snappingMode; }
			set { this.snappingMode = value; }
		}

		/// <summary>
		/// Promien w którym szuka sie punktów do przyciagania w pikselach
		/// </summary>
		public int SnappingR
		{
			get { return this.snapR; }
			set { this.snapR = value; }
		}

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="mapView"></param>
		public MapToolEditMovePoint(TMLMapView mapView)
			: base(mapView)
		{
			//ustaw parametry
			this.snapR = 11;
			// Defaults: plain move, no snapping, 11 pixel snap radius.
			this.editPointMode = EditPointModeEnum.MovePoint;
			this.snappingMode = SnappingModeEnum.None;

			//zeruj indexy
			this.m_editedPartIndex = -1;
			this.m_editedPointIndex = -1;
			this.m_editedSegmentIndex = -1;

			//brak shape
			this.m_shape = null;

			//wasChanged = true, aby zaznaczenia byly zawsze widoczne
			this.wasChanged = true;

			//narzedzie do narysowania konturu
			snapPen = new Pen(Color.Orange);
			snapPen.DashStyle = DashStyle.Dash;

			//jeśli nie jest wybrana żadna warstwa wektorowa to zakończ
			TMLVectorLayerBase activeLayer = this.mapView.Map.GetActiveLayer();
			// Without an active polygon layer with an editable shape, m_shape stays null and every
			// handler does nothing.
			if (activeLayer == null)
				return;

			//jeśli warstwa nie jest warstwą poligonową to zakończ
			if (activeLayer.GetShapeType() != TMLGGeometryType.Polygon)
				return;

			//jeśli jest wybrana warstwa wektorowa, która ma narzędznie do edycji kształtu to rozpocznij edycję
			TMLGGeometry shape = activeLayer.GetEditableShape();
			if (shape == null)
				return;

			//zapisz wskaźnik do shape
			this.m_shape = shape;
		}

		/// <summary>
		/// Wykonanie akcji po przyciśnięciu przycisku myszy
		/// </summary>
		/// <param name="mouseDown">Punkt na ekranie ktory odpowiada przyciśnięciu przycisku myszy</param>
		/// <returns>Powiadomienie o zniszczeniu narzędzia</returns>
		protected override bool AfterMouseDown(Point mouseDown)
		{
			//zainicjuj
			this.m_editedPartIndex = -1;
			this.m_editedPointIndex = -1;
			this.m_editedSegmentIndex = -1;

			//flaga odczytu zakończenia, jeśli została znaleziona wartość zwróć wartość
			bool ret = false;

			//szukaj najblizszego punktu, jeśli znajduj sie w strefie TOLERANCE pixeli to kończ
			if (m_shape != null)
			{
				//punkt znajdujący sie najbliżej myszy
				TMLPoint pFind, pNext, pPrev;

				//znajdź najbliższy punkt w kształcie
				int owi, nbid;
				double realX, realY;
				this.mapView.Map.ScreenToRealPoint(this.mouseDownPoint.X, this.mouseDownPoint.Y, out realX, out realY);
				TMLPoint tmpPoint;
				tmpPoint.X = realX;
				tmpPoint.Y = realY;
				// The hit test runs on the press point stored by the base class, converted to map
				// units, not on the mouseDown argument.
				double dist = m_shape.FindNearestPartAndPoint(tmpPoint, out owi, out nbid);

				//najdź punkt odległy o mniej niż 5 pixeli od mousedown
				if (dist < 5 * this.mapView.Map.GetMapUnitPerPixel() && owi >= 0 && nbid >= 0)
				{
					//zapisz indeks wybranego kontura/punktu
					this.m_editedPartIndex = owi;
					// A vertex hit leaves the segment index at -1, so mouse up moves the vertex
					// instead of inserting one.
					this.m_editedPointIndex = nbid;

					//wczytaj punkty poprzedni i następny

					//liczba punktów w konturze
					int tcpc = this.m_shape.GetPointsCount(this.m_editedPartIndex);

					//punkt wcześniejszy
					if (this.m_editedPointIndex == 0)
						pPrev = this.m_shape.GetPointCoords(this.m_editedPartIndex, tcpc - 2);
					else
						pPrev = this.m_shape.GetPointCoords(this.m_editedPartIndex, this.m_editedPointIndex - 1);

					//punkt następny
					if (this.m_editedPointIndex == tcpc - 1)
						pNext = this.m_shape.GetPointCoords(this.m_editedPartIndex, 0);
					else
						pNext = this.m_shape.GetPointCoords(this.m_editedPartIndex, this.m_editedPointIndex + 1);

					//wczytaj to sie punkt na ekran screen
					TMLPoint sPrev = this.mapView.Map.RealToScreenPoint(pPrev);
					// Neighbours are kept in screen pixels so the rubber band can be drawn in
					// AfterPaint without reconverting.
					TMLPoint sNext = this.mapView.Map.RealToScreenPoint(pNext);

					//zapisz współrzędne
					this.prevPoint.X = (int)sPrev.X;
					this.prevPoint.Y = (int)sPrev.Y;
					this.nextPoint.X = (int)sNext.X;
					this.nextPoint.Y = (int)sNext.Y;
					// Starting the move point at the press point keeps the rubber band from
					// jumping to a stale position before the first move.
					this.mouseMovePoint = mouseDown;	// ustawione aby gumka nie miała skoku

					//zakoncz
					ret = true;
				}
				else
				{
					//wyszukaj czy znajduje sie kliknięcie obok z middle punktem ?
					if (this.editPointMode == EditPointModeEnum.MovePoint)
					{
						//zainicjuj
						int foundPartIndex = -1;
						// Midpoint handles are only offered in plain move mode; topology and
						// delete modes ignore clicks away from vertices.
						int foundSegmentIndex = -1;		// oznacza zaznaczenie srodka miedzy foundSegmentIndex, a foundSegmentIndex+1 

						//znajdz part i segment
						for (int ipi = 0; ipi < this.m_shape.GetPartsCount() && !ret; ipi++)
						{
							//przejdz po punktach z wyjatkiem poprzedniego i następnego od mouse down
							for (int ipoi = 0; ipoi < this.m_shape.GetPointsCount(ipi) - 1 && !ret; ipoi++)
							{
								//wyszukanie punktu na przecieciu sie odcinków
								pFind = this.m_shape.GetPointCoords(ipi, ipoi);
								pNext = this.m_shape.GetPointCoords(ipi, ipoi + 1);

								//konwersja na ekran screen
								TMLPoint sFind = this.mapView.Map.RealToScreenPoint(pFind);
								TMLPoint sNext = this.mapView.Map.RealToScreenPoint(pNext);

								//zapisz współrzędne
								if (Math.Sqrt(Math.Pow(sFind.X - sNext.X, 2) + Math.Pow(sFind.Y - sNext.Y, 2)) > 16)	// segment musi być wiekszy niż 16 pixeli, aby nie husać
								{
									//punkt poczatku
									Point sMiddle = new Point();
									// Screen midpoint, for example ends at x 10 and 40 give 25;
									// the click must fall within circleR pixels of it.
									sMiddle.X = (int)(sFind.X + sNext.X) / 2;
									sMiddle.Y = (int)(sFind.Y + sNext.Y) / 2;

									//porównaj czy w tolerancji
									if (Math.Sqrt(Math.Pow(sMiddle.X - mouseDown.X, 2) + Math.Pow(sMiddle.Y - mouseDown.Y, 2)) <= circleR)
									{
										//zapisz dane zaznaczonego segmentu
										foundPartIndex = ipi;
										// The new vertex will be inserted after foundSegmentIndex,
										// between it and the next point; the !ret loop guards stop
										// at the first match.
										foundSegmentIndex = ipoi;

										//zapisz identyfikator punktu
										int tcpc = this.m_shape.GetPointsCount(foundPartIndex);

										//punkt wcześniejszy
										if (foundSegmentIndex == 0)
											pPrev = this.m_shape.GetPointCoords(foundPartIndex, 0);
										else
											pPrev = this.m_shape.GetPointCoords(foundPartIndex, foundSegmentIndex);

										//punkt następny
										if (foundSegmentIndex == tcpc - 1)
											pNext = this.m_shape.GetPointCoords(foundPartIndex, foundSegmentIndex + 1);
										else
											pNext = this.m_shape.GetPointCoords(foundPartIndex, foundSegmentIndex + 1);

										//wczytaj to sie punkt na ekran screen
										TMLPoint sPrev = this.mapView.Map.RealToScreenPoint(pPrev);
										TMLPoint sNext2 = this.mapView.Map.RealToScreenPoint(pNext);

										//zapisz współrzędne
										this.prevPoint.X = (int)sPrev.X;
										this.prevPoint.Y = (int)sPrev.Y;
										this.nextPoint.X = (int)sNext2.X;
										this.nextPoint.Y = (int)sNext2.Y;
										this.mouseMovePoint = mouseDown;	// ustawione aby gumka nie miała skoku

										//przepisz indeksy zaznaczenia
										this.m_editedPartIndex = foundPartIndex;
										this.m_editedSegmentIndex = foundSegmentIndex;

										//zakoncz
										ret = true;
									}
								}
							}
						}
					}
				}
			}
			// True only when a vertex or a midpoint handle was picked.
			return ret;
		}

		/// <summary>
		/// Wykonanie czynnosci po puszczeniu przycisku myszy
		/// </summary>
		/// <param name="mouseUp">Bieżacy kursorp unkt na ekranie</param>
		/// <returns>Powiadomienie o tym, czy wykonano akcję planowaną</returns>
		protected override bool AfterMouseUp(Point mouseUp)
		{
			//flagi do sprawdzenie czy wygenerowano punkty
			bool ret = false;

			//sprawdz aktywną warstwę
			if (m_shape != null)
			{
				//tryb usuwania punktu
				if (this.editPointMode == TalvaVo.TML.Windows.MapToolEditMovePoint.EditPointModeEnum.DeletePoint)
				{
					// In delete mode only vertex hits count; a midpoint hit leaves the point index
					// at -1 and does nothing.
					if (m_editedPartIndex != -1 && m_editedPointIndex != -1)
					{
						//usuń punkt (jeżeli liczba punktów w konturze nie jest najmniejsza to usuń punkt jeśli nie, usuń całą działkę)
						if (m_shape.GetPointsCount(this.m_editedPartIndex) > 4)
						{
							//usuń wybrany punkt
							this.m_shape.RemovePoint(this.m_editedPartIndex, this.m_editedPointIndex);
							ret = true;
							this.wasChanged = true;
						}
						else
						{
							// The last remaining part is never removed; the user only hears a
							// warning sound.
							if (m_shape.GetPartsCount() > 1)
							{
								//usuń całą działkę
								this.m_shape.RemovePart(this.m_editedPartIndex);
								ret = true;
								this.wasChanged = true;
							}
							else
								SystemSounds.Asterisk.Play();
						}
					}
				}
				else
				{
					//przemieszczanie punktu z zachowaniem topologii
					if (this.editPointMode == EditPointModeEnum.MovePointTopology)
					{
						//utwórz obiekt warst wektorowej
						TMLVectorLayerBase activeLayer = this.mapView.Map.GetActiveLayer();
						// In topology mode the layer is told about the move first, then the
						// general vertex update below still runs.
						if (activeLayer != null && activeLayer.GetEditMode() == TMLVectorLayerEditMode.EditShape)
						{
							//pobierz punkt końcowy
							TMLPoint newPoint = this.mapView.Map.ScreenToRealPoint(mouseUp.X, mouseUp.Y);
							activeLayer.MovePointInEdition(this.m_editedPartIndex, this.m_editedPointIndex, newPoint.X, newPoint.Y);
						}
					}
					//sprawdź czy zmienić wartość pointa
					if (m_editedPartIndex != -1 && m_editedPointIndex != -1)
					{
						//zmienianie potkatu
						TMLPoint newPoint = this.mapView.Map.ScreenToRealPoint(mouseUp.X, mouseUp.Y);
						// With snapping on, the snapped point replaces the raw cursor position
						// rather than adjusting it.
						if (this.snappingMode == SnappingModeEnum.SnapCurrent)
						{
							//przyciągnij do warstwy
							newPoint = this.FindSnapPoint(snapR, mouseUp.X, mouseUp.Y);
						}
						if (this.snappingMode == SnappingModeEnum.SnapAll)
						{
							newPoint = this.FindAllLayerSnapPoint(snapR, mouseUp.X, mouseUp.Y);
						}
						// Writes straight into the editable shape; nothing is persisted until
						// SaveChanges.
						m_shape.SetPointCoords(m_editedPartIndex, m_editedPointIndex, newPoint);

						ret = true;
						this.wasChanged = true;
					}

					//sprawdź czy wstawić punkt w środku linii
					if (m_editedPartIndex != -1 && m_editedSegmentIndex != -1)
					{
						//punkt który dalej wstawimy
						TMLPoint newPoint = this.mapView.Map.ScreenToRealPoint(mouseUp.X, mouseUp.Y);
						if (this.snappingMode == SnappingModeEnum.SnapCurrent)
						{
							//przyciągnij do warstwy
							newPoint = this.FindSnapPoint(snapR, mouseUp.X, mouseUp.Y);
						}
						if (this.snappingMode == SnappingModeEnum.SnapAll)
						{
							//przyciągnij do warstwy
							newPoint = this.FindAllLayerSnapPoint(snapR, mouseUp.X, mouseUp.Y);
						}

						//wstaw środkowy punkt
						this.m_shape.InsertPoint(this.m_editedPartIndex, this.m_editedSegmentIndex + 1, newPoint);

						//zakończ
						ret = true;
						this.wasChanged = true;
					}
				}
			}

			//wyzeruj oraz zakończ
			this.m_editedPartIndex = -1;
			this.m_editedPointIndex = -1;
			this.m_editedSegmentIndex = -1;
			// Indexes are cleared on every release so the next paint draws no rubber band or
			// highlight.
			return ret;
		}


		/// <summary>
		/// Metoda do rysowania akcji narzędzia
		/// </summary>
		/// <param name="graphics">obiekt graphics na którym malujemy czerwone elementy</param>
		protected override void AfterPaint(Graphics graphics)
		{
			//jeżeli warstwy i kształtu nie ma to zakończ
			if (m_shape == null)
				return;

			//środki odcinków rysuj tylko w trybie przesuwania punktu
			if (this.editPointMode == EditPointModeEnum.MovePoint)
			{
				// These pens are created on each paint of move mode.
				Pen pen = new Pen(Color.Black, 1);
				pen.DashStyle = DashStyle.Dash;

				Pen selpen = new Pen(Color.Black, 2);
				selpen.DashStyle = DashStyle.Dash;

				//narysuj wszystkie punkty z wyłączeniem punktu edytowanego
				for (int ipi = 0; ipi < this.m_shape.GetPartsCount(); ipi++)
				{
					//przejdz po punktach z wyjatkiem poprzedniego i następnego od mouse down
					for (int ipoi = 0; ipoi < this.m_shape.GetPointsCount(ipi) - 1; ipoi++)
					{
						//wyszukanie punktu na przecieciu sie odcinków
						TMLPoint Find = this.m_shape.GetPointCoords(ipi, ipoi);
						TMLPoint Next = this.m_shape.GetPointCoords(ipi, ipoi + 1);

						//konwersja na ekran screen
						TMLPoint sFind = this.mapView.Map.RealToScreenPoint(Find);
						TMLPoint sNext = this.mapView.Map.RealToScreenPoint(Next);

						//zapisz współrzędne
						if (Math.Sqrt(Math.Pow(sFind.X - sNext.X, 2) + Math.Pow(sFind.Y - sNext.Y, 2)) > 16)	// segment musi być wiekszy niż 16 pixeli, aby nie husać
						{
							//narysowetylko środek
							TMLPoint sMiddle;
							// The handle of the segment being split follows the mouse and is drawn
							// with the thicker pen.
							if (this.m_editedPartIndex != ipi || this.m_editedSegmentIndex != ipoi)
							{
								sMiddle = this.mapView.Map.RealToScreenPoint((Find.X + Next.X) / 2, (Find.Y + Next.Y) / 2);
								graphics.DrawEllipse(pen, (float)sMiddle.X - circleR, (float)sMiddle.Y - circleR, 2 * circleR, 2 * circleR);
							}
							else
							{
								sMiddle.X = mouseMovePoint.X;
								sMiddle.Y = mouseMovePoint.Y;
								graphics.DrawEllipse(selpen, (float)sMiddle.X - circleR, (float)sMiddle.Y - circleR, 2 * circleR, 2 * circleR);
							}
						}
					}
				}
			}

			//narysuj editowany punkt
			if (this.m_editedPartIndex != -1 && this.m_editedPointIndex != -1)
			{
				//wczytaj punkt realny
				TMLPoint rPoint = this.m_shape.GetPointCoords(this.m_editedPartIndex, this.m_editedPointIndex);
				// DrawEditedPoint draws through a native device context, which must be released
				// before Graphics is used again.
				IntPtr dc = graphics.GetHdc();
				this.mapView.Map.DrawEditedPoint(dc, rPoint.X, rPoint.Y);
				graphics.ReleaseHdc(dc);
			}

			//narysuj edytowaany odcinek
			if (this.editPointMode != EditPointModeEnum.DeletePoint && this.m_editedSegmentIndex != -1 && this.m_editedPartIndex != -1)
			{
				//wczytaj punkty rzeczywiste
				TMLPoint rPrev = this.m_shape.GetPointCoords(this.m_editedPartIndex, this.m_editedSegmentIndex);
				TMLPoint rNext = this.m_shape.GetPointCoords(this.m_editedPartIndex, this.m_editedSegmentIndex + 1);

				//narysuj punkty segmentu edytowanego
				IntPtr dc = graphics.GetHdc();
				this.mapView.Map.DrawEditedPoint(dc, rPrev.X, rPrev.Y);
				this.mapView.Map.DrawEditedPoint(dc, rNext.X, rNext.Y);
				graphics.ReleaseHdc(dc);
			}

			//narysuj odcinek linii
			if (this.editPointMode != EditPointModeEnum.DeletePoint)
			{
				// The rubber band needs prevPoint and nextPoint, which are only set when a vertex
				// or segment was picked on mouse down.
				if ((this.m_editedPartIndex != -1 && this.m_editedPointIndex != -1) || (this.m_editedSegmentIndex != -1 && this.m_editedPartIndex != -1))
				{
					//narysuj edytowane linie w miejscu myszy
					graphics.DrawLine(this.trackingPen, this.prevPoint.X, this.prevPoint.Y, this.mouseMovePoint.X, this.mouseMovePoint.Y);
					graphics.DrawLine(this.trackingPen, this.nextPoint.X, this.nextPoint.Y, this.mouseMovePoint.X, this.mouseMovePoint.Y);

					//narysuj ograniczenie przyciągania
					if (snappingMode != SnappingModeEnum.None)
						graphics.DrawEllipse(snapPen, this.mouseMovePoint.X - this.snapR, this.mouseMovePoint.Y - this.snapR, 2 * this.snapR, 2 * this.snapR);
				}
			}
		 }

		/// <summary>
		/// Metoda do zapisu zmian
		/// </summary>
		/// <returns>Czy udało się zmienić</returns>
		public override bool SaveChanges()
		{
			//zapisz zmieny, które wprowadzono
			bool ret = this.SaveEditedObject();

			//zeruj shape i indeks
			this.m_shape = null;
			// Clearing the shape disables further editing by this tool until a new tool is
			// created.
			this.m_editedPartIndex = -1;
			this.m_editedPointIndex = -1;
			this.m_editedSegmentIndex = -1;
			this.wasChanged = false;

			//zakończ
			return ret;
		}

		/// <summary>
		/// Metoda do anulowania zmian
		/// </summary>
		/// <returns>Czy udało się anulować</returns>
		public override bool CancelChanges()
		{
			//anuluj zmiany, które wprowadzono
			bool ret = this.CancelEditedObject();

			//zeruj shape
			this.m_shape = null;
			// Unlike SaveChanges, the edit indexes are left as they are; the shape being null
			// already stops all edits.
			this.wasChanged = false;

			//zakończ
			return ret;
		}

	}
}
