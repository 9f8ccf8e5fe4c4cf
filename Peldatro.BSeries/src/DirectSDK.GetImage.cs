/*
 * Fetches one still picture from a device channel as a byte array. Login, password and channel
 * from the connection string form the picture-connection parameters, and a shared picture
 * connection is borrowed for the device's IP and port. The method awaits that connection's picture
 * packets and joins their payloads in order. The shared connection is released in a finally block,
 * so the GetShared call is paired with ReleaseShared even when the request fails. Cancellation
 * passes through unchanged, authentication failures become CameraAuthException, and any other
 * error is wrapped in SDKFunctionCallException unless it already is one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Runtime.CompilerServices;
using System.Linq;
using VideoSource;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.BSeries
{
  public static partial class DirectSDK
  {
    public static async Task<byte[]> GetImageAsync(
      ConString conString,
      TimeSpan? timeout = null,
      CancellationToken cancelToken = default)
    {
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      if(log.IsDebugEnabled)
        log.DebugFormat("{0}({1}=\"{2}/ch{3}\")",
          nameof(GetImageAsync),
          nameof(conString), conString, conString.channel);

      try
      {
        var pictConnParams = new SDKPictureConnectionParams(
          conString.login,
          conString.password,
          conString.channel);

        var connection = SDKPictureConnection.GetShared(
          new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.port),
          pictConnParams);

        try
        {
          var pictPackets = await connection.GetPictureAsync(timeout, cancelToken).ConfigureAwait(false);

          // Payloads are joined in the order the packets were returned, e.g. packets of 1000 and
          // 500 bytes give one 1500-byte array.
          var picture = pictPackets
            .SelectMany(x => x.Data)
            .ToArray();

          if(log.IsDebugEnabled)
            log.DebugFormat("{0}({1}=\"{2}/ch{3}\") <<== size={4}, resolution={5}x{6}",
              nameof(GetImageAsync),
              nameof(conString), conString, conString.channel,
              picture.Length, pictPackets.Last().Header.frameHead.picWidth, pictPackets.Last().Header.frameHead.picHeight);

          return picture;
        }
        finally
        {
          connection.ReleaseShared();
        }
      }
      catch(System.OperationCanceledException)
      {
        // Rethrown as is so the caller sees cancellation rather than a wrapped device error.
        throw;
      }
      catch(RequestAuthErrorException ex)
      {
        throw new Camera.CameraAuthException(conString, ex);
      }
      catch(Exception ex)
      {
        if(ex is SDKFunctionCallException == false)
          ex = new SDKFunctionCallException(
            nameof(GetImageAsync),
            conString.ip,
            innerException: ex);
        throw ex;
      }
    }
  }
}
