using System;
using System.Text;

namespace Peldatro.Camera
{
	public class CloudSettings
    {
        /// <summary>
        /// Enable/disable NAT
        /// </summary>
        public bool ConnectEnabled { get; set; }

        /// <summary>
        /// Sends GET request to the server
        /// </summary>
        public bool? NonApiConfigureEnabled { get; set; }

        /// <summary>
        /// Name/address of cloud service
        /// </summary>
        public string ConfServer1 { get; set; }

		public string ConfServer2 { get;  set; }

        /// <summary>
        /// Name/address of media server
        /// </summary>
        public string MediaServer { get; set; }

        /// <summary>
        /// Default P2P service type
        /// </summary>
        public CloudType CloudServiceType { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder(
                String.Format("{0}(", GetType().Name));
            sb.AppendFormat("{0}={1}", nameof(ConnectEnabled), ConnectEnabled);
            sb.AppendFormat(", {0}={1}", nameof(NonApiConfigureEnabled), NonApiConfigureEnabled);
            sb.AppendFormat(", {0}={1}", nameof(ConfServer1), ConfServer1);
            sb.AppendFormat(", {0}={1}", nameof(ConfServer2), ConfServer2);
            sb.AppendFormat(", {0}={1}", nameof(MediaServer), MediaServer);
            sb.AppendFormat(", {0}={1}", nameof(CloudServiceType), CloudServiceType);
            sb.Append(")");
            return sb.ToString();
        }
	}
}
