/*
 * Sends audio from the PC to a camera as RTP packets. The constructor reserves a local port and
 * builds an RTP sender aimed at the camera's talk port, giving the port back if that fails. Start
 * reads the stream's audio parameters and picks the processing frame length for the codec.
 * SendSoundToDevice then reshapes each encoded chunk for the device before sending it: it converts
 * G726 byte order, regroups 40 kbps G726 through a frame size adapter, or prefixes AAC with AU and
 * ADTS headers. Dispose releases the sender, the port and the adapter.
 */
using System;
using Karten = Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Net;

namespace Peldatro.BDSeries
{
    public class TalkHandlerRTP : Karten.TalkHandler.BaseTalkHandler
    {
        RTP.RTPSender sender;
        int clientTalkPort;
        /// <summary>
        /// Recreated on every Start with the device frame length, and used only for 40 kbps G726.
        /// </summary>
        FFmpegWrapper.AudioFrameSizeAdapterBuffer frameSizeAdapterBuffer;

        // для сериализации обработки событий
        private readonly object eventHandlerSyncObject = new object();

        public TalkHandlerRTP(VideoSource.ConString conString, int serverTalkPort, int payloadType)
            : base(conString, 640, 25)
        {
            clientTalkPort = Net.NetUtils.GetFreePorts(6001, 10000);
            try
            {
                IPEndPoint local = new IPEndPoint(IPAddress.Any, clientTalkPort);
                IPEndPoint remote = new IPEndPoint(IPAddress.Parse(conString.ip), serverTalkPort);

                sender = new RTP.RTPSender(local, remote, payloadType);
            }
            catch
            {
                // If parsing the camera address or creating the sender throws, the reserved port
                // is given back and zeroed before the original exception is rethrown.
                Net.NetUtils.ReleasePort(clientTalkPort);
                clientTalkPort = 0;
                throw;
            }
        }

        public override void Start(CameraStream.StreamInfo streamInfo)
        {
            if (streamInfo == null)
            {
                throw new ArgumentNullException("streamInfo");
            }
            // Both fields must be set before GetProcessingFrameLength, which reads them.
            this.outputParameters = streamInfo.GetStreamParameters();
            this.deviceFrameLength = streamInfo.AudioFrameLength;

            BufferSize = GetProcessingFrameLength();

            // An adapter left from an earlier Start is disposed before it is replaced.
            if (frameSizeAdapterBuffer != null)
                frameSizeAdapterBuffer.Dispose();
            frameSizeAdapterBuffer = new FFmpegWrapper.AudioFrameSizeAdapterBuffer(deviceFrameLength);

            // base.Start runs last, after BufferSize and the adapter are ready.
            base.Start(streamInfo);
        }

        protected override int GetProcessingFrameLength()
        {
            const int BD_AUDIO_SAMPLES_PER_PACKET_AAC = 1024;
            const int BD_G726_40Kbps = 960; // According to LTP-20-13320
            const int BD_AAC_SAMPLES_PER_PACKET = BD_AUDIO_SAMPLES_PER_PACKET_AAC * 2;

            // Chooses the frame length per codec. G726 at bitrates other than 40 kbps scales by 16
            // over the bits per sample: a device frame of 320 at 4 bits gives 320 * 16 / 4 = 1280.
            // AAC always uses 1024 * 2 = 2048.
            switch (outputParameters.audioFormat)
            {
                case AudioVideoFormats.StreamFormat.PCM:
                    return deviceFrameLength;

                case AudioVideoFormats.StreamFormat.PCMU:
                case AudioVideoFormats.StreamFormat.PCMA:
                    return deviceFrameLength * 2; // because of x2 encoding

                case AudioVideoFormats.StreamFormat.G726:
                    // 40 kbps G726 ignores the device frame length and uses a fixed 960.
                    if (outputParameters.audioBitrate == 40 * 1000)
                    {
                        return BD_G726_40Kbps;
                    }
                    else
                    {
                        return deviceFrameLength * 16 / outputParameters.audioBitsPerSample;
                    }

                case AudioVideoFormats.StreamFormat.AAC:
                    return BD_AAC_SAMPLES_PER_PACKET;
                default:
                    return base.GetProcessingFrameLength();
            }
        }

