/*
 * Checks whether a device answers a ping at the address in its target network configuration and,
 * if it does not, finds the device by MAC address and writes that configuration back to it.
 * SetNetworkConfig pings first and stops as soon as the device replies. Otherwise it searches by
 * MAC, points the device's connection string at the found address and ports, reconnects, and
 * applies the configuration. Progress texts go out through the ShowMessage event, which
 * OnShowMessage raises.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.NetworkDeviceInfo;
using Peldatro;
using Peldatro.Camera;
using Peldatro.Net;
using VideoSource;
using Peldatro.CamSearch;

namespace ElbeTo
{
  internal class NetworkSettingsRestorer
  {
    public delegate void ShowMessageDelegate(string messageText);
    /// <summary>
    /// Raised with a progress text before each stage: the settings check, the device search and the
    /// settings write.
    /// </summary>
    public event ShowMessageDelegate ShowMessage;

    private IAMCamera device = null;
    public void SetNetworkConfig(IAMCamera device, IAMNetworkOptions networkConfig, ILog log, CancellationToken operationWaitCancelToken, CamsBackgroundSearch searcher = null)
    {
      this.OnShowMessage(Messages.Msg_NetworkSettingsCheck);
      this.device = device;
      using (MultiplePing ping = new MultiplePing())
      {
        // A reply at the configured address means the device already uses the wanted settings, so
        // nothing is searched or written.
        if (IPStatus.Success == ping.Send(networkConfig.IP, 10000, 500).Status)
        {
          if (log.IsDebugEnabled)
          {
            log.DebugFormat(LogMessages.Log_DeviceIsAvailable, MACAddress.MacAddressToString(device.MacAddress, ":"), networkConfig.IP);
          }
          return;
        }
      }
      if (log.IsDebugEnabled)
      {
        log.DebugFormat(LogMessages.Log_DeviceIsNotAvailable, MACAddress.MacAddressToString(device.MacAddress, ":"), networkConfig.IP);
      }

      DeviceInfo foundDevice = null;
      this.OnShowMessage(Messages.Msg_DeviceSearch);
      // Null when no device with this MAC is found, and then the method ends without writing
      // anything or logging further.
      foundDevice = new DeviceFinderOnMacAddress(device.MacAddress, log).Find(operationWaitCancelToken, searcher, 90000);
      if (null != foundDevice)
      {
        // A device found at the configured address needs no change and is only logged as
        // available.
        if (foundDevice.IPAddress != networkConfig.IP)
        {
          if (log.IsDebugEnabled)
          {
            log.DebugFormat(LogMessages.Log_DeviceFound, MACAddress.MacAddressToString(device.MacAddress, ":"), foundDevice.IPAddress);
          }
          this.OnShowMessage(Messages.Msg_NetworkSettingsSet);
          // Reconnects only when the address, data port or web port differs, so a connection that
          // already matches is kept.
          if (device.conString.ip != foundDevice.IPAddress ||
              device.conString.port != foundDevice.DataPort ||
              device.conString.HttpPort != foundDevice.WebPort)
          {
            device.conString.ip = foundDevice.IPAddress;
            device.conString.port = (ushort)foundDevice.DataPort;
            device.conString.HttpPort = (ushort)foundDevice.WebPort;
            device.ReconnectCam(0);
          }
          try
          {
            // A failure here is wrapped with the device MAC and published rather than thrown, so
            // the caller sees no exception from the write step.
            device.SetNetworkConfig(networkConfig);
            if (log.IsDebugEnabled)
            {
              log.DebugFormat(LogMessages.Log_DeviceNetworkSettingsRestoringSuccess, MACAddress.MacAddressToString(device.MacAddress, ":"));
            }
          }
          catch (ThreadAbortException)
          {
            // Lets a thread abort pass through instead of being published as a restore failure by
            // the catch below.
            throw;
          }
          catch (Exception exc)
          {
            ExceptionManager.Publish(new DeviceNetworkSettingsRestoringException(device.MacAddress, exc));
          }
        }
        else
        {
          if (log.IsDebugEnabled)
          {
            log.DebugFormat(LogMessages.Log_DeviceIsAvailable, MACAddress.MacAddressToString(device.MacAddress, ":"), networkConfig.IP);
          }
        }
      }
    }

    private void OnShowMessage(string messageText)
    {
      // The delegate is copied before the check and the call, so an unsubscribe on another thread
      // cannot null it in between. Exceptions from handlers are discarded so the restore keeps
      // going.
      ShowMessageDelegate tmp = ShowMessage;
      if (null != tmp)
      {
        try
        {
          tmp(messageText);
        }
        catch { }
      }
    }
  }
}
