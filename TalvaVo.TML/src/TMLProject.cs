using System;

namespace TalvaVo.TML
{
    /// <summary>
    /// Project bound to a map. The map creates it and disposes it with itself.
    /// </summary>
    public class TMLProject : IDisposable
    {
        IntPtr projectPtr;

        private TMLProject(IntPtr projectPtr)
        {
            this.projectPtr = projectPtr;
        }

        public static TMLProject FromPointer(IntPtr projectPtr)
        {
            return new TMLProject(projectPtr);
        }

        public void Dispose()
        {
            if (projectPtr != IntPtr.Zero)
            {
                TMLDll.ObjectDispose(projectPtr);
                projectPtr = IntPtr.Zero;
            }
        }
    }
}
