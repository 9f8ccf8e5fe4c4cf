/*
 * Contract for fetching one screenshot as bytes from a device given by connection string, MAC and
 * camera type, with optional resolution and cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.DeviceStreamReceptionInterface
{
    public interface IDeviceScreenshotClient
    {
        Task<byte[]> GetScreenshotAsync(ConString conString, byte[] deviceMac, CamType deviceType, VideoResolution resolution = null, CancellationToken ct = default(CancellationToken));
    }
}
