/*
 * Sends a command with no body to a device on channel 0 over a shared device connection and waits
 * synchronously for the reply. Success is judged only by the error code in the reply's last
 * header. Any value other than HHERR_NOERROR raises SDKFunctionCallException naming the command,
 * and the general catch passes that exception on without wrapping it again. Authentication
 * failures become CameraAuthException.
 */
using System;
using System.Net;
using System.Reflection;
using VideoSource;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.BSeries
{
  public static partial class DirectSDK
  {
    public static void SendCommand(ConString conString, HHCMD_NET nConfigCommand)
    {
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      if(log.IsDebugEnabled)
        log.DebugFormat("{0}({1}=\"{2}\", {3}={4})",
          MethodBase.GetCurrentMethod().Name,
          nameof(conString), conString,
          nameof(nConfigCommand), nConfigCommand);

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
          // The header carries the command, channel 0 and a body length of zero, matching the null
          // body; unlike GetServerConfigAsync, no reply size is given.
          var request = new SDKPacket(new COMM_HEAD(nConfigCommand, 0, 3, 0, 0), null);
          // Blocks the calling thread until the reply arrives.
          var SDKResponse = SDKDeviceRequest.SendCommandAsync(connection, request).GetAwaiter().GetResult();

          var err_code = SDKResponse.LastHeader.nErrorCode;
          if(err_code != HHERR_CODE.HHERR_NOERROR)
            throw new SDKFunctionCallException(
              $"{MethodBase.GetCurrentMethod().Name}({nConfigCommand})",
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
            $"{MethodBase.GetCurrentMethod().Name}({nConfigCommand})",
            conString.ip,
            innerException: ex);
        throw ex;
      }
    }
  }
}
