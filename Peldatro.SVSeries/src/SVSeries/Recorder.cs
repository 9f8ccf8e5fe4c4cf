/*
 * Adapts the shared recorder for SV cameras: it takes stream information from the camera and
 * refreshes the audio and video parameters each time a written file is initialised.
 */
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.SVSeries
{
    public class Recorder : Peldatro.WebSourceView.Recorder
    {
        public Recorder(IAMCamera camera, bool isVideoEnabled, bool isAudioEnabled, bool isNewAlignmentMethodFrameRate)
            : base(camera, isVideoEnabled, isAudioEnabled, isNewAlignmentMethodFrameRate)
        {
            streamInfo = camera.StreamInfo;
        }

        protected override void SpecificInitWrittenFile(WrittenFile writtenFile)
        {
            // Stream parameters are re-read only while the camera is connected; otherwise
            // audioVideoParameters keeps its current value. The audio flag is re-read every time.
            if (camera.status == ConStatus.Connected)
                audioVideoParameters = streamInfo.GetStreamParameters();
            isAudioEnabled = camera.IsAudioEnabled;

            base.SpecificInitWrittenFile(writtenFile, writtenFile.containerFormat);
        }
    }
}
