/*
 * Fetches one screenshot from a device stream reception service over TCP. GetScreenshotAsync
 * connects through GetServiceConnect to the configured host and port and writes one serialized
 * request carrying the device connection data, MAC, camera type and optional resolution. It then
 * reads until the service closes the stream. A response containing the exception marker is turned
 * back into an exception, and every failure reaches the caller as a GetScreenshotException.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.StreamInterface;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.DeviceStreamReceptionInterface
{
    public class DeviceScreenshotClient : IDeviceScreenshotClient
    {
        private readonly IDeviceStreamReceptionConfiguration deviceStreamReceptionConfiguration;
        private readonly ILogger<DeviceScreenshotClient> logger;
        /// <summary>
        /// Byte sequence searched for in the response; finding it means the service sent a wrapped
        /// exception instead of image bytes.
        /// </summary>
        private static readonly byte[] exceptionMarker = Encoding.ASCII.GetBytes("EXCEPTION_WRAPPER");

        /// <summary>
        /// The logger may be left out; each use goes through a null-conditional check, so logging
        /// is then skipped.
        /// </summary>
        public DeviceScreenshotClient(IDeviceStreamReceptionConfiguration deviceStreamReceptionConfiguration, ILogger<DeviceScreenshotClient> logger = default)
        {
            this.deviceStreamReceptionConfiguration = deviceStreamReceptionConfiguration ?? throw new ArgumentNullException(nameof(deviceStreamReceptionConfiguration));
            this.logger = logger;
        }

        public async Task<byte[]> GetScreenshotAsync(VideoSource.ConString conString, byte[] deviceMac, VideoSource.CamType deviceType, VideoResolution resolution = null, CancellationToken ct = default)
        {

            // Built before the argument checks so that even a null conString gives a description,
            // ":0(0)", for the wrapping exception.
            var description = $"{conString?.ip}:{conString?.port ?? 0}({conString?.channel ?? 0})";
            // Declared outside the try so the catch can report the local endpoint; it stays null
            // if connecting fails.
            IPEndPoint localIPEndPoint = null;
            try
            {
                if (conString == null) throw new ArgumentNullException(nameof(conString));
                if (deviceMac == null) throw new ArgumentNullException(nameof(deviceMac));

                byte[] buf = null;
                var stampStart = DateTime.UtcNow;
                // Closing the client on cancellation makes any pending write or read throw, and
                // that exception is wrapped by the catch below.
                using (var tcpClient = GetServiceConnect())
                using (ct.Register(() => tcpClient.Close()))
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

                        await networkStream.WriteAsync(requestBytes, 0, requestBytes.Length, ct).ConfigureAwait(false);
                        using (var ms = new MemoryStream())
                        {
                            // Reads with an 81920-byte buffer until the service closes its side,
                            // so the whole reply is the screenshot or an exception wrapper.
                            await networkStream.CopyToAsync(ms, 81920, ct).ConfigureAwait(false);
                            buf = ms.ToArray();
                            if (buf != null && buf.Length > 0)
                            {
                                var index = global::CollectionExtensions.Find(buf, exceptionMarker, 0, exceptionMarker.Length);
                                if (index > -1)
                                {
                                    // Rethrows the exception the service sent, rebuilt from the
                                    // bytes that start at the marker.
                                    throw new ExceptionWrapper(buf, index, buf.Length).Exception;
                                }
                            }
                        }
                    }
                }
                if (logger?.IsEnabled(LogLevel.Debug) ?? false)
                {
                    // The try keeps a logging failure from discarding a screenshot that was
                    // already received.
                    try { logger.LogDebug(LogMessages.Log_ReceivedScreenshotSuccess, description, localIPEndPoint, DateTime.UtcNow - stampStart); } catch { }
                }
                return buf;
            }
            catch (Exception e)
            {
                // Argument errors, connection errors, cancellation and service exceptions all get
                // the same wrapper with the device description and local endpoint.
                throw new GetScreenshotException(description, localIPEndPoint, e);
            }
        }
        private TcpClient GetServiceConnect()
        {
            var tcpClient = new TcpClient();
            try
            {
                // Connects synchronously; HostIP must be an IP address literal, otherwise
                // IPAddress.Parse throws.
                tcpClient.Connect(IPAddress.Parse(deviceStreamReceptionConfiguration.HostIP), deviceStreamReceptionConfiguration.Tcpport);
            }
            catch
            {
                // The caller never gets the client on failure, so it is closed here before the
                // rethrow.
                tcpClient.Close();
                throw;
            }
            return tcpClient;
        }
    }        
}
