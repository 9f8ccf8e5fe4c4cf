/*
 * Specialises the shared recorder for TFR devices. Before a file is initialised, it takes stream
 * parameters and the audio flag from the device. Before audio is written, it unwraps captured
 * audio frames into their raw audio data. The constructor keeps the device's stream info for the
 * base recorder to use.
 */
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries.TFR
{
   public class RecorderTFR : WebSourceView.Recorder
    {
        protected override void SpecificInitWrittenFile(WrittenFile writtenFile)
        {
            // Stream parameters are refreshed only while the device is connected; otherwise the
            // previously held audioVideoParameters stay as they are.
            if (this.camera.status == VideoSource.ConStatus.Connected)
            {
                this.audioVideoParameters = (this.camera as DeviceTFR).StreamInfo.GetStreamParameters();                
            }
            this.isAudioEnabled = camera.IsAudioEnabled;
            base.SpecificInitWrittenFile(writtenFile, writtenFile.containerFormat);
        }
        public override void WriteOptionalAudioFrame(WrittenFile writtenFile, int streamItem, object frameData)
        {
            // A CapturedAudioFrame is replaced by its AudioData payload, while any other object is
            // passed to the base writer unchanged.
            if (frameData is CapturedAudioFrame)
            {
                base.WriteOptionalAudioFrame(writtenFile, streamItem, (frameData as CapturedAudioFrame).AudioData);
            }
            else
            {
                base.WriteOptionalAudioFrame(writtenFile, streamItem, frameData);
            } 
        }
        /// <summary>
        /// Подготавливает и инициализирует экземпляр класса
        /// </summary>
        /// <param name="camera">Камера, с которой будет производится захват</param>
        /// <param name="isVideoEnabled">Признак необходимости захвата видеоданных</param>
        /// <param name="isAudioEnabled">Признак необходимости захвата аудиоданных</param>
        public RecorderTFR(DeviceTFR camera, bool isVideoEnabled, bool isAudioEnabled)
            : base(camera, isVideoEnabled, isAudioEnabled, false)
        {
            this.streamInfo = camera.StreamInfo;
        }
    }

}
