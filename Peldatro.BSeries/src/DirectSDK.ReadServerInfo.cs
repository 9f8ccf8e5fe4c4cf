/*
 * Logs on to a device over a shared device connection and returns the logon server information
 * together with the channel count. It blocks until the reply arrives. The reply body is converted
 * to LOGON_SERVER_INFO, and the header's nMisc field is taken as the channel count. Both out
 * values are set to defaults first, so they are assigned on every path that returns.
 */
using System;
using System.Reflection;
using System.Net;
using VideoSource;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;
using Peldatro.Log4net.Extensions;
using Peldatro.BSeries.SDK.HelpersAndExtensions;

namespace Peldatro.BSeries
{
  public static partial class DirectSDK
  {
    public static void ReadServerInfo(ConString conString, out LOGON_SERVER_INFO serverInfo, out uint channelCount)
    {
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      if(log.IsDebugEnabled)
        log.DebugFormat("{0}({1}=\"{2}\")",
          MethodBase.GetCurrentMethod().Name,
          nameof(conString), conString);

      serverInfo = new LOGON_SERVER_INFO();
      channelCount = 0;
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
          // IsSearchSDKv2Supported sends the same logon request, but over a file connection
          // instead of a device connection.
          var responsePacket = SDKDeviceRequest.GetLogonServerInfoAsync(connection).GetAwaiter().GetResult();

          serverInfo = responsePacket.Data.ByteArrayToStructure<LOGON_SERVER_INFO>();
          channelCount = (uint)responsePacket.Header.nMisc;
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
        // Unlike the other calls, this wraps every error that is not an authentication error, even
        // one that is already an SDKFunctionCallException.
        throw new SDKFunctionCallException(
          MethodBase.GetCurrentMethod().Name,
          conString.ip,
          innerException: ex);
      }
    }
  }
}
