/*
 * Hands out HttpTransfer instances from a replaceable factory delegate, falling back to
 * HttpWebRequestTransfer.
 */
namespace VALMEBEX
{
    public class HttpTransferFactory
    {
        public static EmptyFunction<HttpTransfer> CreateHttpTransfer { get; set; }

        public static HttpTransfer GetHttpTransfer()
        {
            // A null factory is permanently replaced by the default.
            if (CreateHttpTransfer == null)
            {
                CreateHttpTransfer = DefaultCreateHttpTransfer;
            }

            HttpTransfer httpTransfer = CreateHttpTransfer();
            // A factory that returns null gets a default instance for this call only.
            if (httpTransfer == null)
            {
                httpTransfer = DefaultCreateHttpTransfer();
            }

            return (httpTransfer);
        }

        internal static HttpTransfer DefaultCreateHttpTransfer()
        {
            return (new HttpWebRequestTransfer());
        }
    }
}
