using System.Collections.Generic;
using System.IO;

namespace TalvaVo.ShpLib
{
    /// <summary>
    /// Otwarty plik shape (.shp i indeks .shx), jak SHPInfo w shapelib.
    /// </summary>
    public class SHPHandle
    {
        public FileStream fpSHP;
        public FileStream fpSHX;
        public int nShapeType;
        public int nFileSize;
        public List<int> panRecOffset = new List<int>();
        public List<int> panRecSize = new List<int>();
        public double[] adBoundsMin = new double[4];
        public double[] adBoundsMax = new double[4];
        public bool bUpdated;

        public int nRecords
        {
            get { return panRecOffset.Count; }
        }
    }
}
