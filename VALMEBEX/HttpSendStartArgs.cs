/*
 * Request body and sender at the start of a send; read-only outside the assembly.
 */
namespace VALMEBEX
{
    public class HttpSendStartArgs
    {
        public HttpSendStartArgs()
        {
        }

        public object Sender { get; internal set; }
        public byte[] RequestBinaryContent { get; internal set; }
        public string RequestTextContent { get; internal set; }
    }
}
