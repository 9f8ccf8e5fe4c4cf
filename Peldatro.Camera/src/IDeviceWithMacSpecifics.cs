/*
 * Declares a camera contract that can also fill in the camera's MAC, either blocking or as a
 * cancellable task, and supports disposal and cloning.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.Camera
{
    public interface IDeviceWithMacSpecifics : IAMCamera, IDisposable, ICloneable
    {
        void FillCamMAC(NetworkTimeoutAggregator networkTimeouts = null);
        Task FillCamMacAsync(NetworkTimeoutAggregator networkTimeouts = null, CancellationToken cancelToken = default);
    }
}
