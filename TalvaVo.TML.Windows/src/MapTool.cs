using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Media;
using System.Windows.Forms;

namespace TalvaVo.TML.Windows
{
	/**
	 * @class MapTool
	 * @brief Klasa abstrakcyjna opisuj¹ca narzêdzia u¿ywane w pe³noekranowym TMLMapView.
	 */
	public abstract class MapTool : IDisposable
	{
		protected TMLMapView mapView;
		protected Point mouseDownPoint;
		protected Point mouseMovePoint;
		protected Point prevPoint;
		protected Point nextPoint;
		protected Point prevMovePoint;
		protected Pen trackingPen;
		protected bool wasChanged;

		/**
		 * @brief Konstruktor. Ustawia domyślne wartości pól narzędzia i zapamiętuje widok mapy.
		 */
		protected MapTool(TMLMapView mapView)
		{ 
			wasChanged = false;
			trackingPen = new System.Drawing.Pen(Color.LimeGreen); 
			trackingPen.DashStyle = DashStyle.Dash;
			mouseDownPoint = Point.Empty;
			mouseMovePoint = Point.Empty;
			this.mapView = mapView; 
		}

		/**
		 * @brief Procedura obsługi zdarzenia naciśnięcia przycisku myszy
		 * 
		 * Procedura zapamiętuje punkt naciśnięcia jako punkt naciśnięcia i przesunięcia kursora.
		 * Następnie procedura zwraca odpowiedź procedury wirtualnej AfterMouseDown() z klasy MapTool. 
		 */
		public bool MouseDown(Point mousePoint) 
		{
			mouseDownPoint = mousePoint;
			mouseMovePoint = mousePoint;
			prevMovePoint = mousePoint;
			return AfterMouseDown(mouseDownPoint);
		}

		/**
		 * @brief Procedura obsługi zdarzenia przesunięcia kursora myszy po TMLMapView.
		 * 
		 * Procedura zapamiętuje poprzedni i bieżący punkt kursora, a następnie zwraca
		 * odpowiedź procedury wirtualnej AfterMouseMove() z klasy MapTool.
		 */
		public bool MouseMove(Point mousePoint) 
		{
			// Point.Empty marks a drag that has not started, so after MouseUp the next move keeps
			// its previous point.
			if(!mouseMovePoint.IsEmpty)
				prevMovePoint = mouseMovePoint;
			mouseMovePoint = mousePoint;
			return AfterMouseMove(mouseMovePoint);
		}

		/**
		 * @brief Procedura zwraca odpowiedŸ procedury wirtualnej AfterMouseUp() z klasy MapTool. 
		 */
		public bool MouseUp(Point mousePoint)
		{
			mouseMovePoint = mousePoint;
			bool retVal = AfterMouseUp(mousePoint);
			// Both points go back to Empty after AfterMouseUp runs, so overrides can still read
			// the drag points.
			mouseDownPoint = Point.Empty;
			mouseMovePoint = Point.Empty;
			return retVal;
		}

		/**
		 * @brief Procedura przesy³a podan¹ jako parametr obiekt klasy Graphics do wirtualnej procedury AfterPaint() klasy MapTool.
		 */
		public void Paint(Graphics graphics) 
		{
			AfterPaint(graphics);
		}

		/**
		 * @brief Procedura wirtualna uruchamiana po naciśnięciu przycisku myszy w TMLMapView. Procedura zwraca false.
		 */
		protected virtual bool AfterMouseDown(Point mouseDown) 
		{
			return false;
		}

		/**
		 * @brief Procedura wirtualna uruchamiana po przesunięciu kursora myszy w TMLMapView. Procedura zwraca false. 
		 */
		protected virtual bool AfterMouseMove(Point mouseMove) 
		{
			return false;
		} 

		/**
		 * @brief Procedura wirtualna uruchamiana po zwolnieniu przycisku myszy w TMLMapView. Procedura zwraca false. 
		 */
		protected virtual bool AfterMouseUp(Point mouseUp) 
		{
			return false;
		} 
		
