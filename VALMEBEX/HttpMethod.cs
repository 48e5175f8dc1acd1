namespace VALMEBEX
{
    /// <summary>
    /// Http方式
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// Get
        /// </summary>
        Get = 1,

        /// <summary>
        /// Head
        /// </summary>
        Head,

        /// <summary>
        /// Post
        /// </summary>
        Post,

        /// <summary>
        /// Put
        /// </summary>
        Put,

        /// <summary>
        /// Patch
        /// </summary>
        Patch,

        /// <summary>
        /// Delete
        /// </summary>
        Delete
    }
}
