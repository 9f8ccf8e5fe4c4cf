/*
 * Before a file is written, reloads the stream parameters from the camera's stream info and takes
 * the audio flag from the camera.
 */
using System.Drawing.Imaging;

using VideoSource;
using Peldatro.Core;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using Peldatro.Camera;


namespace Peldatro.NSeries
{
    public class Recorder : Peldatro.WebSourceView.Recorder
    {
        public Recorder(Peldatro.Camera.IAMCamera camera, bool isVideoEnabled, bool isAudioEnabled)
            : base(camera, isVideoEnabled, isAudioEnabled, false)
        {
            streamInfo = camera.StreamInfo;
        }

        protected override void SpecificInitWrittenFile(WrittenFile writtenFile)
        {
            // While the camera is not connected, audioVideoParameters keeps its earlier value.
            if (this.camera.status == ConStatus.Connected)
                this.audioVideoParameters = streamInfo.GetStreamParameters();
            this.isAudioEnabled = this.camera.IsAudioEnabled;
            
            // Passes the file's own container format to the base initialisation.
            base.SpecificInitWrittenFile(writtenFile, writtenFile.containerFormat);
        }
    }
}