		/**
		 * @brief Procedura wirutalna uruchamiana po aktualizacji widoku. Procedura nie zwraca ¿adnych wartoœci.
		 */
		protected virtual void AfterPaint(Graphics graphics){}

		/**
		 * @brief Procedura wirtualna uruchamiana przy anulowaniu zmian. Procedura ustawia parametr wasChanged= false. 
		 */
		public virtual bool CancelChanges()
		{
			wasChanged = false;
			return true;
		}

		/**
		 * @brief Procedura wirtualna zwraca wartość parametru wasChanged. 
		 */
		public virtual bool Changed()
		{
			return wasChanged;
		}

		/**
		 * @brief Niszczy obiekt i zwalnia wszystkie przypisane mu zasobu. 
		 */
		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing) {}

		/**
		 * Zapisuje edytowany kszta³t bêd¹cy aktywnym obiektem edycji
		 */
		protected bool SaveEditedObject()
		{
			TMLVectorLayerBase vectorLayer = mapView.Map.GetActiveLayer();
			if (vectorLayer != null && vectorLayer.GetEditMode() != TMLVectorLayerEditMode.NoEdition)
			{
				TMLGGeometry tmlGGeometry = vectorLayer.GetEditableShape();
				if (tmlGGeometry != null)
				{
					// A polygon whose first part has fewer than three points is refused with a
					// warning instead of being saved.
					if (vectorLayer.GetShapeType() == TMLGGeometryType.Polygon && tmlGGeometry.GetPointsCount(0) < 3)
					{
						MessageBox.Show("Za mała liczba punktów, aby zapisać obiekt", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					return vectorLayer.UpdateShape();
				}
			}
			return false;
		}
		/**
		 * Usuwa edytowany kszta³t bêd¹cy aktywnym obiektem edycji
		 */
		protected bool CancelEditedObject()
		{
			TMLVectorLayerBase vectorLayer = mapView.Map.GetActiveLayer();
			if (vectorLayer != null && vectorLayer.GetEditMode() != TMLVectorLayerEditMode.NoEdition)
			{
				TMLGGeometry tmlGGeometry = vectorLayer.GetEditableShape();
				if (tmlGGeometry != null)
				{
					return vectorLayer.CancelUpdateShape();
				}
			}
			return false;
		}

		protected bool FindSnapPointInLayer(TMLVectorLayerBase vectorLayer, int snapR, int screenX, int screenY, out TMLPoint point) 
		{
			point.X = 0;
			point.Y = 0;
			TMLPoint  mapPoint = mapView.Map.ScreenToRealPoint(screenX, screenY);
			// A point snapR pixels to the right turns the pixel radius into a map distance for the
			// final check.
			TMLPoint  mapPointR = mapView.Map.ScreenToRealPoint(screenX + snapR, screenY);
			int shapeSnap = -1;
			int partSnap = -1;
			int pointSnap = -1;
			double distSnap = 0;

			if (vectorLayer != null)
			{
				//zaznacz wszystkie obiekty w zasiêgu snap
				vectorLayer.ClearSelection();
				int editableIndex = vectorLayer.GetEditableShapeIndex();
				// The search box is one pixel larger than the radius on each side, so points on
				// its edge are still found.
				vectorLayer.AddSelectionByRectangle(new TMLRectangle(mapView.Map.ScreenToRealPoint(screenX - snapR - 1, screenY - snapR - 1),
					mapView.Map.ScreenToRealPoint(screenX + snapR + 1, screenY + snapR + 1)));
				int seleCount = vectorLayer.GetSelectionCount();
				if (seleCount > 0)
				{
					//znajdz kszta³t i punkt w najmniejszej odleg³oœci od punktu klikniêcia
					for (int i = 0; i < seleCount; i++) 
					{
						int seleIndex = vectorLayer.GetSelectionShapeIndex(i);
						// The shape being edited is skipped, so a point never snaps to its own
						// vertices.
						if (seleIndex != editableIndex)
						{
							TMLGGeometry shape = vectorLayer.GetShape(seleIndex);
							for (int part = 0; part < shape.GetPartsCount(); part++) 
							{
								int partPointsCount = shape.GetPointsCount(part);
								for (int j = 0; j < partPointsCount; j++) 
								{
									TMLPoint pnt = shape.GetPointCoords(part, j);
									double dist = Math.Sqrt(Math.Pow(pnt.X - mapPoint.X, 2) + Math.Pow(pnt.Y - mapPoint.Y, 2));
									// The first candidate always wins, and after that only a
									// strictly closer one, so ties keep the earliest.
									if (shapeSnap == -1 || dist < distSnap) 
									{
										shapeSnap = seleIndex;
										partSnap = part;
										pointSnap = j;
										distSnap = dist;
									}
								}
							}
						}
					}
					//wyczysc selekcje
					vectorLayer.ClearSelection();
					// Vertices inside the square but beyond the radius, such as its corners, are
					// rejected here.
					if (shapeSnap != -1 && distSnap <= Math.Sqrt(Math.Pow(mapPointR.X - mapPoint.X, 2) + Math.Pow(mapPointR.Y - mapPoint.Y, 2))) 
					{
						//odnajdz punkt w warstwie i zwroc jego wspolrzedne
						TMLGGeometry shape = vectorLayer.GetShape(shapeSnap);
						point = shape.GetPointCoords(partSnap, pointSnap);
						return true;
					}
				}
				//wyczysc selekcje
				vectorLayer.ClearSelection();
			}
			return false;
		}

		/**
		 * Procedura znajduje w aktywnej warstwie punkt przyciągania kursora do najbliższego punktu w zasięgu snapR
		 */
		protected TMLPoint FindSnapPoint(int snapR, int screenX, int screenY) 
		{
			TMLVectorLayerBase vectorLayer = mapView.Map.GetActiveLayer();
			if (vectorLayer != null)
			{
				TMLPoint point;
				if (FindSnapPointInLayer(vectorLayer, snapR, screenX, screenY, out point))
				{
					// A beep tells the user a snap happened; otherwise the plain converted cursor
					// point comes back.
					SystemSounds.Beep.Play();
					return point;
				}
			}
			return mapView.Map.ScreenToRealPoint(screenX, screenY);
		}
		/**
		 * Procedura znajduje we wszystkich warstwach punkt przyci¹gania kursora do najbli¿szego punktu w zasiêgu snapR
		 */
		protected TMLPoint FindAllLayerSnapPoint(int snapR, int screenX, int screenY) 
		{
			bool found = false;
			TMLPoint mapPoint = mapView.Map.ScreenToRealPoint(screenX, screenY);
			double d, distSnap = double.MaxValue;
			TMLPoint pointSnap = new TMLPoint();
			pointSnap.X = 0;
			pointSnap.Y = 0;
			int layersCount = mapView.Map.GetVectorLayersCount();
			for(int i = 0; i < layersCount; i++)
			{
				TMLVectorLayerBase vectorLayer = mapView.Map.GetVectorLayer(i);
				TMLPoint pnt;
				// Hidden layers are skipped; among the visible ones the closest snap wins across
				// all layers.
				if (vectorLayer.GetVisible() == true && FindSnapPointInLayer(vectorLayer, snapR, screenX, screenY, out pnt))
				{
					d = Math.Sqrt(Math.Pow(pnt.X - mapPoint.X, 2) + Math.Pow(pnt.Y - mapPoint.Y, 2));
					if (d < distSnap)
					{
						distSnap = d;
						pointSnap = pnt;
						found = true;
					}
				}
			}
			if (found == true)
			{
				SystemSounds.Beep.Play();
				return pointSnap;
			}
			return mapView.Map.ScreenToRealPoint(screenX, screenY);
		}

		/**
		 * @brief Zapisuje zmiany w obiekcie. Procedura ustawia parametr wasChanged=false.
		 */
		public virtual bool SaveChanges()
		{
			wasChanged = false;
			return true;
		}

		internal Pen TrackingPen
		{
			get 
			{ 
				return trackingPen; 
			}
		}
	}
}
