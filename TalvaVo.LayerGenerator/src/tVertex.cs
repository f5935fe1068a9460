/*
 * Vertex node holding a point, an integer, an ear flag, and next/prev links.
 */
using System;

namespace TalvaVo.LayerGenerator
{
    public class tVertex
    {
        public int verts;
        public PointX v;
        public Boolean ear;
        public tVertex next;
        public tVertex prev;

        public tVertex()
        {
        }

    }
}
