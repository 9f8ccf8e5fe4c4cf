/*
 * Sends talk-back audio through an SDK wrapper instead of HTTP. OpenDeviceConnection starts the
 * wrapper session and keeps the talk parameters it returns; until that succeeds, SendSoundToDevice
 * drops every chunk. Each outgoing packet takes its layout from the last packet received from the
 * device: frame and extended audio headers of the same sizes are rebuilt with new values, G.726
 * audio is regrouped to the device's frame size, and the payload is appended. A static counter
 * supplies timestamps shared by all instances.
 */
using System;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.MediaStream;
using VideoSource;

namespace Peldatro.BSeries
{
    public class TalkHandlerSDK : BaseTalkHandler
    {
        private DirectSDKTalk directSDKTalk;
        private readonly object eventHandlerSyncObject = new object();
        private LOGON_TALK_INFO logonTalkInfo;

        public TalkHandlerSDK(ConString conString) : base(conString, 640, 25)
        {
            directSDKTalk = new DirectSDKTalk(conString);
        }

        protected override void OpenDeviceConnection()
        {
            try
            {
                logonTalkInfo = directSDKTalk.Start().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // The init exception's flag is set when the inner exception's message contains
                // HHERR_IS_TALKING; with no inner exception it is false.
                throw new TalkInitException(conString, ex, ex.InnerException?.Message.Contains("HHERR_IS_TALKING") ?? false);
            }
        }

        protected override void CloseDeviceConnection()
        {
            directSDKTalk.Stop();
        }

        protected override int GetProcessingFrameLength()
        {
            switch (outputParameters.audioFormat)
            {
                case StreamFormat.PCMA:
                case StreamFormat.PCMU:
                    return deviceFrameLength * 2;
                case StreamFormat.G726:
                    return 640 * (outputParameters.audioSamplesPerSec / 8000);
                default:
                    return base.GetProcessingFrameLength();
            }
        }

