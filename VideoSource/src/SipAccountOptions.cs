using System;
using System.Collections.Generic;
using System.Text;

namespace VideoSource
{
    /// <summary>
    /// Settings for a SIP calling account and the list of numbers it can call. RegServerPort,
    /// ProxyServerPort, SipServerPort and ClientSipPort default to 5060, and StunServerPort
    /// defaults to 3478.
    /// </summary>
    public class SipAccountOptions
    {
        public bool IsAccountEnabled { get; set; }

        public virtual string DisplayName { get; set; }

        /// <summary>
        /// SIP address.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Optional authentication login.
        /// </summary>
        public string AuthLogin { get; set; }

        /// <summary>
        /// SIP password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Indicating whether the registration on the SIP server is enabled.
        /// </summary>
        public bool IsRegistrationEnabled { get; set; }

        /// <summary>
        /// Indicating whether the client should get register server address by DHCP.
        /// </summary>
        public virtual bool IsGetRegServerByDhcpEnabled { get; set; }

        /// <summary>
        /// Registration server address.
        /// </summary>
        public string RegServerUrl { get; set; }

        /// <summary>
        /// Registration server SIP port.
        /// </summary>
        public virtual int RegServerPort { get; set; } = 5060;

        /// <summary>
        /// Indicating whether the client should get proxy server address by DHCP.
        /// </summary>
        public virtual bool IsGetProxyServerByDhcpEnabled { get; set; }

        /// <summary>
        /// Proxy server address.
        /// </summary>
        public string ProxyServerUrl { get; set; }

        /// <summary>
        /// Proxy server SIP port.
        /// </summary>
        public int ProxyServerPort { get; set; } = 5060;

        /// <summary>
        /// SIP server address.
        /// </summary>
        public string SipServerUrl { get; set; }

        /// <summary>
        /// SIP server port.
        /// </summary>
        public int SipServerPort { get; set; } = 5060;

        /// <summary>
        /// Indicating whether the STUN is enabled.
        /// </summary>
        public bool IsStunEnabled { get; set; }

        /// <summary>
        /// STUN server address.
        /// </summary>
        public string StunServerUrl { get; set; }

        /// <summary>
        /// STUN server port.
        /// </summary>
        public int StunServerPort { get; set; } = 3478;

        /// <summary>
        /// Callee list.
        /// </summary>
        public List<Callee> Callees { get; set; }

        /// <summary>
        /// Default callees max count.
        /// </summary>
        public int CalleesMaxCount { get; set; }

        /// <summary>
        /// Client SIP port.
        /// </summary>
        public virtual int ClientSipPort { get; set; } = 5060;

        /// <summary>
        /// <see cref="CallStreamType"/>
        /// </summary>
        public CallStreamType StreamType { get; set; }

        /// <summary>
        /// A called number together with its enabled flag. Two callees are equal when both fields
        /// match.
        /// </summary>
        public class Callee
        {
            public bool IsEnabled { get; set; }

            public string Phone { get; set; } = "";

            public Callee()
            {
            }

            public Callee(bool isEnabled, string phone)
            {
                IsEnabled = isEnabled;
                Phone = phone;
            }

            public override string ToString()
            {
                // Produces text such as "Callee(IsEnabled=True, Phone=101)".
                StringBuilder result = new StringBuilder(GetType().Name + "(");
                result.AppendFormat("{0}={1}", nameof(IsEnabled), IsEnabled);
                result.AppendFormat(", {0}={1}", nameof(Phone), Phone);
                result.Append(")");
                return result.ToString();
            }

            public override bool Equals(object obj)
            {
                Callee other = obj as Callee;
                return other != null
                    && IsEnabled == other.IsEnabled
                    && Phone == other.Phone;
            }

            public override int GetHashCode()
            {
                // This combines the hash codes of both fields, so equal callees always give equal
                // hashes. EqualityComparer handles a null Phone.
                var hashCode = -959729075;
                hashCode = hashCode * -1521134295 + IsEnabled.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Phone);
                return hashCode;
            }

            public static bool operator ==(Callee left, Callee right)
            {
                // Uses object.Equals so that comparing with null does not call this operator
                // again. Two nulls are equal, and null against an instance is not.
                if (object.Equals(left, null) || object.Equals(right, null))
                {
                    return object.Equals(left, right);
                }
                return left.Equals(right);
            }

            public static bool operator !=(Callee left, Callee right)
            {
                return !(left == right);
            }
        }

        /// <summary>
        /// The numeric values are explicit and should be kept as they are, in case they are stored
        /// or exchanged.
        /// </summary>
        public enum CallStreamType
        {
            Undefined = 0,
            Main = 1,
            Alternative = 2,
            AudioOnly = 3
        }

        /// <summary>
        /// Password and AuthLogin are left out of this text, along with the proxy, STUN and callee
        /// settings.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder(GetType().Name + "(");
            s.AppendFormat("{0}={1}", nameof(IsAccountEnabled), IsAccountEnabled);
            s.AppendFormat(", {0}={1}", nameof(Login), Login);
            s.AppendFormat(", {0}={1}", nameof(ClientSipPort), ClientSipPort);
            s.AppendFormat(", {0}={1}", nameof(IsRegistrationEnabled), IsRegistrationEnabled);
            s.AppendFormat(", {0}={1}", nameof(RegServerUrl), RegServerUrl);
            s.AppendFormat(", {0}={1}", nameof(RegServerPort), RegServerPort);
            s.AppendFormat(", {0}={1}", nameof(SipServerUrl), SipServerUrl);
            s.AppendFormat(", {0}={1}", nameof(SipServerPort), SipServerPort);
            s.Append(")");
            return s.ToString();
        }
    }
}
