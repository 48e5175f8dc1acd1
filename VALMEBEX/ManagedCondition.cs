/*
 * Wraps Monitor wait and pulse on this object. Each method needs the caller to hold this object's
 * monitor, as with lock (condition); otherwise Monitor throws SynchronizationLockException.
 */
using System.Threading;

namespace VALMEBEX
{
    public class ManagedCondition
    {
        public ManagedCondition()
        { }

        public void Halt()
        {
            Monitor.Wait(this);
        }

        public void Halt(int millisecondsTimeout)
        {
            Monitor.Wait(this, millisecondsTimeout);
        }

        public void Pulse()
        {
            Monitor.Pulse(this);
        }

        public void PulseAll()
        {
            Monitor.PulseAll(this);
        }
    }
}
