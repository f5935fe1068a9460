/*
 * Resizes a double array: null input gives a new zeroed array; otherwise the first min(old, new)
 * values are kept and any added slots stay zero.
 */
using System;

namespace TalvaVo.LayerGenerator
{
    public class Utils
    {
        public static double[] Realloc(double[] arr, int newSize)
        {
            if (arr == null)
            {
                arr = new double[newSize];
                return arr;
            }

            int oldSize = arr.Length;

            double[] oldArr = new double[oldSize];

            Array.Copy(arr, 0, oldArr, 0, oldSize);
            arr = new double[newSize];
            Array.Copy(oldArr, 0, arr, 0, Math.Min(oldSize, newSize));
            oldArr = null;

            return arr;
        }
    }
}
