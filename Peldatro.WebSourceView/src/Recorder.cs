using System;

using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.Dravinia;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.WebSourceView
{
    /// <summary>
    /// Writes the frames of a network camera's stream into a record file: Dravinia through the
    /// helpers of Peldatro.Camera.Recorder, other containers through the file writer that
    /// FileWriterFactory finds for the file's extension.
    /// </summary>
    public class Recorder : Peldatro.Camera.Recorder
    {
        /// <summary>
        /// The stream being recorded; the subclasses set it from their camera.
        /// </summary>
        protected StreamInfo streamInfo;

        /// <summary>
        /// Stream parameters for the next file; refreshed by the subclasses in SpecificInitWrittenFile.
        /// </summary>
        protected AudioVideoStreamParameters audioVideoParameters;

        public Recorder(IAMCamera camera, bool isNewAlignmentMethodFrameRate = false)
            : base(camera, isNewAlignmentMethodFrameRate)
        {
        }

        public Recorder(IAMCamera camera, bool isVideoEnabled, bool isAudioEnabled, bool isNewAlignmentMethodFrameRate = false)
            : base(camera, isVideoEnabled, isAudioEnabled, isNewAlignmentMethodFrameRate)
        {
        }

        protected override DRAVINIA_STREAM_HEAD_STORE[] Dravinia_Stream_Heads
        {
            get
            {
                if (streamInfo == null) return null;
                DRAVINIA_STREAM_HEAD_STORE video = CreateDraviniaStreamHeader(streamInfo.VideoFormat, streamInfo.Fps, true);
                return isAudioEnabled && streamInfo.AudioFormat != StreamFormat.NONE
                    ? new[] { video, CreateDraviniaStreamHeader(streamInfo.AudioFormat, 0, false) }
                    : new[] { video };
            }
        }

        /// <summary>
        /// Opens the file in the given container and writes its header.
        /// </summary>
        protected virtual void SpecificInitWrittenFile(WrittenFile writtenFile, ContainerFormat containerFormat)
        {
            if (containerFormat == ContainerFormat.Dravinia)
            {
                fileHeader = null;
                OpenDraviniaFile(writtenFile);
                return;
            }
            IFileWriter writer = FileWriterFactory.CreateFileWriter(writtenFile.FullFileName);
            if (isVideoEnabled)
                writer.AddVideoStream(audioVideoParameters.videoWidth, audioVideoParameters.videoHeight,
                    audioVideoParameters.videoCompression, audioVideoParameters.videoFrameRate);
            if (isAudioEnabled && audioVideoParameters.audioFormat != StreamFormat.NONE)
                writer.AddAudioStream(audioVideoParameters.WaveFormat, audioVideoParameters.audioCodecExtraData);
            writtenFile.file = writer;
            writtenFile.fileParams = writer.GetFileParams();
            writtenFile.OpenTime = DateTime.Now;
        }

        /// <summary>
        /// Writes one StreamFrame; a file writer gets no video before the first intra frame.
        /// </summary>
        public override void WriteFrame(WrittenFile writtenFile, object frameData, object[] titleData)
        {
            StreamFrame frame = frameData as StreamFrame;
            if (writtenFile?.file == null || frame == null || frame.Length <= 0) return;
            if (frame.IsAudio ? !isAudioEnabled : !isVideoEnabled) return;

            if (writtenFile.containerFormat == ContainerFormat.Dravinia)
            {
                WriteDraviniaFrame(writtenFile, frame.Type, frame.FrameTime, frame.Content, frame.Length, 0,
                    (short)(frame.IsAudio ? 1 : 0), titleData);
                return;
            }
            IFileWriter writer = (IFileWriter)writtenFile.file;
            FileParams fileParams = writtenFile.fileParams as FileParams;
            if (frame.IsAudio)
            {
                if (fileParams == null || fileParams.IntraFrameProcessed)
                    writer.WriteAudioFrame(frame.Content, frame.Length, 0, 0, frame.TimeStamp, frame.FrameTime);
                return;
            }
            bool isKeyFrame = frame.Type == FrameType.VideoI;
            if (fileParams != null && !fileParams.IntraFrameProcessed)
            {
                if (!isKeyFrame) return;
                fileParams.IntraFrameProcessed = true;
            }
            if (writer.WriteVideoFrame(frame.Content, frame.Length, 0, isKeyFrame, frame.TimeStamp, frame.FrameTime))
                videoFramesTotal++;
            else
                videoFramesBad++;
        }

        public override void CloseFile(WrittenFile writtenFile)
        {
            if (writtenFile?.containerFormat == ContainerFormat.Dravinia)
                CloseDraviniaFile(writtenFile);
            else
                CloseAviFile(writtenFile);
        }
    }
}
