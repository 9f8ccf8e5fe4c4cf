/*
 * Requests one screenshot of a device from a stream-reception service reached over TCP at a
 * configured host and port. GetScreenshotAsync opens the connection through GetServiceConnect and
 * writes a serialized screenshot request. It then reads everything the service sends until the
 * service closes the connection. Those bytes are returned unless they contain an exception marker;
 * in that case the exception is rebuilt from them and thrown. Any failure reaches the caller
 * wrapped in GetScreenshotException, and the configuration is loaded on the first connect and kept
 * in a static field.
 */
namespace Peldatro.DeviceStreamReceptionInterface
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Peldatro.AudioVideoFormats;
    using Peldatro.StreamInterface;
    using log4net;
    using VideoSource;
    public abstract class DeviceScreenshot
    {
        private static readonly ILog log;
        /// <summary>
        /// Byte pattern that, when found in a reply, marks the reply as a serialized exception
        /// instead of image data.
        /// </summary>
        private static readonly byte[] exceptionMarker;
        private static IDeviceStreamReceptionConfiguration configuration;
        static DeviceScreenshot()
        {
            log = LogManager.GetLogger(typeof(DeviceScreenshot));
            configuration = null;
            exceptionMarker = Encoding.ASCII.GetBytes("EXCEPTION_WRAPPER");
        }
        public static async Task<byte[]> GetScreenshotAsync(ConString conString, byte[] deviceMac, CamType deviceType, VideoResolution resolution = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Built before validation with null-safe access, so the wrapping exception has a
            // description even for a null conString, which reads ":0(0)".
            var description = $"{conString?.ip}:{conString?.port ?? 0}({conString?.channel ?? 0})";
            // Stays null when the call fails before a connection exists, so the exception then
            // reports no local endpoint.
            IPEndPoint localIPEndPoint = null;
            try
            {
                // Thrown inside the try, so argument errors also reach the caller as
                // GetScreenshotException.
                if (conString == null) throw new ArgumentNullException(nameof(conString));
                if (deviceMac == null) throw new ArgumentNullException(nameof(deviceMac));

                byte[] buf = null;
                var stampStart = DateTime.UtcNow;
                // Cancelling closes the client, which aborts a pending write or read. The
                // registration is disposed before the client.
                using (var tcpClient = GetServiceConnect())
                using (cancellationToken.Register(() => tcpClient.Close()))
                {
                    localIPEndPoint = (IPEndPoint)tcpClient.Client.LocalEndPoint;
                    using (var networkStream = tcpClient.GetStream())
                    {
                        var requestBytes = new DeviceStreamRequest
                        {
                            Action = RequestAction.Screenshot,
                            Device_IP = conString.ip,
                            Device_Channel = (short)conString.channel,
                            Device_Port = conString.port,
                            Login = conString.login,
                            Password = conString.password,
                            CamType = deviceType,
                            mac = deviceMac,
                            StreamType = DeviceStreamType.Screenshot,
                            Resolution = resolution != null ? resolution.Representation : "",
                        }.ToByteArray();

                        await networkStream.WriteAsync(requestBytes, 0, requestBytes.Length, cancellationToken).ConfigureAwait(false);
                        using (var ms = new MemoryStream())
                        {
                            // Reads until the service ends the stream, so the reply is whatever
                            // arrives before the connection closes; an empty reply is returned as
                            // an empty array.
                            await networkStream.CopyToAsync(ms, 81920, cancellationToken).ConfigureAwait(false);
                            buf = ms.ToArray();
                            if (buf != null && buf.Length > 0)
                            {
                                // A non-negative index means the marker was found; the bytes from
                                // there to the end are turned back into an exception.
                                var index = global::CollectionExtensions.Find(buf, exceptionMarker, 0, exceptionMarker.Length);
                                if (index > -1)
                                {
                                    throw new ExceptionWrapper(buf, index, buf.Length).Exception;
                                }
                            }
                        }
                    }
                }
                if (log.IsDebugEnabled)
                {
                    // Logging errors are swallowed, so a logging failure cannot turn a received
                    // screenshot into a failed call.
                    try { log.DebugFormat(LogMessages.Log_ReceivedScreenshotSuccess, description, localIPEndPoint, DateTime.UtcNow - stampStart); } catch { }
                }
                return buf;
            }
            catch (Exception e)
            {
                throw new GetScreenshotException(description, localIPEndPoint, e);
            }
        }

        private static TcpClient GetServiceConnect()
        {
            if (configuration == null) configuration = DeviceStreamReceptionConfiguration.GetDeviceStreamReceptionConfiguration();
            var tcpClient = new TcpClient();
            try
            {
                // HostIP must be a literal IP address, because IPAddress.Parse accepts no host
                // names. A parse or connect failure closes the client before the exception is
                // rethrown.
                tcpClient.Connect(IPAddress.Parse(configuration.HostIP), configuration.Tcpport);
            }
            catch
            {
                tcpClient.Close();
                throw;
            }
            return tcpClient;
        }
    }
}
