using FM.IceLink.WebRTC;

namespace TALVIRIA.NAudio.UWP
{
    /// <summary>
    /// The app's audio capture for the conference: the device's microphone, in 20 ms frames of
    /// 16-bit PCM at the rate and channel count the conference asks for.
    /// </summary>
    public class NAudioCaptureProvider : AudioCaptureProvider
    {
        private Microphone m_microphone = null;

        public override void Start(int clockRate, int channels)
        {
            m_microphone = new Microphone(clockRate, channels, RaiseFrame);
            m_microphone.Start();
        }

        public override void Stop()
        {
            if (m_microphone != null)
            {
                m_microphone.Stop();
                m_microphone = null;
            }
        }
    }
}
