/*
 * Streams talk-back audio to a device over one raw TCP socket that carries a single long HTTP
 * POST. OpenDeviceConnection connects, sends the request headers and reads the device's first
 * reply, which is checked for an unauthorized status or a failure line. SendSoundToDevice then
 * writes each audio chunk followed by a boundary marker, and CloseDeviceConnection tears the
 * socket down. All socket use is serialized by socketLocker. Two counters, of consecutive failures
 * and of total successes, decide when send errors are reported and whether they are classed as
 * init failures.
 */
using System;
using System.Text;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using VideoSource;
using System.Net;
using System.Net.Sockets;
using Peldatro.BSeries.API;

namespace Peldatro.BSeries
{
    public class TalkHandlerCGIv1 : BaseTalkHandler
    {
        /// <summary>
        /// Sent as the Content-Length header, so the device treats the whole talk session as one
        /// request body of this size.
        /// </summary>
        const long contentLength = 28800000; // Максимальная длина контента согласно SDK КТК
        /// <summary>
        /// Send errors are reported only once more than this many consecutive sends have failed.
        /// </summary>
        const int maxSendSoundErrorCount = 5;
        /// <summary>
        /// If fewer sends than this have ever succeeded, a failure is reported as an init error.
        /// The same threshold decides whether a read timeout in OpenDeviceConnection is tolerated.
        /// </summary>
        const int minSuccessfullSendSoundCount = 5;
        protected object socketLocker = new object();
        protected INetworkTimeoutAggregator networkTimeouts;
        protected Socket socket;

        /// <summary>
        /// The ASCII bytes of "--audio", written after every chunk by this class. They are set when
        /// the socket is first created.
        /// </summary>
        byte[] boundaryBytes;
        /// <summary>
        /// Counts consecutive failures and is reset to zero by each successful send.
        /// </summary>
        int sendSoundErrorCount;
        /// <summary>
        /// Counts total successful sends over the handler's life; this class never resets it.
        /// </summary>
        int successfullSendSoundCount;

        public TalkHandlerCGIv1(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, 640, 25)
        {
            this.networkTimeouts = networkTimeouts;
        }

        protected override int GetProcessingFrameLength()
        {
            switch (outputParameters.audioFormat)
            {
                case StreamFormat.PCMA:
                case StreamFormat.PCMU:
                    return deviceFrameLength * 2;
                case StreamFormat.G726:
                    // For G.726 the frame scales with the sample rate: 8000 Hz gives 640 and 16000
                    // Hz gives 1280. Because of integer division, rates below 8000 give 0.
                    return 640 * (outputParameters.audioSamplesPerSec / 8000);
                default:
                    return base.GetProcessingFrameLength();
            }
        }