        protected override void SendSoundToDevice(byte[] content, int length, int offset = 0)
        {
            // The lock serialises calls, so packets from overlapping calls are not interleaved and
            // the adapter is not fed from two threads at once.
            lock (eventHandlerSyncObject)
            {
                try
                {
                    // Copies only the given slice, so the conversions below work on an array that
                    // starts at zero.
                    byte[] masToSend = new byte[length];
                    Buffer.BlockCopy(content, offset, masToSend, 0, length);

                    if (outputParameters.audioFormat == AudioVideoFormats.StreamFormat.G726)
                    {
                        // Other G726 bitrates convert the whole chunk and fall through to the
                        // single send at the end.
                        if (audioEncoder.Bitrate != 40000)
                            masToSend = RTP.RTPFrame_G726.ConvertBEToLE(masToSend, masToSend.Length, audioEncoder.Bitrate);
                        else
                        {
                            // At 40 kbps, the chunk is fed to the adapter and every frame it
                            // yields is converted and sent on its own; the early return skips the
                            // final send.
                            frameSizeAdapterBuffer.AddFrame(masToSend, masToSend.Length);
                            while ((masToSend = frameSizeAdapterBuffer.ExtractFrame()) != null)
                            {
                                masToSend = RTP.RTPFrame_G726.ConvertBEToLE(masToSend, masToSend.Length, audioEncoder.Bitrate);
                                if (sender != null)
                                    sender.SendData(masToSend);
                            }
                            return;
                        }
                    }
                    else if (outputParameters.audioFormat == AudioVideoFormats.StreamFormat.AAC)
                    {
                        // The ADTS header describes an AAC-LC frame at the encoder's sample rate
                        // and channel count, sized to the payload alone.
                        AudioVideoFormats.AAC.ADTSHeader adtsHeader = new AudioVideoFormats.AAC.ADTSHeader(new AudioVideoFormats.AAC.AACCore.AudioSpecificConfig()
                        {
                            AudioObjectType = AudioVideoFormats.Audio.MPEG_4_AudioObjectType.AAC_LC,
                            SamplingFrequency = audioEncoder.SampleRate,
                            ChannelConfiguration = (short)audioEncoder.Channels
                        });
                        adtsHeader.FrameLength = masToSend.Length;
                        byte[] adtsHeaderBytes = adtsHeader.ToByteArray();

                        // The packet is laid out as AU header section, then ADTS header, then
                        // payload, and the AU header section is sized for the ADTS header plus the
                        // payload.
                        byte[] auHeaderSection = RTP.RTPFrame_AAC.CreateAUHeaderSectionForSingleFrame(masToSend.Length + adtsHeaderBytes.Length);

                        byte[] rtpFrame = new byte[masToSend.Length + adtsHeaderBytes.Length + auHeaderSection.Length];
                        Buffer.BlockCopy(auHeaderSection, 0, rtpFrame, 0, auHeaderSection.Length);
                        Buffer.BlockCopy(adtsHeaderBytes, 0, rtpFrame, auHeaderSection.Length, adtsHeaderBytes.Length);
                        Buffer.BlockCopy(masToSend, 0, rtpFrame, auHeaderSection.Length + adtsHeaderBytes.Length, masToSend.Length);

                        masToSend = rtpFrame;
                    }
                    if (sender != null)
                        sender.SendData(masToSend);
                }
                catch (Exception exc)
                {
                    // Errors are reported through the base's async error path instead of reaching
                    // the caller.
                    base.OnAsyncError(new Karten.TalkHandlerException(conString, exc));
                }
            }
            return;
        }

        protected override void Dispose(bool disposing)
        {
            // The base is disposed first, then the sender, the port and the adapter.
            base.Dispose(disposing);
            if (disposing)
            {
                if (sender != null)
                {
                    try
                    {
                        sender.Dispose();
                    }
                    catch (Exception exc)
                    {
                        // A failed sender disposal is published, and the finally block still drops
                        // the reference so the port and adapter are released after it.
                        ExceptionManager.Publish(new Karten.TalkHandlerDisposeException(conString, exc));
                    }
                    finally
                    {
                        sender = null;
                    }
                }
                // A zero port means none is held.
                if (clientTalkPort != 0)
                {
                    Net.NetUtils.ReleasePort(clientTalkPort);
                }
                if (frameSizeAdapterBuffer != null)
                {
                    frameSizeAdapterBuffer.Dispose();
                    frameSizeAdapterBuffer = null;
                }
            }
        }
    }
}
