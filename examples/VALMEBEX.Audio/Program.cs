using System;
using System.Threading;
using Android.Content;

namespace VALMEBEX.Audio.Example
{
    /// <summary>
    /// Creates a capturer with a Context, asks for 16 kHz mono from the tone device, initializes it
    /// with its own ICaptureEvent, starts it, prints the frames it receives for a second (count,
    /// bytes, peak level), then stops and destroys it.
    /// </summary>
    public class Program
    {
        private class PrintingEvent : Java.Lang.Object, ICaptureEvent
        {
            public int Frames;

            public void OnCapture(byte[] data, int index, int length)
            {
                int peak = 0;
                for (int i = index; i + 1 < index + length; i += 2)
                    peak = Math.Max(peak, Math.Abs((int)(short)(data[i] | (data[i + 1] << 8))));
                Console.WriteLine("frame " + Interlocked.Increment(ref Frames) + ": " + length + " bytes, peak " + peak);
            }
        }

        public static void Main()
        {
            AndroidCapturer capturer = new AndroidCapturer(new Context());
            capturer.DesiredClockRate = 16000;
            capturer.DesiredChannels = 1;
            capturer.DesiredDeviceNumber = 1;
            Console.WriteLine("devices: " + string.Join(", ", capturer.GetDeviceNames()));

            PrintingEvent captureEvent = new PrintingEvent();
            capturer.Initialize(captureEvent);
            Console.WriteLine("started: " + capturer.Start() + " (" + capturer.Label + ", " + capturer.ClockRate + " Hz, " + capturer.Channels + " channel)");
            Thread.Sleep(1000);
            capturer.Stop();
            capturer.Destroy();
            Console.WriteLine("stopped after " + captureEvent.Frames + " frames; started again: " + capturer.Start());
        }
    }
}
