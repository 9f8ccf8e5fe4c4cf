/*
 * Keeps the program's list of discovered devices, where each DeviceNode groups the DeviceInfo
 * records that IsSameDevice matches to one device. DeviceFinded, DeviceUpdated and DeviceLost each
 * lock the list and find the matching node. They then add a record to it, mark one lost, or create
 * a new node. Subscribers hear of changes through DeviceNodeAdded, DeviceNodeChanged and
 * DevicesCleaned, which are raised while the lock is still held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using Peldatro;
using Peldatro.Net;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using VideoSource;

namespace ElbeTo
{
  //=====================================
  internal class DevicesList
  {
    #region Объявление переменных

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Also serves as the lock object for every method here that reads or changes the list.
    /// </summary>
    private List<DeviceNode> nodes = new List<DeviceNode>();

    #endregion

    #region Конструкторы и деструкторы

    public DevicesList() { }

    #endregion

    #region Свойства

    /// <summary>
    /// Hands out the live list itself, without taking the lock.
    /// </summary>
    public List<DeviceNode> List { get { return nodes; } }

    public int DevicesCount
    {
      get
      {
        lock (nodes)
          return nodes.Count;
      }
    }

    #endregion

    #region Вспомогательные методы

    /// <summary>
    /// Counts the entries of the shared configuration's device list whose Model equals the argument
    /// exactly; for example, three nodes of which two have that model give 2.
    /// </summary>
    public int CountOfModel(string model)
    {
      lock (nodes)
        return SharedConfig.Instance.Devices.List.FindAll(x => x.Model == model).Count;

    }

    public void DevicesClear()
    {
      // The cleared notification is raised inside the lock, so subscribers see an empty list that
      // no discovery handler can refill meanwhile.
      lock (nodes)
      {
        nodes.Clear();

        OnDevicesCleaned();
      }
    }

    #endregion

    #region Events

    #region DeviceNodeChanged
    public delegate void DeviceNodeChangedDelegate(DeviceInfo oldDeviceInfo, DeviceNode deviceNode);

    public event DeviceNodeChangedDelegate DeviceNodeChanged;

    /// <summary>
    /// The delegate is copied first, so a subscriber removed on another thread between the check
    /// and the call cannot lead to a null call.
    /// </summary>
    private void OnDeviceNodeChanged(DeviceInfo oldDeviceInfo, DeviceNode deviceNode)
    {
      DeviceNodeChangedDelegate handler = DeviceNodeChanged;
      
      if (handler != null)
        handler(oldDeviceInfo, deviceNode);
    }

    #endregion

    #region DeviceNodeAdded

    public delegate void DeviceNodeAddedDelegate(DeviceNode deviceNode);

    public event DeviceNodeAddedDelegate DeviceNodeAdded;

    private void OnDeviceNodeAdded(DeviceNode deviceInfo)
    {
      if (DeviceNodeAdded != null)
        DeviceNodeAdded(deviceInfo);
    }

    #endregion

    #region DevicesCleaned

    public event Action DevicesCleaned;

    private void OnDevicesCleaned()
    {
      if (DevicesCleaned != null)
        DevicesCleaned();
    }

    #endregion 

    #endregion

    #region Обработчики событий обнаружения, обновления, потери устройств

    /// <summary>
    /// A record for a known device is merged into its node, and the equivalent record the node held
    /// before is passed to subscribers as the old value. A record for an unknown device creates and
    /// announces a new node.
    /// </summary>
    public void DeviceFinded(Object sender, DeviceInfo deviceInfo)
    {
      lock (nodes)
      {
        DeviceNode candidate = nodes.Find(n => n.IsSameDevice(deviceInfo));

        if (candidate != null)
        {
          DeviceInfo oldDeviceInfo = candidate.GetEquivalentDeviceInfo(deviceInfo);

          candidate.AddDeviceInfo(deviceInfo);

          OnDeviceNodeChanged(oldDeviceInfo, candidate);
        }
        else
        {
          nodes.Add(new ElbeTo.DeviceNode(deviceInfo));
          // Last() is the node just added, because the add and this read happen under the same
          // lock.
          OnDeviceNodeAdded(nodes.Last());
        }
      }
    }

    /// <summary>
    /// Only marks the node's matching record as lost, and the node stays in the list. If either the
    /// node or the equivalent record is missing, a warning is logged and no event is raised.
    /// </summary>
    public void DeviceLost(Object sender, DeviceInfo deviceInfo)
    {
      lock (nodes)
      {
        DeviceNode candidate = nodes.Find(n => n.IsSameDevice(deviceInfo));

        if (candidate != null)
        {
          DeviceInfo eqDevice = candidate.GetEquivalentDeviceInfo(deviceInfo);

          if (eqDevice != null)
          {
            candidate.SetDeviceInfoLost(eqDevice, true);

            OnDeviceNodeChanged(eqDevice, candidate);
          }
          else
            log.WarnFormat("Интерфейс {0}({1}) в элементе списка не найден, отметка о потере устройства не устанавливается.",
                           deviceInfo.IPAddress, MACAddress.MacAddressToString(deviceInfo.MacAddress, "-"));
        }
        else
          log.WarnFormat("Не найден элемент списка для устройства {0}({1}), отметка о потере устройства не устанавливается.",
                         deviceInfo.IPAddress, MACAddress.MacAddressToString(deviceInfo.MacAddress, "-"));
      }
    }

    /// <summary>
    /// Unlike DeviceFinded, an update for an unknown device creates no node and only logs a
    /// warning.
    /// </summary>
    public void DeviceUpdated(Object sender, DeviceInfo deviceInfo)
    {
      lock (nodes)
      {
        DeviceNode candidate = nodes.Find(n => n.IsSameDevice(deviceInfo));

        if (candidate != null)
        {
          DeviceInfo oldDeviceInfo = candidate.GetEquivalentDeviceInfo(deviceInfo);

          candidate.AddDeviceInfo(deviceInfo);

          OnDeviceNodeChanged(oldDeviceInfo, candidate);
        }
        else
          log.WarnFormat("Не найден элемент списка для устройства {0}({1}), обновление элемента списка не выполняется.",
                         deviceInfo.IPAddress, MACAddress.MacAddressToString(deviceInfo.MacAddress, "-"));
      }
    }

    #endregion
  }
}
