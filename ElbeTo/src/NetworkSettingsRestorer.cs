/*
 * Checks that a camera can still be reached at the IP address of a given network configuration
 * and, if not, puts that configuration back. SetNetworkConfig first pings the configured address
 * and stops if it answers. Otherwise it searches for the device by MAC address. When the device
 * turns up at a different address, it repoints the camera's connection there and writes the saved
 * configuration to it. Progress is reported through the ShowMessage event.
 */
using System;
using System.Threading;
using System.Net.NetworkInformation;

using VideoSource;
using Peldatro;
using Peldatro.Camera;
using Peldatro.CamSearch;
using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace ElbeTo
{
  //=====================================
  class NetworkSettingsRestorer
  {
    #region Объявление делегатов и событий
    
    public delegate void ShowMessageDelegate(String messageText);
    public event ShowMessageDelegate ShowMessage;

    #endregion

    #region Объявление переменных

    /// <summary>
    /// Set by each SetNetworkConfig call to the camera being checked.
    /// </summary>
    private IAMCamera device;
    #endregion

    #region Обработчики событий

    #region Events

    /// <summary>
    /// Exceptions from a subscriber are swallowed, so a failing message display cannot interrupt
    /// the restore.
    /// </summary>
    private void OnShowMessage(String messageText)
    {
      ShowMessageDelegate handler = ShowMessage;
      if (handler != null)
      try
      {
        handler(messageText);
      }
      catch { }
    }
    #endregion
    #endregion

    #region Конструкторы и деструкторы

    public NetworkSettingsRestorer()
    {
    }

    #endregion

    #region Вспомогательные методы

    /// <summary>
    /// The method ends with no further action in three cases: the device answers the ping, the MAC
    /// search finds nothing, or the device is found at the configured IP. The optional searcher is
    /// handed on to the MAC search.
    /// </summary>
    public void SetNetworkConfig(IAMCamera device, IAMNetworkOptions networkConfig, ILog log, CancellationToken operationWaitCancelToken, CamsBackgroundSearch searcher = null)
    {
        OnShowMessage(Messages.Msg_NetworkSettingsCheck);

        this.device = device;


        using (MultiplePing pingSender = new MultiplePing())
        {
            /* Устройство доступно? */
            var reply = pingSender.Send(networkConfig.IP, 10000, 500);
            if (reply.Status == IPStatus.Success)
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat(LogMessages.Log_DeviceIsAvailable, MACAddress.MacAddressToString(device.MacAddress, ":"), networkConfig.IP);
                return;
            }
        }

        /* Устройство не доступно */
        if (log.IsDebugEnabled)
            log.DebugFormat(LogMessages.Log_DeviceIsNotAvailable, MACAddress.MacAddressToString(device.MacAddress, ":"), networkConfig.IP);
        OnShowMessage(Messages.Msg_DeviceSearch);

        /* Ищем устройство обновленное устройство на предмет совпадения MAC-адреса и заданного */
        var deviceFinder = new DeviceFinderOnMacAddress(device.MacAddress, log);
        var newDevice = deviceFinder.Find(operationWaitCancelToken, searcher, 90000);
        if (newDevice != null)
        {
            if (newDevice.IPAddress != networkConfig.IP)
            {
                /* Устройство найдено с отличным IP-адресом, устанавливаем старый IP-адрес  и остальные сетевые параметры */
                if (log.IsDebugEnabled)
                    log.DebugFormat(LogMessages.Log_DeviceFound, MACAddress.MacAddressToString(device.MacAddress, ":"), newDevice.IPAddress);

                OnShowMessage(Messages.Msg_NetworkSettingsSet);
                // The connection string is changed and the camera reconnected only when the IP,
                // data port or web port differ from where the device was found. Otherwise the
                // existing connection is reused.
                if (device.conString.ip != newDevice.IPAddress || device.conString.port != newDevice.DataPort || device.conString.HttpPort != newDevice.WebPort)
                {
                    device.conString.ip = newDevice.IPAddress;
                    device.conString.port = (UInt16)newDevice.DataPort;
                    device.conString.HttpPort = (UInt16)newDevice.WebPort;
                    device.ReconnectCam(0);
                }

                try
                {
                    // Writes the configuration saved before the check, which moves the device back
                    // to the configured address.
                    device.SetNetworkConfig(networkConfig);
                    if (log.IsDebugEnabled)
                        log.DebugFormat(LogMessages.Log_DeviceNetworkSettingsRestoringSuccess, MACAddress.MacAddressToString(device.MacAddress, ":"));
                }
                catch (ThreadAbortException)
                {
                    // Thread aborts go on to the caller. Any other failure to write the
                    // configuration is published with the device's MAC address, and the method
                    // then returns normally.
                    throw;
                }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new DeviceNetworkSettingsRestoringException(device.MacAddress, exc));
                }
            }
            else
            {
                /* Устройство доступно */
                if (log.IsDebugEnabled)
                    log.DebugFormat(LogMessages.Log_DeviceIsAvailable, MACAddress.MacAddressToString(device.MacAddress, ":"), networkConfig.IP);
            }
        }
    }
    #endregion
  }
}
