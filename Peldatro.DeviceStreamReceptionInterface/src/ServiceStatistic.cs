/*
 * Snapshot of service load: process memory, client counts keyed by string, device context count,
 * queue lengths and thread counts, filled in by whoever builds it.
 */
using System.Collections.Generic;

namespace Peldatro.DeviceStreamReceptionInterface
{
    public class ServiceStatistic
    {
        /// <summary>
        /// Used memory in bytes
        /// </summary>
        public long UsedMemory { get; set; }
        public Dictionary<string, int> ClientsForVideoTotal { get; set; }
        public Dictionary<string, int> ClientsForSettingsTotal { get; set; }
        public int DeviceContextsTotal { get; set; }
        public Dictionary<string, Dictionary<string, int>> DevicesAndClients { get; set; }
        public int UdpQueueLength { get; set; }
        public int TcpQueueLength { get; set; }
        public int UdpThreadsCount { get; set; } = 0;
        public int TcpThreadsCount { get; set; } = 0;
        public ServiceStatistic()
        {
            // Memory is sampled once, at construction; the dictionaries stay null until assigned.
            this.UsedMemory = System.Diagnostics.Process.GetCurrentProcess().PrivateMemorySize64;
        }
    }
}
