/*
 * Implements the talk-back channel that sends audio to the device over a raw TCP socket. Start
 * replaces the caller's stream description with fixed 8 kHz, 8-bit PCMU settings before the base
 * class runs. OpenDeviceConnection creates the socket under socketLocker, sends an HTTP PUT with
 * credentials and passes the reply to ParseDeviceResponse, which turns a 401 status or "#error"
 * lines into exceptions. SendSoundToDevice writes audio on the same socket under the same lock and
 * counts complete sends. That count later decides whether a receive timeout during an open is
 * tolerated.
 */
using System;
using System.Linq;
using System.Text;

using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using VideoSource;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using Peldatro.CameraStream;
using Peldatro.AudioFilter;
using Peldatro.AudioVideoFormats;

namespace Peldatro.SVSeries;

/// <summary>
/// 
/// </summary>
public class TalkHandler : BaseTalkHandler
{
	/// <summary>
	/// deviceNetworkTimeouts supplies the per-IP send and receive timeout applied when the socket
	/// is created.
	/// </summary>
	public TalkHandler(ConString deviceConString, VideoSource.INetworkTimeoutAggregator deviceNetworkTimeouts)
		: base(deviceConString, 640, 25)
    {
        networkTimeouts = deviceNetworkTimeouts;
    }

    /// <summary>
    /// Guards creating, writing to and closing the socket, so a send never overlaps a close.
    /// </summary>
    protected object socketLocker = new object();
    private Socket socket; 
    protected INetworkTimeoutAggregator networkTimeouts;

    public override void Start(StreamInfo streamInfo)
    {
        // The incoming streamInfo is ignored; 8000 samples per second at 8 bits gives the stated
        // 64000 bit/s.
        StreamInfo svStreamInfo = new StreamInfo
        {
            AudioFormat = StreamFormat.PCMU,
            AudioSamplesPerSec = 8000,
            AudioFrameLength = 320,
            AudioBitsPerSample = 8,
            AudioBitrate = 64000,
        };

        base.Start(svStreamInfo);
    }

    protected override void OpenDeviceConnection()
    {
        try
        {
            var request = "";
            var responseLength = 0;
            var buffer = new byte[512];

            lock (socketLocker)
            {
                // If a socket already exists, no new request is sent and the code goes straight to
                // reading a reply from it.
                if (socket == null)
                {
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					socket.SendBufferSize = 960;
                    socket.SendTimeout = socket.ReceiveTimeout = networkTimeouts.GetHostAccessibleTimeoutByIP(conString.ip);
                    socket.Connect(new IPEndPoint(IPAddress.Parse(this.conString.ip), conString.HttpPort));
                    request = GetRequestString(conString);

                    var requestBuffer = Encoding.UTF8.GetBytes(request);
                    socket.Send(requestBuffer, requestBuffer.Length, SocketFlags.None);
                }
            }

            try
            {
                if (socket != null)
                    responseLength = socket.Receive(buffer, 0, buffer.Length, SocketFlags.None);

                // A short first read gets one more attempt, which appends after the bytes already
                // held; for example, 10 bytes first leaves room for up to 502 more.
                if ((responseLength < 18) && socket != null)
                    responseLength += socket.Receive(buffer, responseLength, buffer.Length - responseLength, SocketFlags.None);
            }
            catch (SocketException e)
            {
                // A timeout is rethrown until at least 5 sends have fully succeeded; after that, a
                // silent device is tolerated and any bytes already read are still parsed.
                if (e.SocketErrorCode != SocketError.TimedOut || successfulSendSoundCount < minSuccessfulSendSoundCount)
                    throw e;
            }

            if (responseLength > 0)
            {
                this.ParseDeviceResponse(buffer, responseLength);
            }
        }
		catch (TalkInitException)
		{
            
        }
        catch (Exception ex)
        {
            // Except for TalkInitException, which is caught above and not rethrown, any failure is
            // wrapped with the connection details.
            throw new TalkHandlerInitException(conString, ex);
        }
    }

