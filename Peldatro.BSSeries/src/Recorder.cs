/*
 * Specializes the shared recorder with this camera's stream description and refreshes that
 * description when a file starts.
 */
using Peldatro.Camera;
using Peldatro.WebSourceView;

namespace Peldatro.BSSeries
{
	public class Recorder : WebSourceView.Recorder
	{
		public Recorder(IAMCamera camera)
			: base(camera, false)
		{
			// Throws InvalidCastException unless camera is this series' Camera type.
			streamInfo = ((Camera)camera).StreamInfo;
		}
		public Recorder(IAMCamera camera, bool isVideoEnabled, bool isAudioEnabled)
			: base(camera, isVideoEnabled, isAudioEnabled, false)
		{
			streamInfo = ((Camera)camera).StreamInfo;
		}

		protected override void SpecificInitWrittenFile(WrittenFile writtenFile)
		{
			// When the camera is disconnected, the parameters are re-read from StreamInfo.
			if (camera.status == VideoSource.ConStatus.Disconnected)
				audioVideoParameters = camera.StreamInfo.GetStreamParameters();

			isAudioEnabled = camera.IsAudioEnabled;

			base.SpecificInitWrittenFile(writtenFile, writtenFile.containerFormat);
		}
	}
}
