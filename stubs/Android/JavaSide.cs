// Stand-in for the Java side of fm/audio/AndroidCapturer (the Java library and an Android device
// cannot be had here), with a stand-in microphone. The capturer keeps every property the binding
// reads and writes, copies the static defaults when constructed, lists the microphone's devices,
// and once initialized with a CaptureEvent, start delivers 20 ms frames of 16-bit PCM at the
// desired rate and channel count (silence on device 0, a 440 Hz tone on device 1) to the event's
// onCapture, until stop; destroy drops the event.
using System;
using System.Threading;

namespace Android.Runtime
{
    internal static class JavaSide
    {
        /// <summary>
        /// Only these two devices are ever listed in this stub, whatever audio hardware exists.
        /// </summary>
        private static readonly string[] DeviceNames = { "Stand-in microphone (silence)", "Stand-in microphone (440 Hz tone)" };

        internal static JavaClass DefineAndroidCapturer(JavaClass objectClass)
        {
            JavaClass c = new JavaClass("fm/audio/AndroidCapturer", objectClass);

            // MediaRecorder.AudioSource.VOICE_COMMUNICATION, with every audio effect on.
            c.Statics["defaultAudioSource"] = 7;
            c.Statics["defaultUseAcousticEchoCanceler"] = true;
            c.Statics["defaultUseAutomaticGainControl"] = true;
            c.Statics["defaultUseNoiseSuppressor"] = true;
            foreach (string name in new[] { "AudioSource", "UseAcousticEchoCanceler", "UseAutomaticGainControl", "UseNoiseSuppressor" })
            {
                string field = "default" + name;
                string kind = name == "AudioSource" ? "I" : "Z";
                c.Define("getDefault" + name, "()" + kind, true, (self, args) => c.Statics[field]);
                c.Define("setDefault" + name, "(" + kind + ")V", true, (self, args) => c.Statics[field] = args[0]);
            }

            c.Define("<init>", "(Landroid/content/Context;)V", false, (self, args) =>
            {
                self["context"] = args[0];
                self["audioSource"] = c.Statics["defaultAudioSource"];
                self["useAcousticEchoCanceler"] = c.Statics["defaultUseAcousticEchoCanceler"];
                self["useAutomaticGainControl"] = c.Statics["defaultUseAutomaticGainControl"];
                self["useNoiseSuppressor"] = c.Statics["defaultUseNoiseSuppressor"];
                self["desiredClockRate"] = self["clockRate"] = 48000;
                self["desiredChannels"] = self["channels"] = 1;
                self["desiredDeviceNumber"] = self["deviceNumber"] = 0;
                self["label"] = DeviceNames[0];
                return null;
            });

            foreach (string name in new[] { "AudioSource", "DesiredClockRate", "DesiredChannels", "DesiredDeviceNumber", "UseAcousticEchoCanceler", "UseAutomaticGainControl", "UseNoiseSuppressor" })
            {
                string field = char.ToLowerInvariant(name[0]) + name.Substring(1);
                string kind = name.StartsWith("Use") ? "Z" : "I";
                c.Define("get" + name, "()" + kind, false, (self, args) => self[field]);
                c.Define("set" + name, "(" + kind + ")V", false, (self, args) => self[field] = args[0]);
            }
            foreach (string name in new[] { "ClockRate", "Channels", "DeviceNumber" })
            {
                string field = char.ToLowerInvariant(name[0]) + name.Substring(1);
                c.Define("get" + name, "()I", false, (self, args) => self[field]);
            }
            c.Define("getLabel", "()Ljava/lang/String;", false, (self, args) => self["label"]);
            c.Define("getDeviceNames", "()[Ljava/lang/String;", false, (self, args) => DeviceNames.Clone());

            c.Define("initialize", "(Lfm/audio/CaptureEvent;)V", false, (self, args) =>
            {
                self["event"] = args[0];
                return null;
            });

            // Reads the desired settings as Java does, with virtual calls, so a managed subclass's
            // overrides decide them. False when not initialized, or once destroyed.
            c.Define("start", "()Z", false, (self, args) =>
            {
                if (self["event"] == null)
                    return false;
                if (self["microphone"] != null)
                    return true;

                int clockRate = (int)JNIEnv.CallVirtual(self, "getDesiredClockRate", "()I", new object[0]);
                int channels = (int)JNIEnv.CallVirtual(self, "getDesiredChannels", "()I", new object[0]);
                int device = (int)JNIEnv.CallVirtual(self, "getDesiredDeviceNumber", "()I", new object[0]);

                self["clockRate"] = clockRate;
                self["channels"] = channels;
                self["deviceNumber"] = device;
                self["label"] = DeviceNames[device];
                // Frames are made on a timer in this stub, zeros for device 0 and a 440 Hz sine
                // for device 1, rather than read from an audio input. Peak levels and frame timing
                // therefore say nothing about real capture.
                Microphone microphone = new Microphone(clockRate, channels, device == 1, (frame) =>
                {
                    JavaObject captureEvent = self["event"] as JavaObject;
                    if (captureEvent != null)
                        JNIEnv.CallVirtual(captureEvent, "onCapture", "([BII)V", new object[] { frame, 0, frame.Length });
                });
                self["microphone"] = microphone;
                microphone.Start();
                return true;
            });

            c.Define("stop", "()V", false, (self, args) =>
            {
                Microphone microphone = self["microphone"] as Microphone;
                self["microphone"] = null;
                if (microphone != null)
                    microphone.Stop();
                return null;
            });

            c.Define("destroy", "()V", false, (self, args) =>
            {
                JNIEnv.CallVirtual(self, "stop", "()V", new object[0]);
                self["event"] = null;
                return null;
            });

            return c;
        }

        /// <summary>
        /// The stand-in device: every 20 ms, 20 ms of 16-bit little-endian PCM. After Stop returns
        /// no further frame is delivered.
        /// </summary>
        private sealed class Microphone
        {
            private readonly int m_clockRate;
            private readonly int m_channels;
            private readonly bool m_tone;
            private readonly Action<byte[]> m_onFrame;
            private readonly object m_lock = new object();
            private Timer m_timer;
            private long m_sample;

            public Microphone(int clockRate, int channels, bool tone, Action<byte[]> onFrame)
            {
                m_clockRate = clockRate;
                m_channels = channels;
                m_tone = tone;
                m_onFrame = onFrame;
            }

            public void Start()
            {
                m_timer = new Timer((state) => Deliver(), null, 20, 20);
            }

            public void Stop()
            {
                lock (m_lock)
                {
                    m_timer.Dispose();
                    m_timer = null;
                }
            }

            private void Deliver()
            {
                lock (m_lock)
                {
                    if (m_timer == null)
                        return;

                    int samples = m_clockRate / 50;
                    byte[] frame = new byte[samples * m_channels * 2];
                    for (int i = 0; i < samples && m_tone; i++, m_sample++)
                    {
                        short value = (short)(8000 * Math.Sin(2 * Math.PI * 440 * m_sample / m_clockRate));
                        for (int channel = 0; channel < m_channels; channel++)
                        {
                            frame[(i * m_channels + channel) * 2] = (byte)value;
                            frame[(i * m_channels + channel) * 2 + 1] = (byte)(value >> 8);
                        }
                    }
                    m_onFrame(frame);
                }
            }
        }
    }
}