    static int minSuccessfulSendSoundCount = 5;
    /// <summary>
    /// Only SendSoundToDevice increases this, and CloseDeviceConnection does not reset it.
    /// </summary>
    int successfulSendSoundCount = 0;

    /// <summary>
    /// Close and Dispose each have their own try, so a failure in one does not skip the other or
    /// the reset to null. The null lets the next open reconnect.
    /// </summary>
    protected override void CloseDeviceConnection()
    {
        lock (socketLocker)
        {
            if (socket != null)
            {
                try
                {
                    this.socket.Close();
                }
                catch
                {
                    //ignore
                }
                try
                {
                    this.socket.Dispose();
                }
                catch
                {
                    //ignore
                }
                this.socket = null;
            }
        }
    }

    protected override int GetProcessingFrameLength()
    {
        return 640;
    }

    private void ParseDeviceResponse(byte[] response, int length)
    {
        try
        {
            var responseData = VideoSource.ToolsClass.ByteToStr(response, null, length);

            // Splitting on both CR and LF and dropping empty entries keeps CRLF pairs from
            // producing blank lines.
            var lines = responseData.Split(new[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            var httpCode = HttpStatusCode.OK;

            // For "HTTP/1.1 401 Unauthorized", the second space-separated token "401" maps to
            // Unauthorized. Without such a status line, httpCode stays OK.
            if (lines.Length > 0 && lines[0].ToLower().Contains("http"))
            {
                var httpCodePart = lines[0].Split(' ')[1];
                httpCode = (HttpStatusCode)Convert.ToInt32(httpCodePart);
            }

            if (httpCode == System.Net.HttpStatusCode.Unauthorized)
            {
                throw new Peldatro.Camera.CameraAuthException(conString);
            }
            // Any line containing "#error" (case-insensitive) fails. If it also contains "busy",
            // it becomes a TalkInitException, which OpenDeviceConnection catches without
            // rethrowing.
            foreach (var line in lines)
            {
                if (line.ToLower().Contains("#error"))
                {
                    var ex = new Peldatro.Camera.UnexpectedDeviceResponse(conString, httpCode, line, null);
                    if (line.ToLower().Contains("busy"))
                        throw new TalkInitException(conString, ex, true);
                    else
                        throw ex;
                }
            }
        }
        catch (ThreadAbortException)
        {
            // Thread aborts and TalkInitException pass through unchanged; everything else is
            // wrapped in TalkHandlerException.
            throw;
        }
        catch (TalkInitException)
        { throw; }
        catch (Exception ex)
        {
            throw new TalkHandlerException(conString, ex);
        }
    }

    protected string GetRequestString(ConString conString)
    {
        // Login and password are each Base64-encoded with Encoding.Default and joined by "; ". The
        // same value goes into both the Cookie and Authorization headers.
        string authorization = Convert.ToBase64String(Encoding.Default.GetBytes(conString.login))
            + "; "
            + Convert.ToBase64String(Encoding.Default.GetBytes(conString.password));

        // The request has an empty body and asks for keep-alive, because the audio from
        // SendSoundToDevice follows on this same connection.
        var requestString = @"PUT /cgi-bin/audio.fcgi HTTP/1.1" + "\r\n" +
                            @"Host: " + conString.ip + "\r\n" +
                            @"Content-Length: 0" + "\r\n" +
                            @"Connection: Keep-Alive" + "\r\n" +
                            @" Cache-Control: no-store" + "\r\n" +
                            @"Cookie: " + authorization + "\r\n" +
                            @" Authorization: Basic " + authorization + "\r\n" + "\r\n";

        return requestString;
    }

    protected override void SendSoundToDevice(byte[] content, int length, int offset = 0)
    {
        lock (socketLocker)
        {
            try
            {
                if (socket != null)
                {
                    // Only a send that reports all length bytes written counts; a partial write is
                    // not counted.
                    if (socket.Send(content, offset, length, SocketFlags.None) == length)
                    {
                        successfulSendSoundCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported through OnAsyncError instead of being thrown to the
                // caller.
                this.OnAsyncError(new TalkHandlerException(conString, ex));
            }
        }
    }
}
