/*
 * A ConString for a device reached over the VPN, identified by its LAN MAC so that its tunnel IP
 * can change without losing the device. Each read of ip asks VpnIpToMacMapper for the tunnel IP
 * now mapped to that MAC, at most once per 100 ms. A new value is stored in the base ip and
 * reported through ConStringFactory.NotifyVpnIpChanged. RegistrationIP, the external address the
 * device registered from, and the MAC take part in equality and cloning alongside the base fields.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    /// Реализация ConString, включающая в себя индентификацию устройства через VPN, в случае возможного изменения IP-адреса
    /// </summary>
    [Serializable]
    [DataContract]
    public class VpnConString : ConString
    {
        /// <summary>
        /// MAC-адрес устройства в локальной сети
        /// </summary>
        [DataMember]
        private byte[] _lanMac;

        /// <summary>
        /// Время последнего обновления VpnIP
        /// </summary>
        [DataMember]
        private DateTime _vpnIpRefreshTime = DateTime.MinValue;

        /// <summary>
        /// Минимальный интервал между обновлениями VpnIP
        /// </summary>
        [DataMember]
        private static int _vpnIpRefreshMinIntervalMs = 100;

        /// <summary>
        /// Внешний IP регистрации устройства на VPN-сервере.
        /// </summary>
        [DataMember] 
        private string _registrationIp = "";

        /// <summary> 
        /// Проверка на регистрацию устройства на VPN-сервере
        /// </summary>
        public bool IsRegisteredOnVpnServer
        {
            get
            {
                // Performs a full mapper lookup by MAC, which may refresh the client list and wait
                // for pending MAC updates.
                return !string.IsNullOrEmpty(VpnIpToMacMapper.Instance.GetDeviceVpnIpByMac(_lanMac));
            }
        }

        public byte[] LanMac
        {
            get
            {
                return _lanMac;
            }
            set
            {
                _lanMac = value;
            }
        }

        public string RegistrationIP
        {
            get
            {
                return _registrationIp;
            }
            set
            {
                _registrationIp = value;
            }
        }
        public override string ip
        {
            get
            {
                // Refreshing here means callers see the latest tunnel address, within the refresh
                // interval, without dealing with the mapper themselves.
                RefreshVpnIp();
                return base.ip;
            }
            set
            {
                base.ip = value;
            }
        }

        public VpnConString()
        {}

        /// <summary>
        /// Both constructors reject an empty IP or a null MAC with ArgumentException. They then
        /// resolve the current tunnel IP with notification turned off, so construction never raises
        /// VpnIpChanged.
        /// </summary>
        public VpnConString(string vpnIp, byte[] lanMac)
        {
            if (string.IsNullOrEmpty(vpnIp))
            {
                throw new ArgumentException("VpnConString.ip");
            }

            if (lanMac == null)
            {
                throw new ArgumentException("VpnConString.LanMac");
            }

            base.ip = vpnIp;
            LanMac = lanMac;

            RefreshVpnIp(false);
        }

        public VpnConString(string vpnIp, string registrationIp, byte[] lanMac)
        {
            if (string.IsNullOrEmpty(vpnIp))
            {
                throw new ArgumentException("VpnConString.ip");
            }

            if (string.IsNullOrEmpty(registrationIp))
            {
                throw new ArgumentException("VpnConString.RegistrationIP");
            }

            if (lanMac == null)
            {
                throw new ArgumentException("VpnConString.LanMac");
            }

            base.ip = vpnIp;
            RegistrationIP = registrationIp;
            LanMac = lanMac;

            RefreshVpnIp(false);
        }

        private void RefreshVpnIp(bool notifyIpChanged = true)
        {
            // base.ip is used throughout rather than ip, because the overridden getter would call
            // back into this method.
            string oldIp = base.ip;

            try
            {
                // Throttle: with the 100 ms interval, a second read 40 ms after a lookup returns
                // the stored IP without asking the mapper. The time is recorded only after a
                // lookup actually runs.
                if ((DateTime.Now - _vpnIpRefreshTime).TotalMilliseconds < _vpnIpRefreshMinIntervalMs)
                {
                    return;
                }

                string realIp = "";

                realIp = VpnIpToMacMapper.Instance.GetDeviceVpnIpByMac(_lanMac);

                bool vpnIpObtained = !string.IsNullOrEmpty(realIp);

                _vpnIpRefreshTime = DateTime.Now;

                // An empty mapper result keeps the last known IP instead of clearing it.
                if (vpnIpObtained && base.ip != realIp)
                {
                    base.ip = realIp;
                    if (notifyIpChanged)
                    {
                        ConStringFactory.NotifyVpnIpChanged(oldIp, realIp, _lanMac, _registrationIp);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are published rather than thrown, so reading ip never throws from here.
                ExceptionManager.Publish(new RefreshVpnIpException(oldIp, _registrationIp, _lanMac, ex));
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ RegistrationIP.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is VpnConString)
            {
                return this == (VpnConString)obj;
            }
            return base.Equals(obj);
        }

        public static bool operator == (VpnConString left, VpnConString right)
        {
            // object.Equals handles the null cases without re-entering this operator: both null
            // gives true, and one null gives false.
            if (Equals(left, null) || Equals(right, null))
            {
                return Equals(left, right);
            }

            // The cast selects the base type's comparison for the shared fields instead of
            // recursing into this operator.
            return left.RegistrationIP == right.RegistrationIP &&
                ToolsClass.CompareMac(left.LanMac, right.LanMac) &&
                ((ConString)left == (ConString)right);
        }
        
        public static bool operator !=(VpnConString left, VpnConString right)
        {
            return !(left == right);
        }

        public override object Clone()
        {
            VpnConString vpnConString = base.Clone<VpnConString>();
            vpnConString.RegistrationIP = RegistrationIP;
            // ToArray gives the clone its own MAC array, so changing one copy's bytes does not
            // affect the other.
            vpnConString.LanMac = LanMac == null ? null : LanMac.ToArray();
            return vpnConString;
        }

        public override string ToString()
        {
            // Reading ip here can trigger a refresh, so the text shows the current tunnel IP in
            // the form "vpnIp (registrationIp):port".
            return string.Format("{0} ({1}):{2}", ip, RegistrationIP, port);
        }
    }
}