        protected override void SendSoundToDevice(byte[] content, int length, int offset = 0)
        {
            // logonTalkInfo stays null until Start succeeds, so chunks that arrive earlier are
            // dropped silently.
            if (logonTalkInfo == null)
            {
                return;
            }
            // Serializes packet building and sending for this instance.
            lock (eventHandlerSyncObject)
            {
                try
                {
                    var rawData = directSDKTalk.LastReceivedPacket;
                    // With no packet from the device there is no header template, so the chunk is
                    // dropped.
                    if (rawData == null) return;
                    
                    var rawDataBytes = rawData.Data;
                    var currentOffset = 0;
                    // Only the sizes of the headers found in the received packet are used; their
                    // parsed contents are discarded and new headers are written below. The
                    // extended audio header is looked for only when a frame header was found.
                    var hvFrameSize = FillFrameStrategyBase.ExtractFrameHeader(new ArraySegment<byte>(rawDataBytes, currentOffset, rawDataBytes.Length - currentOffset), out var hvFrameHeader);
                    currentOffset += hvFrameSize;
                    var exAudioFrameSize = 0;
                    if (hvFrameSize > 0)
                    {
                        exAudioFrameSize = FillFrameStrategyBase.ExtractExtFrameAudioHeader(new ArraySegment<byte>(rawDataBytes, currentOffset, rawDataBytes.Length - currentOffset), out var exFrameAudioHeader);
                        currentOffset += exAudioFrameSize;
                    }

                    if (outputParameters.audioFormat == StreamFormat.G726)
                    {
                        G726DataParser g726DataParser;
                        try
                        {
                            g726DataParser = new G726DataParser(new ArraySegment<byte>(rawDataBytes, currentOffset, rawDataBytes.Length - currentOffset));
                        }
                        catch
                        {
                            return;
                        }
                        // The G.726 data portion length found in the device's packet sets the
                        // regrouping size. A non-positive or odd size, or a chunk length that is
                        // not an exact multiple of it, drops the chunk.
                        var transformerFrameLength = g726DataParser.DataPortionLength;
                        if (transformerFrameLength <= 0 || (transformerFrameLength % 2) != 0) return;

                        var count = length / transformerFrameLength;
                        var remainReadable = length % transformerFrameLength;
                        if (remainReadable != 0) return;

                        // The bit order passed to SplitIntoFrames depends on whether the
                        // negotiated encoder is EA_G726_S16B16C1.
                        var isG726Lsb = logonTalkInfo.nTalkAudioEncodeType == ENCODE_VIDEO_TYPE.EA_G726_S16B16C1;
                        // Each frame gains 4 bytes. For example, a 640-byte chunk with a portion
                        // of 80 gives 8 frames and an output of 8 × 84 = 672 bytes.
                        var totalLengthSum = count * (transformerFrameLength + 4);
                        var output = new byte[totalLengthSum];
                        G726HiSiliconHelpers.SplitIntoFrames(new ArraySegment<byte>(content, offset, length),
                            new ArraySegment<byte>(output), transformerFrameLength, isG726Lsb);
                        // From here on the regrouped buffer replaces the caller's chunk in all
                        // later steps.
                        content = output;
                        offset = 0;
                        length = output.Length;
                    }

                    // The packet size is the two header sizes taken from the received packet plus
                    // the payload. Either header size may be 0, and then that header is left out.
                    var packetBytes = new byte[hvFrameSize + exAudioFrameSize + length];
                    var packetByteOffset = 0;
                    if (hvFrameSize > 0)
                    {
                        // nByteNum counts everything after this header: the extended audio header
                        // plus the payload.
                        var initialHvFrame = new HV_FRAME_HEAD
                        {
                            oneFlag = 1,
                            streamFlag = FRAME_TYPE.FRAME_FLAG_A,
                            nByteNum = (uint)(exAudioFrameSize + length),
                        };
                        packetByteOffset +=
                            MarshalEx.StructureToByteArray(initialHvFrame, new ArraySegment<byte>(packetBytes,
                                packetByteOffset, packetBytes.Length - packetByteOffset));
                    }
                    if (exAudioFrameSize > 0)
                    {
                        // Encoder type and sample count come from the negotiated talk info, while
                        // channels, bits and bitrate are fixed. nLength is the size measured on
                        // the received packet, and the timestamp is the shared counter, so it
                        // rises by one per packet across all instances.
                        var initialExFrame = new EXT_FRAME_AUDIO_HEAD
                        {
                            nStartFlag = 0x06070809u,
                            nVer = 16,
                            nLength = (ushort)exAudioFrameSize,
                            szFrameInfo = new EXT_FRAME_AUDIO
                            {
                                nAudioEncodeType = (HH_AUDIO_ENCODER)(ushort)logonTalkInfo.nTalkAudioEncodeType,
                                nAudioChannels = 1,
                                nAudioBits = 16,
                                nAudioSamples = logonTalkInfo.nTalkAudioSamples,
                                nAudioBitrate = 16000u,
                            },
                            nTimestamp = (uint)Interlocked.Increment(ref packetCounter),
                            nEndFlag = 0x0A0B0C0Du,
                        };
                        packetByteOffset +=
                            MarshalEx.StructureToByteArray(initialExFrame, new ArraySegment<byte>(packetBytes,
                                packetByteOffset, packetBytes.Length - packetByteOffset));
                    }
                    
                    // The payload goes right after the headers; packetByteOffset is the sum of the
                    // byte counts MarshalEx reported.
                    Buffer.BlockCopy(content, offset, packetBytes, packetByteOffset, length);
                    directSDKTalk.Send(packetBytes);
                }
                catch (Exception ex)
                {
                    // Any failure, including one from Send, is rethrown as TalkHandlerException
                    // rather than reported through OnAsyncError.
                    throw new TalkHandlerException(conString, ex);
                }
            }
        }

        /// <summary>
        /// Starts at -1 so the first Interlocked.Increment returns 0, which makes the first
        /// packet's timestamp 0.
        /// </summary>
        static int packetCounter = -1;
    }
}
