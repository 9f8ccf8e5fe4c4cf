/*
 * Exposes a configuration file section as typed settings through
 * IDeviceStreamReceptionConfiguration. The static loader asks ConfigurationManager for the section
 * by name, and each property reads its value from the section indexer under its attribute name.
 * Any failure while loading reaches the caller as DeviceStreamConfigurationLoadException.
 */
using System;
using System.Configuration;
using Peldatro.DeviceStreamReceptionInterface;
using VideoSource;

namespace Peldatro.StreamInterface
{
    /// <summary>
    /// Настройки службы приёма потоков: секция "deviceStreamReceptionConfiguration" файла конфигурации.
    /// </summary>
    public class DeviceStreamReceptionConfiguration : ConfigurationSection, IDeviceStreamReceptionConfiguration
    {
        private const string SectionName = "deviceStreamReceptionConfiguration";

        /// <summary>
        /// host_ip and tcp_port are required, so loading fails when either attribute is absent; the
        /// other settings fall back to their declared defaults.
        /// </summary>
        [ConfigurationProperty("host_ip", IsRequired = true)]
        public string HostIP { get { return (string)this["host_ip"]; } }

        [ConfigurationProperty("tcp_port", IsRequired = true)]
        public int Tcpport { get { return (int)this["tcp_port"]; } }

        [ConfigurationProperty("udp_port", DefaultValue = 0)]
        public int Udpport { get { return (int)this["udp_port"]; } }

        [ConfigurationProperty("mode", DefaultValue = "")]
        public string Mode { get { return (string)this["mode"]; } }

        [ConfigurationProperty("rtp_protocol", DefaultValue = NET_PROTOCOL_TYPE.TCP)]
        public NET_PROTOCOL_TYPE RtpProtocol { get { return (NET_PROTOCOL_TYPE)this["rtp_protocol"]; } }

        [ConfigurationProperty("statistic_logging_enabled", DefaultValue = false)]
        public bool StatisticLoggingEnabled { get { return (bool)this["statistic_logging_enabled"]; } }

        [ConfigurationProperty("min_worker_threads", DefaultValue = 0)]
        public int MinWorkerThreads { get { return (int)this["min_worker_threads"]; } }

        [ConfigurationProperty("min_completion_threads", DefaultValue = 0)]
        public int MinCompletionThreads { get { return (int)this["min_completion_threads"]; } }

        [ConfigurationProperty("talk_sender_timeout", DefaultValue = 0)]
        public int TalkSenderTimeout { get { return (int)this["talk_sender_timeout"]; } }

        [ConfigurationProperty("talk_sender_start_timeout", DefaultValue = 0)]
        public int TalkSenderStartTimeout { get { return (int)this["talk_sender_start_timeout"]; } }

        public static IDeviceStreamReceptionConfiguration GetDeviceStreamReceptionConfiguration()
        {
            // The first catch rethrows the null-section exception unchanged, so only other loading
            // errors get wrapped with the section name.
            try
            {
                // The as cast gives null both when the section is absent and when it is declared
                // with another handler type, and both cases become a load error.
                var section = ConfigurationManager.GetSection(SectionName) as DeviceStreamReceptionConfiguration;
                if (section == null) throw new DeviceStreamConfigurationLoadException(SectionName);
                return section;
            }
            catch (DeviceStreamConfigurationLoadException) { throw; }
            catch (Exception ex) { throw new DeviceStreamConfigurationLoadException(SectionName, ex); }
        }
    }
}
