using System;
using System.Runtime.InteropServices;

namespace TalvaVo.TML
{
    /// <summary>
    /// Library-wide calls of tmldll.dll that belong to no single map object.
    /// </summary>
    public static class TMLDll
    {
        public const string WRONG_RESULT_EXCEPTION_MESSAGE = "The TML library returned a wrong result!";

        [DllImport("tmldll.dll")]
        static extern void TMLObjectDispose(IntPtr objectPtr);

        [DllImport("tmldll.dll")]
        static extern int TMLGetVersionInfo(out int versionId, out int dllReleaseId);

        /// <summary>
        /// Frees a native object owned by the caller (a map or a cloned geometry).
        /// </summary>
        public static void ObjectDispose(IntPtr objectPtr)
        {
            TMLObjectDispose(objectPtr);
        }

        public static TMLVersionInfo GetVersionInfo()
        {
            int versionId, dllReleaseId;
            if (TMLGetVersionInfo(out versionId, out dllReleaseId) != 0)
                throw new TMLException(WRONG_RESULT_EXCEPTION_MESSAGE);

            return new TMLVersionInfo(versionId, dllReleaseId);
        }
    }
}
