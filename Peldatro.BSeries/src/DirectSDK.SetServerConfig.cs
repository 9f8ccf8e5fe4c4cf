/*
 * Writes a configuration block of type T to a device channel. The value is marshalled to bytes and
 * sent as the body of a packet whose header carries the command, channel and body length. The
 * error code in the reply's last header decides success. SetServerConfig blocks on the async
 * version, and both default to channel 0. Errors are mapped the same way as the other DirectSDK
 * calls.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using VideoSource;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.BSeries
{
  public static partial class DirectSDK
  {
    public static void SetServerConfig<T>(ConString conString, HHCMD_NET nConfigCommand, T config, uint channel = 0)
    {
      // GetAwaiter().GetResult() rethrows the original exception directly rather than an
      // AggregateException.
      SetServerConfigAsync(conString, nConfigCommand, config, channel).GetAwaiter().GetResult();
    }

    public static async Task SetServerConfigAsync<T>(ConString conString, HHCMD_NET nConfigCommand, T config, uint channel = 0)
    {
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      if(log.IsDebugEnabled)
      {
        log.DebugFormat("{0}({1}=\"{2}\", {3}={4}, sizeof({5})={6}, {7}={8})",
          nameof(SetServerConfigAsync),
          nameof(conString), conString,
          nameof(nConfigCommand), nConfigCommand,
          typeof(T).Name, Marshal.SizeOf(typeof(T)),
          nameof(channel), channel);
        log.DebugFormat("[{0}] ==>> {1}", conString, config);
      }

      try
      {
        var deviceConnParams = new SDKDeviceConnectionParams(
          conString.login,
          conString.password);

        var connection = SDKDeviceConnection.GetShared(
          new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.port),
          deviceConnParams);

        try
        {
          // The header's length comes from the marshalled bytes, e.g. a struct that marshals to 64
          // bytes sends a length of 64 followed by those 64 bytes.
          var requestBody = config.StructureToByteArray();
          var request = new SDKPacket(new COMM_HEAD(nConfigCommand, 0, 3, (int)channel, (uint)requestBody.Length), requestBody);
          var SDKResponse = await SDKDeviceRequest.SendCommandAsync(connection, request).ConfigureAwait(false);

          // Unlike the read path, no expected reply size is given; only the error code is
          // examined.
          var err_code = SDKResponse.LastHeader.nErrorCode;
          if(err_code != HHERR_CODE.HHERR_NOERROR)
            throw new SDKFunctionCallException(
              $"{nameof(SetServerConfigAsync)}({nConfigCommand})",
              conString.ip,
              err_code.ToString());
        }
        finally
        {
          connection.ReleaseShared();
        }
      }
      catch(System.Threading.ThreadAbortException)
      {
        // skipping exceptions while application is closing
      }
      catch(RequestAuthErrorException ex)
      {
        throw new Camera.CameraAuthException(conString, ex);
      }
      catch(Exception ex)
      {
        if(ex is SDKFunctionCallException == false)
          ex = new SDKFunctionCallException(
            $"{nameof(SetServerConfigAsync)}({nConfigCommand})",
            conString.ip,
            innerException: ex);
        throw ex;
      }
    }
  }
}
