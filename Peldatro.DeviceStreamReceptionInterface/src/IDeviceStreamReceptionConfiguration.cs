/*
 * Read-only settings an implementation supplies: host address, TCP and UDP ports, thread minimums,
 * RTP protocol, talk sender timeouts, mode and statistic logging.
 */
namespace Peldatro.DeviceStreamReceptionInterface
{
    public interface IDeviceStreamReceptionConfiguration
    {
        string HostIP { get; }
        int MinCompletionThreads { get; }
        int MinWorkerThreads { get; }
        string Mode { get; }
        VideoSource.NET_PROTOCOL_TYPE RtpProtocol { get; }
        bool StatisticLoggingEnabled { get; }
        int TalkSenderStartTimeout { get; }
        int TalkSenderTimeout { get; }
        int Tcpport { get; }
        int Udpport { get; }
    }
}
