/*
 * Tests for the Android audio capturer binding, run one at a time because its static defaults are
 * shared. Frames is the capture sink: it copies each delivered slice into a blocking queue, and
 * Next waits up to five seconds for one. The tests check properties and statics, frame sizes from
 * the clock rate, Stop and Destroy, and that Java's read of DesiredClockRate reaches a managed
 * override.
 */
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
            // Only the index and length slice of data is the frame, and it is copied out as its
            // own array.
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
        /// <summary>
        /// Counts how many times the clock-rate getter runs. Interlocked makes the increment
        /// atomic.
        /// </summary>
        public int Reads;

        public NarrowbandCapturer(Context context) : base(context) { }

        public override int DesiredClockRate
        {
            // This always reports 8000, whatever was set, so the delivered frames show whether
            // Java used this getter.
            get { Interlocked.Increment(ref Reads); return 8000; }
        }
    }

    public class AndroidCapturerTests
    {
        [Fact]
        public void PropertiesDefaultsAndDeviceNamesReadThroughTheBinding()
        {
            AndroidCapturer capturer = new AndroidCapturer(new Context());
            capturer.DesiredChannels = 2;
            Assert.Equal(2, capturer.DesiredChannels);
            // The test Context exposes two capture devices.
            Assert.Equal(2, capturer.GetDeviceNames().Length);

            int audioSource = AndroidCapturer.DefaultAudioSource;
            // The static default is changed and then put back so other tests see the original
            // value.
            AndroidCapturer.DefaultAudioSource = 5;
            Assert.Equal(5, AndroidCapturer.DefaultAudioSource);
            AndroidCapturer.DefaultAudioSource = audioSource;
        }

        [Fact]
        public void DeliversFramesAfterInitializeUntilStoppedAndDestroyed()
        {
            AndroidCapturer capturer = new AndroidCapturer(new Context());
            Frames frames = new Frames();
            capturer.DesiredClockRate = 16000;
            capturer.Initialize(frames);
            Assert.True(capturer.Start());
            byte[] frame = frames.Next();
            // Frames hold rate/50 samples at two bytes each: 16000/50*2 = 640 bytes.
            Assert.Equal(16000 / 50 * 2, frame.Length);

            capturer.Stop();
            // This drains frames queued before Stop, then waits 100 ms to show that none arrive
            // afterwards.
            while (frames.Received.TryTake(out frame)) { }
            Thread.Sleep(100);
            Assert.Empty(frames.Received);

            capturer.Destroy();
            // After Destroy, Start returns false.
            Assert.False(capturer.Start());
        }

        [Fact]
        public void JavaReachesTheSubclassOverrideThroughItsHandler()
        {
            NarrowbandCapturer capturer = new NarrowbandCapturer(new Context());
            Frames frames = new Frames();
            // The 44100 set here is overridden by the getter, so frames are 8000/50*2 = 320 bytes.
            capturer.DesiredClockRate = 44100;
            capturer.Initialize(frames);
            Assert.True(capturer.Start());

            Assert.Equal(8000 / 50 * 2, frames.Next().Length);
            // Java read the desired rate exactly once, and ClockRate reflects the override.
            Assert.Equal(1, capturer.Reads);
            Assert.Equal(8000, capturer.ClockRate);
            capturer.Destroy();
        }
    }
}
