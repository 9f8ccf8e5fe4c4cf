/*
 * Exposes a camera's SIP account and DTMF settings by passing each get or set to a SipCgiRequest.
 * Each method builds a fresh request from the camera's connection string and network timeouts, so
 * the manager keeps no state of its own beyond the camera.
 */
using System.Collections.Generic;
using Peldatro.BSeries.API;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries
    {
    public class SipOptionsManager : BaseSettingsManager, ISipOptionsManager
        {
        #region Constructors

        public SipOptionsManager(BSeriesBaseCamera camera)
            : base(camera)
            {
            }

        #endregion

        #region ISipOptionsManager Members

        /// <summary>
        /// Returns the list parsed by the request, with one options object for each SIP account the
        /// camera reports.
        /// </summary>
        public List<SipAccountOptions> GetSipAccountOptions()
            {
            var request = new SipCgiRequest(camera.conString, camera.NetworkTimeouts);

            return request.GetSipAccountOptions();
            }

        /// <summary>
        /// Passes the whole list to the request in one call; which accounts it writes depends on
        /// the request.
        /// </summary>
        public void SetSipAccountOptions(List<SipAccountOptions> options)
            {
            var request = new SipCgiRequest(camera.conString, camera.NetworkTimeouts);

            request.SetSipAccountOptions(options);
            }

        /// <summary>
        /// DTMF settings come through the same SIP request type as the account options.
        /// </summary>
        public DtmfOptions GetDtmfOptions()
            {
            var request = new SipCgiRequest(camera.conString, camera.NetworkTimeouts);

            return request.GetDtmfOptions();
            }

        public void SetDtmfOptions(DtmfOptions options)
            {
            var request = new SipCgiRequest(camera.conString, camera.NetworkTimeouts);

            request.SetDtmfOptions(options);
            }

        #endregion
        }
    }
