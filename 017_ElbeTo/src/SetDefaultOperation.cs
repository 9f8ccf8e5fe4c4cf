/*
 * Resets a camera to its default parameters and, when asked, puts its earlier network settings
 * back afterwards, reporting each stage through the operationState callback. Execute connects if
 * needed and waits for a Connected status. It then reads the current network configuration, issues
 * the reset, waits for the reboot interval and finds the device by MAC. Local handlers on the
 * device's status and async-exception events drive a ManualResetEventSlim used for the connect
 * wait. A failure event is prepared first and replaced by a success event on success; the finally
 * block raises whichever one is current on every exit path.
 */
using System;
using System.Reflection;
using System.Threading;

using Peldatro.ApplicationLog;
using Peldatro.Camera;
using Peldatro.CamSearch;
using Peldatro.Net;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.NetworkDeviceInfo;
using Peldatro;
using VideoSource;

namespace ElbeTo
{
  public static class SetDefaultOperation
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public static void Execute(IAMCamera device, bool saveNetworkSettings, CancellationToken operationWaitCancelToken, StateCallback operationState)
    {
      // Set by a Connected status or by an asynchronous call error, and reset by any other status.
      // The connect wait below blocks on it.
      ManualResetEventSlim deviceConnectEvent = new ManualResetEventSlim(false);
      IAMAppEvent resetEvent = new LogEvents.DeviceResetSettingsFailure(device);
      // These handlers are attached for this call and removed in the finally block.
      void OnCamStatusChanged(object sender, object status)
      {
        if (log.IsDebugEnabled)
        {
          IAMCamera cam = sender as IAMCamera;
          if (null != cam)
          {
            log.DebugFormat(LogMessages.Log_DeviceStatusChanged, cam.conString.ip, MACAddress.MacAddressToString(cam.MacAddress, ":"), status);
          }
        }
        switch ((ConStatus)status)
        {
          case ConStatus.Connected:
            deviceConnectEvent.Set();
            break;
          case ConStatus.Disconnected:
          case ConStatus.Reconnect:
          case ConStatus.Connecting:
            deviceConnectEvent.Reset();
            break;
          default:
            deviceConnectEvent.Reset();
            break;
        }
      }

      void OnAsyncCallException(IAMCamera sender, Peldatro.Camera.ExceptionDescription description)
      {
        ExceptionManager.Publish(description.Exception);
        // Setting the event here releases the connect wait when an error occurs. The status check
        // after the wait then reports failure.
        deviceConnectEvent.Set();
      }

      device.CamStatusChanged += OnCamStatusChanged;
      device.AsyncCallException += OnAsyncCallException;

      try
      {
        if (log.IsDebugEnabled)
        {
          log.DebugFormat(LogMessages.Log_SetDeviceDefaultSettings, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));
        }
        // Wait throws OperationCanceledException when the token is cancelled, and the outer catch
        // turns that into a failure message.
        if (ConStatus.Connected != device.status)
        {
          if (null != operationState)
          {
            operationState(Messages.Msg_DeviceConnection);
          }
          device.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, new TimeSpan(0, 1, 0));
          deviceConnectEvent.Wait(operationWaitCancelToken);
        }

        // Checked again because the wait also ends on an async call error, which leaves the device
        // unconnected.
        if (ConStatus.Connected != device.status)
        {
          if (null != operationState)
          {
            operationState(Messages.Msg_OperationFailure);
          }
          return;
        }

        if (null != operationState)
        {
          operationState(Messages.Msg_SetDefaultSettings);
        }

        // Read before the reset, so the old address can be compared with the new one and the old
        // settings reapplied afterwards.
        IAMNetworkOptions networkConfig = device.GetNetworkConfig();
        device.SetDefaultParameter(saveNetworkSettings, true);
        // Waits for the device to reboot. Cancelling the token cuts the wait short, but the search
        // below still runs.
        operationWaitCancelToken.WaitHandle.WaitOne(device.RebootInterval);

        if (null != operationState)
        {
          operationState(Messages.Msg_DeviceSearch);
        }

        DeviceInfo deviceInfo = DeviceFinderByMac.FinDeviceByMac(device, operationWaitCancelToken, log);

        if (null == deviceInfo)
        {
          if (null != operationState)
          {
            operationState(Messages.NotAwailableAfterOperation);
          }
          return;
        }
        
        // If the device keeps the same address after the reset, that counts as success and no
        // further steps are taken.
        if (deviceInfo.IPAddress == networkConfig.IP)
        {
          if (null != operationState)
          {
            operationState(Messages.Msg_OperationSuccess);
          }
          resetEvent = new LogEvents.DeviceResetSettingsSuccessful(device);
        }
        else
        {
          // When saveNetworkSettings is false, a changed address is accepted as the result of the
          // reset and is still reported as success.
          if (saveNetworkSettings)
          {
            try
            {
              if (null != operationState)
              {
                operationState(Messages.Msg_DeviceConnection);
              }
              // Connects at the address the device now answers on, using the default credentials,
              // then reapplies the configuration read before the reset.
              ConString conString = DeviceFinderByMac.CreateConString(new DeviceNode(deviceInfo), deviceInfo.IPAddress);
              conString.login = ConstantApp.DefaultLogin;
              conString.password = ConstantApp.DefaultPassword;
              device.Connect(conString);
              device.SetNetworkConfig(networkConfig);
              if (null != operationState)
              {
                operationState(Messages.Msg_OperationSuccess);
              }
              resetEvent = new LogEvents.DeviceResetSettingsSuccessful(device);
            }
            catch (ThreadAbortException)
            {
              return;
            }
            catch (Exception exc)
            {
              if (null != operationState)
              {
                operationState(Messages.Msg_OperationFailure);
              }
              resetEvent = new LogEvents.DeviceResetSettingsFailure(device);
              ExceptionManager.Publish(exc);
            }
          }
          else
          {
            if (null != operationState)
            {
              operationState(Messages.Msg_OperationSuccess);
            }
            resetEvent = new LogEvents.DeviceResetSettingsSuccessful(device);
          }
        }
      }
      catch (ThreadAbortException)
      {
        return;
      }
      catch (Exception exc)
      {
        if (null != operationState)
        {
          operationState(Messages.Msg_OperationFailure);
        }
        ExceptionManager.Publish(exc);
      }
      finally
      {
        // The handlers are removed before the event is disposed, so a late status change cannot
        // touch the disposed event.
        device.CamStatusChanged -= OnCamStatusChanged;
        device.AsyncCallException -= OnAsyncCallException;
        deviceConnectEvent.Dispose();
        // Raises the failure event unless a success path replaced it, including after the early
        // returns.
        AppEvents.OnAppEvent(resetEvent);
      }
    }
  }
}
