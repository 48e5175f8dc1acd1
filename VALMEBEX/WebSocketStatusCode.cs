/*
 * Gives WebSocket close status codes as their numeric values.
 */
namespace VALMEBEX
{
    /// <summary>
    /// WebSocket状态码
    /// </summary>
    public enum WebSocketStatusCode
    {
        Normal = 1000,
        GoingAway,
        ProtocolError,
        InvalidType,
        /// <summary>
        /// Explicit value skips 1004, so Abnormal is 1006 and UnexpectedCondition 1011.
        /// </summary>
        NoStatus = 1005,
        Abnormal,
        InvalidData,
        PolicyViolation,
        MessageTooLarge,
        UnsupportedExtension,
        UnexpectedCondition,
        SecureHandshakeFailure = 1015
    }
}
