/*
 * Turns talk-mode problems into message boxes for the user. One method checks a camera's audio
 * format before talk starts and reports whether it showed a warning. The other picks a message for
 * a talk failure, first switching to the owner form's UI thread when called from another thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Peldatro.WaveWrapper;
using VideoSource;

namespace Peldatro.Camera
{
	public static class TalkModeManager
	{
		public static bool CheckIsTalkModeEnabledAndShowMessage(IAMCamera camera)
		{
			// True means a warning was shown and talk should not start; a null camera or null
			// StreamInfo returns false with no message.
			bool res = false;
			if (camera != null && camera.StreamInfo != null)
			{
				Peldatro.AudioVideoFormats.StreamFormat streamFormat = camera.StreamInfo.AudioFormat;
				CamType type = camera.type;
				string errorMessage = string.Empty;
				// Only an N-series camera with AAC audio is rejected; any other type or format
				// leaves the message empty.
				if (type == CamType.NSeries && streamFormat == Peldatro.AudioVideoFormats.StreamFormat.AAC)
				{
					errorMessage = string.Format(Messages.TalkModeIsNotSupported, "AAC");
				}
				if (!errorMessage.Equals(String.Empty))
				{
					MessageBox.Show(errorMessage, Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					res = true;
				}
			}
			return res;
		}

		public static void ShowTalkModeErrorMessage(Exception ex, Form owner = null)
		{
			// Invoke blocks until the box is closed on the owner's thread, and the return keeps a
			// second box from opening on this thread.
			if (owner != null && owner.InvokeRequired)
			{
				((ISynchronizeInvoke)owner).Invoke(new MethodInvoker(() => ShowTalkModeErrorMessageInternal(ex, owner)), null);
				return;
			}
			ShowTalkModeErrorMessageInternal(ex, owner);
		}

		private static void ShowTalkModeErrorMessageInternal(Exception ex, Form owner)
		{
			// A missing audio device found anywhere GetExceptionFromStack searches takes priority
			// over the busy check, which only looks at ex itself.
			AudioInputDevicesNotFoundException audioDevicesNotFound =
				ex.GetExceptionFromStack(e => e is AudioInputDevicesNotFoundException) as AudioInputDevicesNotFoundException;
			if (audioDevicesNotFound != null)
			{
				MessageBox.Show(owner, audioDevicesNotFound.Message, Messages.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if ((ex as TalkInitException)?.IsTalkModeBusy == true)
			{
				MessageBox.Show(owner, Messages.TalkModeIsBusy,
								Messages.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				// Fallback for any other failure, including a TalkInitException that is not busy.
				MessageBox.Show(owner, Messages.TalkModeInitError,
								Messages.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
