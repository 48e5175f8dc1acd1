using FM.IceLink.WebRTC;

namespace TALVIRIA.NAudio.UWP
{
    /// <summary>
    /// The app's audio renderer for one peer's audio, made by the conference when a link comes up.
    /// </summary>
    public class NAudioRenderProvider : AudioRenderProvider
    {
    }
}
