/*
 * Receives interleaved RTP and RTCP frames and RTSP text messages from one RTSP TCP socket on a
 * background thread. StartReceive starts the worker, which appends socket reads to a growing
 * buffer. The worker finds RTSP messages (raised through RtspMessageReceive) and interleaved
 * frames, sends channels 0 and 2 to the RTP callback and 1 and 3 to the RTCP callback, and then
 * moves the unconsumed tail to the front of the buffer. SSRCs returned by the RTP callback fill
 * channelSsrcMap, which the SSRC-based RTCP send uses to pick the reply channel. Socket reads and
 * RTCP sends both wait on rtcpChannelBusy and set it afterward, and StopReceive signals stopEvent
 * to end the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Peldatro.ApplicationEnviroment;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Extensions.Logging;
using System.Security.Authentication;

namespace Peldatro.RTP
{
    /// <summary>
    /// RTP-участник, для которого передача пакетов осуществляется через TCP
    /// </summary>
    public class RtpTcpParticipant:RtpParticipant
    {
        #region Конструктор

        /// <summary>
        /// The receive buffer is raised to at least 16384 bytes and is never lowered.
        /// </summary>
        public RtpTcpParticipant(Socket rtspSocket, 
                                 int rtcpSendInterval = 0,
                                 ILogger logger = null)
            : base((IPEndPoint) rtspSocket.RemoteEndPoint, (IPEndPoint) rtspSocket.RemoteEndPoint, rtcpSendInterval, logger)
        {
            this.rtspSocket = rtspSocket;
            this.rtspSocket.ReceiveBufferSize = Math.Max(rtspSocket.ReceiveBufferSize,16384);
        }

        #endregion

        #region Управление

        /// <summary>
        /// Does nothing while reception is already enabled or without a socket. A thread is created
        /// only if none is alive, each time with a fresh unsignalled stopEvent. Any failure is
        /// rethrown as BeginReceiveRTPPacketException carrying the remote address.
        /// </summary>
        public override void StartReceive(RawDataReceiveDelegate extRTPReceiveCallback,
                                 RawDataReceiveDelegate extRTCPReceiveCallback,
                                 bool isClient = true)
        {
            if (!receiveEnabled && rtspSocket != null)
            {
                try
                {
                    base.StartReceive(extRTPReceiveCallback, extRTCPReceiveCallback);
                    if (thread == null || !thread.IsAlive)
                    {
                        stopEvent = new ManualResetEvent(false);
                        thread = new Thread(WorkerThread)
                        {
                            Name = "получения RTP-пакетов через TCP от " + (rtspSocket?.RemoteEndPoint?.ToString() ?? " --- ")
                        };
                        thread.CurrentCulture = thread.CurrentUICulture =
                            ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                        thread.IsBackground = true;
                        thread.Start();
                    }
                }
                catch (Exception e)
                {
                    throw new BeginReceiveRTPPacketException(((IPEndPoint)rtspSocket.RemoteEndPoint).Address, e);
                }
            }
        }

        /// <summary>
        /// Порожайщий сокет для приёма и передачи RTSP-структур
        /// </summary>
        protected Socket rtspSocket;

        /// <summary>
        /// Signals the worker, waits up to 2 seconds for it to finish, and only then aborts it.
        /// Unstarted threads are skipped because Join on them throws.
        /// </summary>
        public override void StopReceive()
        {
            base.StopReceive();

            stopEvent?.Set();
            if (thread!=null && thread.ThreadState != ThreadState.Unstarted && !thread.Join(2000))
            {
                thread.Abort();
            }
        }
        #endregion


        #region Отправка RTCP-пакетов

        /// <summary>
        /// Maps an SSRC to the RTP channel (0 or 2) it arrived on; it is written by the worker
        /// thread.
        /// </summary>
        protected SortedDictionary<uint, int> channelSsrcMap = new SortedDictionary<uint, int>();

        /// <summary>
        /// Only SSRCs already seen on an RTP channel get an RTCP reply, sent on the next channel up
        /// (0 to 1, 2 to 3); after each send the call blocks for 200 ms.
        /// </summary>
        protected override void SendRtcpPacket(byte[] buffer, uint senderSSRC)
        {
            if (rtspSocket != null && channelSsrcMap.ContainsKey(senderSSRC))
            {
                SendRtcpPacket(buffer, 0, buffer.Length, channelSsrcMap[senderSSRC] + 1);

                if (rtspSocket != null)
                    Thread.Sleep(200);
            }
        }

        /// <summary>
        /// The frame is the delimiter, one channel byte, a two-byte big-endian length, then the
        /// payload; for example, a 52-byte payload gives length bytes 0x00 0x34 and a 56-byte
        /// frame.
        /// </summary>
        public void SendRtcpPacket(byte[] buffer, int offset, int length,  int interleavedIndex)
        {
            if (rtspSocket != null)
            {
                var sendData = new byte[rtpDelimiter.Length + 3 + length];
                int i = 0;
                for (; i < rtpDelimiter.Length; i++)
                {
                    sendData[i] = rtpDelimiter[i];
                }
                sendData[i++] = (byte) interleavedIndex;

                var u = (short)length;
                sendData[i++] = (byte) (u >> 8);
                sendData[i++] = (byte) (u & 0xFF);
                Buffer.BlockCopy(buffer, offset, sendData, i, length);
                // The frame is sent only while reception is enabled and the gate is obtained
                // within 1 second; otherwise it is silently dropped.
                if (receiveEnabled)
                    if (rtcpChannelBusy.WaitOne(1000, false))
                    {
                        try
                        {
                            rtspSocket?.Send(sendData);
                        }
                        finally
                        {
                            rtcpChannelBusy.Set();
                        }
                    }
            }
        }


        #endregion

        #region Прием RTP-пакетов

        protected Thread thread;

        protected ManualResetEvent stopEvent;
        /// <summary>
        /// rtpDelimiter opens each interleaved frame, while rtspMarker and rtspEndMarker bound a
        /// text RTSP message carried in the same byte stream.
        /// </summary>
        protected byte[] rtpDelimiter = new byte[] { 0x24 };
        protected byte[] rtspMarker = new byte[] { 0x52, 0x54, 0x53, 0x50 };
        protected byte[] rtspEndMarker = new byte[] { 0x0D, 0x0A, 0x0D, 0x0A };

        private void WorkerThread()
        {
            // Each Receive asks for 4368 bytes, appended at readOffset after any leftover bytes
            // from the previous pass.
            byte[] readBuffer = new byte[32768];
            int byteRecCnt = 0;
            int packLength = 4368;
            int readOffset = 0;
            try
            {
                bool receiveDataLossReported = false;
                while (!this.IsDisposed && !stopEvent.WaitOne(0, true))
                {
                    byteRecCnt = 0;
                    if (rtspSocket != null)
                    {
                        // The gate is held only around the buffer check and Receive, and released
                        // in finally; parsing runs without it so senders can use the socket.
                        if (rtcpChannelBusy.WaitOne(100, false))
                        {
                            try
                            {
                                if (IsDisposed)
                                    break;
                                // The buffer grows by 102400 bytes when the next read might not
                                // fit. For example, a 32768-byte buffer with 28400 bytes held
                                // grows to 135168. Once the length reaches 1048576 (at most
                                // 1056768), the failure is published and all buffered bytes are
                                // discarded by resetting readOffset.
                                if (readOffset + packLength > readBuffer.Length - 1)
                                {
                                    if (readBuffer.Length < 1048576)
                                    {
                                        Array.Resize(ref readBuffer, readBuffer.Length + 102400);
                                    }
                                    else
                                    {
                                        ExceptionManager.Publish(
                                            new ReceiveBufferSizeException(RemoteRtpEndPoint.Address));
                                        readOffset = 0;
                                    }
                                }

                                try
                                {
                                    byteRecCnt = rtspSocket.Receive(readBuffer, readOffset, packLength, SocketFlags.None);
                                }
                                catch (SocketException soe)
                                {
                                    // Timeouts, and errors after disposal, become -1 so the loop
                                    // sleeps 5 ms and retries; other socket errors go to the outer
                                    // catch.
                                    if (!(soe.SocketErrorCode == SocketError.TimedOut || this.IsDisposed))
                                        throw;
                                    byteRecCnt = -1;
                                }
                            }
                            finally
                            {
                                rtcpChannelBusy.Set();
                            }


                            if (byteRecCnt <= 0)
                            {
                                // A zero-byte read means the peer closed the connection, which
                                // ends the worker like disposal or a stop signal does.
                                if (byteRecCnt == 0 || IsDisposed || stopEvent.WaitOne(0, false))
                                    break;
                                Thread.Sleep(5);
                                continue;
                            }

                            readOffset += byteRecCnt;

                            int new_offset = 0;
                            int offset = 0;
                            // Both searches run from the start of the buffered bytes, and
                            // whichever structure comes first is consumed first.
                            int offsetRTPStart = readBuffer.Find(rtpDelimiter, 0, readOffset);
                            int offsetRTSPStart = readBuffer.Find(rtspMarker, 0, readOffset);
                            if (offsetRTSPStart > -1 && (offsetRTPStart == -1 || offsetRTSPStart < offsetRTPStart))
                            {
                                int offsetRTSPEnd = readBuffer.Find(rtspEndMarker, offsetRTSPStart + rtspMarker.Length,
                                    readOffset - offsetRTSPStart - rtspMarker.Length);
                                // If the end marker is not buffered yet, the bytes are kept and
                                // the loop reads more before trying again.
                                if (offsetRTSPEnd < offsetRTSPStart)
                                    continue;

                                new_offset = offsetRTSPEnd + rtspEndMarker.Length;
                                string messageText = Encoding.ASCII.GetString(readBuffer, offsetRTSPStart,
                                    new_offset - offsetRTSPStart);
                                OnRtspMessageReceive(messageText);
                            }

                            // When an RTSP message came first, offsetRTSPStart still lies before
                            // any frame, so this pass consumes only the message and the frames are
                            // handled on a later pass. A frame is parsed only if its four header
                            // bytes are fully buffered.
                            while (offsetRTPStart >= 0 && (offsetRTSPStart == -1 || offsetRTPStart < offsetRTSPStart) &&
                                   offsetRTPStart + rtpDelimiter.Length + 3 < readOffset &&
                                   !IsDisposed)
                            {
                                offset = offsetRTPStart + rtpDelimiter.Length;
                                int interleaved = readBuffer[offset++];
                                // The length is big-endian; for example, bytes 0x05 0xDC give
                                // 1500.
                                int packLen = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(readBuffer, offset));
                                offset += 2;
                                // A channel above 3 or a zero length is treated as noise. It is
                                // reported once until a valid header resets the flag, the header
                                // bytes are dropped, and the search resumes at the next delimiter.
                                if (interleaved < 0 || interleaved > 3 || packLen < 1)
                                {
                                    if (!receiveDataLossReported)
                                    {
                                        receiveDataLossReported = true;
                                        ExceptionManager.Publish(
                                            new TcpRtpPacketHeaderException(RemoteRtpEndPoint, interleaved, packLen));
                                    }

                                    new_offset = offset;
                                    offsetRTPStart = readBuffer.Find(rtpDelimiter, offset, readOffset - offset);
                                    continue;
                                }

                                receiveDataLossReported = false;
                                // The payload is not fully buffered: parsing stops and the frame's
                                // bytes stay from new_offset for the next read. For example, a
                                // 1200-byte frame with only 800 bytes held waits.
                                if (offset + packLen > readOffset)
                                {
                                    offsetRTPStart = -1;
                                    continue;
                                }

                                if (interleaved == 0 || interleaved == 2)
                                {
                                    if (rawDataRTPReceiveCallback != null)
                                    {
                                        try
                                        {
                                            var ssrc = rawDataRTPReceiveCallback(readBuffer, offset, packLen);
                                            // A zero SSRC (parse failure) does not change the map;
                                            // a later packet from the same SSRC on another channel
                                            // overwrites its entry.
                                            if (ssrc>0)
                                            {
                                                channelSsrcMap[ssrc] = interleaved;
                                            }
                                        }
                                        catch (ThreadAbortException)
                                        {
                                            break;
                                        }
                                        catch (Exception e)
                                        {
                                            ExceptionManager.Publish(
                                                new NewRTPPacketProcessException(RemoteRtpEndPoint, e));
                                        }
                                    }
                                }

                                if (interleaved == 1 || interleaved == 3)
                                {
                                    if (rawDataRTCPReceiveCallback != null)
                                        try
                                        {
                                            rawDataRTCPReceiveCallback(readBuffer, offset, packLen);
                                        }
                                        catch (ThreadAbortException)
                                        {
                                            break;
                                        }
                                        catch (Exception e)
                                        {
                                            ExceptionManager.Publish(
                                                new NewRTPPacketProcessException(RemoteRtcpEndPoint, e));
                                        }
                                }

                                offset += packLen;
                                new_offset = offset;
                                offsetRTPStart = readBuffer.Find(rtpDelimiter, offset, readOffset - offset);
                            }

                            // The unconsumed tail moves to the start of the buffer. For example,
                            // readOffset 5000 and new_offset 4200 leave 800 bytes and readOffset
                            // 800; when everything was consumed, nothing is copied and readOffset
                            // becomes 0.
                            if (new_offset > 0 && new_offset < readOffset)
                            {
                                try
                                {
                                    Buffer.BlockCopy(readBuffer, new_offset, readBuffer, 0, readOffset - new_offset);
                                }
                                catch (ThreadAbortException)
                                {
                                    break;
                                }
                                catch (Exception e)
                                {
                                    ExceptionManager.Publish(
                                        new ReceivingBufferCopyException(RemoteRtpEndPoint, offset, 0,
                                            readOffset - new_offset, readOffset, e));
                                }
                            }

                            if (new_offset > 0)
                            {
                                readOffset -= new_offset;
                            }
                        }
                    }
                }


                return;
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(
                    new BeginReceiveRTPPacketException(RemoteRtpEndPoint.Address, e));
                return;
            }
            finally
            {
                // Logs completion at debug level on every exit path; a logging failure is ignored.
                if (logger.IsEnabled(LogLevel.Debug))
                    try
                    {
                        logger.LogDebug(LogMessages.Log_RtpTcpReceiveCompleted,
                            RemoteRtpEndPoint.Address);
                    }
                    catch
                    {
                    }
            }
        }

        public class RtspMessageReceiveEventArgs:EventArgs
        {
            public string MessageText { get; private set; }

            public RtspMessageReceiveEventArgs(string messageText)
            {
                MessageText = messageText;
            }
        }
        public delegate void RtspMessageReceiveDelegate(object sender, RtspMessageReceiveEventArgs args);
        public event RtspMessageReceiveDelegate RtspMessageReceive;

        /// <summary>
        /// Handler exceptions are published with the remote address and the message text, so a
        /// faulty subscriber cannot stop the worker.
        /// </summary>
        private void OnRtspMessageReceive(string messageText)
        {
            var handler = RtspMessageReceive;
            if (handler != null)
            {
                try
                {
                    var args = new RtspMessageReceiveEventArgs(messageText);
                    handler(this,args);
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new OnRtspMessageReceiveException(RemoteRtpEndPoint.Address, messageText, e));
                }
            }
        }
        #endregion

        /// <summary>
        /// Only the reference is dropped; the worker sees IsDisposed on its next pass and exits on
        /// its own.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            thread = null;
        }
    }
}
