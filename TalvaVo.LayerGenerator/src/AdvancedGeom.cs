/*
 * Edits shapefile polygons: cutting a polygon with a two-point segment, splitting it with a
 * polyline through a native library, and computing union, intersection, difference and line
 * buffers. The clip-based methods wrap each SHPObject in a Polygon, run Clip with a GpcOperation,
 * convert the result back and recompute its extents. They return null when an input or the result
 * fails validation. CutPolygonWithSegment and CreateBuffer build intermediate polygons and pass
 * them through IntersectPolygons and UnionPolygons. SplitPoly passes vertex and part arrays to
 * SplitPoly.dll and then reads the left and right results back through getter exports, which hold
 * the outcome of the last split between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;

using TalvaVo.DBManager;
using TalvaVo.ShpLib;

namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// Every member is static and each method creates its own GISShapeLib, so the class keeps no
    /// fields; the only state carried between calls is the split result held inside the native
    /// library.
    /// </summary>
    public class AdvancedGeom
    {
        #region DLLImport
        /// <summary>
        /// ExactSpelling makes the runtime look up this entry point by exactly this name, without
        /// trying A or W suffixed variants. At the call site the polygon goes in as parallel x/y
        /// arrays with their vertex count, pPL holds part start indices with ppPL parts, and
        /// xL/yL/vL describe the cutting line.
        /// </summary>
        [DllImport("SplitPoly.dll", ExactSpelling = true)]
        protected static extern bool SplitPoly(double[] xPL, double[] yPL, int vPL,
                                               int[] pPL, int ppPL,
                                               double[] xL, double[] yL, int vL);

        /// <summary>
        /// Copies the left result's part start indices into an array the caller has already sized
        /// from GetLEFTPartsCount.
        /// </summary>
        [DllImport("SplitPoly.dll")]
        private static extern void GetLEFTParts(int[] val);

        [DllImport("SplitPoly.dll")]
        private static extern int GetLEFTPartsCount();

        [DllImport("SplitPoly.dll")]
        private static extern int GetLEFTVerticesCount();

        /// <summary>
        /// Fills caller-allocated arrays sized from GetLEFTVerticesCount with the left result's
        /// coordinates.
        /// </summary>
        [DllImport("SplitPoly.dll")]
        private static extern void GetLEFTVerticesX(double[] val);

        [DllImport("SplitPoly.dll")]
        private static extern void GetLEFTVerticesY(double[] val);


        /// <summary>
        /// Right-hand counterparts of the left getters, used in the same order: read the counts,
        /// allocate, then fill.
        /// </summary>
        [DllImport("SplitPoly.dll")]
        private static extern void GetRIGHTParts(int[] val);

        [DllImport("SplitPoly.dll")]
        private static extern int GetRIGHTPartsCount();

        [DllImport("SplitPoly.dll")]
        private static extern int GetRIGHTVerticesCount();

        [DllImport("SplitPoly.dll")]
        private static extern void GetRIGHTVerticesX(double[] val);

        [DllImport("SplitPoly.dll")]
        private static extern void GetRIGHTVerticesY(double[] val);
        #endregion

        /// <summary>
        /// Cuts the polygon's bounding box into two halves along the segment, then intersects each
        /// half with the polygon itself so the outputs follow its outline. It returns false on bad
        /// input, when the segment does not cross the box at exactly two distinct points, or when
        /// either intersection is null.
        /// </summary>
        public static bool CutPolygonWithSegment(SHPObject poly, SHPObject line, out SHPObject lPoly, out SHPObject rPoly)
        {
            GISShapeLib shpLib = new GISShapeLib();
            lPoly = rPoly = null;

            // The cutter must be a shapefile arc (type 3) with exactly two vertices, since only
            // indices 0 and 1 of padfX/padfY are read.
            if (line == null || line.nSHPType != 3 || line.nVertices != 2)
                return false;

            // Type 5 is the shapefile polygon; at least four vertices are required.
            if (poly == null || poly.nSHPType != 5 || poly.nVertices < 4)
                return false;

            SegmentX seg1 = new SegmentX();
            seg1.P0.X = line.padfX[0];
            seg1.P0.Y = line.padfY[0];
            seg1.P1.X = line.padfX[1];
            seg1.P1.Y = line.padfY[1];
            // Corners are stored bottom-left, top-left, top-right, bottom-right, so vertices[i] is
            // the starting corner of box side i in the tests below.
            PointX[] vertices = new PointX[4];
            vertices[0] = new PointX();
            vertices[0].X = poly.dfXMin;
            vertices[0].Y = poly.dfYMin;
            vertices[1] = new PointX();
            vertices[1].X = poly.dfXMin;
            vertices[1].Y = poly.dfYMax;
            vertices[2] = new PointX();
            vertices[2].X = poly.dfXMax;
            vertices[2].Y = poly.dfYMax;
            vertices[3] = new PointX();
            vertices[3].X = poly.dfXMax;
            vertices[3].Y = poly.dfYMin;

            SegmentX sideSeg = new SegmentX();
            PointX intPoint, intPoint1;
            List<PointX> intPoints = new List<PointX>();
            List<int> intSideIndices = new List<int>();
            int intRes = 0;

            /* calculiamo il primo segmento intersecato (BottomLeft - TopLeft) */
            sideSeg.P0.X = poly.dfXMin;
            sideSeg.P0.Y = poly.dfYMin;
            sideSeg.P1.X = poly.dfXMin;
            sideSeg.P1.Y = poly.dfYMax;
            // Only a return value of 1 counts as a crossing for this side; any other result adds
            // nothing.
            intRes = Geom.Intersect2DSegments(sideSeg, seg1, out intPoint, out intPoint1);
            if (intRes == 1)
            {
                intPoints.Add(intPoint);
                intSideIndices.Add(0);
            }

            /* calculiamo il secondo segmento intersecato (TopLeft - TopRight) */
            sideSeg.P0.X = poly.dfXMin;
            sideSeg.P0.Y = poly.dfYMax;
            sideSeg.P1.X = poly.dfXMax;
            sideSeg.P1.Y = poly.dfYMax;
            intRes = Geom.Intersect2DSegments(sideSeg, seg1, out intPoint, out intPoint1);
            if (intRes == 1)
            {
                // A segment through a corner hits two adjacent sides at the same point. Comparing
                // coordinates with earlier hits keeps that point once. Example: a segment through
                // (xmin, ymax) is found on side 0 and again on side 1, and only the side 0 entry
                // is kept.
                if (intPoints.Count == 1)
                {
                    if (intPoints[0].X != intPoint.X || intPoints[0].Y != intPoint.Y)
                    {
                        intPoints.Add(intPoint);
                        intSideIndices.Add(1);
                    }
                }
                else
                {
                    intPoints.Add(intPoint);
                    intSideIndices.Add(1);
                }
            }

            /* calculiamo il terzo segmento intersecato (TopRight - BottomRight) */
            sideSeg.P0.X = poly.dfXMax;
            sideSeg.P0.Y = poly.dfYMax;
            sideSeg.P1.X = poly.dfXMax;
            sideSeg.P1.Y = poly.dfYMin;
            intRes = Geom.Intersect2DSegments(sideSeg, seg1, out intPoint, out intPoint1);
            if (intRes == 1)
            {
                // The new point is compared with every point already stored. Branches test higher
                // counts before lower ones, so once a point is added, the remaining branches no
                // longer match.
                if (intPoints.Count == 2)
                { // se j'intersezione non coincide con quelle precedenti la aggiungo
                    if (intPoints[0].X != intPoint.X || intPoints[0].Y != intPoint.Y)
                    {
                        if (intPoints[1].X != intPoint.X || intPoints[1].Y != intPoint.Y)
                        {
                            intPoints.Add(intPoint);
                            intSideIndices.Add(2);
                        }
                    }
                }
                if (intPoints.Count == 1)
                {
                    if (intPoints[0].X != intPoint.X || intPoints[0].Y != intPoint.Y)
                    {
                        intPoints.Add(intPoint);
                        intSideIndices.Add(2);
                    }
                }
                if (intPoints.Count == 0)
                {
                    intPoints.Add(intPoint);
                    intSideIndices.Add(2);
                }
            }

            /* calculiamo il quarto segmento intersecato (BottomRight - BottomLeft) */
            sideSeg.P0.X = poly.dfXMax;
            sideSeg.P0.Y = poly.dfYMin;
            sideSeg.P1.X = poly.dfXMin;
            sideSeg.P1.Y = poly.dfYMin;
            intRes = Geom.Intersect2DSegments(sideSeg, seg1, out intPoint, out intPoint1);
            if (intRes == 1)
            {
                if (intPoints.Count == 3)
                {
                    if (intPoints[0].X != intPoint.X || intPoints[0].Y != intPoint.Y)
                    {
                        if (intPoints[1].X != intPoint.X || intPoints[1].Y != intPoint.Y)
                        {
                            if (intPoints[2].X != intPoint.X || intPoints[2].Y != intPoint.Y)
                            {
                                intPoints.Add(intPoint);
                                intSideIndices.Add(3);
                            }
                        }
                    }
                }
                if (intPoints.Count == 2)
                {
                    if (intPoints[0].X != intPoint.X || intPoints[0].Y != intPoint.Y)
                    {
                        if (intPoints[1].X != intPoint.X || intPoints[1].Y != intPoint.Y)
                        {
                            intPoints.Add(intPoint);
                            intSideIndices.Add(3);
                        }
                    }
                }
                if (intPoints.Count == 1)
                {
                    if (intPoints[0].X != intPoint.X || intPoints[0].Y != intPoint.Y)
                    {
                        intPoints.Add(intPoint);
                        intSideIndices.Add(3);
                    }
                }
                if (intPoints.Count == 0)
                {
                    intPoints.Add(intPoint);
                    intSideIndices.Add(3);
                }
            }

            // A segment that stays inside the box, touches it at a single point, or ends before
            // reaching a second side leaves a count other than two, and the cut fails.
            if (intPoints.Count != 2)
            {
                intPoints.Clear();
                intSideIndices.Clear();
                vertices = null;
                return false;
            }

            // The values Geom.d returns for the segment start against each hit decide the
            // labelling. When the second hit gives the smaller value, invert is set and the halves
            // swap roles below.
            bool invert = false;
            double d1 = Geom.d(seg1.P0, intPoints[0]);
            double d2 = Geom.d(seg1.P0, intPoints[1]);
            if (d2 < d1)
                invert = true;

            List<PointX> verticesLeft = new List<PointX>();
            // Sides are tested in order, so k is less than k1. The left ring starts at the first
            // hit, walks corners k+1..k1, goes to the second hit and closes. Example: hits on side
            // 0 and side 2 give p0, TL, TR, p1, p0, the part of the box above the segment.
            int k = intSideIndices[0];
            int k1 = intSideIndices[1];
            verticesLeft.Add(intPoints[0]);
            for (int i = k + 1; i <= k1; i++)
                verticesLeft.Add(vertices[i]);
            verticesLeft.Add(intPoints[1]);
            verticesLeft.Add(intPoints[0]);
            double[] arrayX = new double[verticesLeft.Count];
            for (int i = 0; i < verticesLeft.Count; i++)
                arrayX[i] = verticesLeft[i].X;
            double[] arrayY = new double[verticesLeft.Count];
            for (int i = 0; i < verticesLeft.Count; i++)
                arrayY[i] = verticesLeft[i].Y;

            // The right ring goes from the first hit straight to the second, continues with
            // corners k1+1..3, wraps to corners 0..k and closes at p0. For hits on sides 0 and 2
            // that is p0, p1, BR, BL, p0, the part below the segment.
            List<PointX> verticesRight = new List<PointX>();
            verticesRight.Add(intPoints[0]);
            verticesRight.Add(intPoints[1]);
            for (int i = k1 + 1; i <= 3; i++)
                verticesRight.Add(vertices[i]);
            for (int i = 0; i <= k; i++)
                verticesRight.Add(vertices[i]);
            verticesRight.Add(intPoints[0]);
            double[] arrayX1 = new double[verticesRight.Count];
            for (int i = 0; i < verticesRight.Count; i++)
                arrayX1[i] = verticesRight[i].X;
            double[] arrayY1 = new double[verticesRight.Count];
            for (int i = 0; i < verticesRight.Count; i++)
                arrayY1[i] = verticesRight[i].Y;


            // Intersecting each box half with the original polygon turns the rectangular pieces
            // into the actual pieces of the polygon. If one intersection is null the method
            // returns false, although the other output may still hold a polygon.
            if (!invert)
            {
                lPoly = shpLib.SHPCreateSimpleObject(SHPConsts.SHPT_POLYGON, verticesLeft.Count, arrayX, arrayY, null);
                rPoly = shpLib.SHPCreateSimpleObject(SHPConsts.SHPT_POLYGON, verticesRight.Count, arrayX1, arrayY1, null);
                lPoly = AdvancedGeom.IntersectPolygons(lPoly, poly);
                rPoly = AdvancedGeom.IntersectPolygons(rPoly, poly);
            }
            else
            {
                lPoly = shpLib.SHPCreateSimpleObject(SHPConsts.SHPT_POLYGON, verticesRight.Count, arrayX1, arrayY1, null);
                rPoly = shpLib.SHPCreateSimpleObject(SHPConsts.SHPT_POLYGON, verticesLeft.Count, arrayX, arrayY, null);
                lPoly = AdvancedGeom.IntersectPolygons(lPoly, poly);
                rPoly = AdvancedGeom.IntersectPolygons(rPoly, poly);
            }

            return lPoly != null && rPoly != null;
        }

        /// <summary>
        /// Folds each later polygon into polys[0] with a union clip. A single-element array is
        /// returned as is, with no type check or extent update. polys[0] is not type-checked, while
        /// later null or non-polygon entries are skipped. An invalid final result gives null.
        /// </summary>
        public static SHPObject UnionPolygons(SHPObject[] polys)
        {
            GISShapeLib shpLib = new GISShapeLib();

            if (polys == null || polys.Length == 0)
                return null;
            if (polys.Length == 1)
                return polys[0];

            Polygon p = new Polygon(polys[0]);

            for (int i = 1; i < polys.Length; i++)
            {
                if (polys[i] == null || polys[i].nSHPType != SHPConsts.SHPT_POLYGON)
                    continue;

                p = p.Clip(GpcOperation.Union, new Polygon(polys[i]));
            }

            if (p.IsValid() == false)
                return null;

            SHPObject outPoly = p.Polygon2SHPObject();
            // The bounding box fields are refreshed from the clipped vertices before the object is
            // returned.
            shpLib.SHPComputeExtents(ref outPoly);
            return outPoly;
        }

        /// <summary>
        /// Returns the area common to both polygons. It returns null when either input is null or
        /// not a polygon, when either fails validation, or when the clip result is invalid.
        /// </summary>
        public static SHPObject IntersectPolygons(SHPObject shpObj1, SHPObject shpObj2)
        {
            GISShapeLib shpLib = new GISShapeLib();

            if (shpObj1 == null || shpObj1.nSHPType != SHPConsts.SHPT_POLYGON || shpObj2 == null || shpObj2.nSHPType != SHPConsts.SHPT_POLYGON)
                return null;

            Polygon p1 = new Polygon(shpObj1);
            Polygon p2 = new Polygon(shpObj2);
            if (p1.IsValid() == false || p2.IsValid() == false)
                return null;

            Polygon p = p1.Clip(GpcOperation.Intersection, p2);
            if (p.IsValid() == false)
                return null;

            SHPObject outPoly = p.Polygon2SHPObject();
            shpLib.SHPComputeExtents(ref outPoly);
            return outPoly;
        }

        /// <summary>
        /// Returns shpObj1 with the area of shpObj2 removed, so argument order matters. The null
        /// rules are the same as in IntersectPolygons.
        /// </summary>
        public static SHPObject SubstractPolygons(SHPObject shpObj1, SHPObject shpObj2)
        {
            GISShapeLib shpLib = new GISShapeLib();

            if (shpObj1 == null || shpObj1.nSHPType != SHPConsts.SHPT_POLYGON || shpObj2 == null || shpObj2.nSHPType != SHPConsts.SHPT_POLYGON)
                return null;

            Polygon p1 = new Polygon(shpObj1);
            Polygon p2 = new Polygon(shpObj2);
            if (p1.IsValid() == false || p2.IsValid() == false)
                return null;

            Polygon p = p1.Clip(GpcOperation.Difference, p2);
            if (p.IsValid() == false)
                return null;

            SHPObject outPoly = p.Polygon2SHPObject();
            shpLib.SHPComputeExtents(ref outPoly);
            return outPoly;
        }

        /// <summary>
        /// Builds a band around a single-part polyline by offsetting it to both sides and joining
        /// the two offsets into one ring.
        /// </summary>
        public static bool CreateBuffer(SHPObject line, double width, out SHPObject bufferPoly)
        {
            bufferPoly = null;
            /* 0: il poligono di uscita ha una parte esterna senza buchi */
            /* controllo parametri di ingresso */
            if (line == null || line.nSHPType != SHPConsts.SHPT_ARC || line.nVertices < 2 || line.nParts > 1)
                return false;

            double[] outVertLX = null;
            double[] outVertLY = null;
            // Each side is offset by half the width, +width/2 on one side and -width/2 on the
            // other, so the band is width wide in total. Example: width 10 offsets the line by 5
            // each way. The distance is passed as a float.
            if (Geom.OffsetPolyline(line.padfX, line.padfY, out outVertLX, out outVertLY, (float)(width / 2)) == false)
                return false;

            double[] outVertRX = null;
            double[] outVertRY = null;
            if (Geom.OffsetPolyline(line.padfX, line.padfY, out outVertRX, out outVertRY, (float)(-width / 2)) == false)
                return false;

            // The ring runs along the positive offset from start to end, then back along the
            // reversed negative offset, so the two sides meet at the line ends. The two offset
            // arrays are concatenated, so their lengths need not match.
            double[] arrayX = new double[outVertLX.Length + outVertRX.Length];
            Array.Reverse(outVertRX);
            Array.Copy(outVertLX, arrayX, outVertLX.Length);
            Array.Copy(outVertRX, 0, arrayX, outVertLX.Length, outVertRX.Length);
            outVertRX = null;
            outVertLX = null;

            double[] arrayY = new double[outVertLY.Length + outVertRY.Length];
            Array.Reverse(outVertRY);
            Array.Copy(outVertLY, arrayY, outVertLY.Length);
            Array.Copy(outVertRY, 0, arrayY, outVertLY.Length, outVertRY.Length);
            outVertRY = null;
            outVertLY = null;

            GISShapeLib shpLib = new GISShapeLib();
            // Two copies of the same ring are passed because a one-element array makes
            // UnionPolygons return its input unchanged. With two copies, the ring goes through the
            // union clip.
            SHPObject[] arrayShpObj = new SHPObject[2];
            arrayShpObj[0] = shpLib.SHPCreateSimpleObject(SHPConsts.SHPT_POLYGON, arrayX.Length, arrayX, arrayY, null);
            arrayShpObj[1] = shpLib.SHPCreateSimpleObject(SHPConsts.SHPT_POLYGON, arrayX.Length, arrayX, arrayY, null);

            bufferPoly = AdvancedGeom.UnionPolygons(arrayShpObj);

            // True is returned whether or not UnionPolygons produced a polygon, so bufferPoly can
            // be null here.
            return true;
        }

        /// <summary>
        /// Splits the polygon with a polyline using the native library. Each side of the result
        /// becomes its own multi-part polygon.
        /// </summary>
        public static bool SplitPoly(SHPObject poly, SHPObject line, out SHPObject lPoly, out SHPObject rPoly)
        {
            lPoly = rPoly = null;
            /* 0: il poligono si splitta con la linea tagliente */
            /*controllo parametri di ingresso */
            if (poly == null || poly.nSHPType != SHPConsts.SHPT_POLYGON || poly.nVertices < 4)
                return false;
            // The cutting line may have any number of vertices from two upward, but only one part.
            if (line == null || line.nSHPType != SHPConsts.SHPT_ARC || line.nVertices < 2 || line.nParts > 1)
                return false;

            GISShapeLib shpLib = new GISShapeLib();

            double[] xv, yv;
            double[] rxv, ryv;
            int[] ppLeft, ppRight;
            int[] lppLeft = null;
            int[] lppRight = null;

            /* copiamo i vertici della linea di accesso */
            rxv = new double[line.nVertices];
            ryv = new double[line.nVertices];
            Array.Copy(line.padfX, rxv, line.nVertices);
            Array.Copy(line.padfY, ryv, line.nVertices);
            /* copiamo i vertici della particella */
            xv = new double[poly.nVertices];
            yv = new double[poly.nVertices];
            Array.Copy(poly.padfX, xv, poly.nVertices);
            Array.Copy(poly.padfY, yv, poly.nVertices);

            /* copiamo le parti */
            ppLeft = new int[poly.nParts];
            Array.Copy(poly.panPartStart, ppLeft, poly.nParts);

            // This call resolves to the extern overload because of its argument types. On false,
            // both outputs stay null. The getters below read the outcome of this call, so they
            // must run after it and before any other split.
            if (SplitPoly(xv, yv, xv.Length, ppLeft, ppLeft.Length, rxv, ryv, rxv.Length) == false)
            {
                return false;
            }
            else
            {
                /* RECUPERO LA PARTE SINISTRA DELLO SPLIT */
                int vertCountLeft = AdvancedGeom.GetLEFTVerticesCount();
                int partCountLeft = AdvancedGeom.GetLEFTPartsCount();

                if (vertCountLeft > 0 && partCountLeft > 0)
                {
                    xv = new double[vertCountLeft];
                    yv = new double[vertCountLeft];
                    ppLeft = new int[partCountLeft];
                    // Each part of the left result is given the part type SHPT_POLYGON.
                    lppLeft = new int[partCountLeft];
                    for (int i = 0; i < partCountLeft; i++)
                        lppLeft[i] = SHPConsts.SHPT_POLYGON;

                    AdvancedGeom.GetLEFTVerticesX(xv);
                    AdvancedGeom.GetLEFTVerticesY(yv);
                    AdvancedGeom.GetLEFTParts(ppLeft);

                    // The left polygon is built from the returned part starts and vertices, with
                    // -1 as the shape id and no Z or M values.
                    lPoly = shpLib.SHPCreateObject(SHPConsts.SHPT_POLYGON, -1, ppLeft.Length, ppLeft, lppLeft, vertCountLeft, xv, yv, null, null);
                }

                /* RECUPERO LA PARTE DESTRA DELLO SPLIT */
                int vertCountRight = AdvancedGeom.GetRIGHTVerticesCount();
                int partCountRight = AdvancedGeom.GetRIGHTPartsCount();

                // If a side has no vertices or no parts, its output stays null while the method
                // still returns true.
                if (vertCountRight > 0 && partCountRight > 0)
                {
                    rxv = new double[vertCountRight];
                    ryv = new double[vertCountRight];
                    ppRight = new int[partCountRight];
                    lppRight = new int[partCountRight];
                    for (int i = 0; i < partCountRight; i++)
                        lppRight[i] = SHPConsts.SHPT_POLYGON;

                    AdvancedGeom.GetRIGHTVerticesX(rxv);
                    AdvancedGeom.GetRIGHTVerticesY(ryv);
                    AdvancedGeom.GetRIGHTParts(ppRight);

                    rPoly = shpLib.SHPCreateObject(SHPConsts.SHPT_POLYGON, -1, ppRight.Length, ppRight, lppRight, vertCountRight, rxv, ryv, null, null);
                }
            }
            return true;
        }
    }
}
