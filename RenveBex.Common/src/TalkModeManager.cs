/*
 * Supports two-way talk with a camera. It builds a DirectSound microphone source from
 * AudioDeviceManager's current capture device, refuses cameras whose audio format is unsupported,
 * and turns talk start-up exceptions into message boxes, switching to the owner form's UI thread
 * when needed.
 */
using System;
using System.Windows.Forms;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using Peldatro.WaveWrapper;
using VideoSource;

namespace RenveBex.Common
{
	public static class TalkModeManager
	{
		public static IFrameProviderFactory GetMicrophoneFrameProviderFactory()
		{
			return new DirectSoundFrameProviderFactory(AudioDeviceManager.CaptureDevice);
		}

		/// <summary>
		/// Returns true only after showing the warning, meaning talk must be refused; a null camera
		/// or missing StreamInfo returns false.
		/// </summary>
		public static bool CheckIsTalkModeEnabledAndShowMessage(IAMCamera camera)
		{
			var result = false;

			if (camera != null && camera.StreamInfo != null)
			{
				StreamFormat audioStreamFormat = camera.StreamInfo.AudioFormat;
				CamType cameraType = camera.type;

				string errorMessage = string.Empty;

				// Only N series cameras sending AAC audio are rejected here.
				if (cameraType == CamType.NSeries && audioStreamFormat == StreamFormat.AAC)
				{
					errorMessage = string.Format(Messages.TalkModeIsNotSupported, "AAC");
				}

				if (errorMessage != string.Empty)
				{
					MessageBox.Show(errorMessage, Peldatro.Camera.Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					result = true;
				}
			}

			return result;
		}

		public static void ShowTalkModeErrorMessage(Exception ex, Form owner = null)
		{
			// Off the owner's UI thread, this re-enters through Invoke and returns, so the box is
			// shown once, on the form's thread.
			if (owner != null && owner.InvokeRequired)
			{
				ExtensionMethods.Invoke(owner, (MethodInvoker)delegate
				{
					ShowTalkModeErrorMessageInternal(ex, owner);
				});
				return;
			}

			ShowTalkModeErrorMessageInternal(ex, owner);
		}


		private static void ShowTalkModeErrorMessageInternal(Exception ex, Form owner)
		{
			// Order matters: a missing input device takes priority over a busy TalkInitException,
			// which must be ex itself; anything else gets the generic error.
			var aiNotFoundException = ex.GetExceptionFromStack(e => e is AudioInputDevicesNotFoundException) as AudioInputDevicesNotFoundException;
			if (aiNotFoundException != null)
			{
				MessageBox.Show(owner, aiNotFoundException.Message, Peldatro.Camera.Messages.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			var talkInitException = ex as TalkInitException;
			if (talkInitException?.IsTalkModeBusy ?? false)
			{
				MessageBox.Show(owner, Messages.TalkModeIsBusy, Peldatro.Camera.Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			MessageBox.Show(owner, Messages.TalkModeInitError, Peldatro.Camera.Messages.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
