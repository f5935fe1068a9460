/*
 * Holds one shape's geometry: its type and id, part start indices and part types, parallel X/Y/Z/M
 * vertex arrays, and the bounding extents for each axis. The properties store and return values
 * directly, so callers must keep nParts and nVertices consistent with the array lengths. CompareTo
 * orders shapes top-to-bottom and then left-to-right, first by their bounding boxes and then by
 * their vertex coordinates. This lets a list of shapes be sorted with Array.Sort or List.Sort into
 * reading order.
 */
using System;

namespace TalvaVo.ShpLib
{
    public class SHPObject : ISHPObject, IComparable
    {
        private int _nSHPType = 0;

        private int _nShapeId = 0;

        private int _nParts = 0;

        /// <summary>
        /// Arrays stay null until assigned; a shape that is compared on its vertices must have
        /// padfX and padfY of at least nVertices elements.
        /// </summary>
        private int[] _panPartStart = null;

        private int[] _panPartType = null;

        private int _nVertices = 0;

        private double[] _padfX = null;

        private double[] _padfY = null;

        private double[] _padfZ = null;

        private double[] _padfM = null;

        /// <summary>
        /// All eight extents start at 0.0, so a shape whose bounds were never set compares as if
        /// its box sat at the origin.
        /// </summary>
        private double _dfXMin = 0.0;

        private double _dfYMin = 0.0;

        private double _dfZMin = 0.0;

        private double _dfMMin = 0.0;

        private double _dfXMax = 0.0;

        private double _dfYMax = 0.0;

        private double _dfZMax = 0.0;

        private double _dfMMax = 0.0;

        public int nSHPType
        {
            get { return _nSHPType; }
            set { _nSHPType = value; }
        }

        public int nShapeId
        {
            get { return _nShapeId; }
            set { _nShapeId = value; }
        }

        public int nParts
        {
            get { return _nParts; }
            set { _nParts = value; }
        }

        public int[] panPartStart
        {
            get { return _panPartStart; }
            set { _panPartStart = value; }
        }

        public int[] panPartType
        {
            get { return _panPartType; }
            set { _panPartType = value; }
        }

        public int nVertices
        {
            get { return _nVertices; }
            set { _nVertices = value; }
        }

        public double[] padfX
        {
            get { return _padfX; }
            set { _padfX = value; }
        }

        public double[] padfY
        {
            get { return _padfY; }
            set { _padfY = value; }
        }

        public double[] padfZ
        {
            get { return _padfZ; }
            set { _padfZ = value; }
        }

        public double[] padfM
        {
            get { return _padfM; }
            set { _padfM = value; }
        }

        public double dfXMin
        {
            get { return _dfXMin; }
            set { _dfXMin = value; }
        }

        public double dfYMin
        {
            get { return _dfYMin; }
            set { _dfYMin = value; }
        }

        public double dfZMin
        {
            get { return _dfZMin; }
            set { _dfZMin = value; }
        }

        public double dfMMin
        {
            get { return _dfMMin; }
            set { _dfMMin = value; }
        }

        public double dfXMax
        {
            get { return _dfXMax; }
            set { _dfXMax = value; }
        }

        public double dfYMax
        {
            get { return _dfYMax; }
            set { _dfYMax = value; }
        }

        public double dfZMax
        {
            get { return _dfZMax; }
            set { _dfZMax = value; }
        }

        public double dfMMax
        {
            get { return _dfMMax; }
            set { _dfMMax = value; }
        }

        /// <summary>
        /// Leaves every count at 0 and every array null.
        /// </summary>
        public SHPObject()
        {

        }

        /// <summary>
        /// Throws ArgumentException for null or any non-SHPObject argument. Each tie on one key
        /// moves on to the next key: dfYMax descending, dfXMin ascending, dfYMin descending, dfXMax
        /// ascending, then vertex coordinates.
        /// </summary>
        public int CompareTo(object o)
        {
            if (!(o is SHPObject))
                throw (new ArgumentException("Wymagany obiekt typu 'SHPObject'"));
            SHPObject s = (SHPObject)o;
            // Larger dfYMax sorts first: with this.dfYMax = 10 and s.dfYMax = 5, the second test
            // returns -1, so this shape comes before s.
            if (this.dfYMax < s.dfYMax)
                return 1;
            if (this.dfYMax > s.dfYMax)
                return -1;
            if (this.dfYMax == s.dfYMax)
            {
                // Among shapes with equal tops, the one whose box starts further left comes first.
                if (this.dfXMin < s.dfXMin)
                    return -1;
                if (this.dfXMin > s.dfXMin)
                    return 1;
                if (this.dfXMin == s.dfXMin)
                {
                    if (this.dfYMin < s.dfYMin)
                        return 1;
                    if (this.dfYMin > s.dfYMin)
                        return -1;
                    if (this.dfYMin == s.dfYMin)
                    {
                        if (this.dfXMax < s.dfXMax)
                            return -1;
                        if (this.dfXMax > s.dfXMax)
                            return 1;
                        if (this.dfXMax == s.dfXMax)
                        {
                            // Vertices are compared pairwise only up to the shorter count. Each
                            // pair compares Y ascending, then X ascending. For example, with 3 and
                            // 5 vertices whose first three points match, the loop ends and the
                            // shapes compare equal.
                            int nVert = Math.Min(this.nVertices, s.nVertices);
                            for (int i = 0; i < nVert; i++)
                            {
                                if (this.padfY[i] < s.padfY[i])
                                    return -1;
                                if (this.padfY[i] > s.padfY[i])
                                    return 1;
                                if (this.padfY[i] == s.padfY[i])
                                {
                                    if (this.padfX[i] < s.padfX[i])
                                        return -1;
                                    if (this.padfX[i] > s.padfX[i])
                                        return 1;
                                }
                            }
                        }
                    }
                }
            }
            // Returned when every compared key ties, including when one shape's vertex list is a
            // prefix of the other's.
            return 0;
        }
    }
}
