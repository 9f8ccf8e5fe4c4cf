using System;
using System.Runtime.InteropServices;
using log4net;
using System.Reflection;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Кадр, содержащий дополнительную информацию об MP4-файле.
    /// </summary>
    /// <remarks>
    /// реализует кадры mp4
    /// </remarks>
    public class MP4Frame : RawFrame
    {
        /// <summary>
        /// Метаданные записи.
        /// </summary>
        MP4MoovAtom streamMetaData;
        /// <summary>
        /// буфер
        /// </summary>
        private byte[] transitionalBuffer;
        

        /// <summary>
        /// Метаданные записи.
        /// </summary>
        /// <remarks>
        /// не создаст копии объекта MP4MoovAtom!
        /// </remarks>
        public MP4MoovAtom StreamMetaData
        {
            get { return streamMetaData; }
            set { streamMetaData = value; }
        }

        /// <summary>
        /// конвертирует кадр MP4 в формат H264 byte stream для последующей отправки
        /// для декодера
        /// </summary>
        /// <param name="frameBuffer">кадр</param>
        /// <param name="frameStream">поток FrameStreamMP4</param>
        /// <param name="streamPosition">смещение в файле</param>
        /// <param name="frameType">тип frame</param>
        /// <param name="frameTime">время кадра</param>
        public void ConvertToAnnexB(byte[] frameBuffer, FrameStream frameStream, long streamPosition, FrameType frameType, DateTime frameTime)
        {

            if (frameStream != null && frameStream as FrameStreamMP4 != null)
            {
                streamMetaData = ((FrameStreamMP4)frameStream).StreamMetaData;
                videoCodecExtraData = streamMetaData.VideoDecoderSpecificInfo;
                audioCodecExtraData = streamMetaData.AudioDecoderSpecificInfo;
            }
            isByteArrValid = true;

            if (frameType == FrameType.Audio || frameStream.VideoFormat != StreamFormat.H264)
            {
                // не видеокадры
                Fill(frameBuffer, frameStream, streamPosition, frameType, frameTime, -1, 0, 0);
            }
            else
            {
                // кадр видеопотока
                FillFrameStreamParams(frameStream);
                StreamPosition = streamPosition;
                Type = frameType;
                this.frameTime = frameTime;
                this.length = Peldatro.AudioVideoFormats.H264.H264Core.ConvertAVCStreamToAnnexB(frameBuffer, 0, ref content, 
                    streamMetaData.NalSizeFieldLength, streamMetaData.VideoDecoderSpecificInfo);
                if (content.Length > frame_length_max)
                {
                    frame_length_max = content.Length;
                }
            }

            if (Type == FrameType.Video)
            {
                Type = Video.GetFrameType(frameStream.VideoFormat, content, content.Length);
            }
        }

        /// <summary>
        /// конвертирует кадр, полученный как H264 byte stream, в кадр для записи в MP4
        /// </summary>
        /// <param name="contentPtr">указатель на кадр</param>
        /// <param name="contentLength">длина кадра</param>
        /// <param name="frameStream">поток записи</param>
        /// <param name="streamPosition">позиция в файле записи</param>
        /// <param name="frameType">тип кадра</param>
        /// <param name="frameTime">время кадра</param>
        /// <param name="fullLength">полная длина кадра</param>
        public void ConvertToMP4Stream(IntPtr contentPtr, int contentLength, FrameStream frameStream, long streamPosition, FrameType frameType, DateTime frameTime, int fullLength)
        {
            if (contentLength > 0)
            {
                if (transitionalBuffer == null || transitionalBuffer.Length < contentLength)
                {
                    transitionalBuffer = new byte[contentLength];
                }
                Marshal.Copy(contentPtr, transitionalBuffer, 0, contentLength);
            }
            ConvertToMP4Stream(transitionalBuffer, contentLength, frameStream, streamPosition, frameType, frameTime, fullLength);
        }
        /// <summary>
        /// конвертирует кадр, полученный как H264 byte stream, в кадр для записи в MP4
        /// </summary>
        /// <param name="frameBuffer">кадр</param>
        /// <param name="frameLength">длина кадра</param>
        /// <param name="frameStream">поток записи</param>
        /// <param name="streamPosition">позиция в файле записи</param>
        /// <param name="frameType">тип кадра</param>
        /// <param name="frameTime">время кадра</param>
        /// <param name="fullLength">полная длина кадра</param>
        public void ConvertToMP4Stream(byte[] frameBuffer, int frameLength, FrameStream frameStream, long streamPosition, FrameType frameType, DateTime frameTime, int fullLength)
        {
            if (frameStream != null && frameStream as FrameStreamMP4 != null)
            {
                streamMetaData = ((FrameStreamMP4)frameStream).StreamMetaData;
            }

            if (frameType == FrameType.Audio || streamMetaData == null || streamMetaData.VideoFormat != StreamFormat.H264)
            {
                // не видеокадры
                Fill(frameBuffer, frameLength, frameStream, streamPosition, frameType, frameTime);
            }
            else
            {
                // кадр видеопотока
                FillFrameStreamParams(frameStream);
                StreamPosition = streamPosition;
                Type = frameType;
                this.frameTime = frameTime;
                this.length = Peldatro.AudioVideoFormats.H264.H264Core.ConvertAnnexBToAVCStream(frameBuffer, frameLength, ref content, 0, fullLength, streamMetaData.NalSizeFieldLength);
            }
        }

        /// <summary>
        /// заполняет кадр переданными данными
        /// </summary>
        /// <param name="content">данные кадра</param>
        /// <param name="contentLength">длина данных</param>
        /// <param name="frameStream">поток записи</param>
        /// <param name="streamPosition">позиция в файле записи</param>
        /// <param name="frameType">тип кадра</param>
        /// <param name="frameTime">время кадра</param>
        public void Fill(byte[] content, int contentLength, FrameStream frameStream, long streamPosition, FrameType frameType, System.DateTime frameTime)
        {
            this.type = frameType;
            this.frameTime = frameTime;

            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return;
                }
                FillFrameStreamParams(frameStream);

                // позиция в файле записи
                this.StreamPosition = streamPosition;

                // длина данных
                length = contentLength;

                // данные
                if (this.content == null || this.content.Length < length)
                {
                    this.content = new byte[length];
                }
                System.Buffer.BlockCopy(content, 0, this.content, 0, length);
            }
        }
        protected override void FillFrameStreamParams(FrameStream frameStream)
        {
            if (frameStream != null)
            {
                base.FillFrameStreamParams(frameStream);
                streamMetaData = ((FrameStreamMP4)frameStream).StreamMetaData;
                videoCodecExtraData = streamMetaData.VideoDecoderSpecificInfo;
                audioCodecExtraData = streamMetaData.AudioDecoderSpecificInfo;
                audioBitrate = streamMetaData.AudioBitrate;
            }
        }
        public override object Clone()
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                {
                    return null;
                }
                MP4Frame frame = new MP4Frame();
                CopyTo(frame);
                return frame;
            }
        }
        public override void CopyTo(RawFrame destFrame)
        {
            base.CopyTo(destFrame);
            if (destFrame as MP4Frame != null)
            {
                ((MP4Frame)destFrame).streamMetaData = this.streamMetaData;
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                streamMetaData = null;
                transitionalBuffer = null;
            }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
