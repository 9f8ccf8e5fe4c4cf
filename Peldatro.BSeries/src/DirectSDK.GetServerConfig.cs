/*
 * Reads a configuration block of type T from a device over a shared device connection. The async
 * method sends a request with only a header, carrying the command and channel, and gives the
 * marshalled size of T as the expected reply size. It then checks the error code in the reply's
 * last header and converts the reply data into T. The two synchronous GetServerConfig overloads
 * block on that async method, and the overload without a channel uses channel 0. Authentication
 * failures become CameraAuthException; other errors become SDKFunctionCallException.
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
    public static void GetServerConfig<T>(ConString conString, HHCMD_NET nConfigCommand, uint channel, out T config)
      where T: new()
    {
      // GetAwaiter().GetResult() blocks the calling thread and rethrows the original exception
      // rather than an AggregateException.
      config = GetServerConfigAsync<T>(conString, nConfigCommand, channel)
        .GetAwaiter().GetResult();
    }

    public static async Task<T> GetServerConfigAsync<T>(ConString conString, HHCMD_NET nConfigCommand, uint channel)
      where T: new()
    {
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      if(log.IsDebugEnabled)
        log.DebugFormat("{0}({1}=\"{2}\", {3}={4}, {5}={6}, sizeof({7})={8})",
          nameof(GetServerConfigAsync),
          nameof(conString), conString,
          nameof(nConfigCommand), nConfigCommand,
          nameof(channel), channel,
          typeof(T).Name, Marshal.SizeOf(typeof(T)));

      // This default-constructed value is returned when the try block ends without reaching the
      // assignment below and without an exception propagating.
      T config = new T();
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
          // The packet has no body, so the header's length field is 0; the uint channel is cast to
          // int for the header.
          var SDKRequest = new SDKPacket(new COMM_HEAD(nConfigCommand, 0, 3, (int)channel, 0), null);

          // The expected reply length given here is Marshal.SizeOf(T), the unmanaged size of the
          // target struct.
          SDKDeviceRequestParams requestParams = new SDKDeviceRequestParams(
            false,
            false,
            null,
            null,
            false,
            false,
            true,
            (uint)Marshal.SizeOf(typeof(T)),
            null);

          var SDKResponse = await SDKDeviceRequest.SendCommandAsync(connection, SDKRequest, requestParams).ConfigureAwait(false);

          var err_code = SDKResponse.LastHeader.nErrorCode;
          // Any code other than HHERR_NOERROR becomes SDKFunctionCallException, which the general
          // catch below rethrows without wrapping it again.
          if(err_code != HHERR_CODE.HHERR_NOERROR)
            throw new SDKFunctionCallException(
              $"{nameof(GetServerConfigAsync)}({nConfigCommand})",
              conString.ip,
              err_code.ToString());

          // The reply data is combined before it is converted to T, and the AllowLongerArray flag
          // is passed to the converter.
          config = SDKResponse.GetCombinedData().ByteArrayToStructure<T>(ByteArrayToStructureFlags.AllowLongerArray);

          if(log.IsDebugEnabled)
            log.DebugFormat("[{0}] <<== {1}", conString, config);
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
            $"{nameof(GetServerConfigAsync)}({nConfigCommand})",
            conString.ip,
            innerException: ex);
        throw ex;
      }

      return config;
    }

    public static void GetServerConfig<T>(ConString conString, HHCMD_NET nConfigCommand, out T config)
      where T: new()
    {
      GetServerConfig<T>(conString, nConfigCommand, 0, out config);
    }
  }
}
