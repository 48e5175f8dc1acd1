// Stand-in for the FM.IceLink.WebRTC media classes (the conference library cannot be had here),
// with a stand-in microphone in place of the device: UserMedia.GetMedia answers on another thread
// after it returns, with a LocalMediaStream fed 20 ms frames of 16-bit PCM by the capture provider.
using System;
using System.Threading;
using System.Threading.Tasks;
using VALMEBEX;

namespace FM.IceLink.WebRTC
{
    public class GetMediaSuccessArgs
    {
        public LocalMediaStream LocalStream { get; internal set; }
    }

    public class GetMediaFailureArgs
    {
        public Exception Exception { get; internal set; }
    }

    public class CreateAudioRenderProviderArgs
    {
    }

    public class GetMediaArgs
    {
        /// <summary>
        /// Every caller asks for audio and no video, which is all the stand-in gives.
        /// </summary>
        public GetMediaArgs(bool audio, bool video)
        {
        }

        /// <summary>
        /// Where local audio comes from; null takes the stand-in microphone.
        /// </summary>
        public AudioCaptureProvider AudioCaptureProvider { get; set; }

        /// <summary>
        /// Makes the renderer for each peer's audio when its link comes up; null renders nothing.
        /// </summary>
        public SingleFunction<CreateAudioRenderProviderArgs, AudioRenderProvider> CreateAudioRenderProvider { get; set; }

        public SingleAction<GetMediaSuccessArgs> OnSuccess { get; set; }
        public SingleAction<GetMediaFailureArgs> OnFailure { get; set; }
    }

    /// <summary>
    /// A source of local audio. Start begins delivering frames through RaiseFrame; Stop ends them.
    /// </summary>
    public abstract class AudioCaptureProvider
    {
        internal SingleAction<byte[]> FrameCallback;

        public abstract void Start(int clockRate, int channels);

        public abstract void Stop();

        protected void RaiseFrame(byte[] frame)
        {
            SingleAction<byte[]> callback = FrameCallback;
            if (callback != null)
                callback(frame);
        }
    }

    /// <summary>
    /// Renders one peer's audio. The stand-in has no remote audio, so it only makes one per link.
    /// </summary>
    public abstract class AudioRenderProvider
    {
    }

    /// <summary>
    /// The stand-in device: every 20 ms it hands onFrame 20 ms of 16-bit little-endian PCM, a quiet
    /// 440 Hz tone on every channel.
    /// </summary>
    public class Microphone
    {
        private readonly int m_clockRate;
        private readonly int m_channels;
        private readonly SingleAction<byte[]> m_onFrame;
        private Timer m_timer;
        private long m_sample;

        public Microphone(int clockRate, int channels, SingleAction<byte[]> onFrame)
        {
            m_clockRate = clockRate;
            m_channels = channels;
            m_onFrame = onFrame;
        }

        public void Start()
        {
            m_timer = new Timer((state) => m_onFrame(NextFrame()), null, 0, 20);
        }

        public void Stop()
        {
            Timer timer = m_timer;
            m_timer = null;
            if (timer != null)
                timer.Dispose();
        }

        private byte[] NextFrame()
        {
            int samples = m_clockRate / 50;
            byte[] frame = new byte[samples * m_channels * 2];
            for (int i = 0; i < samples; i++, m_sample++)
            {
                short value = (short)(1000 * Math.Sin(2 * Math.PI * 440 * m_sample / m_clockRate));
                for (int c = 0; c < m_channels; c++)
                {
                    frame[(i * m_channels + c) * 2] = (byte)value;
                    frame[(i * m_channels + c) * 2 + 1] = (byte)(value >> 8);
                }
            }
            return frame;
        }
    }

    internal class MicrophoneCaptureProvider : AudioCaptureProvider
    {
        private Microphone m_microphone;

        public override void Start(int clockRate, int channels)
        {
            m_microphone = new Microphone(clockRate, channels, RaiseFrame);
            m_microphone.Start();
        }

        public override void Stop()
        {
            m_microphone.Stop();
        }
    }

    public static class UserMedia
    {
        internal const int ClockRate = 48000;
        internal const int Channels = 2;

        /// <summary>
        /// Returns at once; OnSuccess or OnFailure follows on another thread.
        /// </summary>
        public static void GetMedia(GetMediaArgs args)
        {
            Task.Run(() =>
            {
                LocalMediaStream stream = null;
                try
                {
                    stream = new LocalMediaStream(args.AudioCaptureProvider ?? new MicrophoneCaptureProvider(), args.CreateAudioRenderProvider);
                }
                catch (Exception ex)
                {
                    Log.Error("IceLink: could not get local media.", ex);
                    if (args.OnFailure != null)
                        args.OnFailure(new GetMediaFailureArgs { Exception = ex });
                    return;
                }

                if (args.OnSuccess != null)
                    args.OnSuccess(new GetMediaSuccessArgs { LocalStream = stream });
            });
        }
    }

    /// <summary>
    /// Local audio from the capture provider. Muted frames carry silence.
    /// </summary>
    public class LocalMediaStream
    {
        private readonly AudioCaptureProvider m_captureProvider;
        private readonly SingleFunction<CreateAudioRenderProviderArgs, AudioRenderProvider> m_createRenderProvider;
        private volatile bool m_muted;

        internal LocalMediaStream(AudioCaptureProvider captureProvider, SingleFunction<CreateAudioRenderProviderArgs, AudioRenderProvider> createRenderProvider)
        {
            m_captureProvider = captureProvider;
            m_createRenderProvider = createRenderProvider;
            m_captureProvider.FrameCallback = OnFrame;
            m_captureProvider.Start(UserMedia.ClockRate, UserMedia.Channels);
            Log.Info("IceLink: local audio started (" + captureProvider.GetType().Name + ").");
        }

        public void MuteAudio()
        {
            m_muted = true;
            Log.Info("IceLink: local audio muted.");
        }

        public void UnmuteAudio()
        {
            m_muted = false;
            Log.Info("IceLink: local audio unmuted.");
        }

        public void Stop()
        {
            m_captureProvider.Stop();
            m_captureProvider.FrameCallback = null;
            Log.Info("IceLink: local audio stopped.");
        }

        internal AudioRenderProvider CreateRenderProvider()
        {
            return m_createRenderProvider == null ? null : m_createRenderProvider(new CreateAudioRenderProviderArgs());
        }

        private void OnFrame(byte[] frame)
        {
            if (m_muted)
                Array.Clear(frame, 0, frame.Length);
        }
    }

    public class AudioStream
    {
        public AudioStream(LocalMediaStream localStream)
        {
            LocalStream = localStream;
        }

        internal LocalMediaStream LocalStream { get; private set; }
    }
}
