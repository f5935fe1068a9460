// Zastepstwo: klasa opakowujaca biblioteke obcinania wielokatow w stylu GPC (Clip(GpcOperation, Polygon)),
// ktorej brakuje w dostarczonym kodzie; operacje wykonuje biblioteka Clipper2 (pakiet NuGet).
namespace TalvaVo.LayerGenerator
{
    using Clipper2Lib;
    using TalvaVo.ShpLib;

    /// <summary>
    /// Wielokat do operacji logicznych (suma, iloczyn, roznica); obcinanie wykonuje biblioteka Clipper2.
    /// </summary>
    public class Polygon
    {
        private PathsD contours = new PathsD();

        private Polygon() { }

        /// <summary>
        /// Kazda czesc ksztaltu jest jednym konturem.
        /// </summary>
        public Polygon(SHPObject shape)
        {
            int nParts = shape.nParts > 0 && shape.panPartStart != null ? shape.nParts : 1;
            for (int p = 0; p < nParts; p++)
            {
                int start = nParts > 1 ? shape.panPartStart[p] : 0;
                int end = p + 1 < nParts ? shape.panPartStart[p + 1] : shape.nVertices;
                PathD path = new PathD(end - start);
                for (int i = start; i < end; i++)
                    path.Add(new PointD(shape.padfX[i], shape.padfY[i]));
                contours.Add(path);
            }
        }

        public Polygon Clip(GpcOperation operation, Polygon clip)
        {
            ClipType type = operation == GpcOperation.Union ? ClipType.Union
                : operation == GpcOperation.Intersection ? ClipType.Intersection
                : operation == GpcOperation.Difference ? ClipType.Difference : ClipType.Xor;
            Polygon result = new Polygon();
            result.contours = Clipper.BooleanOp(type, contours, clip.contours, FillRule.EvenOdd, 6);
            return result;
        }

        /// <summary>
        /// Prawda, gdy wielokat ma choc jeden kontur o co najmniej trzech wierzcholkach.
        /// </summary>
        public bool IsValid()
        {
            foreach (PathD path in contours)
                if (path.Count >= 3)
                    return true;
            return false;
        }

        /// <summary>
        /// Ksztalt SHPT_POLYGON z zamknietymi pierscieniami: zewnetrzne zgodnie z ruchem wskazowek zegara, dziury przeciwnie.
        /// </summary>
        public SHPObject Polygon2SHPObject()
        {
            int nParts = 0, nVertices = 0;
            foreach (PathD path in contours)
                if (path.Count >= 3) { nParts++; nVertices += path.Count + 1; }

            int[] partStart = new int[nParts];
            int[] partType = new int[nParts];
            double[] x = new double[nVertices];
            double[] y = new double[nVertices];
            int part = 0, v = 0;
            foreach (PathD path in contours)
            {
                if (path.Count < 3)
                    continue;
                partStart[part] = v;
                partType[part++] = 5;
                // Clipper2 daje kontury zewnetrzne przeciwnie do ruchu wskazowek zegara: odwrocenie daje uklad ESRI.
                for (int i = path.Count; i >= 0; i--, v++)
                {
                    x[v] = path[i % path.Count].x;
                    y[v] = path[i % path.Count].y;
                }
            }
            return new GISShapeLib().SHPCreateObject(SHPConsts.SHPT_POLYGON, -1, nParts, partStart, partType, nVertices, x, y, null, null);
        }
    }
}
