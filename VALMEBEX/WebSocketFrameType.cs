/*
 * Lists internal WebSocket frame kinds, numbered 1 to 7, with Unknown first.
 */
namespace VALMEBEX
{
    /// <summary>
    /// WebSocket帧类型
    /// </summary>
    internal enum WebSocketFrameType
    {
        Unknown = 1,
        Continuation = 2,
        Text = 3,
        Binary = 4,
        Close = 5,
        Ping = 6,
        Pong = 7
    }
}
