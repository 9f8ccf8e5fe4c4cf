/*
 * Resets a camera to its default settings and then finds it again on the network. Execute connects
 * if needed, saves the current network configuration, asks for the reset, waits out the reboot and
 * looks the device up by MAC address. If the device comes back at a new IP and network settings
 * were to be kept, it reconnects there and writes the saved configuration back. The caller follows
 * progress through the optional operationState callback and gets the found DeviceInfo or null. A
 * success or failure application event is raised at the end in every case.
 */
using System;
using System.Threading;
using System.Reflection;

using VideoSource;
using Peldatro;
using Peldatro.Camera;
using Peldatro.ApplicationLog;
using Peldatro.NetworkDeviceInfo;
using Peldatro.CamSearch;
using Peldatro.Net;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace ElbeTo
{
  //=====================================
  /// <summary>Операция "Сброс настроек PELDATRO устройства" </summary>
  public static class SetDefaultOperation
  {
    #region Объявление переменных

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    #endregion

    #region Открытые методы

    public static DeviceInfo Execute(IAMCamera device, Boolean saveNetworkSettings,
                                     CancellationToken operationWaitCancelToken,
                                     StateCallback operationState)
    {
      // Signalled when the camera reports Connected or when an asynchronous call fails, so the
      // connect wait also ends on error.
      ManualResetEventSlim deviceConnectEvent = new ManualResetEventSlim(false);
      // Starts as the failure event and is replaced only on success paths, so every early exit or
      // exception reports failure.
      IAMAppEvent appEvent = new LogEvents.DeviceResetSettingsFailure(device);

      // Any status other than Connected returns the event to non-signalled, so only the latest
      // status counts.
      device.CamStatusChanged += (sender, status) =>
      {
        if (log.IsDebugEnabled)
        {
          IAMCamera iDevice = sender as IAMCamera;
          if (iDevice != null)
            log.DebugFormat(LogMessages.Log_DeviceStatusChanged, iDevice.conString.ip, MACAddress.MacAddressToString(iDevice.MacAddress, ":"), status);
        }

        switch ((ConStatus)status)
        {
          case ConStatus.Connected:
            deviceConnectEvent.Set();
            break;
          case ConStatus.ConnectionError:
          case ConStatus.Reconnect:
          case ConStatus.Disconnected:
            deviceConnectEvent.Reset();
            break;
          default:
            deviceConnectEvent.Reset();
            break;
        }
      };

      // Setting the event after publishing lets the connect wait end on an asynchronous failure.
      // The status check after the wait then finds the camera not connected and returns null.
      device.AsyncCallException += (sender, exceptionMessage) =>
        {
          ExceptionManager.Publish(exceptionMessage.Exception);
          deviceConnectEvent.Set();
        };

      DeviceInfo newDevice = null;

      try
      {
        if (log.IsDebugEnabled)
          log.DebugFormat(LogMessages.Log_SetDeviceDefaultSettings, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));

        if (device.status != ConStatus.Connected)
        {
          if (operationState != null)
            operationState(Messages.Msg_DeviceConnection);
          // Cancelling the token makes the following Wait throw OperationCanceledException, which
          // the outer catch turns into a failure message.
          device.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, new TimeSpan(0, 1, 0));

          // needs AsyncCallException processing with setting deviceConnectEvent into signaled state
          deviceConnectEvent.Wait(operationWaitCancelToken);
        }

        if (device.status != ConStatus.Connected)
        {
          if (operationState != null)
            operationState(Messages.Msg_OperationFailure);
          // The finally block still runs and raises the failure event.
          return null;
        }

        if (operationState != null)
          operationState(Messages.Msg_SetDefaultSettings);

        // Read before the reset, because the reset may change it. Its IP is later compared with
        // the address where the device reappears.
        IAMNetworkOptions deviceNetworkConfig = device.GetNetworkConfig();

        device.SetDefaultParameter(saveNetworkSettings, true);

        // Waits the device's reboot interval, or less if the token is cancelled. Cancellation
        // throws nothing here.
        operationWaitCancelToken.WaitHandle.WaitOne(device.RebootInterval);

        if (operationState != null)
          operationState(Messages.Msg_DeviceSearch);

        newDevice = DeviceFinderByMac.FinDeviceByMac(device, operationWaitCancelToken, log);

        if (newDevice == null)
        {
          if (operationState != null)
            operationState(Messages.NotAwailableAfterOperation);
        }
        else if (newDevice.IPAddress == deviceNetworkConfig.IP)
        {
          // Reappearing at the saved IP means the address survived the reset, so no restore is
          // needed.
          if (operationState != null)
            operationState(Messages.Msg_OperationSuccess);

          appEvent = new LogEvents.DeviceResetSettingsSuccessful(device);
        }
        else
        {
          // If settings are to be kept but the IP changed, the camera must be reached at its new
          // address to write them back. If they are not to be kept, a new address is the expected
          // outcome and counts as success.
          if (saveNetworkSettings)
          {
            try
            {
              if (operationState != null)
                operationState(Messages.Msg_DeviceConnection);

              // Built for the address where the device was found, and used with the fixed default
              // login and password.
              ConString newConnectString = DeviceFinderByMac.CreateConString(new DeviceNode(newDevice), newDevice.IPAddress);
              newConnectString.login = "admin";
              newConnectString.password = "admin";

              device.Connect(newConnectString);
              device.SetNetworkConfig(deviceNetworkConfig);

              if (operationState != null)
                operationState(Messages.Msg_OperationSuccess);

              appEvent = new LogEvents.DeviceResetSettingsSuccessful(device);
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
              if (operationState != null)
                operationState(Messages.Msg_OperationFailure);

              appEvent = new LogEvents.DeviceResetSettingsFailure(device);
              ExceptionManager.Publish(exc);
            }
          }
          else
          {
            if (operationState != null)
              operationState(Messages.Msg_OperationSuccess);

            appEvent = new LogEvents.DeviceResetSettingsSuccessful(device);
          }
        }
      }
      catch (ThreadAbortException) { }
      catch (Exception exc)
      {
        if (operationState != null)
          operationState(Messages.Msg_OperationFailure); 

        ExceptionManager.Publish(exc);
      }
      finally
      {
        AppEvents.OnAppEvent(appEvent);
      }

      // Returns the found device even when restoring the network settings failed. Returns null
      // when connecting failed, the device was not found, or an exception came before the search.
      return newDevice;
    }

    #endregion
  }
}
