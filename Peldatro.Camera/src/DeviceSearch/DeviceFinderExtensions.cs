/*
 * Helpers that run a device finder until the first device matching a predicate appears, either
 * blocking or asynchronously. Both variants subscribe a handler to DeviceFound that stores the
 * match and cancels the search token. They then repeat FindAsync for up to maxAttempts rounds and
 * stop as soon as a match is stored. The handler is detached afterwards, and null is returned when
 * no attempt finds a match.
 */
using System;
using System.Threading.Tasks;
using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;

namespace Peldatro.Camera.DeviceSearch
{
    public static class DeviceFinderExtensions
    {
        public static DeviceInfo FindByMacAddress(this IDeviceFinder finder, MacAddress macAddress, int timeoutMs, int maxAttempts = 1)
        {
            // Builds a MacAddress from each device's MacAddress value and relies on MacAddress
            // equality.
            return finder.FindFirst(device => new MacAddress(device.MacAddress) == macAddress, timeoutMs, maxAttempts);
        }

        public static async Task<DeviceInfo> FindByMacAddressAsync(this IDeviceFinder finder, MacAddress macAddress, int timeoutMs, int maxAttempts = 1, System.Threading.CancellationToken cancellationToken = default)
        {
            return await finder.FindFirstAsync(device => new MacAddress(device.MacAddress) == macAddress, timeoutMs, maxAttempts, cancellationToken).ConfigureAwait(false);
        }

        public static DeviceInfo FindFirst(this IDeviceFinder finder, Func<DeviceInfo, bool> condition, int timeoutMs, int maxAttempts = 1)
        {
            if (finder == null)
                throw new ArgumentNullException(nameof(finder));
            if (condition == null)
                throw new ArgumentNullException(nameof(condition));
            if (timeoutMs <= 0)
                throw new ArgumentOutOfRangeException(nameof(timeoutMs));
            if (maxAttempts <= 0)
                throw new ArgumentOutOfRangeException(nameof(maxAttempts));

            DeviceInfo result = null;
            var tokenSource = new System.Threading.CancellationTokenSource();
            // Cancelling after a match ends the running attempt early when this call's FindAsync
            // started the search. A later match before that takes effect would overwrite result.
            EventHandler<DeviceInfoEventArgs> deviceFound = (_, e) =>
            {
                if (condition(e.DeviceInfo))
                {
                    result = e.DeviceInfo;
                    tokenSource.Cancel();
                }
            };

            finder.DeviceFound += deviceFound;
            // Example: with maxAttempts 3 and timeoutMs 2000, up to three 2-second searches run
            // before null is returned.
            for (var attempt = 0; attempt < maxAttempts; attempt++)
            {
                try
                {
                    // Blocks the calling thread until the attempt ends. Every exception is
                    // swallowed, including the cancellation that follows a match and any timeout,
                    // so only result decides whether to retry.
                    finder.FindAsync(timeoutMs, tokenSource.Token).GetAwaiter().GetResult();
                }
                catch
                {
                }
                if (result != null)
                    break;
            }
            finder.DeviceFound -= deviceFound;

            return result;
        }

        public static async Task<DeviceInfo> FindFirstAsync(this IDeviceFinder finder,
            Func<DeviceInfo, bool> condition,
            int timeoutMs,
            int maxAttempts = 1,
            System.Threading.CancellationToken cancellationToken = default)
        {
            if (finder == null)
                throw new ArgumentNullException(nameof(finder));
            if (condition == null)
                throw new ArgumentNullException(nameof(condition));
            if (timeoutMs <= 0)
                throw new ArgumentOutOfRangeException(nameof(timeoutMs));
            if (maxAttempts <= 0)
                throw new ArgumentOutOfRangeException(nameof(maxAttempts));

            DeviceInfo result = null;
            // Linked to the caller's token, so either a match or the caller can cancel the search.
            // The caller's cancellation is then swallowed like any other failure rather than
            // thrown.
            var tokenSource = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            void DeviceFound(object _, DeviceInfoEventArgs e)
            {
                if (condition(e.DeviceInfo))
                {
                    result = e.DeviceInfo;
                    tokenSource.Cancel();
                }
            }

            finder.DeviceFound += DeviceFound;
            for (var attempt = 0; attempt < maxAttempts; attempt++)
            {
                try
                {
                    // Exceptions from this attempt are swallowed below, and only a stored result
                    // ends the loop early.
                    await finder.FindAsync(timeoutMs, tokenSource.Token).ConfigureAwait(false);
                }
                catch
                {
                }
                if (result != null)
                    break;
            }
            finder.DeviceFound -= DeviceFound;
            tokenSource.Dispose();

            return result;
        }
    }
}
