using System.Threading;

namespace VALMEBEX
{
    /// <summary>
    /// Thread helpers; Sleep blocks the calling thread.
    /// </summary>
    public class ManagedThread
    {
        public ManagedThread()
        { }

        public static void Sleep(int millisecondsTimeout)
        {
            Thread.Sleep(millisecondsTimeout);
        }
    }
}
