/*
 * Adds network timeout settings to the transmitted parameters for API requests.
 */
using VideoSource;

namespace Peldatro.BSeries.API
{
    public interface IAPITransmittedParameters : ITransmittedParameters
    {
        INetworkTimeoutAggregator NetworkTimeouts { get; }
    }
}
