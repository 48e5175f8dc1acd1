/*
 * Pairs a one-argument callback with the state to pass to it, so both can be stored and run later;
 * Execute does nothing when Callback is null.
 */
namespace VALMEBEX
{
    public class CallbackState
    {
        public CallbackState(SingleAction<object> callback, object state)
        {
            Callback = callback;
            State = state;
        }

        public SingleAction<object> Callback { get; set; }

        public object State { get; set; }

        public void Execute()
        {
            if (Callback != null)
                Callback(State);
        }
    }
}
