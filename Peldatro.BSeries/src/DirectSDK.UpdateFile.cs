/*
 * Uploads a local file to a device as an update of the given UPDATE_TYPE, blocks until the
 * transfer finishes, and reports progress through the supplied IProgress. A shared device
 * connection is borrowed for the transfer and released in a finally block. Authentication failures
 * become CameraAuthException. Any other error, including one already of type
 * SDKFunctionCallException, is wrapped in a new SDKFunctionCallException that names the file path.
 */
using System;
using System.Reflection;
using System.Net;
using System.Threading;
using VideoSource;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.BSeries
{
  public static partial class DirectSDK
  {
    public static void UpdateFile(ConString conString, UPDATE_TYPE updateType, string filePath, IProgress<int> progress)
    {
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      // An empty path is rejected with ArgumentNullException, the same as a null one.
      if(string.IsNullOrEmpty(filePath))
        throw new ArgumentNullException(nameof(filePath));

      if(log.IsDebugEnabled)
        log.DebugFormat("{0}({1}=\"{2}\", {3}={4}, {5}=\"{6}\")",
          MethodBase.GetCurrentMethod().Name,
          nameof(conString), conString,
          nameof(updateType), updateType,
          nameof(filePath), filePath);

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
          SDKDeviceRequest.UpdateFileAsync(
            connection,
            updateType,
            filePath,
            progress)
            .GetAwaiter().GetResult();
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
        throw new SDKFunctionCallException(
          $"{MethodBase.GetCurrentMethod().Name}(\"{filePath}\")",
          conString.ip,
          innerException: ex);
      }
    }
  }
}
