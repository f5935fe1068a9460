/*
 * Carries a vector layer and the index of one object within it as data for a flash event. Both are
 * set once in the constructor and can only be read afterwards.
 */
using TalvaVo.TML;

namespace CuttingDesigner
{
    public class FlashEventArgs
    {
        TMLVectorLayerBase layer;
        int objectIndex;

        public FlashEventArgs(TMLVectorLayerBase layer, int objectIndex)
        {
            this.layer = layer;
            this.objectIndex = objectIndex;
        }

        public TMLVectorLayerBase Layer
        {
            get { return layer; }
        }

        public int ObjectIndex
        {
            get { return objectIndex; }
        }

    }
}
