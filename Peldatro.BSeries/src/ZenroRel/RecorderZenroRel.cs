/*
 * Recorder for CameraZenroRel that takes its stream information from the camera at construction.
 * Before a file is initialised, it refreshes the audio and video parameters if the camera is
 * connected and copies the camera's audio flag. It also unwraps captured audio frames to their raw
 * audio data before handing them to the base writer.
 */
using Peldatro.Camera;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.ZenroRel
{
	public class RecorderZenroRel : WebSourceView.Recorder
	{
		protected override void SpecificInitWrittenFile(WrittenFile writtenFile)
		{
			// When the camera is not connected, audioVideoParameters keeps whatever value it
			// already had.
			if (this.camera.status == VideoSource.ConStatus.Connected)
			{
				//fill video properties before initialization 
				audioVideoParameters = ((CameraZenroRel)this.camera).StreamInfo.GetStreamParameters();
			}

			isAudioEnabled = camera.IsAudioEnabled;

			base.SpecificInitWrittenFile(writtenFile, writtenFile.containerFormat);
		}

		public override void WriteOptionalAudioFrame(WrittenFile writtenFile, int streamItem, object frameData)
		{
			if (frameData is Camera.CapturedAudioFrame)
			{
				base.WriteOptionalAudioFrame(writtenFile, streamItem, ((Camera.CapturedAudioFrame)frameData).AudioData);
				return;
			}

			// Any frame that is not a CapturedAudioFrame, including null, is passed to the base
			// writer unchanged.
			base.WriteOptionalAudioFrame(writtenFile, streamItem, frameData);
		}

		public RecorderZenroRel(CameraZenroRel camera) : base(camera, false)
		{
			streamInfo = camera.StreamInfo;
		}

		public RecorderZenroRel(CameraZenroRel camera, bool isVideoEnabled, bool isAudioEnabled) : base(camera, isVideoEnabled, isAudioEnabled, false)
		{
			streamInfo = camera.StreamInfo;
		}
	}
}
