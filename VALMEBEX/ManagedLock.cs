/*
 * Lock and Unlock enter and exit a Monitor on a private object, so they must be called in pairs on
 * the same thread.
 */
using System.Threading;

namespace VALMEBEX
{
    public class ManagedLock
    {
        private object _Lock = new object();

        public ManagedLock()
        { }

        public void Lock()
        {
            Monitor.Enter(_Lock);
        }

        public void Unlock()
        {
            Monitor.Exit(_Lock);
        }
    }
}
