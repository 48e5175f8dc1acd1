/*
 * Creates WebSocketTransfer instances through a settable static factory delegate and falls back to
 * a WebSocketWebRequestTransfer.
 */
namespace VALMEBEX
{
    public class WebSocketTransferFactory
    {
        public WebSocketTransferFactory()
        { }

        public static SingleFunction<string, WebSocketTransfer> CreateWebSocketTransfer { get; set; }

        public static WebSocketTransfer GetWebSocketTransfer(string url)
        {
            // An unset delegate is replaced by the default and stays set, and a delegate that
            // returns null for a URL also falls back to the default for that call.
            if (CreateWebSocketTransfer == null)
                CreateWebSocketTransfer = DefaultCreateWebSocketTransfer;
            var transfer = CreateWebSocketTransfer(url);
            if (transfer == null)
                transfer = DefaultCreateWebSocketTransfer(url);
            return transfer;
        }

        internal static WebSocketTransfer DefaultCreateWebSocketTransfer(string url)
        {
            return new WebSocketWebRequestTransfer(url);
        }
    }
}
