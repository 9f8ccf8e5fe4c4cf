using Peldatro.Camera;
using Peldatro.WebSourceView;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.NSeries.CgiRequests
{
    internal abstract class NSeriesCgiRequest : BaseHttpRequest
    {
        private Camera nCamera;

        /// <summary>
        /// Reads and writes the level on the Camera, so a level found by one request object is seen
        /// by every other request object built on the same camera.
        /// </summary>
        private UserSecurityLevelType SecurityLevel
        {
            get
            {
                return nCamera.SecurityLevel;
            }
            set
            {
                nCamera.SetSecurityLevel(value);
            }
        }

        public NSeriesCgiRequest(Camera nCamera) 
            : base(nCamera.conString, nCamera.NetworkTimeouts)
        {
            this.nCamera = nCamera;
        }

        protected CameraResponse Send(string requestString, CancellationToken cancelToken = default(CancellationToken))
        {
            // Blocks the calling thread until the async send finishes; GetResult rethrows the
            // original exception rather than an AggregateException.
            return SendAsync(requestString, cancelToken).GetAwaiter().GetResult();
        }

        protected async Task<CameraResponse> SendAsync(string requestString, CancellationToken cancelToken = default(CancellationToken))
        {
            // A known level means a single request with no probing; any failure here goes straight
            // to the caller.
            if (SecurityLevel != UserSecurityLevelType.Unknown)
            {
                return await HttpSource
                    .GetResponseAsync(new Uri(@"http://" + conString.HttpHost + "/cgi-bin/" + GetQueryUserName(SecurityLevel) + "/" + requestString), conString, 
                        timeout: networkTimeouts, cancelToken: cancelToken)
                    .ConfigureAwait(false);
            }

            CameraResponse response = null;

            UserSecurityLevelType level;

            try
            {  //trying to find highest security level           
                // The first try combines all three flags; GetQueryUserName maps any value other
                // than exactly Viewer or Operator to admin.
                level = UserSecurityLevelType.Administrator | UserSecurityLevelType.Operator | UserSecurityLevelType.Viewer;

                response = await HttpSource
                    .GetResponseAsync(new Uri(@"http://" + conString.HttpHost + "/cgi-bin/" + GetQueryUserName(level) + "/" + requestString), conString,
                        timeout: networkTimeouts, cancelToken: cancelToken)
                    .ConfigureAwait(false);             

                // The level is stored only after a successful response, so a failed probe leaves
                // it Unknown and the next call probes again.
                SecurityLevel = level;   
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates at once instead of moving on to a lower level.
                throw;
            }      
            catch (Exception ex) when (ex.CheckInnerException(e => e is CameraUnauthorizedResponseException))
            {
                // Only an unauthorized answer, as found by CheckInnerException on the caught
                // exception, moves down a level; any other error propagates.
                try
                {   //trying operator security level
                    level = UserSecurityLevelType.Operator | UserSecurityLevelType.Viewer;

                    response = await HttpSource
                        .GetResponseAsync(new Uri(@"http://" + conString.HttpHost + "/cgi-bin/" + GetQueryUserName(level) + "/" + requestString), conString,
                            timeout: networkTimeouts, cancelToken: cancelToken)
                        .ConfigureAwait(false);

                    SecurityLevel = level;
                }
                catch (Exception exc) when (exc.CheckInnerException(e => e is CameraUnauthorizedResponseException))
                {   //trying viewer security level

                    // Last attempt: if viewer is also refused, that exception reaches the caller
                    // and the level stays Unknown.
                    level = UserSecurityLevelType.Viewer;

                    response = await HttpSource
                        .GetResponseAsync(new Uri(@"http://" + conString.HttpHost + "/cgi-bin/" + GetQueryUserName(level) + "/" + requestString), conString,
                            timeout: networkTimeouts, cancelToken: cancelToken)
                        .ConfigureAwait(false);
                    
                    SecurityLevel = level;
                }
            }

            return response;
        }        

        /// <summary>
        /// Maps a level to the cgi-bin path segment; Administrator and every value matching neither
        /// listed case fall through to admin.
        /// </summary>
        private string GetQueryUserName(UserSecurityLevelType level)
        {
            switch (level)
            {
                case UserSecurityLevelType.Viewer:
                    {
                        return "view";
                    }
                case UserSecurityLevelType.Operator:
                    {
                        return "operator";
                    }
                case UserSecurityLevelType.Administrator:
                default:
                    {
                        return "admin";
                    }
            }
        }
    }
}
