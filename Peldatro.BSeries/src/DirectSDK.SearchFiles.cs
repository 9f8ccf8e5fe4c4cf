/*
 * Queries a device for recorded files. IsSearchSDKv2Supported logs on through a shared file
 * connection and reports whether the command in the logon reply is HHNET_LOGON_NETPLAY.
 * SearchFilesV1 and SearchFilesV2 are lazy iterators with the same shape. Each takes a shared file
 * connection, starts an asynchronous search request, and yields records from the request's
 * FileInfoQueue until the queue reports no more output. It then waits on the request task so that
 * its errors surface. Nothing runs until enumeration begins, and the connection is released when
 * enumeration ends or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using VideoSource;

using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Net;
using Peldatro.Net.DeviceRequests;


namespace Peldatro.BSeries
{
  public static partial class DirectSDK
  {
    public static bool IsSearchSDKv2Supported(ConString conString)
    {
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      if(log.IsDebugEnabled)
        log.DebugFormat("{0}({1}=\"{2}\")",
          MethodBase.GetCurrentMethod().Name,
          nameof(conString), conString);

      try
      {
        var deviceConnParams = new SDKDeviceConnectionParams(
          conString.login,
          conString.password);

        var connection = SDKFileConnection.GetShared(
          new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.port),
          deviceConnParams);

        try
        {
          // Only the command in the reply header decides the result; the reply body is not read.
          var result = SDKDeviceRequest.GetLogonServerInfoAsync(connection)
            .GetAwaiter().GetResult().Header.nCommand == HHNET_CMD_TYPE.HHNET_LOGON_NETPLAY;

          if(log.IsDebugEnabled)
            log.DebugFormat("{0}({1}=\"{2}\") <<== {3}",
              MethodBase.GetCurrentMethod().Name,
              nameof(conString), conString,
              result);

          return result;
        }
        finally
        {
          connection.ReleaseShared();
        }
      }
      catch(System.Threading.ThreadAbortException)
      {
        // skipping exceptions while application is closing
        throw;
      }
      catch(RequestAuthErrorException ex)
      {
        throw new Camera.CameraAuthException(conString, ex);
      }
      catch(Exception ex)
      {
        throw new SDKFunctionCallException(
          MethodBase.GetCurrentMethod().Name,
          conString.ip,
          innerException: ex);
      }
    }

    public static IEnumerable<HH_FILE_INFO> SearchFilesV1(ConString conString, INNER_SEARCH_REC_FILE searchParams, TimeSpan timeout)
    {
      // Because this is an iterator, the null check and logging run on the first MoveNext, not
      // when SearchFilesV1 is called.
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      if(log.IsDebugEnabled)
        log.DebugFormat("{0}({1}=\"{2}\", {3}={4}, {5}={6})",
          nameof(SearchFilesV1),
          nameof(conString), conString,
          nameof(searchParams), searchParams,
          nameof(timeout), timeout);

      var deviceConnParams = new SDKDeviceConnectionParams(
        conString.login,
        conString.password);

      // The connection is acquired outside the try, so the finally releases only a connection that
      // was obtained; a failure here, such as an unparsable ip, propagates unwrapped.
      var connection = SDKFileConnection.GetShared(
        new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.port),
        deviceConnParams);


      try
      {
        var request = new SDKFileSearchRequestV1(connection, searchParams, timeout);

        Task task;

        try
        {
          // The search starts without being awaited. Records arrive through FileInfoQueue while
          // the task runs, and the task's own outcome is checked after the queue is drained.
          task = request.SendCommandAsync();
        }
        catch(System.Threading.ThreadAbortException)
        {
          // skipping exceptions while application is closing
          throw;
        }
        catch(RequestAuthErrorException ex)
        {
          throw new Camera.CameraAuthException(conString, ex);
        }
        catch(Exception ex)
        {
          throw new SDKFunctionCallException(
            $"{nameof(SearchFilesV1)}({searchParams}, {nameof(timeout)}={timeout})",
            conString.ip,
            innerException:ex);
        }

        while(true)
        {
          HH_FILE_INFO res;
          try
          {
            // The wait completes with false once the queue has completed with nothing left, which
            // ends the loop; the enumerating thread is blocked while it waits.
            if(!request.FileInfoQueue.OutputAvailableAsync().GetAwaiter().GetResult())
              break;

            // Receive takes the item that OutputAvailableAsync has just reported as available.
            res = request.FileInfoQueue.Receive();
          }
          catch(System.Threading.ThreadAbortException)
          {
            // skipping exceptions while application is closing
            throw;
          }
          catch(RequestAuthErrorException ex)
          {
            throw new Camera.CameraAuthException(conString, ex);
          }
          catch(Exception ex)
          {
            throw new SDKFunctionCallException(
              $"{nameof(SearchFilesV1)}({searchParams}, {nameof(timeout)}={timeout})",
              conString.ip,
              innerException: ex);
          }

          // yield return sits outside the try because C# does not allow yield return inside a try
          // block that has a catch clause.
          yield return res;
        }

        try
        {
          // Waiting on the task after the queue drains surfaces a failure of the search, so
          // results cut short by an error end with an exception rather than silently.
          task.GetAwaiter().GetResult();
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
            $"{nameof(SearchFilesV1)}({searchParams}, {nameof(timeout)}={timeout})",
            conString.ip,
            innerException: ex);
        }
      }
      finally
      {
        // Runs when the loop ends, when an exception escapes, or when the consumer disposes the
        // enumerator early, e.g. a foreach that breaks after the first record.
        connection.ReleaseShared();
      }
    }

    public static IEnumerable<FILE_INFO_EX> SearchFilesV2(ConString conString, INNER_SEARCH_REC_FILE_EX searchParams, TimeSpan timeout)
    {
      if (conString == null)
        throw new ArgumentNullException(nameof(conString));

      if(log.IsDebugEnabled)
        log.DebugFormat("{0}({1}=\"{2}\", {3}={4}, {5}={6})",
          nameof(SearchFilesV2),
          nameof(conString), conString,
          nameof(searchParams), searchParams,
          nameof(timeout), timeout);

      var deviceConnParams = new SDKDeviceConnectionParams(
        conString.login,
        conString.password);

      var connection = SDKFileConnection.GetShared(
        new IPEndPoint(IPAddress.Parse(conString.ip), (int)conString.port),
        deviceConnParams);

      try
      {
        // Same flow as SearchFilesV1, with the extended search parameters and records; this
        // request takes a cancellation token, and None is passed, so the search cannot be
        // cancelled through it.
        var request = new SDKFileSearchRequestV2(connection, searchParams, timeout);

        Task task;
        try
        {
          task = request.SendCommandAsync(CancellationToken.None);
        }
        catch(System.Threading.ThreadAbortException)
        {
          // skipping exceptions while application is closing
          throw;
        }
        catch(RequestAuthErrorException ex)
        {
          throw new Camera.CameraAuthException(conString, ex);
        }
        catch(Exception ex)
        {
          throw new SDKFunctionCallException(
            $"{nameof(SearchFilesV2)}({searchParams}, {nameof(timeout)}={timeout})",
            conString.ip,
            innerException: ex);
        }

        while(true)
        {
          FILE_INFO_EX res;
          try
          {
            if(!request.FileInfoQueue.OutputAvailableAsync().GetAwaiter().GetResult())
              break;

            res = request.FileInfoQueue.Receive();
          }
          catch(System.Threading.ThreadAbortException)
          {
            // skipping exceptions while application is closing
            throw;
          }
          catch(RequestAuthErrorException ex)
          {
            throw new Camera.CameraAuthException(conString, ex);
          }
          catch(Exception ex)
          {
            throw new SDKFunctionCallException(
              $"{nameof(SearchFilesV2)}({searchParams}, {nameof(timeout)}={timeout})",
              conString.ip,
              innerException: ex);
          }

          yield return res;
        }

        try
        {
          task.GetAwaiter().GetResult();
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
            $"{nameof(SearchFilesV2)}({searchParams}, {nameof(timeout)}={timeout})",
            conString.ip,
            innerException: ex);
        }
      }
      finally
      {
        // As in SearchFilesV1, this runs even when the caller stops enumerating early.
        connection.ReleaseShared();
      }
    }
  }
}
