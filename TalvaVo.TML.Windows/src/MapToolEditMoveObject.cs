/*
 * Lets the user drag the active layer's selected shapes. A mouse press clones them into a preview
 * list, mouse moves shift the clones, and painting draws the clones. On release, the pixel offset
 * is added to a running total. SaveChanges applies that total to the real shapes and CancelChanges
 * discards the clones.
 */
using System;
using System.Collections;

using System.Windows.Forms;

using System.Drawing;

using TalvaVo.TML;

namespace TalvaVo.TML.Windows
{
	/// <summary>
	/// Represents the MapToolEditMoveObject class.
	/// </summary>
	public class MapToolEditMoveObject : MapTool
	{
		/// <summary>
		/// Clones being dragged; moveListIndexes holds each clone's layer shape index at the same
		/// position.
		/// </summary>
		private ArrayList		moveList;
		private ArrayList		moveListIndexes;
		private Point			startMovePoint;
		private Point			stopMovePoint;

		/// <summary>
		/// Screen-pixel offset summed over every finished drag, applied only by SaveChanges.
		/// </summary>
		private int				moveX;
		private int				moveY;

		public MapToolEditMoveObject(TMLMapView mapView) : base(mapView)
		{
			moveX		= 0;
			moveY		= 0;
			moveList	= new ArrayList();
			moveListIndexes = new ArrayList();
		}

		~MapToolEditMoveObject()
		{
			Dispose();
		}
		// AfterMouseDown
		protected override bool AfterMouseDown(Point mouseDown)
		{
			// Capture only when empty, so a second drag keeps moving the same clones instead of
			// re-cloning.
			if (moveList.Count == 0)
			{
				// move selected shapes
				TMLVectorLayerBase layer = mapView.Map.GetActiveLayer();
				if (layer != null)
				{
					int count = layer.GetSelectionCount();
					if (count > 0)
					{
						for (int i = 0; i < count; i ++)
						{
							int shapeIndex	= layer.GetSelectionShapeIndex(i);
							TMLGGeometry gsh= layer.GetShape(shapeIndex).Clone();
							moveList.Add(gsh);
							moveListIndexes.Add(shapeIndex);
						}
					}
				}
			}

			startMovePoint	= mouseDown;
			return true;
		}

		// AfterMouseMove
		protected override bool AfterMouseMove(Point mouseMove)
		{
			// Each move shifts the clones by the map-unit distance between the previous and
			// current cursor positions.
			TMLPoint old= mapView.Map.ScreenToRealPoint(prevMovePoint.X, prevMovePoint.Y);
			TMLPoint nw = mapView.Map.ScreenToRealPoint(mouseMovePoint.X, mouseMovePoint.Y);
			for (int i = 0; i < moveList.Count; i ++)
				(moveList[i] as TMLGGeometry).MoveShape(nw.X - old.X, nw.Y - old.Y);

			wasChanged = true;

			stopMovePoint	= mouseMove;

			return false;
		}

		// AfterMouseUp
		protected override bool AfterMouseUp(Point mouseUp)
		{
			// E.g. a press at (10,10) and release at (40,25) adds (30,15); a further drag of (5,0)
			// makes it (35,15).
			moveX += mouseUp.X - startMovePoint.X;
			moveY += mouseUp.Y - startMovePoint.Y;
			return false;
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			ClearMoveShapes();
		}


		/// <summary>
		/// Clears the list of moved shapes.
		/// </summary>
		private void ClearMoveShapes()
		{
			moveX = 0;
			moveY = 0;
			if (moveList.Count > 0)
			{
				lock (this)
				{
					// Rechecked inside the lock in case another call emptied the list meanwhile.
					if (moveList.Count > 0)
					{
						for (int i = 0; i < moveList.Count; i ++)
							(moveList[i] as TMLGGeometry).Dispose();
						moveList.Clear();
						moveListIndexes.Clear();
					}
				}
			}
		}

		protected override void AfterPaint(Graphics graphics)
		{
			for (int i = 0; i < moveList.Count; i ++)
			{
				// The device context is taken per shape and released in finally, so a failed draw
				// cannot leave it held.
				IntPtr hDC = graphics.GetHdc();
				try
				{
					mapView.Map.DrawShape(hDC, (moveList[i] as TMLGGeometry), Color.AliceBlue);
				}
				finally
				{
					graphics.ReleaseHdc(hDC);
				}
			}
		}

		// SaveChanges
		public override bool			SaveChanges()
		{
			TMLVectorLayerBase layer = mapView.Map.GetActiveLayer();
			if (layer != null)
			{
				for (int i = 0; i < moveList.Count; i ++)
				{
					int shapeIndex	= (int)moveListIndexes[i];
					layer.EditShape(shapeIndex);
					TMLGGeometry edGsh = layer.GetEditableShape();
					// Subtracting the map point of (0,0) turns the pixel offset into a map-unit
					// offset.
					TMLPoint oldP	= mapView.Map.ScreenToRealPoint(0, 0);
					TMLPoint P		= mapView.Map.ScreenToRealPoint(moveX, moveY);
					edGsh.MoveShape(P.X - oldP.X, P.Y - oldP.Y);
					layer.UpdateShape();
				}
				layer.ClearSelection();
			}
			ClearMoveShapes();
			wasChanged = false;
			return true;
		}

		public override bool CancelChanges()
		{
			ClearMoveShapes();
			wasChanged = false;

			return true;
		}
	}
}
