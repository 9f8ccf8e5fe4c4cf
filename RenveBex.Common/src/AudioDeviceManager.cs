/*
 * Keeps the selected audio capture and render devices for the whole process. Both start as the
 * enumerator's defaults in the static constructor, and either can later be replaced by device ID.
 */
using Peldatro.WaveWrapper;

namespace RenveBex.Common
{
	public static class AudioDeviceManager
	{
		private static AudioDeviceEnumerator deviceEnumerator;

		public static AudioDeviceInfo CaptureDevice { get; private set; }
		public static AudioDeviceInfo RenderDevice { get; private set; }


		static AudioDeviceManager()
		{
			deviceEnumerator = AudioDeviceEnumerator.Create();

			CaptureDevice = deviceEnumerator.GetDefaultCaptureDeviceInfo();
			RenderDevice = deviceEnumerator.GetDefaultRenderDeviceInfo();
		}

		/// <summary>
		/// Replaces the capture device with whatever the enumerator returns for this ID, so later
		/// readers of CaptureDevice see the new device.
		/// </summary>
		public static void SetCaptureDevice(string audioCaptureDeviceID)
		{
			CaptureDevice = deviceEnumerator.GetCaptureDeviceInfo(audioCaptureDeviceID);
		}

		public static void SetRenderDevice(string audioRenderDeviceID)
		{
			RenderDevice = deviceEnumerator.GetRenderDeviceInfo(audioRenderDeviceID);
		}
	}
}
