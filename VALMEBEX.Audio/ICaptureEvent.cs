using System;
using Android.Runtime;
namespace VALMEBEX.Audio {
	/// <summary>
	/// Binding of fm/audio/CaptureEvent: the capturer hands each block of captured 16-bit PCM to
	/// OnCapture, as length bytes of data starting at index. The caller implements it on a
	/// Java.Lang.Object subclass and passes it to AndroidCapturer.Initialize.
	/// </summary>
	[Register ("fm/audio/CaptureEvent", "", "")]
	public partial interface ICaptureEvent : IJavaObject {
		// Metadata.xml XPath method reference: path="/api/package[@name='fm.audio']/interface[@name='CaptureEvent']/method[@name='onCapture' and count(parameter)=3 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("onCapture", "([BII)V", "")]
		void OnCapture (byte[] data, int index, int length);
	}
}
