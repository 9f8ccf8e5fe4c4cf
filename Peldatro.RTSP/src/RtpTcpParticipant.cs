/*
 * Receives RTP and RTCP that arrive interleaved on an RTSP TCP connection, and sends RTCP back
 * over the same socket. StartReceive starts a background worker that appends socket data to a
 * growing buffer. The worker cuts out text messages starting with "RTSP" and raises
 * RtspMessageReceive for them. It splits '$'-framed chunks by their channel byte, passing channels
 * 0 and 2 to the RTP callback and 1 and 3 to the RTCP callback. The SSRC returned by the RTP
 * callback is stored with its channel so that SendRtcpPacket can frame RTCP on the next channel
 * up. The worker and SendRtcpPacket take turns on the socket through rtcpChannelBusy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Reflection;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.ApplicationEnviroment;

using VideoSource;

namespace Peldatro.RTSP
{
    public class RtpTcpParticipant : RtpParticipant
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Events

        #region RTSP сообщение TCP

        public delegate void RtspMessageReceiveDelegate(object sender, RtspMessageReceiveEventArgs args);

        /// <summary>
        /// Carries one RTSP message, from the "RTSP" marker through the first blank line, as cut
        /// from the TCP stream.
        /// </summary>
        public class RtspMessageReceiveEventArgs : EventArgs
        {
            public string MessageText { get; private set; }

            public RtspMessageReceiveEventArgs(string messageText)
            {
                MessageText = messageText;
            }
        }

        /// <summary>
        /// Raised on the worker thread; handler exceptions are published and do not stop the
        /// worker.
        /// </summary>
        public event RtspMessageReceiveDelegate RtspMessageReceive;

        #endregion Событие - RTSP сообщение TCP

        #endregion Events

        protected Socket rtspSocket;

        /// <summary>
        /// Maps each SSRC returned by the RTP callback to the channel its chunk came on (0 or 2).
        /// SendRtcpPacket sends only for SSRCs found here.
        /// </summary>
        protected SortedDictionary<uint, int> channelSsrcMap = new SortedDictionary<uint,int>();

        protected Thread thread;
        protected ManualResetEvent stopEvent;

        /// <summary>
        /// Interleaved chunks begin with '$', then a channel byte and a 16-bit big-endian length;
        /// RTSP text begins with "RTSP" and its headers end at CRLF CRLF.
        /// </summary>
        protected byte[] rtpDelimiter = { (byte)'$' };
        protected byte[] rtspMarker = { (byte)'R', (byte)'T', (byte)'S', (byte)'P' };
        protected byte[] rtspEndMarker = { (byte)'\r', (byte)'\n', (byte)'\r', (byte)'\n' };

        #region Constructor

        /// <summary>
        /// Both base endpoints are the socket's remote end, as RTP and RTCP share the one
        /// connection.
        /// </summary>
        public RtpTcpParticipant(Socket rtspSocket, int rtcpSendInterval)
            : base((IPEndPoint)rtspSocket.RemoteEndPoint, (IPEndPoint)rtspSocket.RemoteEndPoint, rtcpSendInterval)
        {
            this.rtspSocket = rtspSocket;
            // The receive buffer is raised to at least 16384 bytes but never lowered.
            this.rtspSocket.ReceiveBufferSize = Math.Max(rtspSocket.ReceiveBufferSize, 16384);
        }

        #endregion Constructor

        #region Работа с потоком получения RTP-пакетов

        #region Старт приема входящих пакетов

        /// <summary>
        /// Does nothing if receiving is already enabled or there is no socket. isClient is ignored
        /// and true is passed to the base. Failures are wrapped with the remote address and thrown
        /// after the try block.
        /// </summary>
        public override void StartReceive(RawDataReceiveDelegate extRTPReceiveCallback, RawDataReceiveDelegate extRTCPReceiveCallback, bool isClient = true)
        {
            if (!receiveEnabled && rtspSocket != null)
            {
                Exception err = null;

                try
                {
                    base.StartReceive(extRTPReceiveCallback, extRTCPReceiveCallback, true);

                    // A new worker is created when none exists or the previous one has ended
                    // after a stop.
                    if (thread == null || !thread.IsAlive)
                    {
                        // A fresh unsignalled stopEvent comes with each new worker, so a Set from
                        // an earlier StopReceive does not end it at once.
                        stopEvent = new ManualResetEvent(false);
                        thread = new Thread(WorkerThread);

                        thread.Name = "получения RTP-пакетов через TCP от " + (rtspSocket != null ? rtspSocket.RemoteEndPoint.ToString() : " --- ");

                        thread.CurrentCulture =
                        thread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

                        // A background thread does not keep the process alive.
                        thread.IsBackground = true;
                        thread.Start();
                    }
                }
                catch (Exception exc)
                {
                    err = new BeginReceiveRTPPacketException(((IPEndPoint)rtspSocket.RemoteEndPoint).Address, exc);
                }

                if (err != null)
                {
                    throw err;
                }
            }
        }

        #endregion Старт приема входящих пакетов

        #region Остановка приема

        /// <summary>
        /// Signals stopEvent, waits up to 2 seconds for the worker, then aborts it. The worker
        /// notices the signal only between receives. The ThreadState test skips Join on a thread
        /// that was never started, which would throw.
        /// </summary>
        public override void StopReceive()
        {
            base.StopReceive();

            if (stopEvent != null)
            {
                stopEvent.Set();
            }

            if ((thread != null) && (thread.ThreadState != ThreadState.Unstarted))
            {
                if (!thread.Join(2000))
                {
                    thread.Abort();
                }
            }
        }

        #endregion Остановка приема

        #endregion Работа с потоком получения RTP-пакетов

        #region Рабочий поток

        private void WorkerThread()
        {
            int maxReceiveBufferSize = 0x8000;

            byte[] receiveBuffer = new byte[maxReceiveBufferSize];

            // Each Receive asks for at most 4368 bytes, appended after the bytes left from the
            // previous pass.
            int requestBufferSize = 4368;

            // receivedBufferLength counts valid bytes from index 0. processedStartIndex marks
            // where unconsumed data begins after this pass. startIndex is the current '$'
            // position.
            int receivedBufferLength = 0,
                startIndex = 0,
                processedStartIndex = 0;

            int itemDataStart = 0;

            int receivedBytes = 0;

            int chunkId, chunkLen;

            // Set when a bad header is published and cleared at the next good one, so a broken run
            // gives one published error rather than one per '$'.
            bool doRTPstreamBroken = false;

            try
            {
                while (!IsDisposed && !stopEvent.WaitOne(0, true))
                {
                    receivedBytes = 0;

                    // The 100 ms wait lets the loop recheck the stop and dispose conditions while
                    // SendRtcpPacket holds the gate.
                    if (rtspSocket != null && rtcpChannelBusy.WaitOne(100, false))
                    {
                        try
                        {
                            if (IsDisposed) /* Эта проверка повторяется для того, чтобы не выполнять приведенный далее обработчик и быстрее завешершироваться */
                            {
                                break;
                            }

                            // When the next read might not fit, the buffer grows by 0x19000
                            // (102400) bytes. From 32768 this happens once more than 28399 bytes
                            // are held. Growth stops after the step to 1056768; past that,
                            // buffered data is dropped and an error is published.
                            if (receivedBufferLength + requestBufferSize > receiveBuffer.Length - 1)
                            {
                                if (receiveBuffer.Length < 0x100000) // 1 MB 
                                {
                                    Array.Resize(ref receiveBuffer, receiveBuffer.Length + 0x19000); // + 100 KB
                                }
                                else
                                {
                                    ExceptionManager.Publish(new ReceiveBufferSizeException(rtpServer.Address));
                                    receivedBufferLength = 0;
                                }
                            }

                            try
                            {
                                receivedBytes = rtspSocket.Receive(receiveBuffer, receivedBufferLength, requestBufferSize, SocketFlags.None);
                            }
                            catch (SocketException se)
                            {
                                // A receive timeout gives -1 and the loop goes on; any other socket
                                // error ends the worker.
                                if (se.SocketErrorCode != SocketError.TimedOut)
                                {
                                    throw;
                                }
                                receivedBytes = -1;
                            }
                        }
                        finally
                        {
                            // Set in finally so the gate is released even when Receive throws.
                            rtcpChannelBusy.Set();
                        }

                        // Zero bytes means the peer closed the connection, which ends the worker;
                        // after a timeout a short sleep keeps the loop from spinning.
                        if (receivedBytes <= 0)
                        {
                            if (receivedBytes == 0 || IsDisposed || stopEvent.WaitOne(0, false))
                            {
                                break;
                            }
                            Thread.Sleep(5);
                            continue;
                        }

                        // Searches cover the buffer from index 0, since any leftover from the
                        // previous pass was moved there; a result of -1 means not found.
                        receivedBufferLength += receivedBytes;
                        processedStartIndex = itemDataStart = 0;

                        startIndex = CollectionExtensions.Find(receiveBuffer, rtpDelimiter, 0, receivedBufferLength);

                        int rtspMarkerIndex = CollectionExtensions.Find(receiveBuffer, rtspMarker, 0, receivedBufferLength);

                        // An RTSP message is handled only when it comes before the first '$'. If
                        // its blank line has not arrived yet, continue keeps the bytes buffered
                        // until more data comes.
                        if ((rtspMarkerIndex > -1) && ((startIndex == -1) || (rtspMarkerIndex < startIndex)))
                        {
                            int rtspEndMarkerIndex = CollectionExtensions.Find(receiveBuffer, rtspEndMarker, rtspMarkerIndex + rtspMarker.Length, receivedBufferLength - rtspMarkerIndex - rtspMarker.Length);

                            if (rtspEndMarkerIndex < rtspMarkerIndex) continue;

                            // The text passed on ends at CRLF CRLF, so nothing after the headers
                            // is included.
                            processedStartIndex = rtspEndMarkerIndex + rtspEndMarker.Length;

                            string rtspMessageText = Encoding.ASCII.GetString(receiveBuffer, rtspMarkerIndex, processedStartIndex - rtspMarkerIndex);

                            OnRtspMessageReceive(rtspMessageText);
                        }

                        // Only '$' chunks before the RTSP marker are taken. After an RTSP message
                        // is handled, startIndex lies past the marker, so chunks behind it wait
                        // for the next pass.
                        while (!IsDisposed && (startIndex >= 0) && ((rtspMarkerIndex == -1) || (startIndex < rtspMarkerIndex)))
                        {
                            // Needs the 4 header bytes plus at least one more; with startIndex 0,
                            // a 4-byte buffer waits and a 5-byte buffer proceeds.
                            if (startIndex + rtpDelimiter.Length + 3 < receivedBufferLength)
                            {
                                itemDataStart = startIndex + rtpDelimiter.Length;
                                chunkId = receiveBuffer[itemDataStart++];
                                // Bytes 0x05 0xDC give 1500; the ushort cast keeps lengths above
                                // 32767 positive.
                                chunkLen = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(receiveBuffer, itemDataStart));
                                itemDataStart += 2;

                                // On a bad header, the 4 header bytes are consumed and the search
                                // resumes at the next '$'.
                                if ((chunkId < 0) || (chunkId > 3) || (chunkLen < 1))
                                {
                                    if (!doRTPstreamBroken)
                                    {
                                        doRTPstreamBroken = true;
                                        ExceptionManager.Publish(new TcpRtpPacketHeaderException(rtpServer, chunkId, chunkLen));
                                    }
                                    processedStartIndex = itemDataStart;
                                    startIndex = CollectionExtensions.Find(receiveBuffer, rtpDelimiter, itemDataStart, receivedBufferLength - itemDataStart);
                                }
                                else
                                {
                                    doRTPstreamBroken = false;
                                    // Dispatches only when all chunkLen bytes are buffered.
                                    // Otherwise the partial chunk, from processedStartIndex on, is
                                    // kept for the next pass.
                                    if (itemDataStart + chunkLen <= receivedBufferLength)
                                    {
                                        if ((chunkId == 0) || (chunkId == 2))   //  RTP
                                        {
                                            if (rawDataRTPReceiveCallback != null)
                                            {
                                                try
                                                {
                                                    // The callback reads straight from receiveBuffer at
                                                    // the given offset; that region is reused once this
                                                    // pass compacts and receives again.
                                                    uint ssrc = rawDataRTPReceiveCallback(receiveBuffer, itemDataStart, chunkLen);

                                                    // A zero SSRC is not recorded, and the latest
                                                    // channel seen for an SSRC replaces any earlier one.
                                                    if (ssrc > 0)
                                                    {
                                                        channelSsrcMap[ssrc] = chunkId;
                                                    }
                                                }
                                                catch (ThreadAbortException)
                                                {
                                                    break;
                                                }
                                                catch (Exception exc)
                                                {
                                                    ExceptionManager.Publish(new NewRTPPacketProcessException(rtpServer, exc));
                                                }
                                            }
                                        }

                                        if ((chunkId == 1) || (chunkId == 3))   //  RTCP
                                        {
                                            if (rawDataRTCPReceiveCallback != null)
                                            {
                                                try
                                                {
                                                    rawDataRTCPReceiveCallback(receiveBuffer, itemDataStart, chunkLen);
                                                }
                                                catch (ThreadAbortException)
                                                {
                                                    break;
                                                }
                                                catch (Exception exc)
                                                {
                                                    ExceptionManager.Publish(new NewRTPPacketProcessException(rtcpServer, exc));
                                                }
                                            }
                                        }

                                        // The next '$' is searched only after the payload, so a
                                        // '$' byte inside a payload is not taken for a chunk
                                        // start.
                                        itemDataStart += chunkLen;
                                        processedStartIndex = itemDataStart;
                                        startIndex = CollectionExtensions.Find(receiveBuffer, rtpDelimiter, itemDataStart, receivedBufferLength - itemDataStart);
                                    }
                                    else
                                    {
                                        startIndex = -1;    /* Так как длина пакета больше того, что осталось в принятом массиве данных, */
                                                            /* ничего не делаем. Помещаем пакет в начало массива, где уже сохранилось */
                                    }
                                }
                            }
                            else
                            {
                                startIndex = -1;    /* Так как праметры пакета, например длина, не считаны, ничего не делаем. */
                                                    /* Помещаем пакет в начало массива, где уже сохранилось*/
                            }
                        }

                        // Unconsumed bytes move to index 0. Example: 1000 bytes held and 960
                        // consumed move 40 bytes and leave receivedBufferLength 40. When
                        // everything was consumed, nothing is copied and the length becomes 0.
                        if (processedStartIndex > 0)
                        {
                            if (processedStartIndex < receivedBufferLength)
                            {
                                try
                                {
                                    Buffer.BlockCopy(receiveBuffer, processedStartIndex, receiveBuffer, 0, receivedBufferLength - processedStartIndex);
                                }
                                catch (ThreadAbortException)
                                {
                                    break;
                                }
                                catch (Exception exc)
                                {
                                    ExceptionManager.Publish(new ReceivingBufferCopyException(rtpServer, itemDataStart, 0, receivedBufferLength - processedStartIndex, receivedBufferLength, exc));
                                }
                            }

                            receivedBufferLength -= processedStartIndex;
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception exc)
            {
                // A socket error other than a timeout, or any other failure outside the inner
                // handlers, ends the worker and is published. ObjectDisposedException ends it
                // silently.
                ExceptionManager.Publish(new BeginReceiveRTPPacketException(rtpServer.Address, exc));
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat(LogMessages.Log_RtpTcpReceiveCompleted, rtpServer.Address);
            }

        }

        #endregion Рабочий поток

        #region RTCP-пакет на отправку

        /// <summary>
        /// Frames the buffer as '$', channel, big-endian length and payload, using the SSRC's RTP
        /// channel plus one: 0 gives 1 and 2 gives 3. A 52-byte buffer gets length bytes 0x00 0x34.
        /// An SSRC not yet seen on an RTP chunk sends nothing.
        /// </summary>
        protected override void SendRtcpPacket(byte[] buffer, uint senderSSRC)
        {
            if (rtspSocket != null && channelSsrcMap.ContainsKey(senderSSRC))
            {
                byte[] data = new byte[rtpDelimiter.Length + 3 + buffer.Length];
                int i = 0;

                for (; i < rtpDelimiter.Length; i++) data[i] = rtpDelimiter[i];

                data[i++] = (byte)(channelSsrcMap[senderSSRC] + 1);
                short length = (short)buffer.Length;
                data[i++] = (byte)(length >> 8);
                data[i++] = (byte)(length & 0xff);

                Buffer.BlockCopy(buffer, 0, data, i, buffer.Length);

                // Sent only while receiving is enabled and the gate is taken within 1 second;
                // otherwise the packet is dropped without error.
                if (receiveEnabled)
                {
                    if (rtcpChannelBusy.WaitOne(1000, false))
                    {
                        try
                        {
                            if (rtspSocket != null)
                            {
                                rtspSocket.Send(data);
                            }
                        }
                        finally
                        {
                            rtcpChannelBusy.Set();
                        }
                    }
                }

                // The 200 ms pause follows every call for a known SSRC while a socket exists,
                // whether or not the packet was sent.
                if (rtspSocket != null) Thread.Sleep(200);
            }
        }

        #endregion RTCP-пакет на отправку

        #region События

        #region Событие - RTSP сообщение

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot lead to a null call. Handler exceptions are published with the message text.
        /// </summary>
        private void OnRtspMessageReceive(string messageText)
        {
            RtspMessageReceiveDelegate handler = RtspMessageReceive;

            if (handler != null)
            {
                try
                {
                    handler(this, new RtspMessageReceiveEventArgs(messageText));
                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new OnRtspMessageReceiveException(rtpServer.Address, messageText, exc));
                }
            }
        }

        #endregion Событие - RTSP сообщение

        #endregion События

        /// <summary>
        /// Does not wait for the worker; the worker leaves its loop when it next finds IsDisposed
        /// true.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            thread = null;
        }
    }
}
