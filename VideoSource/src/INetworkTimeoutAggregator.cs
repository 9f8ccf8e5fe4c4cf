namespace VideoSource
{
    /// <summary>
    /// All network timeouts of a device: reachability, request and ping.
    /// </summary>
    public interface INetworkTimeoutAggregator : IRequestTimeout, IHostAccessibleTimeout, IPingTimeout
    {
    }
}
