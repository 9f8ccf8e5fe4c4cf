/*
 * Connection string, user security level and camera support functions, grouped so they travel
 * together.
 */
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries
{
    public interface ITransmittedParameters
    {
        ConString conString { get; }
        UserSecurityLevelType SecurityLevel { get; }
        SupportFunctions CamSupportFunctions { get; }
    }
}
