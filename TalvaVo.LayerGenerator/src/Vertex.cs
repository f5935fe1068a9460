namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// Wierzcholek konturu wielokata.
    /// </summary>
    public struct Vertex
    {
        public double X;
        public double Y;
    }

    /// <summary>
    /// Lista wierzcholkow jednego konturu.
    /// </summary>
    public class VertexList
    {
        public Vertex[] Vertex;
    }
}
