/*
 * Handles the RTP output side of a packetizer. The constructor stores the client endpoint and the
 * packet size limit, then runs Init on the pattern stream. PacketizeFrame pins a managed frame and
 * forwards it as pointer, length, key flag and pts. SendPacketsFromQueue sleeps on
 * rtpPacketEnqueued, drains rtpPacketQueue as 4-byte big-endian length prefixes followed by packet
 * bytes, and hands each packet to both subscriber events. Cancelling disposeCancelToken ends that
 * loop, while IsStopped turns most errors into silent drops. Starttime and Timestamp read the RTP
 * muxer's private state through rtpFormatContext.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.ExceptionHandling;
using static Peldatro.FFmpegWrapper.FFmpeg57;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{
    public partial class RtpPacketizer : CheckDisposable
    {
        /// <summary>
        /// This limit is used when the constructor gets zero or a negative value. It sets the size
        /// of the consumer's unmanaged buffer and managed buffer.
        /// </summary>
        private const int RtpMaxPacketSize = 1472;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly NET_PROTOCOL_TYPE transportProtocolType = NET_PROTOCOL_TYPE.TCP;
        private readonly string clientIP = "";
        private readonly int clientPort;
        private readonly int rtpPacketMaxSize;

        /// <summary>
        /// Byte stream of length-prefixed packets that SendPacketsFromQueue reads.
        /// </summary>
        private UnmanagedByteQueue rtpPacketQueue = new UnmanagedByteQueue(10);
        /// <summary>
        /// Wakes the consumer when it is set. SendPacketsFromQueue disposes it and sets it to null
        /// when it exits.
        /// </summary>
        private ManualResetEventSlim rtpPacketEnqueued = new ManualResetEventSlim();
        private readonly CancellationTokenSource disposeTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Token of disposeTokenSource, read once in the constructor. Cancelling it ends both the
        /// wait and the drain loop in SendPacketsFromQueue.
        /// </summary>
        private CancellationToken disposeCancelToken;

        private unsafe AVFormatContext* rtpFormatContext;
        private unsafe AVPacket* avPacket;
        private int avPacketFlags;

        /// <summary>
        /// Created lazily. While it is null, subscriber exceptions in the consumer are caught and
        /// neither handled nor rethrown.
        /// </summary>
        private SameTypeExceptionHandler sendPacketsFromQueueExceptionHandler;

        /// <summary>
        /// Sends a byte[] RTP/RTCP packet
        /// </summary>
        public event SendPacketByteHandler SendPacketByte;

        /// <summary>
        /// Sends an IntPtr to RTP/RTCP packet
        /// </summary>
        public event SendPacketPtrHandler SendPacketPtr;

        /// <summary>
        /// Delegate for the sending RTP packet event
        /// </summary>
        /// <param name="buffer">The array with packet</param>
        /// <param name="offset">The offset in the array where the packet data is located</param>
        /// <param name="length">The length of the packet data in the array</param>
        /// <param name="isRtcp">Rtcp-packet if true</param>
        public delegate void SendPacketByteHandler(byte[] buffer, int offset, int length, bool isRtcp);

        /// <summary>
        /// Delegate for the sending RTP packet event
        /// </summary>
        /// <param name="packetPtr">Pointer to the RTP/RTCP packet</param>
        /// <param name="length">Packet length</param>
        /// <param name="isRtcp">Rtcp-packet if true</param>
        public delegate void SendPacketPtrHandler(IntPtr packetPtr, int length, bool isRtcp);


#region public Properties

        /// <summary>
        /// Base RTP timestamp.
        /// </summary>
        public unsafe long Starttime
        {
            get
            {
                long value = 0;
                try
                {
                    // Returns 0 when there is no format context. Exceptions thrown while reading
                    // native memory are swallowed and also give 0.
                    if (RtpMuxContext != null)
                    {
                        value = RtpMuxContext->base_timestamp;
                    }
                }
                catch
                {
                }

                return value;
            }
        }

        /// <summary>
        /// RTP media timestamp.
        /// </summary>
        public unsafe long Timestamp
        {
            get
            {
                long value = 0;
                try
                {
                    // Same pattern as Starttime, but it reads the current media timestamp instead
                    // of the base one.
                    if (RtpMuxContext != null)
                    {
                        value = RtpMuxContext->timestamp;
                    }
                }
                catch
                {
                }

                return value;
            }
        }

        private unsafe RTPMuxContext* RtpMuxContext
        {
            get
            {
                if ((IntPtr) rtpFormatContext == IntPtr.Zero)
                {
                    return null;
                }

                // Reinterprets priv_data as RTPMuxContext, so the value is only meaningful while
                // the muxer attached to rtpFormatContext has private data with that layout.
                return (RTPMuxContext*) (*rtpFormatContext).priv_data;
            }
        }

        /// <summary>
        /// When true, PacketizeFrame returns at once, SendPacketsFromQueue does nothing if started,
        /// and most exceptions in both are dropped instead of raised.
        /// </summary>
        public bool IsStopped { get; set; } = false;

#endregion


#region public methods

        public RtpPacketizer(IntPtr patternStreamPtr, NET_PROTOCOL_TYPE transportProtocolType, string clientIP, int clientPort, int rtpPacketMaxSize = -1)
        {
            // The token is read once here and used by SendPacketsFromQueue for waiting and for its
            // loop checks.
            this.disposeCancelToken = this.disposeTokenSource.Token;

            this.transportProtocolType = transportProtocolType;
            this.clientIP = clientIP;
            this.clientPort = clientPort;
            // Zero or a negative value, including the default of -1, selects RtpMaxPacketSize.
            this.rtpPacketMaxSize = rtpPacketMaxSize > 0 ? rtpPacketMaxSize : RtpMaxPacketSize;
            try
            {
                this.Init(patternStreamPtr);
            }
            catch (Exception ex)
            {
                // A failed Init disposes the partly built object first. The error is then wrapped
                // in ObjectConstructorException with the class name, except for a
                // ThreadAbortException, which is not wrapped.
                this.Dispose();
                if (!(ex is ThreadAbortException))
                {
                    throw new ObjectConstructorException(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, ex);
                }
            }
        }

        public unsafe void PacketizeFrame(FrameType frameType, byte[] frameContent, long pts)
        {
            try
            {
                // A stopped packetizer, a null frame and an empty frame all return without error.
                if (this.IsStopped || frameContent == null || frameContent.Length == 0)
                {
                    return;
                }

                // Pinning keeps the array from moving while its address is used by the pointer
                // overload. Only VideoI frames are passed as key frames.
                fixed (byte* numRef = frameContent)
                {
                    this.PacketizeFrame((IntPtr) numRef, frameContent.Length, frameType == FrameType.VideoI, pts);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (RtpPacketizerFramePreparingException) when (!this.IsStopped)
            {
                // The catch filters are tried in order. While running, an
                // RtpPacketizerFramePreparingException is rethrown unchanged; while stopped, any
                // exception, including that type, is dropped.
                throw;
            }
            catch (Exception) when (this.IsStopped)
            {
            }
            catch (Exception ex)
            {
                // IsStopped is read again here, so an exception is also dropped if the flag became
                // true after the filters ran.
                if (!this.IsStopped)
                {
                    throw new RtpPacketizerFramePreparingException(ex);
                }
            }
        }

        /// <summary>
        /// Lets the outer catch receive an AccessViolationException from native code, which the
        /// runtime otherwise does not deliver to managed catch blocks, so it can be published as
        /// FFmpegInternalException.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void SendPacketsFromQueue()
        {
            IntPtr iptr = IntPtr.Zero;
            // If the packetizer is already stopped on entry, nothing runs, including the cleanup
            // in the finally block.
            if (!this.IsStopped)
            {
                try
                {
                    // One unmanaged buffer and one managed array, each of rtpPacketMaxSize bytes,
                    // are reused for every packet. A subscriber that keeps either one sees its
                    // content overwritten by the next packet.
                    iptr = Marshal.AllocHGlobal(rtpPacketMaxSize);

                    byte[] packet = new byte[rtpPacketMaxSize];

                    this.CreateSendPacketsFromQueueExceptionHandler();

                    for (; ; )
                    {
                        // Wait throws OperationCanceledException on cancellation, which is caught
                        // silently below. The event is reset right after waking and before
                        // draining, so data queued during the drain sets it again and is picked
                        // up.
                        this.rtpPacketEnqueued.Wait(this.disposeCancelToken);
                        this.rtpPacketEnqueued.Reset();

                        // Packets are drained until there is too little data or a read fails. The
                        // outer loop then waits for the next signal.
                        while (!this.disposeCancelToken.IsCancellationRequested)
                        {
                            int packetSize = 0;

                            try
                            {
                                // More than 4 bytes must be queued; with 4 or fewer, packetSize
                                // stays 0 and the drain ends.
                                if (rtpPacketQueue.Length > 4)
                                {
                                    // If fewer than 4 header bytes come back, the continue in the
                                    // else branch re-enters the drain loop at once without
                                    // waiting.
                                    if (rtpPacketQueue.Read(iptr, 4) == 4)
                                    {
                                        Marshal.Copy(iptr, packet, 0, 4);

                                        // The header is big-endian: bytes 00 00 04 B0 give 1200.
                                        packetSize = (packet[0] << 24) | (packet[1] << 16) | (packet[2] << 8) | packet[3];

                                        // If the whole body isn't queued yet, packetSize is
                                        // cleared and the drain ends.
                                        if (packetSize <= rtpPacketQueue.Length)
                                        {
                                            int i1 = 0, i1_max = 100;
                                            // Up to 100 reads are tried. After a success i1 is
                                            // between 1 and 100; after all reads fail it is 101,
                                            // which is logged and drops the packet.
                                            while (i1++ < i1_max)
                                            {
                                                if (rtpPacketQueue.Read(iptr, packetSize) == packetSize)
                                                {
                                                    break;
                                                }
                                            }
                                            if (i1 > i1_max)
                                            {
                                                log.ErrorFormat(Messages.Log_RtpPacketizerReadPacketQueueError, this.clientIP, this.clientPort, i1_max);
                                                packetSize = 0;
                                            }
                                        }
                                        else
                                        {
                                            packetSize = 0;
                                        }
                                    }
                                    else
                                    {
                                        //закончились пакеты в очереди
                                        continue;
                                    }
                                }
                            }
                            catch (ThreadAbortException)
                            {
                                break;
                            }
                            catch (Exception ex)
                            {
                                // Read errors are published with the client endpoint, and a
                                // packetSize of 0 then ends the drain.
                                packetSize = 0;
                            	ExceptionManager.Publish(new RtpPacketizerReadPacketQueueException(this.clientIP, this.clientPort, ex));
                            }

                            if (packetSize == 0)
                            {
                                //прерывание
                                break;
                            }

                            if(packetSize > 0 && !this.disposeCancelToken.IsCancellationRequested)
                            {
                                // Byte 1 holds the RTCP packet type. Types 200 to 204 (SR, RR,
                                // SDES, BYE, APP) mark the packet as RTCP, and any other value is
                                // sent as RTP.
                                var pt = Convert.ToInt32(Marshal.ReadByte(iptr, 1));
                                bool isRtcp = pt >= 200 && pt <= 204;

                                // Every packet goes to both events: first the pointer form with
                                // the unmanaged buffer, then the byte form with a managed copy.
                                // The byte form is skipped if cancellation arrived in between.
                                var sendPacketPtr = this.SendPacketPtr;
                                if (sendPacketPtr != null)
                                {
                                    try
                                    {
                                        sendPacketPtr(iptr, packetSize, isRtcp);
                                        // Reset is called after each successful delivery and
                                        // HandleException after each failure. Both calls are
                                        // skipped if the handler was never created.
                                        this.sendPacketsFromQueueExceptionHandler?.Reset();
                                    }
                                    catch (ThreadAbortException)
                                    {
                                        break;
                                    }
                                    catch (Exception) when (this.IsStopped)
                                    {
                                    }
                                    catch (Exception ex)
                                    {
                                        this.sendPacketsFromQueueExceptionHandler?.HandleException(ex);
                                    }
                                }

                                var sendPacketHandler = this.SendPacketByte;
                                if (sendPacketHandler != null && !this.disposeCancelToken.IsCancellationRequested)
                                {
                                    try
                                    {
                                        Marshal.Copy(iptr, packet, 0, packetSize);
                                        sendPacketHandler(packet, 0, packetSize, isRtcp);
                                        this.sendPacketsFromQueueExceptionHandler?.Reset();
                                    }
                                    catch (ThreadAbortException)
                                    {
                                        break;
                                    }
                                    catch (Exception) when (this.IsStopped)
                                    {
                                    }
                                    catch (Exception ex)
                                    {
                                        this.sendPacketsFromQueueExceptionHandler?.HandleException(ex);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception) when (this.IsStopped)
                {
                }
                catch (Exception ex)
                {
                    // An AccessViolationException is converted to FFmpegInternalException before
                    // being published with the client endpoint, and the loop then ends.
                    Exception exception = ex is AccessViolationException
                        ? new FFmpegInternalException("AccessViolationException", ex.Message)
                        : ex;
                	ExceptionManager.Publish(new RtpPacketizerSendPacketException(this.clientIP, this.clientPort, exception));
                }
                finally
                {
                    if (iptr != IntPtr.Zero)
                    {
                        try
                        {
                            Marshal.FreeHGlobal(iptr);
                        }
                        catch
                        {
                        }
                    }

                    // After the event is disposed the field is null, so the event can't be waited
                    // on or set again after this method exits.
                    if (this.rtpPacketEnqueued != null)
                    {
                        try
                        {
                            this.rtpPacketEnqueued.Dispose();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            this.rtpPacketEnqueued = null;
                        }
                    }
                }
            }
        }

#endregion


#region private methods

        private void CreateSendPacketsFromQueueExceptionHandler()
        {
            // The unlocked test skips the lock once the handler exists. The test inside the lock
            // keeps two callers from creating two handlers, and nothing is created after disposal.
            if (!this.IsDisposed && this.sendPacketsFromQueueExceptionHandler == null)
            {
                lock (this.InternalDisposeLockObject)
                {
                    if (this.sendPacketsFromQueueExceptionHandler == null)
                    {
                        // Subscriber exceptions are wrapped in
                        // PreparedRtpPacketSubscriberProcessException, with an
                        // AccessViolationException turned into FFmpegInternalException first. The
                        // log text is built from the exception message and a count of same-type
                        // exceptions.
                        this.sendPacketsFromQueueExceptionHandler =
                            new SameTypeExceptionHandler(
                                fixExceptionFn: (e, args) => new PreparedRtpPacketSubscriberProcessException((e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e)),
                                logSpecificExceptionFn: (exceptionMessage, sameTypeExceptionTotal) => string.Format(Messages.Log_ErrorsSequenceFixed, exceptionMessage, sameTypeExceptionTotal));
                    }
                }
            }
        }
#endregion
    }
}
