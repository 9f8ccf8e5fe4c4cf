/*
 * Keeps a lock-guarded list of device nodes that merges discovery reports into per-device entries
 * and raises events when an entry is added, changed or the list is cleared. DeviceFinded,
 * DeviceLost and DeviceUpdated have the (object, DeviceInfo) shape of event handlers. Each one
 * looks up the node whose IsSameDevice matches the incoming info, then merges the info, marks an
 * interface as lost, or logs a warning. Events are raised while the lock on the node list is held,
 * so subscribers run inside it. The List property returns the underlying list itself, without
 * taking the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Peldatro;
using Peldatro.NetworkDeviceInfo;
using log4net;

namespace ElbeTo
{
    class DevicesList
    {
        private static readonly ILog log = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        private List<DeviceNode> nodes = new List<DeviceNode>();

        public List<DeviceNode> List { get { return this.nodes; } }

        public int DevicesCount
        {
            get { lock (this.nodes) { return this.nodes.Count; } }
        }

        /// <summary>
        /// Counts matching entries in the shared configuration's device list rather than in
        /// this.nodes, so the lock here does not cover the data being counted.
        /// </summary>
        public int CountOfModel(string model)
        {
            lock (this.nodes)
            {
                return SharedConfig.Instance.Devices.List.FindAll
                    (x => x.Model == model).Count;
            }
        }

        public void DevicesClear()
        {
            lock (this.nodes)
            {
                this.nodes.Clear();

                // Raised inside the lock, so handlers see the empty list before any report can add
                // a node again.
                this.OnDevicesCleaned();
            }
        }

        public event DeviceNodeChangedDelegate DeviceNodeChanged;

        private void OnDeviceNodeChanged(DeviceInfo oldDeviceInfo, DeviceNode deviceNode)
        {
            if (this.DeviceNodeChanged != null)
                this.DeviceNodeChanged(oldDeviceInfo, deviceNode);
        }

        public event DeviceNodeAddedDelegate DeviceNodeAdded;

        private void OnDeviceNodeAdded(DeviceNode deviceInfo)
        {
            if (this.DeviceNodeAdded != null)
                this.DeviceNodeAdded(deviceInfo);
        }
        /// <summary>
        /// Old info comes first so a handler can compare it with the node's current state.
        /// </summary>
        public delegate void DeviceNodeChangedDelegate(DeviceInfo oldDeviceInfo, DeviceNode deviceNode);
        public delegate void DeviceNodeAddedDelegate(DeviceNode deviceNode);

        public event Action DevicesCleaned;

        private void OnDevicesCleaned()
        {
            if (this.DevicesCleaned != null)
                this.DevicesCleaned();
        }

        /// <summary>
        /// An existing node gets the info merged and DeviceNodeChanged is raised; otherwise a new
        /// node is appended and DeviceNodeAdded is raised.
        /// </summary>
        public void DeviceFinded(object sender, DeviceInfo deviceInfo)
        {
            lock (this.nodes)
            {
                var node = this.nodes.Find(n => n.IsSameDevice(deviceInfo));

                if (node != null)
                {
                    // Read before AddDeviceInfo so handlers get the pre-merge info; it can be
                    // null, since DeviceLost checks this same call for null.
                    var oldInfo = node.GetEquivalentDeviceInfo(deviceInfo);

                    node.AddDeviceInfo(deviceInfo);

                    this.OnDeviceNodeChanged(oldInfo, node);
                }
                else
                {
                    this.nodes.Add(new DeviceNode(deviceInfo));

                    // Last() is the node just added, because the add and this read happen under
                    // the same lock.
                    this.OnDeviceNodeAdded(this.nodes.Last());
                }
            }
        }

        /// <summary>
        /// Never removes a node: it flags the matching interface with SetDeviceInfoLost and raises
        /// DeviceNodeChanged, or only logs when no node or interface matches.
        /// </summary>
        public void DeviceLost(object sender, DeviceInfo deviceInfo)
        {
            lock (this.nodes)
            {
                var node = this.nodes.Find(n => n.IsSameDevice(deviceInfo));

                if (node != null)
                {
                    var oldInfo = node.GetEquivalentDeviceInfo(deviceInfo);

                    if (oldInfo != null)
                    {
                        node.SetDeviceInfoLost(oldInfo, true);

                        this.OnDeviceNodeChanged(oldInfo, node);
                    }
                    else
                    {
                        log.WarnFormat("Интерфейс {0}({1}) в элементе списка не найден, "
                            + "отметка о потере устройства не устанавливается.",
                            deviceInfo.IPAddress,
                            MACAddress.MacAddressToString(deviceInfo.MacAddress));
                    }
                }
                else
                {
                    log.WarnFormat("Не найден элемент списка для устройства {0}({1}), "
                        + "отметка о потере устройства не устанавливается.",
                        deviceInfo.IPAddress,
                        MACAddress.MacAddressToString(deviceInfo.MacAddress));
                }
            }
        }

        /// <summary>
        /// Matches and merges like DeviceFinded but never creates a node, so an update for an
        /// unknown device is only logged.
        /// </summary>
        public void DeviceUpdated(object sender, DeviceInfo deviceInfo)
        {

            lock (this.nodes)
            {
                var node = this.nodes.Find(n => n.IsSameDevice(deviceInfo));

                if (node != null)
                {
                    var oldInfo = node.GetEquivalentDeviceInfo(deviceInfo);

                    node.AddDeviceInfo(deviceInfo);

                    this.OnDeviceNodeChanged(oldInfo, node);
                }
                else
                {
                    log.WarnFormat("Не найден элемент списка для устройства {0}({1}), "
                        + "обновление элемента списка не выполняется.",
                        deviceInfo.IPAddress,
                        MACAddress.MacAddressToString(deviceInfo.MacAddress));
                }
            }
        }

    }
}
