/*
 * Static 2D geometry helpers for shapefile polygons and segments: orientation and point-in-polygon
 * tests, distances, segment intersection, centroids, signed ring area and perimeter, clipping a
 * segment against a polygon, and parallel offsets. The SHPObject-level methods split a shape into
 * rings by walking panPartStart from the last part back to the first, and pass each ring to the
 * ring-level primitives such as RingArea_2d, Intersect2DSegments and DistPointToSegment. The ear
 * helpers share the static circular list `vertices`: MakeNullVertex appends to it, EarInit and the
 * loop in polyCentroid read it, and polyCentroid resets it to null, so those calls must run in
 * that order and never overlap. The segment-building methods mark horizontal lines with
 * Double.MaxValue and vertical lines with Double.MinValue in their slope arguments, and
 * GetSegment, GetSegment2 and MoveParallelByDistance test for those markers before using the slope
 * in a formula.
 */
using System;
using TalvaVo.ShpLib;
using System.Collections;
using System.Collections.Generic;

namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// Holds no instance state; every member is static, and the only shared data is the `vertices`
    /// ring used by the ear-based centroid code.
    /// </summary>
    public class Geom
    {
        /// <summary>
        /// Head of a circular doubly linked list of tVertex; null means the list is empty. Being
        /// static, it is shared by every caller of polyCentroid.
        /// </summary>
        private static tVertex vertices = null;

        /// <summary>
        /// Decides orientation from the topmost vertex: it takes the first vertex with the greatest
        /// Y, then its two neighbours, and returns the sign of the turn prev→top→next. For the ring
        /// (0,0),(1,0),(0,1),(0,0) the top is index 2, its neighbours are (1,0) and (0,0), AreaSign
        /// gives +1, and the result is true.
        /// </summary>
        public static bool IsCCW(VertexList vertices)
        {
            var nvertices = vertices.Vertex.Length;

            // Expects a closed ring whose last vertex repeats the first, so a triangle needs four
            // entries; anything shorter is reported as not counterclockwise.
            if (nvertices < 4) return false;

            Vertex v0 = vertices.Vertex[0];
            int k = 0;

            // The comparison is strict, so on a tie for the greatest Y the earliest vertex wins.
            for (int i = 1; i < nvertices; i++)
            {
                Vertex v1 = vertices.Vertex[i];
                if (v1.Y > v0.Y)
                {
                    v0 = v1;
                    k = i;
                }
            }

            // Wrapping to nvertices-2 rather than nvertices-1 skips the closing duplicate of
            // vertex 0, so a top at index 0 gets a true neighbour instead of itself.
            int kp = k - 1;
            if (kp < 0) kp = nvertices - 2;
            int kn = k + 1;
            // Likewise, when the top is the closing duplicate, its next neighbour is vertex 1.
            if (kn >= nvertices) kn = 1;

            Vertex vp = vertices.Vertex[kp];
            Vertex vn = vertices.Vertex[kn];
            int area = AreaSign(new PointX(vp.X, vp.Y),new PointX( v0.X, v0.Y), new PointX( vn.X, vn.Y));
            // When the three points are collinear the turn sign is 0, so the neighbours' X values
            // decide: the previous vertex lying to the right of the next one at the top means
            // counterclockwise.
            if (area == 0)
                return vp.X > vn.X;
            else
                return area > 0;
        }


        /// <summary>
        /// Euclidean distance; the locals `y` and `x` hold the X and Y differences respectively,
        /// which does not affect the sum of squares.
        /// </summary>
        public static double Distance2D(double x1, double y1, double x2, double y2) 
        {
            double y = x2 - x1;
            double x = y2 - y1;
            return (Math.Sqrt(y * y + x * x));
        }

        /// <summary>
        /// Shifts both endpoints by the same vector of length |dist| perpendicular to the segment.
        /// For (0,0)-(2,0), alfa is 0, so the shift is (0, dist) and the copy lies dist above the
        /// original.
        /// </summary>
        public static SegmentX MoveParallel(SegmentX segm, double dist)
        {
            SegmentX result = new SegmentX();

            double a = segm.P0.X - segm.P1.X;
            double b = segm.P0.Y - segm.P1.Y;

            // Vertical segment: Atan(b/a) would divide by zero, so the copy is shifted along X by
            // dist instead.
            if (a == 0)
            {
                result.P0.X = dist + segm.P0.X;
                result.P0.Y = segm.P0.Y;
                result.P1.X = dist + segm.P1.X;
                result.P1.Y = segm.P1.Y;
                return result;
            }

            // Atan returns an angle in (-π/2, π/2) and loses the segment's direction, so swapping
            // P0 and P1 gives the same shift; the side depends on the slope only.
            double alfa = Math.Atan(b / a);

            result.P0.X = -dist * Math.Sin(alfa) + segm.P0.X;
            result.P0.Y = dist * Math.Cos(alfa) + segm.P0.Y;
            result.P1.X = -dist * Math.Sin(alfa) + segm.P1.X;
            result.P1.Y = dist * Math.Cos(alfa) + segm.P1.Y;

            return result;
        }

        /// <summary>
        /// Rotates pPoint about pOrigin, counterclockwise for positive angles. The angle goes
        /// straight into Math.Cos and Math.Sin, so it is taken in radians: rotating (1,0) about
        /// (0,0) by π/2 gives about (0,1).
        /// </summary>
        public static PointX RotateAtPoint(PointX pPoint, PointX pOrigin, double Degrees)
        {
            PointX rPoint = new PointX();
            rPoint.X = pOrigin.X + Math.Cos(Degrees) * (pPoint.X - pOrigin.X) - Math.Sin(Degrees) * (pPoint.Y - pOrigin.Y);
            rPoint.Y = pOrigin.Y + Math.Sin(Degrees) * (pPoint.X - pOrigin.X) + Math.Cos(Degrees) * (pPoint.Y - pOrigin.Y);
            return rPoint;
        }
        /// <summary>
        /// Bounds are inclusive, so points on the box edge count as inside.
        /// </summary>
        public static bool PointInRect(PointX A, BBox B)
        {
            return (A.X >= B.Xmin && A.X <= B.Xmax && A.Y >= B.Ymin &&
                A.Y <= B.Ymax);
        }

        public static int PolyCentroid(double[] x, double[] y, int n,
   ref double xCentroid, ref double yCentroid, ref double area)
        {
            // The polyCentroid function returns the centroid (xCentroid, yCentroid) for any convex or
            // concave Polygon specified by n vertices (x&y pairs). It also returns the
            // Polygon's signed Area which is positive if it is measured counterclockwise
            // and negative if it is measured clockwise.
            int i, j;
            double ai, atmp = 0, xtmp = 0, ytmp = 0;
            // With fewer than three vertices it returns 1 and leaves all three outputs untouched.
            if (n < 3) return 1;
            // j trails i and starts at n-1, so the edge from the last vertex back to the first is
            // included; a closed ring's repeated vertex only adds a zero term. For the unit square
            // (0,0),(1,0),(1,1),(0,1), atmp is 2, xtmp and ytmp are 3, so the area is 1 and the
            // centroid is (0.5,0.5).
            j = n - 1;
            for (i = 0; i < n; j = i++)
            {
                ai = x[j] * y[i] - x[i] * y[j];
                atmp += ai;
                xtmp += (x[i] + x[j]) * ai;
                ytmp += (y[i] + y[j]) * ai;
            }
            area = atmp / 2;
            // A zero shoelace sum (for example all points collinear) sets area to 0 but leaves the
            // centroid outputs unchanged and returns 2.
            if (atmp != 0)
            {
                xCentroid = xtmp / (3 * atmp);
                yCentroid = ytmp / (3 * atmp);
                return 0;
            }
            return 2;
        }

        /// <summary>
        /// Sums the lengths of consecutive pairs only and adds no edge from the last vertex back to
        /// the first, so the ring must repeat its first vertex at the end to get the full
        /// perimeter; with one or zero vertices the result is 0.
        /// </summary>
        public static double RingPerimeter_2d(int nVertices, double[] a, double[] b)
        {
            double l = 0;
            for (int i = 0; i < nVertices - 1; i++)
                l += Geom.Distance2D(a[i], b[i], a[i + 1], b[i + 1]);
            return l;
        }

        /// <summary>
        /// Signed area by a fan from vertex 0: each step adds half the cross product of the current
        /// and previous vectors from vertex 0. The sign is the reverse of PolyCentroid's: the
        /// closed counterclockwise unit square (0,0),(1,0),(1,1),(0,1),(0,0) gives -0.5, -0.5 and
        /// 0, so -1, and clockwise rings come out positive. That matches the shapefile convention
        /// of clockwise outer rings and counterclockwise holes.
        /// </summary>
        public static double RingArea_2d(int nVertices, double[] a, double[] b)
        {
            int i;
            double s = 0.0;
            double da, db, ds;
            // Reads indices 0 and 1 unconditionally, so at least two vertices are required; a
            // closing duplicate of vertex 0 adds nothing.
            double x0 = a[0];
            double y0 = b[0];
            da = a[1] - x0;
            db = b[1] - y0;
            for (i = 2; i <= nVertices - 1; i++)
            {
                double x1 = a[i] - x0;
                double y1 = b[i] - y0;

                ds = (x1 * db - y1 * da) * 0.5;
                s += ds;

                da = x1;
                db = y1;
            }

            return s;
        }

        /// <summary>
        /// Crossing-number test with a vertical ray cast downward from A. It returns 1 outside the
        /// box B, 2 when A lies on an edge or vertex, 0 for an odd crossing count (inside) and 1
        /// otherwise. Indices wrap modulo N, so the ring is treated as closed from PP[N-1] back to
        /// PP[0].
        /// </summary>
        private static int PointInPoly(PointX A, PointX[] PP, BBox B, int N,
  System.Collections.Hashtable hash)
        {
            double x, y;
            double Xinter;

            if (!PointInRect(A, B)) return 1;

            x = A.X;
            y = A.Y;

            int cn = 0;
            for (int i = 0; i < N; ++i)
            {
                // hash is searched by value, not by key; an edge whose start index appears among
                // the values is left out of the count.
                if (hash != null)
                {
                    if (hash.ContainsValue(i) == true) continue;
                }
                // Only edges whose endpoints lie strictly on opposite sides of x are intersected
                // here; edges with an endpoint exactly at x are handled by the vertex case below.
                if ((PP[i % N].X < x && x < PP[(i + 1) % N].X)
                    || (PP[i % N].X > x && x > PP[(i + 1) % N].X))
                {
                    // t is the fraction of the way from the next vertex back to the current one;
                    // despite its name, Xinter receives the edge's Y at x. For the edge
                    // (0,0)-(2,2) and x=1, t is 0.5 and Xinter is 1.
                    double t = (x - PP[(i + 1) % N].X) / (PP[i % N].X -
                PP[(i + 1) % N].X);
                    Xinter = t * PP[i % N].Y + (1 - t) * PP[(i + 1) % N].Y;

                    if (y == Xinter) return 2; /* Point is on the line */

                    if (y > Xinter) cn++; /* A valid crossing of y=Py to the right of 
                              Px */
                }
                // Vertex i lies on the downward ray. It counts once for each neighbour to the
                // right, so a vertex the boundary passes through (one neighbour on each side)
                // counts once and a tip with both neighbours to the right counts twice.
                if ((PP[i % N].X == x && PP[i % N].Y <= y))
                {
                    if (PP[i % N].Y == y) return 2;

                    else if (PP[(i + 1) % N].X == x)
                    {
                        if ((PP[i % N].Y <= y && y <= PP[(i + 1) % N].Y) || (PP[i %
                          N].Y >= y && y >= PP[(i + 1) % N].Y))
                            return 2;
                    }
                    else if (PP[(i + 1) % N].X > x) cn++;

                    if (PP[(i + N - 1) % N].X > x) cn++;


                }
            }
            if (cn % 2 == 1) return 0;
            else return 1;
        }

        /// <summary>
        /// Two-sided horizontal ray test on coordinates taken relative to A. `left` counts
        /// crossings to the right of A and `right` counts crossings to the left; a point on an edge
        /// makes their parities differ. Returns 0 inside, 1 outside or outside the box B, and 2 on
        /// the boundary. For the square (0,0),(2,0),(2,2),(0,2) and A=(1,1), the right edge gives
        /// r=1 and the left edge gives r=-1, both counts are 1, and the result is 0.
        /// </summary>
        public static int PointInPoly(PointX A, double[] X, double[] Y, BBox B,
          int N, Hashtable hash)
        {
            // The bounding-box check comes first, so a point exactly on the box but outside the
            // ring still goes through the full test.
            if (!PointInRect(A, B)) return 1;

            int i;
            int left, right, next;
            double r;

            left = 0;
            right = 0;
            for (i = 0; i < N; i++)
            {
                if (hash != null)
                {
                    if (hash.ContainsValue(i) == true) continue;
                }
                // A vertex that coincides with A is reported as on the boundary at once.
                if (X[i] - A.X == 0 && Y[i] - A.Y == 0)
                    return 2;
                next = (i + 1) % N;
                // flag1 means one endpoint is strictly above A's Y and the other is not; flag2 is
                // the same for strictly below. An endpoint lying exactly on the horizontal line
                // therefore triggers only one flag, so vertices on the ray are not counted twice.
                bool flag1 = ((Y[i] - A.Y > 0) != (Y[next] - A.Y > 0));
                bool flag2 = ((Y[i] - A.Y < 0) != (Y[next] - A.Y < 0));

                if (flag1 || flag2)
                {
                    // r is the X at which the edge meets A's horizontal line, relative to A:
                    // x_i·y_next − x_next·y_i over y_next − y_i. Its denominator is non-zero
                    // because a flag is set only when the endpoint Ys differ.
                    r = ((X[i] - A.X) * (Y[next] - A.Y) - (X[next] - A.X) * (Y[i] -
                        A.Y)) / ((Y[next] - A.Y) - (Y[i] - A.Y));
                    if (flag1)
                        if (r > 0) left++;
                    if (flag2)
                        if (r < 0) right++;
                }
            }
            if (left % 2 != right % 2) return 2; /* Point is on the line */

            if (left % 2 == 1) return 0; /* left%2==1 Point is inside */
            else return 1; /* Position is unknown */

        }

        /// <summary>
        /// Assumes P is already collinear with S and only checks that P falls in the segment's
        /// coordinate range, inclusive of the endpoints; it tests X unless S is vertical, in which
        /// case it tests Y. Returns 1 for inside and 0 otherwise.
        /// </summary>
        public static int inSegment(PointX P, SegmentX S)
        {
            if (S.P0.X != S.P1.X)
            { // S is not  vertical
                if (S.P0.X <= P.X && P.X <= S.P1.X)
                    return 1;
                if (S.P0.X >= P.X && P.X >= S.P1.X)
                    return 1;
            }
            else
            {  // S is vertical, so test y  coordinate 
                if (S.P0.Y <= P.Y && P.Y <= S.P1.Y)
                    return 1;
                if (S.P0.Y >= P.Y && P.Y >= S.P1.Y)
                    return 1;
            }
            return 0;
        }


        public static double dot(VectorX u, VectorX v) 
        {
            return u.x * v.x + u.y * v.y;
        }

        public static double norm(VectorX v)
        {
            return Math.Sqrt(dot(v, v));
        }

        /// <summary>
        /// Euclidean distance between two points, built from the vector difference and norm.
        /// </summary>
        public static double d(PointX u, PointX v)
        {
            VectorX tempVect = new VectorX();
            tempVect.x = u.X - v.X; tempVect.y = u.Y - v.Y;
            return norm(tempVect);
        }

        /// <summary>
        /// Z component of the 2D cross product; it is positive when v turns counterclockwise from
        /// u, zero when they are parallel.
        /// </summary>
        public static double perp(VectorX u, VectorX v)
        {
            return u.x * v.y - u.y * v.x;
        }

        /// <summary>
        /// Distance from P to the closed segment S, found by projecting P onto S's line. For
        /// S=(0,0)-(4,0) and P=(1,3): c1=4, c2=16, b=0.25, the foot is (1,0), and the distance is
        /// 3.
        /// </summary>
        public static double DistPointToSegment(PointX P, SegmentX S)
        {
            VectorX w1, w2;
            VectorX v = new VectorX();
            v.x = S.P1.X - S.P0.X;
            v.y = S.P1.Y - S.P0.Y;
            w1 = new VectorX();
            w1.x = P.X - S.P0.X; w1.y = P.Y - S.P0.Y;
            double c1 = dot(w1, v);
            // The projection falls before P0, so P0 is the nearest point. A zero-length segment
            // always lands here because c1 is then 0, which avoids dividing by c2=0 below.
            if (c1 <= 0)
                return d(P, S.P0);

            PointX tempPoint = new PointX();
            double c2 = dot(v, v);
            // The projection falls beyond P1, so P1 is the nearest point.
            if (c2 <= c1)
                return d(P, S.P1);

            double b = c1 / c2;
            tempPoint.X = S.P0.X + b * v.x; tempPoint.Y = S.P0.Y + b * v.y;
            return d(P, tempPoint);
        }

        /// <summary>
        /// Returns 1 with the crossing point in I0, or 2 with the overlapping sub-segment I0-I1 for
        /// collinear overlap; otherwise it returns 0. Several degenerate and collinear single-point
        /// branches write the touching point into I0 but still return 0, so callers that only look
        /// at the return value treat those touches as no intersection.
        /// </summary>
        public static int Intersect2DSegments(SegmentX S1, SegmentX S2, out PointX I0, out PointX I1)
        {
            VectorX u = new VectorX();
            u.x = S1.P1.X - S1.P0.X; u.y = S1.P1.Y - S1.P0.Y;
            VectorX v = new VectorX();
            v.x = S2.P1.X - S2.P0.X; v.y = S2.P1.Y - S2.P0.Y;
            VectorX w = new VectorX();
            w.x = S1.P0.X - S2.P0.X; w.y = S1.P0.Y - S2.P0.Y;
            // D is rounded to float, and segments count as parallel when |D| is below 1e-8, so
            // nearly parallel segments take the collinear path.
            float D = (float)perp(u, v);
            // Both outputs start at (0,0), so callers always read defined values.
            I0.X = I0.Y = I1.X = I1.Y = 0;
            PointX tempPoint = new PointX();

            if (Math.Abs(D) < 0.00000001)
            {          // S1 and S2 are parallel
                // Parallel but offset lines: w is not parallel to u or v, so the segments cannot
                // meet.
                if (perp(u, w) != 0 || perp(v, w) != 0)
                    return 0;                   // they are NOT collinear

                // they are collinear or degenerate
                // check if they are degenerate  points
                float du = (float)dot(u, u);
                float dv = (float)dot(v, v);
                // Both segments are single points. Both branches return 0; the second also stores
                // the shared point in I0.
                if (du == 0 && dv == 0)
                {
                    if (S1.P0.X != S2.P0.X && S1.P0.Y != S2.P0.Y)
                        return 0;                  // they are distinct points
                    I0 = S1.P0;
                    return 0;
                }
                if (du == 0)
                {                      // S1 is a single point
                    if (inSegment(S1.P0, S2) == 0)  // but is not in S2
                        return 0;
                    I0 = S1.P0;
                    return 0;
                }
                if (dv == 0)
                {                      // S2 a single point
                    if (inSegment(S2.P0, S1) == 0)  // but is not in S1
                        return 0;
                    I0 = S2.P0;
                    return 0;
                }
                // they are collinear segments - 
                                                           // get  overlap (or not)
                VectorX tempVect = new VectorX();
                // t0 and t1 express S1's endpoints as parameters along S2, using X unless S2 is
                // vertical. For S2=(0,0)-(4,0) and S1=(2,0)-(6,0), t0=0.5 and t1=1.5.
                tempVect.x = S1.P1.X - S2.P0.X; tempVect.y = S1.P1.Y - S2.P0.Y;
                float t0, t1;                  // endpoints of S1 in eqn for S2
                if (v.x != 0)
                {
                    t0 = (float)(w.x / v.x);
                    t1 = (float)(tempVect.x / v.x);
                }
                else
                {
                    t0 = (float)(w.y / v.y);
                    t1 = (float)(tempVect.y / v.y);
                }
                if (t0 > t1)
                {                  // must have t0 smaller than t1
                    float tempVal = t0; t0 = t1; t1 = tempVal;    // swap if not
                }
                // After sorting, an interval entirely outside [0,1] means the collinear segments
                // do not overlap.
                if (t0 > 1 || t1 < 0)
                    return 0;      // NO overlap
                // Clipping to [0,1] keeps the overlap inside S2; in the example t1 becomes 1,
                // giving I0=(2,0), I1=(4,0) and a return value of 2.
                t0 = t0 < 0 ? 0 : t0;               // clip to min 0
                t1 = t1 > 1 ? 1 : t1;               // clip to max 1
                // The overlap shrank to one shared endpoint; the point goes into I0 but the result
                // is 0.
                if (t0 == t1)
                {                      // intersect is a point
                    tempPoint.X = S2.P0.X + t0 * v.x;
                    tempPoint.Y = S2.P0.Y + t0 * v.y;
                    I0 = tempPoint;
                    return 0;
                }

                // they overlap in a valid  subsegment
                tempPoint.X = S2.P0.X + t0 * v.x;
                tempPoint.Y = S2.P0.Y + t0 * v.y;
                I0 = tempPoint;
                tempPoint.X = S2.P0.X + t1 * v.x;
                tempPoint.Y = S2.P0.Y + t1 * v.y;
                I1 = tempPoint;
                return 2;
            }

            // the segments are skew and may intersect in a point
                                            // get the intersect parameter for S1
            float sI = (float)perp(v, w) / D;
            if (sI < 0 || sI > 1)           // no intersect with S1
                return 0;
            float tI = (float)perp(u, w) / D;
            if (tI < 0 || tI > 1)           // no intersect with S2
                return 0;

            tempPoint.X = S1.P0.X + sI * u.x;                 // compute S1 intersect point
            tempPoint.Y = S1.P0.Y + sI * u.y;
            I0 = tempPoint;
            return 1;
        }

        /// <summary>
        /// Sign of twice the signed area of triangle abc: +1 when c is left of the directed line
        /// a→b, -1 when right, 0 only for an exact zero, with no tolerance.
        /// </summary>
        public static int AreaSign(PointX a, PointX b, PointX c)
        {
            double area2;
            area2 = (b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y);

            if (area2 > 0.0) return 1;
            else if (area2 < -0.0) return -1;
            else return 0;
        }

        /// <summary>
        /// Strictly left; collinear points return false.
        /// </summary>
        public static bool IsLeft(PointX a, PointX b, PointX c)
        {
            return AreaSign(a, b, c) > 0;
        }

        /// <summary>
        /// Left or collinear.
        /// </summary>
        private static bool IsLeftOn(PointX a, PointX b, PointX c)
        {
            return AreaSign(a, b, c) >= 0;
        }

        private static bool Collinear(PointX a, PointX b, PointX c)
        {
            return AreaSign(a, b, c) == 0;
        }

        /// <summary>
        /// For bool operands the result equals x ^ y: true when exactly one argument is true.
        /// </summary>
        private static bool Xor(bool x, bool y)
        {
            /* The arguments are negated to ensure that they are 0/1 values.
               Then the bitwise Xor operator may apply. */
            return !x ^ !y;
        }

        /// <summary>
        /// Proper crossing: the two segments cross at a single point interior to both. Any
        /// collinear triple rules this out, so touching and overlapping cases are left to Between
        /// in Intersect.
        /// </summary>
        private static bool IntersectProp(PointX a, PointX b, PointX c, PointX d)
        {
            if (Collinear(a, b, c) || Collinear(a, b, d) ||
                Collinear(c, d, a) || Collinear(c, d, b))
                return false;

            return Xor(IsLeft(a, b, c), IsLeft(a, b, d))
             && Xor(IsLeft(c, d, a), IsLeft(c, d, b));
        }

        /// <summary>
        /// True when c lies on the closed segment ab: collinearity first, then a range check on X,
        /// or on Y for a vertical ab.
        /// </summary>
        private static bool Between(PointX a, PointX b, PointX c)
        {

            if (!Collinear(a, b, c))
                return false;

            /* If ab not vertical, check betweenness on x; else on y. */
            if (a.X != b.X)
                return ((a.X <= c.X) && (c.X <= b.X)) ||
                 ((a.X >= c.X) && (c.X >= b.X));
            else
                return ((a.Y <= c.Y) && (c.Y <= b.Y)) ||
                 ((a.Y >= c.Y) && (c.Y >= b.Y));
        }

        /// <summary>
        /// Closed-segment intersection: true for a proper crossing, an endpoint touching the other
        /// segment, or a collinear overlap.
        /// </summary>
        public static bool Intersect(PointX a, PointX b, PointX c, PointX d)
        {
            if (IntersectProp(a, b, c, d))
                return true;
            else if (Between(a, b, c) || Between(a, b, d) ||
                     Between(c, d, a) || Between(c, d, b))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks ab against every ring edge not incident to a or b. The walk starts at `vertices`
        /// and stops when it returns there, so the list must be circular or the loop never ends.
        /// Each call costs one pass over the ring.
        /// </summary>
        private static bool Diagonalie(tVertex a, tVertex b, tVertex vertices)
        {
            tVertex c = vertices, c1;

            /* For each edge (v,v1) of P */
            do
            {
                c1 = c.next;
                // Edges sharing an endpoint with the candidate always touch it, so they are
                // skipped.
                if ((c != a) && (c1 != a) && (c != b) && (c1 != b))
                {
                    /* if diagonal ab intersects edge (v,v1) */
                    if (Intersect(a.v, b.v, c.v, c1.v))
                        return false;
                }

                c = c.next;

            } while (c != vertices); /* for each edge */

            return true;
        }

        /// <summary>
        /// ab is an internal diagonal when it leaves each endpoint inside that vertex's interior
        /// angle and crosses no other edge; the cheap cone tests run before the full edge scan.
        /// </summary>
        private static bool Diagonal(tVertex a, tVertex b, tVertex vertices)
        {
            return InCone(a, b) && InCone(b, a) && Diagonalie(a, b, vertices);

        }

        /// <summary>
        /// Tests whether b lies inside the interior angle at a, taking the interior to be left of
        /// the ring's direction. IsLeftOn(a, next, prev) holds when the angle at a is convex;
        /// reflex vertices use the complementary test.
        /// </summary>
        private static bool InCone(tVertex a, tVertex b)
        {
            tVertex a1, a0; /* a1 = next vertex, a0 = prev vertex */

            a1 = a.next;
            a0 = a.prev;
            /* If a is a convex vertex ... */
            if (IsLeftOn(a.v, a1.v, a0.v))
                /* ... then ab potentially enters the cone iff it enters the two
                 * triangles to its left and right. */
                return IsLeft(a.v, b.v, a0.v) && IsLeft(b.v, a.v, a1.v);
            /* ... else it surrounds the cone iff it fails to exclude it */
            else return !IsLeftOn(a.v, b.v, a1.v) || !IsLeftOn(b.v, a.v, a0.v);
        }

        /***************************************************************
                                 Polygonize
        ***************************************************************/

        private static tVertex MakeNullVertex()
        {
            // Appends a zero-initialised vertex at the tail of the shared circular list, that is
            // just before the head, so repeated calls keep insertion order. On an empty list the
            // new vertex becomes the head and links to itself.
            tVertex v = new tVertex();

            if (vertices != null)
            {
                // vertices.prev, the old tail, is read into v.prev before it is overwritten, so
                // the old tail can then be linked forward to v.
                v.next = vertices;
                v.prev = vertices.prev;
                vertices.prev = v;
                v.prev.next = v;
            }
            else
            {
                vertices = v;
                vertices.prev = vertices.next = v;
            }

            return v;
        }

        /// <summary>
        /// Marks every vertex whose two neighbours form an internal diagonal. Since Diagonal scans
        /// all edges for each vertex, this is quadratic in the ring size. It reads the list through
        /// `vertices`, so it must run after the list is built.
        /// </summary>
        private static void EarInit()
        {
            tVertex v1, v0;

            tVertex v = vertices;
            do
            {
                v1 = v.next;
                v0 = v.prev;
                v.ear = Diagonal(v0, v1, vertices);

                v = v.next;

            } while (v != vertices);
        }

        #region Polygonize function
        /// <summary>
        /// Finds a representative point rather than PolyCentroid's area-weighted centroid. For 3 or
        /// 4 vertices it returns the mean of the first three; for more it builds the shared ear
        /// list and returns the centroid of the first ear triangle that PointInPoly reports as
        /// containing it. Returns 1 when n is below 3 and 0 otherwise.
        /// </summary>
        public static int polyCentroid(double[] x, double[] y, int n,
            ref double xCentroid, ref double yCentroid, ref double area)
        {
            #region Calculate area for convex part
            if (n < 3) return 1;
            // n of 3 or 4 means a bare triangle or a closed one whose fourth vertex repeats the
            // first, so the shortcut below covers both.
            if (n > 4)
            {
                // The last vertex is treated as the closing duplicate of the first and is not
                // given its own list node.
                tVertex[] vlist = new tVertex[n - 1];
                int fwd = 1;

                double area1 = 0;

                // Shoelace sum over the first n-1 vertices; the modulo joins vertex n-2 back to
                // vertex 0. A positive area1 means counterclockwise input.
                for (var i = 0; i < n - 1; i++) area1 += x[i % (n - 1)] * y[(i + 1) %
                  (n - 1)] -
                  x[(i + 1) % (n - 1)] * y[i % (n - 1)];

                area1 /= 2;

                // create a forward or backward linked list
                if (area1 > 0)
                    fwd = 0;

                // Clockwise input is loaded in reverse so the list is counterclockwise, as InCone
                // expects. For i=0 it takes the closing duplicate at index n-1, which equals
                // vertex 0, and then vertices n-2 down to 1.
                if (fwd == 1)
                {
                    for (var i = 0; i < (n - 1); i++)
                    { // forward
                        vlist[i] = MakeNullVertex();
                        vlist[i].v.X = x[(n - 1) - i];
                        vlist[i].v.Y = y[(n - 1) - i];
                    }
                }
                else
                {
                    // Counterclockwise input is loaded as given, skipping the closing duplicate.
                    for (var i = 0; i < (n - 1); i++)
                    { // backwards
                        vlist[i] = MakeNullVertex();
                        vlist[i].v.X = x[i];
                        vlist[i].v.Y = y[i];
                    }
                }
                // Must run after every node exists, since each ear test scans the whole ring.
                EarInit();

                tVertex nx = vertices, v0, origin;

                do
                {
                    // The candidate triangle is prev, next and nx itself, closed back to prev in
                    // xx and yy below.
                    origin = nx.next;
                    v0 = nx.prev;
                    if (nx.ear)
                    {
                        double[] xx = new double[4];
                        double[] yy = new double[4];
                        xx[0] = v0.v.X; yy[0] = v0.v.Y;
                        xx[1] = origin.v.X; yy[1] = origin.v.Y;
                        xx[2] = nx.v.X; yy[2] = nx.v.Y;
                        xx[3] = v0.v.X; yy[3] = v0.v.Y;
                        // The outputs are overwritten for every ear tried, so if no ear passes
                        // they hold the last ear's centroid; with no ears at all they keep their
                        // input values.
                        xCentroid = (xx[0] + xx[1] + xx[2]) / 3;
                        yCentroid = (yy[0] + yy[1] + yy[2]) / 3;
                        BBox B = new BBox();
                        B.Xmin = B.Xmax = xx[0];
                        B.Ymin = B.Ymax = yy[0];
                        for (int i = 1; i < 3; ++i)
                        {
                            B.Xmin = Math.Min(B.Xmin, xx[i]);
                            B.Xmax = Math.Max(B.Xmax, xx[i]);
                            B.Ymin = Math.Min(B.Ymin, yy[i]);
                            B.Ymax = Math.Max(B.Ymax, yy[i]);
                        }
                        PointX p = new PointX();

                        p.X = xCentroid;
                        p.Y = yCentroid;
                        PointX[] pp;
                        pp = new PointX[4];
                        for (var i = 0; i < 4; ++i)
                        {
                            pp[i].X = xx[i];
                            pp[i].Y = yy[i];
                        }
                        // Calls the PointX[] overload on the closed four-point triangle; 0 means
                        // strictly inside.
                        int check = Geom.PointInPoly(p, pp, B, 4, null);
                        if (check == 0) break;
                    }
                    nx = nx.next;
                } while (nx != vertices);
                

                // Emptying the shared list lets the next call start fresh; any node left over
                // would join the next polygon's ring.
                vertices = null;
                return 0;
            }

            // For n of 3 or 4, the mean of the first three vertices is the triangle's centroid.
            xCentroid = (x[0] + x[1] + x[2]) / 3;
            yCentroid = (y[0] + y[1] + y[2]) / 3;
            return 0;
            #endregion
        }
        #endregion
        #region Other methods

        /// <summary>
        /// Net signed area of all rings, each measured by RingArea_2d, so clockwise rings add and
        /// counterclockwise rings subtract. A null shape gives 0.
        /// </summary>
        public static double GetSHPArea(SHPObject shpObject)
        {
            double area = 0;

            if (shpObject == null) return area;

            int nVertices = shpObject.nVertices;
            // Parts are walked from last to first so each part's end is known: it is the start of
            // the part after it, and for the last part it is nVertices. With part starts [0,5] and
            // nVertices 9, part 1 covers 4 vertices from index 5 and part 0 covers 5 from index 0.
            for (int i = shpObject.nParts - 1; i >= 0; i--)
            {
                int nCount = nVertices - shpObject.panPartStart[i];

                double[] X = new double[nCount];
                double[] Y = new double[nCount];

                Array.Copy(shpObject.padfX, shpObject.panPartStart[i], X, 0, nCount);
                Array.Copy(shpObject.padfY, shpObject.panPartStart[i], Y, 0, nCount);

                area += Geom.RingArea_2d(nCount, X, Y);

                // The current part's start becomes the end bound for the previous part.
                nVertices = shpObject.panPartStart[i];
            }

            return area;
        }

        /// <summary>
        /// Sums RingPerimeter_2d over every ring, holes included, using the same backward part walk
        /// as GetSHPArea.
        /// </summary>
        public static double GetSHPPerimeter(SHPObject shpObject)
        {
            double perimeter = 0;

            int nVertices = shpObject.nVertices;
            for (int i = shpObject.nParts - 1; i >= 0; i--)
            {
                int nCount = nVertices - shpObject.panPartStart[i];

                double[] X = new double[nCount];
                double[] Y = new double[nCount];

                Array.Copy(shpObject.padfX, shpObject.panPartStart[i], X, 0, nCount);
                Array.Copy(shpObject.padfY, shpObject.panPartStart[i], Y, 0, nCount);

                perimeter += Geom.RingPerimeter_2d(nCount, X, Y);

                nVertices = shpObject.panPartStart[i];
            }

            return perimeter;
        }

        /// <summary>
        /// Turns each shape's bounding box into a closed five-vertex rectangle of shape type 5 and
        /// measures it with GetDist; only the first box's corners are measured against the second
        /// box's edges.
        /// </summary>
        public static double GetExtentsDistance(SHPObject shp1, SHPObject shp2)
        {
            GISShapeLib util = new GISShapeLib();

            SHPObject extents1 = util.SHPCreateSimpleObject(5, 5, new double[] { shp1.dfXMin, shp1.dfXMin, shp1.dfXMax, shp1.dfXMax, shp1.dfXMin },
                new double[] { shp1.dfYMin, shp1.dfYMax, shp1.dfYMax, shp1.dfYMin, shp1.dfYMin }, null);
            SHPObject extents2 = util.SHPCreateSimpleObject(5, 5, new double[] { shp2.dfXMin, shp2.dfXMin, shp2.dfXMax, shp2.dfXMax, shp2.dfXMin },
                new double[] { shp2.dfYMin, shp2.dfYMax, shp2.dfYMax, shp2.dfYMin, shp2.dfYMin }, null);

            return GetDist(extents1, extents2);
        }

        /// <summary>
        /// Minimum over every vertex of shp1 of its distance to each segment joining consecutive
        /// vertices of shp2. The index runs straight through part boundaries, so a segment from the
        /// last vertex of one part to the first of the next is included. When shp1 has no vertices
        /// or shp2 has fewer than two, it returns Double.MaxValue.
        /// </summary>
        public static double GetDist(SHPObject shp1, SHPObject shp2)
        {
            double minDist = Double.MaxValue;
            double dist = Double.MinValue;

            PointX point = new PointX();
            SegmentX segm = new SegmentX();

            for (int i = 0; i < shp1.nVertices; i++)
            {
                point.X = shp1.padfX[i];
                point.Y = shp1.padfY[i];
                for (int j = 0; j < shp2.nVertices - 1; j++)
                {
                    segm.P0.X = shp2.padfX[j];
                    segm.P0.Y = shp2.padfY[j];
                    segm.P1.X = shp2.padfX[j + 1];
                    segm.P1.Y = shp2.padfY[j + 1];

                    dist = Geom.DistPointToSegment(point, segm);
                    if (dist <= minDist) minDist = dist;
                }
            }
            return minDist;
        }

        /// <summary>
        /// True when some edge of shp1 and some edge of shp2 overlap collinearly over a length of
        /// at least borderMinLen. Single-point crossings and touches do not count, because only a
        /// return value of 2 from Intersect2DSegments is accepted.
        /// </summary>
        public static bool TouchWithEdge(SHPObject shp1, SHPObject shp2, double borderMinLen)
        {
            SegmentX segm1 = new SegmentX();
            SegmentX segm2 = new SegmentX();
            for (int i = 0; i < shp1.nVertices - 1; i++)
            {
                segm1.P0 = new PointX(shp1.padfX[i], shp1.padfY[i]);
                segm1.P1 = new PointX(shp1.padfX[i + 1], shp1.padfY[i + 1]);

                for (int j = 0; j < shp2.nVertices - 1; j++)
                {
                    segm2.P0 = new PointX(shp2.padfX[j], shp2.padfY[j]);
                    segm2.P1 = new PointX(shp2.padfX[j + 1], shp2.padfY[j + 1]);
                    PointX point1, point2;
                    if (Geom.Intersect2DSegments(segm1, segm2, out point1, out point2) == 2 &&
                        Geom.Distance2D(point1.X, point1.Y, point2.X, point2.Y) >= borderMinLen)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scales the segment about its midpoint by `scale` while keeping its direction, and
        /// reports its line as slope m and intercept n. A horizontal segment sets m to the
        /// Double.MaxValue marker and a vertical one sets m to Double.MinValue; n is written only
        /// in the general case.
        /// </summary>
        public static bool ScaleSegment(ref double x1, ref double y1, ref double x2, ref double y2, double scale, ref double m, ref double n)
        {
            double dist = 0;
            double cx = 0;
            double cy = 0;

            dist = Distance2D(x1, y1, x2, y2);
            cx = (x1 + x2) / 2;
            cy = (y1 + y2) / 2;

            // Horizontal segments are handled separately because the slope form used below cannot
            // express a vertical line and gives no benefit here; the X order of the endpoints is
            // preserved.
            if (y1 == y2)
            {
                if (x2 >= x1)
                {
                    x1 = cx - ((scale * dist) / 2);
                    x2 = cx + ((scale * dist) / 2);
                }
                else
                {
                    x1 = cx + ((scale * dist) / 2);
                    x2 = cx - ((scale * dist) / 2);
                }
                m = Double.MaxValue;
                return true;
            }

            if (x1 == x2)
            {
                if (y2 >= y1)
                {
                    y1 = cy - ((scale * dist) / 2);
                    y2 = cy + ((scale * dist) / 2);
                }
                else
                {
                    y1 = cy + ((scale * dist) / 2);
                    y2 = cy - ((scale * dist) / 2);
                }
                m = Double.MinValue;
                return true;
            }

            // General case: the new endpoints are where the line y=mx+n meets a circle of radius
            // scale·length/2 centred on the midpoint.
            m = (y1 - y2) / (x1 - x2);
            n = y1 - m * x1;

            double x = cx;
            double y = cy;
            double r = (scale * dist) / 2;

            // Discriminant of (1+m²)x² + 2(m(n−y)−x)x + x² + (n−y)² − r² = 0. With the centre on
            // the line it equals 4(1+m²)r², so it is non-positive only when r is 0, for example
            // when scale is 0.
            double Diskriminant = Math.Pow(2 * (m * (n - y) - x), 2) - 4 * (1 + m * m) * (x * x + (n - y) * (n - y) - r * r);

            if (Diskriminant <= 0) { return false; }

            // The smaller root goes to whichever endpoint had the smaller X, so direction is kept.
            // For (0,0)-(2,2) with scale 2: the centre is (1,1), r=2√2, the discriminant is 64,
            // and the endpoints become (-1,-1) and (3,3).
            if (x2 >= x1)
            {
                x1 = (-2 * (m * (n - y) - x) - Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
                y1 = m * x1 + n;
                x2 = (-2 * (m * (n - y) - x) + Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
                y2 = m * x2 + n;
                return true;
            }
            else
            {
                x1 = (-2 * (m * (n - y) - x) + Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
                y1 = m * x1 + n;
                x2 = (-2 * (m * (n - y) - x) - Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
                y2 = m * x2 + n;
                return true;
            }
        }
        public static void Swap(ref double a, ref double b)
        {
            double temp = a;
            a = b;
            b = temp;
        }

        /// <summary>
        /// Builds a segment centred on (x1, y1) along slope m; the incoming x2 and y2 only decide
        /// endpoint order. In the marker branches the total length is dist; in the general branch
        /// each endpoint lies dist from the centre, so the span is 2·dist.
        /// </summary>
        public static bool GetSegment(ref double x1, ref double y1, ref double x2, ref double y2, double m, double dist)
        {
            // The Double.MaxValue marker means horizontal, matching ScaleSegment.
            if (m == Double.MaxValue)
            {
                y2 = y1;
                x2 = x1 + dist / 2;
                x1 = x1 - dist / 2;
                return true;
            }
            if (m == Double.MinValue)
            {
                x2 = x1;
                y2 = y1 + dist / 2;
                y1 = y1 - dist / 2;
                return true;
            }

            // n makes the line pass through (x1, y1), which is also the circle's centre, so the
            // discriminant is positive for any non-zero dist. With m=0 the endpoints are (x1−dist,
            // y1) and (x1+dist, y1).
            double n = y1 - m * x1;
            double x = x1;
            double y = y1;
            double r = dist;
            double Diskriminant = Math.Pow(2 * (m * (n - y) - x), 2) - 4 * (1 + m * m) * (x * x + (n - y) * (n - y) - r * r);

            if (Diskriminant <= 0) { return false; }

            // As in ScaleSegment, the endpoint that started with the smaller X receives the
            // smaller root.
            if (x2 >= x1)
            {
                x1 = (-2 * (m * (n - y) - x) - Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
                y1 = m * x1 + n;
                x2 = (-2 * (m * (n - y) - x) + Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
                y2 = m * x2 + n;
                return true;
            }
            else
            {
                x1 = (-2 * (m * (n - y) - x) + Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
                y1 = m * x1 + n;
                x2 = (-2 * (m * (n - y) - x) - Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
                y2 = m * x2 + n;
                return true;
            }
        }

        /// <summary>
        /// Same construction as GetSegment, but the endpoint order does not depend on the input: x1
        /// always receives the larger root and x2 the smaller.
        /// </summary>
        public static bool GetSegment2(ref double x1, ref 
            double y1, ref double x2, ref double y2, double m, double dist)
        {
            if (m == Double.MaxValue)
            {
                y2 = y1;
                x2 = x1 + dist / 2;
                x1 = x1 - dist / 2;
                return true;
            }
            if (m == Double.MinValue)
            {
                x2 = x1;
                y2 = y1 + dist / 2;
                y1 = y1 - dist / 2;
                return true;
            }

            double n = y1 - m * x1;
            double x = x1;
            double y = y1;
            double r = dist;
            double Diskriminant = Math.Pow(2 * (m * (n - y) - x), 2) - 4 * (1 + m * m) * (x * x + (n - y) * (n - y) - r * r);

            if (Diskriminant <= 0) { return false;}
 
           
            x1 = (-2 * (m * (n - y) - x) + Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
            y1 = m * x1 + n;
            x2 = (-2 * (m * (n - y) - x) - Math.Sqrt(Diskriminant)) / (2 * (1 + m * m));
            y2 = m * x2 + n;
            return true;
         
        }

        /// <summary>
        /// Scales the segment about its midpoint so its length becomes twice the larger side of the
        /// polygon's bounding box, then clips it to the polygon. cx and cy receive the slope and
        /// intercept written by ScaleSegment and are discarded; ScaleSegment's result is not
        /// checked.
        /// </summary>
        public static int SegmentAgainstPoly(ref double x1, ref double y1, ref double x2, ref double y2, SHPObject poly)
        {
            // The scale is the target length divided by the current length: for a 10×4 box and a
            // segment of length 5, the scale is 4 and the new length is 20.
            double dist = 2 * Math.Max(poly.dfYMax - poly.dfYMin, poly.dfXMax - poly.dfXMin) / Geom.Distance2D(x1, y1, x2, y2);
            double cx = 0;
            double cy = 0;
            ScaleSegment(ref x1, ref y1, ref x2, ref y2, dist, ref cx, ref cy);
            return CrossSegmentAgainstPoly(ref x1, ref y1, ref x2, ref y2, poly);
        }

       /// <summary>
       /// Clips a segment to its crossings with a polygon's boundary. It returns 0 for no crossing
       /// or for an unusable polygon. With one crossing it moves the first endpoint there and
       /// returns 1. With more, it moves each endpoint to the crossing nearest its original
       /// position and returns 2. For (-1,1)-(3,1) against the square (0,0)-(2,2), the result is
       /// (0,1)-(2,1).
       /// </summary>
       public static  int CrossSegmentAgainstPoly(ref double x1, ref double y1, ref double x2, ref double y2, SHPObject poly)
        {
            // Type 5 is the shapefile polygon type; a closed ring needs at least four vertices.
            if (poly == null || poly.nVertices < 4 || poly.nSHPType != 5) return 0;
            PointX point1, point2;
            SegmentX segm1 = new SegmentX();
            segm1.P0.X = x1; segm1.P0.Y = y1; segm1.P1.X = x2; segm1.P1.Y = y2;

            List<PointX> points = new List<PointX>();

            int nVertices = poly.nVertices - 1;
            SegmentX segm;
            bool flag;
            // Every pair of consecutive vertices is an edge candidate, across all parts, so the
            // step between parts must be filtered out below.
            for (int i = 0; i < nVertices; i++)
            {
                flag = false;
                // i equal to a part's start minus one is the last vertex of the previous part, so
                // the segment from it to the next part's first vertex is skipped.
                for (int part = 1; part < poly.nParts; part++)
                {
                    if (poly.panPartStart[part] - 1 == i)
                    {
                        flag = true;
                        break;
                    }
                }

                if (flag == false)
                {
                    segm = new SegmentX();
                    segm.P0.X = poly.padfX[i];
                    segm.P0.Y = poly.padfY[i];
                    segm.P1.X = poly.padfX[i + 1];
                    segm.P1.Y = poly.padfY[i + 1];
                    //Proverka Segm1 i Segmi na peresechenie ili na nalojenie drug na druga
                    // kakoto sa razlichni ot 0 (focus: korektno postroena druga SHP pokrivalka)

                    point1 = new PointX();
                    point2 = new PointX();
                    int bIntersects = Geom.Intersect2DSegments(segm1, segm, out point1, out point2);

                    // Overlapping edges contribute both overlap ends. Crossings at a shared vertex
                    // can be added once for each edge meeting there, so duplicates are possible in
                    // this list.
                    if (bIntersects == 1) points.Add(point1);
                    if (bIntersects == 2)
                    {
                        points.Add(point1); points.Add(point2);
                    }
                }
            }

            if (points.Count < 1) return 0;
            if (points.Count == 1)
            {
                x1 = points[0].X; y1 = points[0].Y;
                return 1;
            }

            double distance = Double.MaxValue;
            double currDist = Double.MinValue;
            int k = -1;
            // The comparison is <=, so on equal distances the later point wins. The same point can
            // be chosen for both ends when it is nearest to each.
            for (int i = 0; i < points.Count; i++)
            {
                currDist = Geom.Distance2D(x1, y1, points[i].X, points[i].Y);
                if (currDist <= distance)
                {
                    distance = currDist;
                    k = i;
                }
            }

            distance = Double.MaxValue;
            currDist = Double.MinValue;
            int j = -1;
            for (int i = 0; i < points.Count; i++)
            {
                currDist = Geom.Distance2D(x2, y2, points[i].X, points[i].Y);
                if (currDist <= distance)
                {
                    distance = currDist;
                    j = i;
                }
            }

            x1 = points[k].X; y1 = points[k].Y;
            x2 = points[j].X; y2 = points[j].Y;
            return 2;
        }


       /// <summary>
       /// Measures how much of the segment lies in each ring, clipping a copy of it to each ring
       /// separately. A ring that clips to two points adds the clipped length when RingArea_2d is
       /// non-negative (clockwise) and subtracts it otherwise, so holes reduce the total. The
       /// caller's endpoints are never changed; the result is in cuttedSegmLen and the return value
       /// is 2 after the initial checks.
       /// </summary>
       public static int CrossSegmentAgainstPolyAndCountSegmentLen(ref double x1, ref double y1, ref double x2, ref double y2, SHPObject poly,  out double cuttedSegmLen)
       {
           GISShapeLib gis = new GISShapeLib();
           cuttedSegmLen = 0;
           // cuttedSegmLen is zeroed first, so early exits report a length of 0.
           if (poly == null || poly.nVertices < 4 || poly.nSHPType != 5) return 0;

           int nVertices = poly.nVertices;

           // for every ring
           for (int i = poly.nParts - 1; i >= 0; i--)
           {
               // Same backward part walk as GetSHPArea: each ring ends where the next part begins.
               int nCount = nVertices - poly.panPartStart[i];

               double[] X = new double[nCount];
               double[] Y = new double[nCount];

               Array.Copy(poly.padfX, poly.panPartStart[i], X, 0, nCount);
               Array.Copy(poly.padfY, poly.panPartStart[i], Y, 0, nCount);

               double area = Geom.RingArea_2d(nCount, X, Y);           

               // Working on copies means every ring is clipped against the original segment, not
               // against the previous ring's result.
               double x1Cut = x1;
               double y1Cut = y1;
               double x2Cut = x2;
               double y2Cut = y2;
               // Each ring becomes its own one-part polygon. A ring with fewer than four vertices
               // makes CrossSegmentAgainstPoly return 0 and adds nothing. Only the chord between
               // the crossings nearest each end is measured.
               int k = Geom.CrossSegmentAgainstPoly(ref x1Cut, ref y1Cut, ref x2Cut, ref y2Cut, gis.SHPCreateSimpleObject(5,nCount,X,Y,null));
            
            if (k == 2)
            {
                if (area >= 0) cuttedSegmLen += Geom.Distance2D(x1Cut, y1Cut, x2Cut, y2Cut);
                else cuttedSegmLen -= Geom.Distance2D(x1Cut, y1Cut, x2Cut, y2Cut);
            }

               nVertices = poly.panPartStart[i];
           }

           return 2;
       }

       /// <summary>
       /// Same as CrossSegmentAgainstPoly, except crossings already in the list are skipped (as
       /// judged by List.Contains), and more than two distinct crossings return 3 with the
       /// endpoints left unchanged.
       /// </summary>
       public static int CrossSegmentAgainstPoly2(ref double x1, ref double y1, ref double x2, ref double y2, SHPObject poly)
       {
           if (poly == null || poly.nVertices < 4 || poly.nSHPType != 5) return 0;
           PointX point1, point2;
           SegmentX segm1 = new SegmentX();
           segm1.P0.X = x1; segm1.P0.Y = y1; segm1.P1.X = x2; segm1.P1.Y = y2;

           List<PointX> points = new List<PointX>();

           int nVertices = poly.nVertices - 1;
           SegmentX segm;
           bool flag;
           for (int i = 0; i < nVertices; i++)
           {
               flag = false;
               for (int j = 1; j < poly.nParts; j++)
               {
                   if (poly.panPartStart[j] - 1 == i)
                   {
                       flag = true;
                       break;
                   }
               }

               if (flag == false)
               {
                   segm = new SegmentX();
                   segm.P0.X = poly.padfX[i];
                   segm.P0.Y = poly.padfY[i];
                   segm.P1.X = poly.padfX[i + 1];
                   segm.P1.Y = poly.padfY[i + 1];
                   //Proverka Segm1 i Segmi na peresechenie ili na nalojenie drug na druga
                   // kakoto sa razlichni ot 0 (focus: korektno postroena druga SHP pokrivalka)

                   point1 = new PointX();
                   point2 = new PointX();
                   int bIntersects = Geom.Intersect2DSegments(segm1, segm, out point1, out point2);

                   if (bIntersects == 1)
                   {
                       // Dropping repeats avoids counting a crossing at a shared vertex once for
                       // each edge meeting there.
                       if (!points.Contains(point1)) points.Add(point1);
                   }
                   if (bIntersects == 2)
                   {
                       if (!points.Contains(point1)) points.Add(point1);
                       if (!points.Contains(point2)) points.Add(point2);
                   }
               }


           }

           if (points.Count < 1) return 0;
           if (points.Count == 1)
           {
               x1 = points[0].X; y1 = points[0].Y;
               return 1;
           }
           // Three or more crossings mean no single chord can be chosen, so the caller gets 3 and
           // its original segment.
           if (points.Count > 2) return 3;

           double distance = Double.MaxValue;
           double currDist = Double.MinValue;
           int k = -1;
           for (int i = 0; i < points.Count; i++)
           {
               currDist = Geom.Distance2D(x1, y1, points[i].X, points[i].Y);
               if (currDist <= distance)
               {
                   distance = currDist;
                   k = i;
               }
           }

           distance = Double.MaxValue;
           currDist = Double.MinValue;
           int j0 = -1;
           for (int i = 0; i < points.Count; i++)
           {
               currDist = Geom.Distance2D(x2, y2, points[i].X, points[i].Y);
               if (currDist <= distance)
               {
                   distance = currDist;
                   j0 = i;
               }
           }

           x1 = points[k].X; y1 = points[k].Y;
           x2 = points[j0].X; y2 = points[j0].Y;

           return 2;
       }

        /// <summary>
        /// Fills slot 0 with the first vertex whose X equals dfXMin, slot 1 with dfXMax, slot 2
        /// with Y equal to dfYMin, and slot 3 with dfYMax. The caller must pass arrays of at least
        /// four entries. Matching uses exact equality, so a slot whose bound matches no vertex
        /// keeps its previous contents. Always returns true.
        /// </summary>
        public static bool GetExtremePoints(SHPObject shpObj, ref double[] extr_x, ref double[] extr_y)
        {
            for (int i = 0; i < shpObj.nVertices; i++)
            {
                if (shpObj.dfXMin == shpObj.padfX[i])
                {
                    extr_x[0] = shpObj.padfX[i];
                    extr_y[0] = shpObj.padfY[i];
                    break;
                }
            }

            for (int i = 0; i < shpObj.nVertices; i++)
            {
                if (shpObj.dfXMax == shpObj.padfX[i])
                {
                    extr_x[1] = shpObj.padfX[i];
                    extr_y[1] = shpObj.padfY[i];
                    break;
                }
            }

            for (int i = 0; i < shpObj.nVertices; i++)
            {
                if (shpObj.dfYMin == shpObj.padfY[i])
                {
                    extr_x[2] = shpObj.padfX[i];
                    extr_y[2] = shpObj.padfY[i];
                    break;
                }
            }

            for (int i = 0; i < shpObj.nVertices; i++)
            {
                if (shpObj.dfYMax == shpObj.padfY[i])
                {
                    extr_x[3] = shpObj.padfX[i];
                    extr_y[3] = shpObj.padfY[i];
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the foot of the perpendicular from the point to the infinite line through the
        /// segment, and returns that perpendicular's slope and intercept in m1 and n1. For the
        /// segment (0,0)-(2,2) and the point (0,2): m=1, n=0, the perpendicular is y=−x+2, det is
        /// 2, and the foot is (1,1).
        /// </summary>
        public static bool GetPerpOnSegment(double x1_segm, double y1_segm, double x2_segm, double y2_segm,
            double x_point, double y_point, ref double x_perp, ref double y_perp, ref double m1, ref double n1)
        {
            // Horizontal segment: the foot is straight below or above the point, and m1 and n1
            // both take the Double.MaxValue marker.
            if (y1_segm == y2_segm)
            {
                x_perp = x_point;
                y_perp = y1_segm;
                m1 = Double.MaxValue;
                n1 = Double.MaxValue;
                return true;
            }
            // Vertical segment: the foot shares the point's Y, and the markers are
            // Double.MinValue.
            if (x1_segm == x2_segm)
            {
                x_perp = x1_segm;
                y_perp = y_point;
                m1 = Double.MinValue;
                n1 = Double.MinValue;
                return true;
            }

            double m = (y1_segm - y2_segm) / (x1_segm - x2_segm);
            double n = y1_segm - m * x1_segm;

            // m cannot be 0 or infinite here, because both cases returned above.
            double m_perp = -(1 / m);
            double n_perp = y_point - m_perp * x_point;
            m1 = m_perp; n1 = n_perp;

            // Cramer's rule for m·x − y = −n and m_perp·x − y = −n_perp; det works out to m −
            // m_perp, that is m + 1/m, which is never zero for a finite non-zero slope.
            double det = (m_perp * -1) - (m * (-1));
            if (det == 0) return false;

            x_perp = ((-1 * n) - (n_perp * -1)) / det;
            y_perp = ((n_perp) * m - m_perp * n) / det;

            return true;
        }

        /// <summary>
        /// The marker branches set the outputs and return at once; otherwise the general formula
        /// uses m as a slope.
        /// </summary>
        public static bool MoveParallelByDistance(double x1, double y1, double x2, double y2, double m, double n,
                                                    double dist, double m_perp, double n_perp,
                                                    ref double x_out1, ref double y_out1, ref double x_out2, ref double y_out2, double beg_x, double beg_y, double minDist)
        {
            // Double.MaxValue marks a horizontal line, which is moved up by dist.
            if (m == Double.MaxValue)
            {
                x_out1 = x1; x_out2 = x2;
                y_out1 = y1 + dist; y_out2 = y2 + dist;
                return true;

            }

            // Double.MinValue marks a vertical line, which is moved right by dist.
            if (m == Double.MinValue)
            {
                y_out1 = y1; y_out2 = y2;
                x_out1 = x1 + dist; x_out2 = x2 + dist;
                return true;

            }


            // Lines parallel to y=mx+n at perpendicular distance dist have intercepts n ±
            // dist·√(1+m²); for m=1, n=0 and dist=√2 these are 2 and −2.
            double n1_1 = n + dist * Math.Sqrt(1 + m * m);
            double n1_2 = n - dist * Math.Sqrt(1 + m * m);

            // Both candidate first endpoints are where the perpendicular y=m_perp·x+n_perp meets
            // each parallel line; det is the same for both intersections.
            double det = m_perp * -1 - m * -1;
            if (det == 0) return false;

            double x1_1 = ((-1 * n1_1) - (n_perp * -1)) / det;
            double y1_1 = ((n_perp) * m - m_perp * n1_1) / det;


            double x1_2 = ((-1 * n1_2) - (n_perp * -1)) / det;
            double y1_2 = ((n_perp) * m - m_perp * n1_2) / det;


            // The side whose candidate is farther from (beg_x, beg_y) is chosen, and the second
            // endpoint below is taken on that same side.
            double distance1 = Geom.Distance2D(beg_x, beg_y, x1_1, y1_1);
            double distance2 = Geom.Distance2D(beg_x, beg_y, x1_2, y1_2);
            
            if (distance1 > distance2)
            {
                x_out1 = x1_1; y_out1 = y1_1;
            }
            else
            {
                x_out1 = x1_2; y_out1 = y1_2;
            }

            // Raising the perpendicular's intercept by L·√(1+m_perp²) moves it a perpendicular
            // distance L, the segment's length, so the output segment is as long as the input. It
            // moves toward the side of increasing intercept, whichever way the input ran.
            n_perp = n_perp + Geom.Distance2D(x1, y1, x2, y2) * Math.Sqrt(1 + m_perp * m_perp);

            double x2_1 = ((-1 * n1_1) - (n_perp * -1)) / det;
            double y2_1 = ((n_perp) * m - m_perp * n1_1) / det;


            double x2_2 = ((-1 * n1_2) - (n_perp * -1)) / det;
            double y2_2 = ((n_perp) * m - m_perp * n1_2) / det;


            
            if (distance1 > distance2)
            {
                x_out2 = x2_1; y_out2 = y2_1;
            }
            else
            {
                x_out2 = x2_2; y_out2 = y2_2;
            }
            return true;
        }

        /// <summary>
        /// 2×2 determinant, which is also the cross product of (x1,y1) and (x2,y2).
        /// </summary>
        private static double GetDet(double x1, double y1, double x2, double y2)
        {
            return (x1 * y2 - y1 * x2);
        }

        // tova e promeneno dvi6ewe na liniq s ofset
        public static bool OffsetPolyline(double[] X, double[] Y, out double[] movedX, out double[] movedY, float offset)
        {
            // Both outputs are null unless the method succeeds.
            movedX = movedY = null;

            // Only the case where both arrays are null is rejected; X and Y are expected to have
            // the same length and to keep at least two distinct points after filtering.
            if (X == null && Y == null) return false;

            int i = 0;
            double delta, det;
            double[] X1s = new double[X.Length];
            double[] Y1s = new double[Y.Length];

            int cnt = 0;

            // The first vertex is always kept; cnt counts the vertices kept so far.
            X1s[0] = X[0];
            Y1s[cnt] = Y[0];
            cnt++;

            // zashtita ot nulevi distancii mejdu vyzlite
            for (i = 1; i < X.Length; ++i)
            {
                // A vertex within 0.0001 of its predecessor in the input is dropped, so no segment
                // has a near-zero length to divide by below.
                delta = Distance2D(X[i], Y[i], X[i - 1], Y[i - 1]);
                if (delta > 0.0001)
                {
                    X1s[cnt] = X[i];
                    Y1s[cnt++] = Y[i];
                }
            }

            double[] dx = new double[cnt - 1];
            double[] dy = new double[cnt - 1];

            for (i = 0; i < cnt - 1; ++i)
            {
                delta = Distance2D(X1s[i + 1], Y1s[i + 1], X1s[i], Y1s[i]);
                // (dx, dy) is the segment's left normal scaled to length |offset|. Subtracting it
                // below moves points to the right of the direction of travel: X=(0,2), Y=(0,0)
                // with offset 1 gives dy=1 and output points (0,-1) and (2,-1).
                dx[i] = offset * (Y1s[i] - Y1s[i + 1]) / delta;
                dy[i] = offset * (X1s[i + 1] - X1s[i]) / delta;
            }

            movedX = new double[cnt];
            movedY = new double[cnt];

            // Each interior vertex goes to the intersection of the two neighbouring offset lines,
            // a mitred corner. The factor det is the parameter along the previous segment at which
            // the lines meet.
            for (i = 1; i < cnt - 1; ++i)
            {
                det = GetDet(X1s[i] - X1s[i - 1], Y1s[i] - Y1s[i - 1],
                              X1s[i + 1] - X1s[i], Y1s[i + 1] - Y1s[i]);
                // When the segments are nearly parallel, the lines meet far away or not at all, so
                // the vertex is just offset by the previous segment's normal.
                if (Math.Abs(det) > 0.0001)
                    det = GetDet(dx[i] - dx[i - 1], dy[i] - dy[i - 1],
                                  X1s[i + 1] - X1s[i], Y1s[i + 1] - Y1s[i]) / det;
                else det = 0.0;
                movedX[i] = X1s[i] - dx[i - 1] - det * (X1s[i] - X1s[i - 1]);
                movedY[i] = Y1s[i] - dy[i - 1] - det * (Y1s[i] - Y1s[i - 1]);
            }
            // The end vertices have a single neighbouring segment and are offset by its normal
            // only.
            movedX[0] = X1s[0] - dx[0];
            movedY[0] = Y1s[0] - dy[0];
            movedX[cnt - 1] = X1s[cnt - 1] - dx[cnt - 2];
            movedY[cnt - 1] = Y1s[cnt - 1] - dy[cnt - 2];

            Y1s = null;
            X1s = null;
            dy = null;
            dx = null;
            return true;
        }

        // index every ring to start at its topmost vertex
        public static void ReIndexRingVertices(ref SHPObject shpObj)
        {
            // Shapes with fewer than four vertices cannot hold a closed ring and are left
            // unchanged.
            if (shpObj == null || shpObj.nVertices < 4) return;

            double[] dtmpX, dtmpY;
            int nCnt = 0;
            double dMaxY;
            int maxYind;
            int i;

            // Same backward part walk as GetSHPArea; each ring is rewritten in place inside padfX
            // and padfY, and the bounding box is untouched.
            int nVertices = shpObj.nVertices;
            // for every ring reindex the nodes
            for (i = shpObj.nParts - 1; i >= 0; i--)
            {
                int nCount = nVertices - shpObj.panPartStart[i];

                double[] X = new double[nCount];
                double[] Y = new double[nCount];

                Array.Copy(shpObj.padfX, shpObj.panPartStart[i], X, 0, nCount);
                Array.Copy(shpObj.padfY, shpObj.panPartStart[i], Y, 0, nCount);

                
                // The comparison is strict, so the first vertex with the greatest Y becomes the
                // new start.
                dMaxY = Double.MinValue;

                maxYind = 0;

                for (int h = 0; h < nCount; h++)
                {
                    if (Y[h] > dMaxY)
                    {
                        dMaxY = Y[h];
                        maxYind = h;
                    }
                }

                if (maxYind != 0 && maxYind != nCount - 1) // a Y can exceed on first or last coord but than it is allready indexed
                {
                    nCnt = 0;
                    dtmpX = new double[nCount];
                    dtmpY = new double[nCount];

                    // Copies from the top vertex through the closing duplicate, then vertices 1 to
                    // the top vertex, skipping index 0 because the duplicate already stands for
                    // it. This keeps the count and closes the ring on the top vertex: A,B,C,D,A
                    // with C on top becomes C,D,A,B,C.
                    for (int h = maxYind; h < nCount; h++)
                    {
                        dtmpX[nCnt] = X[h];
                        dtmpY[nCnt++] = Y[h];
                    }

                    for (int h = 1; h <= maxYind; h++)
                    {
                        dtmpX[nCnt] = X[h];
                        dtmpY[nCnt++] = Y[h];
                    }

                    Array.Copy(dtmpX, 0, shpObj.padfX, shpObj.panPartStart[i], nCount);
                    Array.Copy(dtmpY, 0, shpObj.padfY, shpObj.panPartStart[i], nCount);
                }

                // The current part's start becomes the end bound for the previous part.
                nVertices = shpObj.panPartStart[i];
            }
        }


        #endregion
    }
}
