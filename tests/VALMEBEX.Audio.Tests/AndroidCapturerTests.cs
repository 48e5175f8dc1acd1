using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Android.Content;
using Xunit;

// The static defaults are shared by every capturer, so these tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALMEBEX.Audio.Tests
{
    public class Frames : Java.Lang.Object, ICaptureEvent
    {
        public readonly BlockingCollection<byte[]> Received = new BlockingCollection<byte[]>();

        public void OnCapture(byte[] data, int index, int length)
        {
            Received.Add(data.Skip(index).Take(length).ToArray());
        }

        public byte[] Next()
        {
            byte[] frame;
            Assert.True(Received.TryTake(out frame, 5000), "no frame arrived");
            return frame;
        }
    }

    /// <summary>
    /// A managed subclass: Java's own read of the desired clock rate must reach this override.
    /// </summary>
    public class NarrowbandCapturer : AndroidCapturer
    {
        public int Reads;

        public NarrowbandCapturer(Context context) : base(context) { }

        public override int DesiredClockRate
        {
            get { Interlocked.Increment(ref Reads); return 8000; }
        }
    }

    public class AndroidCapturerTests
    {
        [Fact]
        public void PropertiesRoundTripAndDefaultsAreCopiedAtConstruction()
        {
            AndroidCapturer capturer = new AndroidCapturer(new Context());
            Assert.Equal(AndroidCapturer.DefaultAudioSource, capturer.AudioSource);
            Assert.Equal(AndroidCapturer.DefaultUseNoiseSuppressor, capturer.UseNoiseSuppressor);

            capturer.AudioSource = 1;
            capturer.DesiredClockRate = 16000;
            capturer.DesiredChannels = 2;
            capturer.DesiredDeviceNumber = 1;
            capturer.UseAcousticEchoCanceler = false;
            capturer.UseAutomaticGainControl = false;
            capturer.UseNoiseSuppressor = false;
            Assert.Equal(new object[] { 1, 16000, 2, 1, false, false, false }, new object[] { capturer.AudioSource, capturer.DesiredClockRate, capturer.DesiredChannels, capturer.DesiredDeviceNumber, capturer.UseAcousticEchoCanceler, capturer.UseAutomaticGainControl, capturer.UseNoiseSuppressor });

            int audioSource = AndroidCapturer.DefaultAudioSource;
            try
            {
                AndroidCapturer.DefaultAudioSource = 5;
                AndroidCapturer.DefaultUseAcousticEchoCanceler = false;
                AndroidCapturer.DefaultUseAutomaticGainControl = false;
                AndroidCapturer.DefaultUseNoiseSuppressor = false;
                AndroidCapturer later = new AndroidCapturer(new Context());
                Assert.Equal(new object[] { 5, false, false, false }, new object[] { later.AudioSource, later.UseAcousticEchoCanceler, later.UseAutomaticGainControl, later.UseNoiseSuppressor });
                Assert.Equal(1, capturer.AudioSource);
            }
            finally
            {
                AndroidCapturer.DefaultAudioSource = audioSource;
                AndroidCapturer.DefaultUseAcousticEchoCanceler = true;
                AndroidCapturer.DefaultUseAutomaticGainControl = true;
                AndroidCapturer.DefaultUseNoiseSuppressor = true;
            }
            Assert.Throws<NullReferenceException>(() => new AndroidCapturer(null));
        }

        [Fact]
        public void StartsOnlyAfterInitializeDeliversFramesStopsAndIsDestroyed()
        {
            AndroidCapturer capturer = new AndroidCapturer(new Context());
            Frames frames = new Frames();
            string[] devices = capturer.GetDeviceNames();
            Assert.Equal(2, devices.Length);
            Assert.Equal(devices[0], capturer.Label);
            Assert.False(capturer.Start());

            capturer.DesiredClockRate = 16000;
            capturer.DesiredChannels = 2;
            capturer.DesiredDeviceNumber = 1;
            capturer.Initialize(frames);
            Assert.True(capturer.Start());
            byte[] frame = frames.Next();
            Assert.Equal(16000 / 50 * 2 * 2, frame.Length);
            Assert.Contains(frame, (b) => b != 0);
            Assert.Equal(new object[] { 16000, 2, 1, devices[1] }, new object[] { capturer.ClockRate, capturer.Channels, capturer.DeviceNumber, capturer.Label });

            capturer.Stop();
            while (frames.Received.TryTake(out frame)) { }
            Thread.Sleep(100);
            Assert.Empty(frames.Received);

            capturer.DesiredDeviceNumber = 0;
            Assert.True(capturer.Start());
            Assert.All(frames.Next(), (b) => Assert.Equal(0, b));

            capturer.Destroy();
            Assert.False(capturer.Start());
            Assert.Throws<InvalidOperationException>(() => capturer.Initialize(frames));
        }

        [Fact]
        public void UnknownDeviceDoesNotStart()
        {
            AndroidCapturer capturer = new AndroidCapturer(new Context());
            capturer.Initialize(new Frames());
            capturer.DesiredDeviceNumber = 5;
            Assert.False(capturer.Start());
        }

        [Fact]
        public void JavaReachesTheSubclassOverrideThroughItsHandler()
        {
            NarrowbandCapturer capturer = new NarrowbandCapturer(new Context());
            Frames frames = new Frames();
            capturer.DesiredClockRate = 44100;
            capturer.Initialize(frames);
            Assert.True(capturer.Start());

            Assert.Equal(8000 / 50 * 2, frames.Next().Length);
            Assert.Equal(1, capturer.Reads);
            Assert.Equal(8000, capturer.ClockRate);
            capturer.Destroy();
        }
    }
}
