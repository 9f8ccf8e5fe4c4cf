using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Peldatro;
using Peldatro.NetworkDeviceInfo;

namespace ElbeTo
{
    /// <summary>
    /// Предоставляет доступ к данным/обработчикам DeviceInfo, которые описывают
    /// одно и то же устройство, связанное с несколькими интерфейсами подключения.
    /// </summary>
    public class DeviceNode
    {
        // коллекция устройств
        private List<DeviceInfo> infos = new List<DeviceInfo>();

        // признак потери связи с устройством
        private class ExtDeviceInfo : DeviceInfo
        {
            public bool InfoLost { set; get; }

            public ExtDeviceInfo(DeviceInfo deviceInfo)
            {
                if (deviceInfo.NetworkInterfaces != null && deviceInfo.NetworkInterfaces.Count > 0)
                {
                    networkInterfaces = new List<NetworkInterfaceInfo>(deviceInfo.NetworkInterfaces.Count);
                    foreach (NetworkInterfaceInfo nic in deviceInfo.NetworkInterfaces)
                    {
                        networkInterfaces.Add((NetworkInterfaceInfo)nic.Clone());
                    }
                }
                foreach (PropertyInfo pi in GetClassProperties())
                {
                    if (pi.CanWrite)
                    {
                        object value = pi.GetValue(deviceInfo);
                        // объекты в свойствах могут ссылаться на элементы "чужих" классов, что может вызвать нарушение
                        // консистентности объектов, если внешний вызывающий код один из них изменит, будут ли изменены
                        // другие ссылочные объекты зависит от того кто, и как, организовал создание таких ссылок изначально.
                        // Здесь новый объект ссылается на общий внешний объект, т.о. при изменений свойства одного объекта
                        // изменится и соответствующее свойство другого объекта...
                        // Чтобы этого не произошло создается копия MacAddress, но это в данном случае даже не имеет смысла,
                        // так как не дает гарантии, например, на вложенные в MacAddress объекты...
                        if(pi.Name == "MacAddress")
                        {
                            if (value != null)
                            {
                                var array = (byte[])value;
                                MacAddress = (byte[])array.Clone();
                            }
                        }
                        else
                            pi.SetValue(this, value);
                    }
                }
            }

            private PropertyInfo[] GetClassProperties()
            {
                return typeof(DeviceInfo).GetProperties(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public);
            }
        }

        public int DeviceInfoTotal { get { lock(infos) return infos.Count; } }

        #region DeviceInfo properties
        // все DeviceInfo имеют одинаковые данные, поэтому здесь проверку не осуществляем, в обработчике нужно всегда проверять счетчик c использованием rwlock-объекта!
        public VideoSource.CamType Series { get { lock (infos) return infos.Count > 0 ? infos[0].Series : VideoSource.CamType.Unknown; } }
        public string Model { get { lock (infos) return infos.Count > 0 ? infos[0].Model : ""; } }
        // для прошитых устройств версия прошивки может быть различная, пусть выводится любая.
        public string FirmwareVersion { get { lock (infos) return infos.Count > 0 ? infos[0].FirmwareVersion ?? "" : ""; } }
        public string Name { get { lock (infos) return infos.Count > 0 ? infos[0].Name : ""; } }
        // в представлении отображается комплексный IP-адрес, включающий все интерфейсы
        public string IPAddressPresent { get { lock (infos) return infos.Count > 0 ? string.Join(Environment.NewLine, infos.Select(i => i.IPAddress)) : ""; } }
        // в представлении отображается комплексный MAC-адрес, включающий все интерфейсы
        public string MacAddressPresent { get { lock (infos) return infos.Count > 0 ? string.Join(Environment.NewLine, infos.Select(i => MACAddress.MacAddressToString(i.MacAddress, "-"))) : ""; } }
        // в представлении отображается комплексный порт, включающий все интерфейсы
        public string DataPortPresent { get { lock (infos) return infos.Count > 0 ? string.Join(Environment.NewLine, infos.Select(i => i.DataPort.ToString())) : ""; } }
        // выбирается первое не пустое значение
        public string Login { get { lock (infos) { var info = infos.Find(i => !string.IsNullOrEmpty(i.Login)); return info != null ? info.Login : "";} } set{lock(infos) foreach (var info in infos) info.Login = value;} }
        public string Password { get { lock (infos) { var info = infos.Find(i => !string.IsNullOrEmpty(i.Password)); return info != null ? info.Password : "";} } set{lock(infos) foreach (var info in infos) info.Password = value;} }
        #endregion

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DeviceNode(DeviceInfo info)
        {
            AddDeviceInfo(new ExtDeviceInfo(info));
        }

