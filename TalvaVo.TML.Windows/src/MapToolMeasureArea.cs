/*
 * Measures a polygon's area on the map view. AfterPaint draws the screen points collected in
 * pointList as a closed outline, plus rubber-band lines to the cursor. Each GetMeasureAsString
 * call converts the newest point to map coordinates and appends it to a polygon kept in a private
 * in-memory map. Because every call appends once, it must run once per new point for the polygon
 * to match pointList.
 */
using System.Drawing;

namespace TalvaVo.TML.Windows
{
    public class MapToolMeasureArea:MapToolMeasure
    {
        /// <summary>
        /// Private map that only hosts the polygon layer used for the area calculation.
        /// </summary>
        private TMLMap map;
        private TMLVectorLayerMemory memLayer;
        private TMLGGeometry shape;

        public MapToolMeasureArea(TMLMapView mapView): base(mapView)
        {
            map = new TMLMap();
            map.Initialize(20, 20);
            memLayer = map.AddVectorLayerMemory(TMLGGeometryType.Polygon);
            // Starts empty; the first measured point opens its part.
            shape = memLayer.AddNewShape();
        }

        protected override void AfterPaint(System.Drawing.Graphics graphics)
        {
            // With two or more points, lines from the last point to the cursor and from the cursor
            // back to the first point preview the polygon closing through the cursor.
            if (!mouseMovePoint.IsEmpty)
                if (pointList.Count > 1)
                {
                    graphics.DrawLine(
                        trackingPen,
                        ((Point)pointList[pointList.Count - 1]).X,
                        ((Point)pointList[pointList.Count - 1]).Y,
                        mouseMovePoint.X,
                        mouseMovePoint.Y);

                    graphics.DrawLine(
                        trackingPen,
                        ((Point)pointList[0]).X,
                        ((Point)pointList[0]).Y,
                        mouseMovePoint.X,
                        mouseMovePoint.Y);

                }
            for (int i = 0; i < pointList.Count - 1; i++)
            {
                graphics.DrawLine(
                    shapePen,
                    (Point)pointList[i],
                    (Point)pointList[i + 1]);
            }
            // Closing edge from first to last point; with two points it retraces the single
            // segment.
            if(pointList.Count>1)
                graphics.DrawLine(
                    shapePen,
                    (Point)pointList[0],
                    (Point)pointList[pointList.Count - 1]);
            // With one or two points there is no area to see yet, so each vertex gets a cross
            // reaching 3 px on each side.
            if (pointList.Count == 1 || pointList.Count == 2)
            {
                graphics.DrawLine(
                    pointMarkPen,
                    ((Point)pointList[0]).X,
                    ((Point)pointList[0]).Y - 3,
                    ((Point)pointList[0]).X,
                    ((Point)pointList[0]).Y + 3);
                graphics.DrawLine(
                    pointMarkPen,
                    ((Point)pointList[0]).X - 3,
                    ((Point)pointList[0]).Y,
                    ((Point)pointList[0]).X + 3,
                    ((Point)pointList[0]).Y);
            }
            if (pointList.Count == 2)
            {
                graphics.DrawLine(
                    pointMarkPen,
                    ((Point)pointList[1]).X,
                    ((Point)pointList[1]).Y - 3,
                    ((Point)pointList[1]).X,
                    ((Point)pointList[1]).Y + 3);
                graphics.DrawLine(
                    pointMarkPen,
                    ((Point)pointList[1]).X - 3,
                    ((Point)pointList[1]).Y,
                    ((Point)pointList[1]).X + 3,
                    ((Point)pointList[1]).Y);
            }
        }

        protected override string GetMeasureAsString()
        {
            if (pointList.Count > 0)
            {
                TMLPoint curRealPoint = mapView.Map.ScreenToRealPoint(((Point)pointList[pointList.Count - 1]).X,
                    ((Point)pointList[pointList.Count - 1]).Y);
                // The first point opens part 0 with AddPart; later points are appended to that
                // part.
                if (pointList.Count == 1)
                    shape.AddPart(curRealPoint);
                else
                    shape.AddPoint(0, curRealPoint);
            }
           // The area is divided by 10000 to give hectares with two decimals, e.g. 25000 gives
           // "2.50 ha".
           return (shape.GetArea() / 10000).ToString("0.00") + " ha";
        }


    }
}