        /// <summary>
        /// Errors never leave this method. The inner catch counts each failure and calls
        /// OnAsyncError only from the sixth consecutive one onwards: failures 1 to 5 are silent,
        /// then every further failure in the streak is reported.
        /// </summary>
        protected override void SendSoundToDevice(byte[] content, int length, int offset = 0)
        {
            try
            {
                try
                {
                    var sent = SendSoundOverSocket(content, length, offset);

                    // A short write counts as a failure, so partial sends take the same counting
                    // path as exceptions.
                    if (length != sent)
                    {
                        throw new TalkHandlerSendException(length, sent);
                    }

                    ++successfullSendSoundCount;
                    sendSoundErrorCount = 0;
                }
                catch (Exception ex)
                {
                    ++sendSoundErrorCount;

                    if (sendSoundErrorCount > maxSendSoundErrorCount)
                    {
                        // If fewer than five sends have ever succeeded, the error is a
                        // TalkInitException with its flag set; otherwise it is a plain
                        // TalkHandlerException.
                        if (successfullSendSoundCount < minSuccessfullSendSoundCount)
                        {
                            OnAsyncError(new TalkInitException(conString, ex, true));
                        }
                        else
                        {
                            OnAsyncError(new TalkHandlerException(conString, ex));
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                OnAsyncError(new TalkHandlerException(conString, ex));
            }
        }

        /// <summary>
        /// Returns the number of content bytes sent, or 0 when the socket is closed.
        /// SendSoundToDevice treats that 0 as a short write unless length was also 0.
        /// </summary>
        protected virtual int SendSoundOverSocket(byte[] content, int length, int offset = 0)
        {
            int sent = 0;
            lock (socketLocker)
            {
                if (socket != null)
                {
                    sent = socket.Send(content, offset, length, SocketFlags.None);
                    socket.Send(boundaryBytes, boundaryBytes.Length, SocketFlags.None);
                }
            }

            return sent;
        }

        /// <summary>
        /// A socket is created and the request sent only if none is open. A repeated call reuses
        /// the existing connection and just reads another reply.
        /// </summary>
        protected override void OpenDeviceConnection()
        {
            try
            {
                int received = 0;
                byte[] deviceResponse = new byte[512];

                lock (socketLocker)
                {
                    if (socket == null)
                    {
                        boundaryBytes = new ASCIIEncoding().GetBytes("--audio");
                        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // Both timeouts come from the aggregator for this IP, so the reads below
                        // end with a TimedOut socket error instead of blocking indefinitely.
                        socket.SendTimeout = socket.ReceiveTimeout = networkTimeouts.GetHostAccessibleTimeoutByIP(conString.ip);

                        socket.Connect(new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.HttpPort));

                        var requestString = GetRequestString(conString, contentLength);
                        var request = Encoding.UTF8.GetBytes(requestString);
                        socket.Send(request, request.Length, SocketFlags.None);
                    }
                }

                try
                {
                    if (socket != null)
                    {
                        received = socket.Receive(deviceResponse, 0, deviceResponse.Length, SocketFlags.None);
                    }

                    // Makes one extra read if the first returned fewer than 18 bytes, appending
                    // after the bytes already received. There is no further retry.
                    if (received < 18 && socket != null)
                    {
                        received += socket.Receive(deviceResponse, received, deviceResponse.Length - received, SocketFlags.None);
                    }
                }
                catch (SocketException ex)
                {
                    // Any socket error other than a timeout is rethrown. A timeout is tolerated
                    // only once at least five sends have succeeded, which can happen only on a
                    // later call during a session. All rethrown errors are wrapped by the outer
                    // catch.
                    if (ex.SocketErrorCode != SocketError.TimedOut)
                    {
                        throw ex;
                    }
                    else
                    {
                        if (successfullSendSoundCount < minSuccessfullSendSoundCount)
                        {
                            throw ex;
                        }
                    }
                }

                // With no bytes received the reply is not parsed, and the open still counts as
                // successful.
                if (received > 0)
                {
                    ParseDeviceResponse(deviceResponse, received);
                }
            }
            catch (TalkInitException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TalkHandlerInitException(conString, ex);
            }
        }

        protected virtual string GetRequestString(ConString conString, long contentLength)
        {
            // The credentials are login:password, encoded with Encoding.Default before Base64, so
            // the result for non-ASCII characters depends on the runtime's default encoding.
            string authCode = Convert.ToBase64String(Encoding.Default.GetBytes(conString.login + ":" + conString.password));
            string contentType = AudioCgiConvert.StreamFormatToString(outputParameters.audioFormat);
            string boundary = "audio";

            // Content-Type carries the codec name from AudioCgiConvert plus boundary=audio, which
            // matches the "--audio" marker written after each chunk.
            string requestString = String.Format(
                "POST /cgi-bin/transmitaudio_cgi HTTP/1.0\r\n" +
                "Connection: Keep-Alive\r\n" +
                "Authorization: Basic {0}\r\n" +
                "Content-Type: {1};boundary={2}\r\n" +
                "Content-Length: {3}\r\n" +
                "\r\n", authCode, contentType, boundary, contentLength);

            return requestString;
        }

        private void ParseDeviceResponse(byte[] response, int length)
        {
            try
            {
                // Splitting on both CR and LF with empty entries removed gives one entry per
                // CRLF-terminated line.
                string[] strResponse = ToolsClass.ByteToStr(response, null, length).Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

                if (log.IsDebugEnabled) log.DebugFormat(LogMessages.Log_TalkTransmitAudioResponseReceived, conString.ip, Environment.NewLine + String.Join(Environment.NewLine, strResponse));

                var httpCode = HttpStatusCode.OK;
                // The status is the second space-separated token of the first line; "HTTP/1.0 401
                // Unauthorized" gives 401. A reply without an HTTP first line is assumed to be OK.
                if (strResponse.Length > 0 && strResponse[0].ToLower().Contains("http"))
                {
                    httpCode = (HttpStatusCode)Convert.ToInt32(strResponse[0].Split(' ')[1]);
                }

                if (httpCode == HttpStatusCode.Unauthorized)
                {
                    throw new CameraAuthException(conString);
                }

                ParseDeviceResponse(strResponse, httpCode);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (TalkInitException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TalkHandlerException(conString, ex);
            }
        }

        /// <summary>
        /// Checks lines in order, case-insensitively. The first line containing "request failed"
        /// throws: a TalkInitException with its flag set if the line also contains "busy",
        /// otherwise the UnexpectedDeviceResponse itself.
        /// </summary>
        protected virtual void ParseDeviceResponse(string[] responseLines, HttpStatusCode httpCode)
        {
            foreach (var responseLine in responseLines)
            {
                if (responseLine.ToLower().Contains("request failed"))
                {
                    var ex = new UnexpectedDeviceResponse(conString, httpCode, responseLine);
                    if (responseLine.ToLower().Contains("busy"))
                    {
                        throw new TalkInitException(conString, ex, true);
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Errors from Close and Dispose are swallowed, and the field is cleared, so the next
        /// OpenDeviceConnection builds a fresh socket and sends a new request.
        /// </summary>
        protected override void CloseDeviceConnection()
        {
            lock (socketLocker)
            {
                if (socket != null)
                {
                    try
                    {
                        socket.Close();
                    }
                    catch { }

                    try
                    {
                        socket.Dispose();
                    }
                    catch { }

                    socket = null;
                }
            }
        }
    }
}
