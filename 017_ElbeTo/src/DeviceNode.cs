/*
 * Groups all network interface records seen for one physical device and tracks, for each record,
 * whether it has left the network. Each incoming DeviceInfo is copied into a private subclass that
 * carries a lost flag. AddDeviceInfo either replaces a record with the same MAC and main interface
 * type in place or appends a new one. The lost-flag methods locate records through
 * GetEquivalentDeviceInfo, and the summary properties read the first record or join all of them.
 * The list infos is the only shared state and the lock for every member; Monitor locks are
 * reentrant, so members that call each other under the lock do not block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoSource;
using System.Reflection;
using Peldatro.NetworkDeviceInfo;
using log4net;

namespace ElbeTo {
    public class DeviceNode {
        private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        /// <summary>Класс адаптер для добавления в расширяемое поле в структуру данных об устройстве</summary>
        private class ExtDeviceInfo: DeviceInfo{
            /// <summary>Поле - отметка о том, что устройство ушло из сети</summary>
            public bool InfoLost {
                get;
                set;
            }

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="deviceInfo">Исходный объект данных об устройстве</param>
            public ExtDeviceInfo(DeviceInfo deviceInfo) {
                //Кеширование списка сетевых интерфейсов для передачи значений
                if (deviceInfo.NetworkInterfaces != null && deviceInfo.NetworkInterfaces.Count > 0) {
                    // Each interface is cloned so later changes to the source record's interface
                    // objects do not reach the stored copy; a null or empty source list leaves
                    // networkInterfaces untouched.
                    networkInterfaces = new List<NetworkInterfaceInfo>(deviceInfo.NetworkInterfaces.Count);
                    foreach(NetworkInterfaceInfo i in deviceInfo.NetworkInterfaces)
                        networkInterfaces.Add((NetworkInterfaceInfo)i.Clone());
                }

                // Copies every writable public instance property declared on DeviceInfo by
                // reflection; InfoLost is declared on this subclass and is never copied, so a new
                // copy always starts with InfoLost false.
                foreach (PropertyInfo pi in GetClassProperties()) {
                    if (pi.CanWrite) {
                        object nValue = pi.GetValue(deviceInfo, null);
                        string pName = pi.Name;
                        // The MAC array is cloned rather than shared; a null MAC is skipped, so
                        // MacAddress keeps the value it had after base construction.
                        if (pName== "MacAddress") {
                            if (nValue!=null) {
                                MacAddress = (byte[])((byte[])nValue).Clone();
                            }
                        }
                        else {
                            pi.SetValue(this, nValue, null);
                        }
                        
                    }
                }
            }

            private PropertyInfo[] GetClassProperties() {
                // DeclaredOnly limits the copy to properties declared on DeviceInfo itself, not on
                // its base types.
                return typeof(DeviceInfo).GetProperties( BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public );
            }
        }
        
        /// <summary>
        /// Holds only ExtDeviceInfo objects, because AddDeviceInfo wraps every record; the casts in
        /// the lost-flag methods depend on that.
        /// </summary>
        private List<DeviceInfo> infos = new List<DeviceInfo>();

        

        #region Getter/Setter properties
        public int DeviceInfoTotal { get { lock (infos) return infos.Count; }}

        /// <summary>
        /// Series, Model and Name come from the first record only; with no records they fall back
        /// to Unknown or an empty string.
        /// </summary>
        public VideoSource.CamType Series { get { lock (infos) return infos.Count > 0 ? infos[0].Series : VideoSource.CamType.Unknown; } }

        public string Model { get { lock (infos) return infos.Count > 0 ? infos[0].Model : ""; } }
        public string Name { get { lock (infos) return infos.Count > 0 ? infos[0].Name : ""; } }
        
        public string IPAddressPresent { get { lock (infos) return infos.Count > 0 ? string.Join(Environment.NewLine, infos.Select(i => i.IPAddress)) : ""; } }
        
        public string MacAddressPresent { get { lock (infos) return infos.Count > 0 ? string.Join(Environment.NewLine, infos.Select(i => Peldatro.MACAddress.MacAddressToString(i.MacAddress))) : ""; } }
        
        public string DataPortPresent { get { lock (infos) return infos.Count > 0 ? string.Join(Environment.NewLine, infos.Select(i => i.DataPort.ToString())) : ""; } }

        public string Login {
            get {
                lock (infos) {
                    // Returns the first non-empty login in list order, so records may disagree;
                    // the setter writes the same value into every record, and Password follows the
                    // same rule.
                    var info = infos.Find(i => { return !string.IsNullOrEmpty(i.Login); });
                    return info != null ? info.Login : "";
                }
            }
            set {
                lock(infos){
                    foreach (DeviceInfo di in infos) {
                        di.Login = value;
                    }
                }
            }
        }

        public string Password {
            get {
                lock (infos) {
                    var info = infos.Find(i => { return !string.IsNullOrEmpty(i.Password); });
                    return info != null ? info.Password : "";
                }
            }
            set {
                lock(infos){
                    foreach (DeviceInfo di in infos) {
                        di.Password = value;
                    }
                }
            }
        }

        /// <summary>
        /// Exact string match on IPAddress; returns the first match or null.
        /// </summary>
        public DeviceInfo this[string ipAddress]{
            get {
                lock(infos)
                    return infos.Find(i => { return (i.IPAddress == ipAddress); });
            }
        }
        #endregion

        /// <summary>
        /// The node starts with one record; AddDeviceInfo wraps its argument again, so the stored
        /// object is a further copy.
        /// </summary>
        public DeviceNode(DeviceInfo info) {
            AddDeviceInfo(new ExtDeviceInfo(info));      
        }

        #region Работа с устройствами

        /// <summary>Получить информацию об устройствах в сети.</summary>
        public IEnumerable<DeviceInfo> GetDeviceInfo(bool lost=true, bool nonlost=true){
            // Passing both flags false yields an empty sequence.
            lock(infos)
                return infos.Where(i => (lost&&IsDeviceInfoLost(i))||(nonlost&&!IsDeviceInfoLost(i))).ToList();
        }

        /// <summary>Добавить информацию об устройстве</summary>
        /// <param name="info">Информация об устройстве</param>
        public void AddDeviceInfo(DeviceInfo info){
            // A match needs the same main interface type and the same MAC bytes; both MAC arrays
            // must be non-null, since SequenceEqual throws on null.
            lock(infos){
                //Попытка найти такое же устройство которое
                //В массиве уже есть, если нашли то заменяем.
                int index = infos.FindIndex(i => { return (i.MainNetworkInterfaceType == info.MainNetworkInterfaceType) && i.MacAddress.SequenceEqual(info.MacAddress); });
                // Replacing at the same index keeps list order, which the first-record properties
                // rely on; the new wrapper resets the lost flag to false, as the debug message
                // reports.
                if (index > -1) {
                    //Если такой элемент есть то удаляем его и вставляем новый    
                    infos.RemoveAt(index);
                    infos.Insert(index, new ExtDeviceInfo(info));
                    if (log.IsDebugEnabled)
                        log.DebugFormat("Признак Lost для {0}({1}) установлен в False в связи с заменой DeviceInfo. Количество интерфейсов в списке: {2}.", info.IPAddress, Peldatro.MACAddress.MacAddressToString(info.MacAddress), infos.Count);
                }
                else{
                    // An unmatched record is appended with its lost flag false.
                    infos.Add(new ExtDeviceInfo(info));
                }
            }
        }

        /// <summary>Установить значение Lost для информации об устройстве в списке</summary>
        /// <param name="info">Информация об устройстве</param>
        public void SetDeviceInfoLost(DeviceInfo info, bool lostState)
        {
            lock (infos)
            {
                // Only the first equivalent record is updated; when none is found, nothing is
                // added and only a warning is logged.
                var equivInfo = GetEquivalentDeviceInfo(info);
                if (equivInfo!=null)
                {
                      ((ExtDeviceInfo)equivInfo).InfoLost = lostState;
                      if (log.IsDebugEnabled)
                          log.DebugFormat("Признак Lost для {0}({1}) установлен в {2}.", info.IPAddress, Peldatro.MACAddress.MacAddressToString(info.MacAddress), lostState);
                }
                else
                    log.WarnFormat("Не найден элемент списка для интерфейса {0}({1}), отметка о потере интерфейса не устанавливается.", info.IPAddress, Peldatro.MACAddress.MacAddressToString(info.MacAddress));
            }
        }

        /// <summary>Получить значение Lost для информации об устройстве в списке</summary>
        /// <param name="info">Информация об устройстве</param>
        public bool IsDeviceInfoLost(DeviceInfo info)
        {
            lock (infos)
            {
                    var equivInfo = GetEquivalentDeviceInfo(info);
                    // A record this node does not hold counts as lost.
                    return (equivInfo!=null)? ((ExtDeviceInfo)equivInfo).InfoLost : true;
            }
        }

        public bool IsDeviceInfoLost(int infoIndex)
        {
            lock (infos)
            {
                // An index at or past the end also counts as lost; with three records, index 3
                // returns true.
                return infoIndex < infos.Count ? ((ExtDeviceInfo)infos[infoIndex]).InfoLost : true;
            }
        }

        /// <summary>Получить информацию об эквивалентном интерфейсе</summary>
        /// <param name="deviceInfo">Информация об устройстве</param>
        public DeviceInfo GetEquivalentDeviceInfo(DeviceInfo deviceInfo)
        {
            lock (infos) {

                // Equivalence compares MAC bytes and the Type of the interface at
                // MainNetworkInterfaceIndex on each side, while AddDeviceInfo compares
                // MainNetworkInterfaceType; both indexes must be valid for their NetworkInterfaces
                // lists.
                return infos.Find(i => {
                    return (i.MacAddress.SequenceEqual(deviceInfo.MacAddress)) &&
                        (i.NetworkInterfaces[i.MainNetworkInterfaceIndex].Type == deviceInfo.NetworkInterfaces[deviceInfo.MainNetworkInterfaceIndex].Type);

                });
            }
        }

        /// <summary>Определить, является ли указанный элемент информации об устройстве информацией, полученной ранее об этом же устройстве</summary>
        /// <param name="info">Информация об устройстве</param>
        public bool IsSameDevice(DeviceInfo info) {
            lock (infos) {
                // True when any stored record's own IsSameDevice accepts info; false for an empty
                // list.
                return infos.Any( i => i.IsSameDevice( info ) );
            }
        }
        #endregion
    }
}