        #region DeviceInfo operations

        public IEnumerable<DeviceInfo> GetDeviceInfo(bool lost = true, bool nonlost = true)
        {
            lock (infos)
                return infos.Where(i => (lost && IsDeviceInfoLost(i)) || (nonlost && !IsDeviceInfoLost(i))).ToList();
        }

        public DeviceInfo this[string ipAddress]
        {
            get
            {
                lock (infos)
                    return infos.Find(i => i.IPAddress == ipAddress);
            }
        }

        public bool IsSameDevice(DeviceInfo info)
        {
            lock (infos)
                return infos.Any(i => i.IsSameDevice(info));
        }

        // добавляем DeviceInfo в список, если существует DeviceInfo с таким же MAC и тем же Type, то родной DeviceInfo удаляется и заменяется новым
        public void AddDeviceInfo(DeviceInfo info)
        {
            lock (infos)
            {
                int index = infos.FindIndex(i => i.MainNetworkInterfaceType == info.MainNetworkInterfaceType && i.MacAddress.SequenceEqual(info.MacAddress));
                if (index > -1)
                {
                    infos.RemoveAt(index);
                    infos.Insert(index, new ExtDeviceInfo(info));
                    if (log.IsDebugEnabled)
                        log.Debug($"Признак Lost для {info.IPAddress}({MACAddress.MacAddressToString(info.MacAddress, "-")}) установлен в False в связи с заменой DeviceInfo. Количество интерфейсов в списке: {infos.Count}.");
                }
                else
                    infos.Add(new ExtDeviceInfo(info));
            }
        }

        /// <summary>
        /// Устанавливает признак потери связи. Признак потери связи подразумевает что интерфейс из списка
        /// имеет равный MAC и тот же тип подключения.
        /// </summary>
        /// <param name="info">Описатель интерфейса устройства.</param>
        /// <param name="lostState">Устанавливаемое значение.</param>
        public void SetDeviceInfoLost(DeviceInfo info, bool lostState)
        {
            lock (infos)
            {
                DeviceInfo equalItem = GetEquivalentDeviceInfo(info);
                if (equalItem != null)
                {
                    ((ExtDeviceInfo)equalItem).InfoLost = lostState;
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Признак Lost для {0}({1}) установлен в {2}.", info.IPAddress, MACAddress.MacAddressToString(info.MacAddress, "-"), lostState);
                }
                else
                    log.WarnFormat("Не найден элемент списка для интерфейса {0}({1}), отметка о потере интерфейса не устанавливается.", info.IPAddress, MACAddress.MacAddressToString(info.MacAddress, "-"));
            }
        }
        /// <summary>
        /// Возвращает текущее значение признака потери связи.
        /// </summary>
        /// <param name="info">Описатель интерфейса устройства.</param>
        /// <returns>false - связь установлена,
        /// true - связь нарушена либо для переданного интерфейса не существует эквивалентного элемента списка.</returns>
        public bool IsDeviceInfoLost(DeviceInfo info)
            {
            lock (infos)
            {
                DeviceInfo equalItem = GetEquivalentDeviceInfo(info);
                return equalItem != null ? ((ExtDeviceInfo)equalItem).InfoLost : true;
            }
        }

        public bool IsDeviceInfoLost(int infoIndex)
        {
            lock (infos)
                return infoIndex < infos.Count ? ((ExtDeviceInfo)infos[infoIndex]).InfoLost : true;
        }

        #endregion

        // возвращает эквивалентное описание интерфейса
        public DeviceInfo GetEquivalentDeviceInfo(DeviceInfo deviceInfo)
        {
            lock (infos)
                return infos.Find(i => i.MacAddress.SequenceEqual(deviceInfo.MacAddress) && i.NetworkInterfaces[i.MainNetworkInterfaceIndex].Type == deviceInfo.NetworkInterfaces[deviceInfo.MainNetworkInterfaceIndex].Type);
        }
    }
}
