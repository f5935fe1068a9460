/*
 * Wraps an in-memory native vector layer; only FromPointer reaches the private constructor, which
 * fixes the kind to Memory.
 */
using System;

namespace TalvaVo.TML {
    public class TMLVectorLayerMemory : TMLVectorLayerBase
    {
		TMLVectorLayerMemory(IntPtr layerPtr)
            : base(layerPtr, TMLVectorLayerType.Memory)
		{
		}

		public static TMLVectorLayerMemory FromPointer(IntPtr layerPtr)
		{
            return new TMLVectorLayerMemory(layerPtr);
		}
    }
}
