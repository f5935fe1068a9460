/*
 * Base wrapper for a native map layer held by pointer. Each getter or setter forwards to one
 * tmldll.dll export and turns a nonzero result into TMLException. The constructor rejects a null
 * pointer, so every later call gets a nonzero handle; derived layer classes reach it through
 * LayerPtr. Text values come back through StringBuilder buffers sized from TMLConstants. Equality
 * is by native pointer, and Dispose is empty because the map owns the native layer.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    /// <summary>
    /// Base class of the map layers (vector and image). The native layer belongs to the map, so
    /// Dispose releases nothing.
    /// </summary>
    public abstract class TMLLayer : IDisposable
    {
        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLLayerGetName(IntPtr layerPtr, StringBuilder name, int bufferLength);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLLayerSetName(IntPtr layerPtr, string name);

        [DllImport("tmldll.dll", CharSet = CharSet.Unicode)]
        static extern int TMLLayerGetSource(IntPtr layerPtr, StringBuilder source, int bufferLength);

        /// <summary>
        /// The native call fills visible through an out bool, which default P/Invoke marshaling
        /// treats as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("tmldll.dll")]
        static extern int TMLLayerGetVisible(IntPtr layerPtr, out bool visible);

        [DllImport("tmldll.dll")]
        static extern int TMLLayerSetVisible(IntPtr layerPtr, bool visible);

        [DllImport("tmldll.dll")]
        static extern int TMLLayerGetMinScale(IntPtr layerPtr, out double minScale);

        [DllImport("tmldll.dll")]
        static extern int TMLLayerGetMaxScale(IntPtr layerPtr, out double maxScale);

        [DllImport("tmldll.dll")]
        static extern int TMLLayerSetMinMaxScale(IntPtr layerPtr, double minScale, double maxScale);

        IntPtr layerPtr;
        TMLLayerType layerType;

        protected TMLLayer(IntPtr layerPtr, TMLLayerType layerType)
        {
            // Failing here keeps a zero handle from ever reaching the native calls below.
            if (layerPtr == IntPtr.Zero)
                throw new ArgumentException("The pointer can not be a null value!");

            this.layerPtr = layerPtr;
            this.layerType = layerType;
        }

        protected IntPtr LayerPtr
        {
            get { return layerPtr; }
        }

        /// <summary>
        /// Two wrappers are equal when they wrap the same native layer.
        /// </summary>
        public bool Equals(TMLLayer layer)
        {
            // A null argument gives false. This is an overload, so object.Equals and == still
            // compare wrapper references; two wrappers built for one layer are equal here but not
            // with ==.
            return layer != null && layer.layerPtr == layerPtr;
        }

        /// <summary>
        /// Nothing is released, so dropping or disposing a layer wrapper leaves the map untouched,
        /// and the pointer stays usable after Dispose.
        /// </summary>
        public void Dispose()
        {
        }

        public string GetName()
        {
            // Layer names use the file-name capacity, plus one char for the terminator.
            StringBuilder name = new StringBuilder(TMLConstants.FILE_NAME_LENGTH_CAPACITY + 1);
            if (TMLLayerGetName(layerPtr, name, TMLConstants.FILE_NAME_LENGTH_CAPACITY) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return name.ToString();
        }

        public void SetName(string name)
        {
            if (TMLLayerSetName(layerPtr, name) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        /// <summary>
        /// Returns the directory of the layer's data file.
        /// </summary>
        public string GetSource()
        {
            // The source uses the file-path capacity rather than the file-name capacity that
            // GetName uses.
            StringBuilder source = new StringBuilder(TMLConstants.FILE_PATH_LENGTH_CAPACITY + 1);
            if (TMLLayerGetSource(layerPtr, source, TMLConstants.FILE_PATH_LENGTH_CAPACITY) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return source.ToString();
        }

        public bool GetVisible()
        {
            bool visible;
            if (TMLLayerGetVisible(layerPtr, out visible) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return visible;
        }

        public void SetVisible(bool visible)
        {
            if (TMLLayerSetVisible(layerPtr, visible) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }

        public double GetMinScale()
        {
            double minScale;
            if (TMLLayerGetMinScale(layerPtr, out minScale) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return minScale;
        }

        public double GetMaxScale()
        {
            double maxScale;
            if (TMLLayerGetMaxScale(layerPtr, out maxScale) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);

            return maxScale;
        }

        /// <summary>
        /// Zero for both scales means the layer is drawn at every scale.
        /// </summary>
        public void SetMinMaxScale(double minScale, double maxScale)
        {
            // Both limits go to the native layer in one call. A caller that changes only one limit
            // must pass the other one unchanged, for example the value read with GetMinScale or
            // GetMaxScale.
            if (TMLLayerSetMinMaxScale(layerPtr, minScale, maxScale) != 0)
                throw new TMLException(TMLDll.WRONG_RESULT_EXCEPTION_MESSAGE);
        }
    }
}
