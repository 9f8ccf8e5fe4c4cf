/*
 * Adapts the generic recorder to CameraAPI. It takes stream information from the camera and
 * unwraps captured audio frames before the base class writes them. Each new file refreshes its
 * stream parameters and the audio flag from the camera.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Log4net.Extensions;
using Peldatro.RecordFileStream;
using Peldatro.WebSourceView;
using log4net;

namespace Peldatro.BSeries.API {
	public class RecorderAPI : WebSourceView.Recorder {
		public RecorderAPI(CameraAPI camera, bool isVideoEnabled, bool isAudioEnabled, bool isNewAlignmentMethodFrameRate = false)
			: base(camera, isVideoEnabled, isAudioEnabled, isNewAlignmentMethodFrameRate) {

				streamInfo = camera.StreamInfo;
		}

		protected override void SpecificInitWrittenFile(WrittenFile writtenFile) {
			// When the camera is not connected, the previously held audioVideoParameters are kept
			// for the new file.
			if (camera.status == VideoSource.ConStatus.Connected) {
				audioVideoParameters = ((CameraAPI)camera).StreamInfo.GetStreamParameters();
			}
			// The audio flag is reread for every file, so changes made after construction apply to
			// the next file.
			isAudioEnabled = camera.IsAudioEnabled;
			base.SpecificInitWrittenFile(writtenFile, writtenFile.containerFormat);
		}

		public override void WriteOptionalAudioFrame(WrittenFile writtenFile, int streamItem, object frameData) {
			// For a CapturedAudioFrame only its AudioData reaches the base writer; any other
			// object is passed through unchanged.
			if(frameData is CapturedAudioFrame) {
				base.WriteOptionalAudioFrame(writtenFile, streamItem, ((CapturedAudioFrame)frameData).AudioData);
			} else {
				base.WriteOptionalAudioFrame(writtenFile, streamItem, frameData);
			}
		}
	}
}
