/*
 * Keeps one logged-in HTTP session to a device and hands out its HttpClient. GetHttpClientAsync
 * serializes callers on a semaphore, resets the session when the ip or port changes or after
 * StopAuthSession, and otherwise reuses the client or logs in through StartAuthSessionAsync. A
 * login is followed by one heartbeat and a background loop that repeats heartbeats until the token
 * is cancelled or no caller has asked for the client for requiredSessionDurationMs; the loop then
 * logs out and drops its client. GetBaseSecondaryAuthentication derives a PBKDF2 value from the
 * password using parameters fetched from the device.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.RKSeries.Requests;
using log4net;
using VideoSource;

namespace Peldatro.RKSeries
{
    internal class HttpAuthorizationContext : CheckDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private HttpClient httpClient;
        private CookieContainer cookie;
        public CookieContainer CookieContainer => cookie;
        public bool AuthorizationSessionCreated => httpClient != null;


        private ConString conString;
        private INetworkTimeoutAggregator networkTimeouts;

        /// <summary>
        /// Static, so every instance in the process shares it and session setup is serialized
        /// across all contexts, not only within this one.
        /// </summary>
        private static SemaphoreSlim mutex = new SemaphoreSlim(1);
        private double requiredSessionDurationMs = 30000d; //запрошенное время жизни сессии
        /// <summary>
        /// Pause between background heartbeats; with the 30000 ms lifetime about six heartbeats fit
        /// after the last use.
        /// </summary>
        private int heartbeatRepeatTimeoutMs = 5000;
        /// <summary>
        /// LoginRKRequest looks for this response header and then sends its value as a default
        /// header on every request of the new client.
        /// </summary>
        public static readonly string headerTokenName = "X-csrftoken";
        /// <summary>
        /// Cancelled by StopAuthSession and replaced by GetHttpClientAsync; the heartbeat loop
        /// compares its own token with this field's token to learn whether its session is still the
        /// current one.
        /// </summary>
        private CancellationTokenSource stopSessionCts = new CancellationTokenSource();
        /// <summary>
        /// Written with UtcNow by each GetHttpClientAsync call; MinValue makes
        /// SessionDurationExpired true at once.
        /// </summary>
        private DateTime sessionActualTime = DateTime.MinValue; //дата старта сессии

        public HttpAuthorizationContext() { }

        public void StopAuthSession()
        {
            stopSessionCts.Cancel();
            sessionActualTime = DateTime.MinValue;
        }

        public async Task<HttpClient> GetHttpClientAsync(ConString conString, INetworkTimeoutAggregator networkTimeouts)
        {
            // Waiting with an already cancelled token would throw immediately, so that case waits
            // without one; otherwise a StopAuthSession during the wait throws
            // OperationCanceledException to the caller before the semaphore is held, so nothing is
            // released.
            if(stopSessionCts.IsCancellationRequested)
                await mutex.WaitAsync().ConfigureAwait(false);
            else
                await mutex.WaitAsync(stopSessionCts.Token).ConfigureAwait(false);

            // A different ip or port ends the current session; the new conString is kept for the
            // next login.
            if (this.conString == null || this.conString.ip != conString.ip || this.conString.port != conString.port)
            {
                StopAuthSession();
                this.conString = conString;
            }

            this.networkTimeouts = networkTimeouts;

            // After disposal the semaphore is released and null returned, though conString and
            // networkTimeouts were already updated above.
            if (IsDisposed)
            {
                mutex.Release();
                return null;
            }

            try
            {
                // Every request refreshes this stamp, which keeps the heartbeat loop running while
                // the client is in use.
                sessionActualTime = DateTime.UtcNow;

                // A cancelled token means the previous session was stopped: its client is dropped
                // and a fresh token is made so the new login and heartbeat loop are not cancelled
                // at once.
                if (stopSessionCts.IsCancellationRequested)
                {
                    httpClient?.Dispose();
                    httpClient = null;
                    stopSessionCts = new CancellationTokenSource();
                }

                if (httpClient != null) return httpClient;

                // The semaphore stays held across the whole login, so concurrent callers wait and
                // then get the new client; any exception is logged and turned into a null result.
                return await StartAuthSessionAsync(stopSessionCts.Token).ConfigureAwait(false);
            }
            catch (Exception es)
            {
                log.Error(string.Empty, es);
                return null;
            }
            finally
            {
                mutex.Release();
            }
        }

        private async Task<HttpClient> StartAuthSessionAsync(CancellationToken token)
        {
            LoginRKRequest loginRequest = new LoginRKRequest(conString, networkTimeouts);
            // On cancellation LoginRKRequest returns null, so reading Item1 throws and
            // GetHttpClientAsync logs it and returns null.
            var tupleHttpClientAndCookie = await loginRequest.SendAsync(token).ConfigureAwait(false);
            httpClient = tupleHttpClientAndCookie.Item1;
            cookie = tupleHttpClientAndCookie.Item2;

            HeartbeatRKRequest heartbeatRequest = new HeartbeatRKRequest(conString, networkTimeouts);
            await heartbeatRequest.SendAsync(httpClient, token).ConfigureAwait(false);

            // The loop runs in the background and is never awaited; it captures the client and
            // this session's token.
            Task repeatHeartbeatAsync = new Task(async () =>
            {
                await RepeatHeartbeatAsync(this.httpClient, token);
            }, token, TaskCreationOptions.LongRunning);
            repeatHeartbeatAsync.Start();

            return httpClient;
        }

        private async Task RepeatHeartbeatAsync(HttpClient httpClient, CancellationToken token)
        {
            try
            {
                HeartbeatRKRequest heartbeatRequest = new HeartbeatRKRequest(conString, networkTimeouts);

                // Example: last use at 0 ms, checks happen about every 5000 ms, and the first
                // check at or after 30000 ms ends the loop. Task.Delay gets no token, so a
                // cancellation is noticed only after the current delay.
                while (!token.IsCancellationRequested && !SessionDurationExpired())
                {
                    try
                    {
                        await Task.Delay(heartbeatRepeatTimeoutMs).ConfigureAwait(false);
                        // HeartbeatRKRequest swallows cancellation, so the loop goes back to the
                        // token check instead of leaving here.
                        await heartbeatRequest.SendAsync(httpClient, token).ConfigureAwait(false);
                    }
                    catch (CameraParamsSetException)
                    {
                        //сервер не отвечает - дальнейшее поддержание сессии бессмысленно
                        return;
                    }
                }
            }
            finally
            {
                try
                {
                    // Sent without a token so the logout still goes out after the session's token
                    // has been cancelled.
                    LogoutRKRequest logoutRequest = new LogoutRKRequest(conString, networkTimeouts);
                    await logoutRequest.SendAsync(httpClient).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    //не страшно, главное за собой прибраться
                }
                finally
                {
                    // Takes the shared semaphore so these field changes cannot interleave with
                    // GetHttpClientAsync.
                    await mutex.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        // Only the loop of the current session stops it; a loop left over from an
                        // older session leaves the newer token alone.
                        if (stopSessionCts.Token == token)
                            StopAuthSession();

                        // Here httpClient is the parameter, so this disposes the client the loop
                        // ran with; GetHttpClientAsync later replaces the field because its token
                        // is cancelled.
                        httpClient?.Dispose();
                        httpClient = null;
                    }
                    finally
                    {
                        mutex.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Авторизационная сессия успела/не успела истечь?
        /// </summary>
        private bool SessionDurationExpired()
        {
            // Compares elapsed milliseconds since the last GetHttpClientAsync call against the
            // requested lifetime.
            return (DateTime.UtcNow - sessionActualTime).TotalMilliseconds >= requiredSessionDurationMs;
        }

        /// <summary>
        /// Fetches salt, iteration count and Seg through TransKeyRKRequest, then runs PBKDF2 with
        /// HMAC-SHA256 over conString.password. The output length equals the salt length, e.g. a
        /// 16-byte salt yields 16 bytes and a 24-character Base64 string. An Iter left at -1 makes
        /// the Rfc2898DeriveBytes constructor throw.
        /// </summary>
        public async Task<Tuple<string, int>> GetBaseSecondaryAuthentication(ConString conString, INetworkTimeoutAggregator networkTimeouts, CancellationToken token)
        {
            this.conString = conString;
            this.networkTimeouts = networkTimeouts;

            TransKeyRKRequest transKeyRequest = new TransKeyRKRequest(this, conString, networkTimeouts);
            CryptographyParams cryptographyParams = await transKeyRequest.GetCryptographyParamsAsync(token).ConfigureAwait(false);

            byte[] salt = Convert.FromBase64String(cryptographyParams.BaseSalt);
            Rfc2898DeriveBytes generator = new Rfc2898DeriveBytes(conString.password, salt, cryptographyParams.Iter, HashAlgorithmName.SHA256);
            string secondaryAuth = Convert.ToBase64String(generator.GetBytes(salt.Length));

            return Tuple.Create(secondaryAuth, cryptographyParams.Seg);
        }

        /// <summary>
        /// Stopping the session cancels the token, which ends the heartbeat loop after its current
        /// delay and triggers its logout.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopAuthSession();
            }
        }
    }
}
