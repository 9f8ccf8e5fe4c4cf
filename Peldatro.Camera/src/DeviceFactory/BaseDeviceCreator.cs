/*
 * Base for device creators. CreateDevice and CreateDeviceAsync reject a null connection string and
 * hand the real work to the abstract DoCreateDevice or DoCreateDeviceAsync that a subclass
 * supplies. Any failure goes through ThrowException, which looks inside the caught exception for
 * one of a fixed list of known types and rethrows the first it finds. Callers therefore see a
 * cancellation, unreachable host, HTTP or camera response error, or unsupported model rather than
 * a wrapper, and anything else is rethrown as caught. Subclasses read network timeouts from a
 * shared protected field.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using VideoSource;

namespace Peldatro.Camera.DeviceFactory
{
    public abstract class BaseDeviceCreator : IDeviceCreator
    {
        /// <summary>
        /// Timeouts for subclasses to use. The parameterless constructor keeps MaximumDefault, and
        /// the other constructor stores whatever it is given, null included.
        /// </summary>
        protected INetworkTimeoutAggregator networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;

        public BaseDeviceCreator() { }

        public BaseDeviceCreator(INetworkTimeoutAggregator networkTimeouts)
        {
            this.networkTimeouts = networkTimeouts;
        }

        /// <summary>
        /// Defaults to int.MaxValue unless a subclass overrides it or a caller sets it.
        /// </summary>
        public virtual int Priority { get; set; } = int.MaxValue;

        public IAMCamera CreateDevice(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            if (conString == null)
                throw new ArgumentNullException(nameof(conString));

            try
            {
                return DoCreateDevice(conString, token, model, type, createGeneralizedDevice);
            }
            catch (Exception ex)
            {
                // ThrowException throws on every path, so the return below is not reached after a
                // caught exception.
                ThrowException(conString, ex);
            }
            return null;
        }

        public async Task<IAMCamera> CreateDeviceAsync(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            if (conString == null)
                throw new ArgumentNullException(nameof(conString));

            try
            {
                return await DoCreateDeviceAsync(conString, token, model, type, createGeneralizedDevice).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ThrowException(conString, ex);
            }
            return null;
        }

        private static void ThrowException(ConString conString, Exception ex)
        {
            Exception matchException = null;

            // The checks run in this order and the first match is thrown. If ex carries both a
            // cancellation and, say, a SocketException, the caller gets the
            // OperationCanceledException.
            matchException = ex.GetExceptionFromStack((inner) => inner is OperationCanceledException);
            if (matchException != null)
                throw matchException;

            //==> Причиной может быть только неверный IP-адрес или заблокированный порт HTTP на firewall
            matchException = ex.GetExceptionFromStack((inner) => inner is HostUnreachableException);
            if (matchException != null)
                throw matchException;

            matchException = ex.GetExceptionFromStack((inner) => inner is SocketException);
            // Only a TimedOut socket error is mapped here; it becomes HostUnreachableException
            // with the connection string's ip and port and the socket error as inner exception.
            // Other socket errors fall through to the later checks and, if none of them match, to
            // rethrowing ex.
            if ((matchException != null) && ((SocketException)matchException).SocketErrorCode == SocketError.TimedOut)
            {
                //==> Причиной может быть только неверный IP-адрес или заблокированный порт HTTP на firewall
                throw new HostUnreachableException(conString.ip, conString.port, matchException);
            }

            matchException = ex.GetExceptionFromStack((inner) => inner is HttpServerUnreachableException);
            if (matchException != null)
                throw matchException;

            matchException = ex.GetExceptionFromStack((inner) => inner is DeviceHttpWebResponseTimeout);
            if (matchException != null)
                throw matchException;

            matchException = ex.GetExceptionFromStack((inner) => inner is CameraUnauthorizedResponseException);
            if (matchException != null)
                throw matchException;

            matchException = ex.GetExceptionFromStack((inner) => inner is CameraForbiddenResponseException);
            if (matchException != null)
                throw matchException;

            matchException = ex.GetExceptionFromStack((inner) => inner is CameraErrorResponseException);
            if (matchException != null)
                throw matchException;

            matchException = ex.GetExceptionFromStack((inner) => inner is CameraResponseException);
            if (matchException != null)
                throw matchException;

            matchException = ex.GetExceptionFromStack((inner) => inner is DeviceModelNotSupportedException);
            if (matchException != null)
                throw matchException;

            // No known type was found, so the original exception goes out unchanged.
            throw ex;
        }

        protected abstract IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false);

        protected abstract Task<IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false);
    }
}
