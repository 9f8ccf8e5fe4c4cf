/*
 * Reads and updates the camera's RTSP settings through the General.Network.RTSP parameter group,
 * in blocking and async forms. Getters list the group and turn the flat key/value body into an
 * RtspSettings holding the enabled flag, the port and one entry per stream index. Setters build
 * one update query that carries only the settings that are not null. Every exception, cancellation
 * included, is rethrown wrapped in a reception or set exception.
 */
using Peldatro.Camera;
using Peldatro.WebSourceView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.NSeries.CgiRequests
{
    internal class RtspParamRequest : NSeriesCgiRequest
    {
        public RtspParamRequest(Camera nCamera)
            : base(nCamera)
        {
        }

        public RtspSettings GetRtspSettings()
        {
            CameraResponse response;

            try
            {
                response = Send(@"param?action=list&group=General.Network.RTSP");
               
                return ParseListResponse(response.BodyLines);
            }           
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "RtspSettings", e);
            }
        }

        public async Task<RtspSettings> GetRtspSettingsAsync(CancellationToken cancelToken = default(CancellationToken))
        {
            try
            {
                CameraResponse response = await SendAsync(@"param?action=list&group=General.Network.RTSP", cancelToken).ConfigureAwait(false);
                
                return ParseListResponse(response.BodyLines);
            }         
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, "RtspSettings", e);
            }
        }

        public void SetRtspSettings(RtspSettings settings)
        {
            try
            {
                // The response is not checked; only an exception from Send marks the update as
                // failed.
                Send(FillUpdateRequest(settings, @"param?action=update&group=General.Network.RTSP"));
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "RtspSettings", e);
            }
        }

        public async Task SetRtspSettingsAsync(RtspSettings settings, CancellationToken cancelToken = default(CancellationToken))
        {
            try
            {
                await SendAsync(FillUpdateRequest(settings, @"param?action=update&group=General.Network.RTSP"), cancelToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(conString, "RtspSettings", e);
            }
        }

        private RtspSettings ParseListResponse(Hashtable respBodyLines)
        {
            RtspSettings ret = new RtspSettings();

            string key = "root.general.network.rtsp.enabled";

            // Only the text 1 means enabled; an absent key leaves Enabled unset.
            if (respBodyLines.ContainsKey(key))
            {
                ret.Enabled = respBodyLines[key].ToString() == "1";
            }

            key = "root.general.network.rtsp.port";

            if (respBodyLines.ContainsKey(key))
            {
                // Values outside 0 to 65535 make Convert.ToUInt16 throw, and the calling method
                // wraps that exception.
                ret.Port = Convert.ToUInt16(respBodyLines[key]);
            }

            List<RtspStreamSettings> settings = null;
            int i = 0;

            // Stream entries are read from index 0 upward and stop at the first index without a
            // protviewer key, so with r0 and r1 present and r2 missing, two entries are read even
            // if r3 exists.
            while (true)
            {
                string streamUrlKey = string.Format("root.general.network.rtsp.r{0}.umedia", i);
                string authPropertyKey = string.Format("root.general.network.rtsp.r{0}.protviewer", i);

                if (!respBodyLines.ContainsKey(authPropertyKey))
                {
                    break;
                }

                string url = null;

                // The umedia key is optional; without it the stream's URL is null.
                if (respBodyLines.ContainsKey(streamUrlKey))
                {
                    url = respBodyLines[streamUrlKey].ToString();
                }
                
                if (settings == null)
                {
                    settings = new List<RtspStreamSettings>();
                }

                settings.Add(new RtspStreamSettings(url)
                {
                    AuthenticationRequired = respBodyLines[authPropertyKey].ToString() == "password"
                });

                i++;
            }

            // Stays null, not an empty list, when no stream index was found.
            ret.StreamSettings = settings;

            return ret;
        }

        /// <summary>
        /// Appends one parameter per non-null setting; for example, Enabled true and Port 554 add
        /// &amp;General.Network.RTSP.Enabled=1&amp;General.Network.RTSP.Port=554 to the base
        /// request.
        /// </summary>
        private string FillUpdateRequest(RtspSettings set, string requestStr)
        {
            StringBuilder sb = new StringBuilder(requestStr);

            if (set.Enabled != null)
            {
                sb.AppendFormat("&General.Network.RTSP.Enabled={0}", set.Enabled.Value ? 1 : 0);
            }

            if (set.Port != null)
            {
                sb.AppendFormat("&General.Network.RTSP.Port={0}", set.Port.Value);
            }

            if (set.StreamSettings != null)
            {           
                // The R index is the list position, so a stream with null AuthenticationRequired
                // is skipped without shifting later ones; stream URLs are never sent.
                for (int i = 0; i < set.StreamSettings.Count; i++)
                {
                    if (set.StreamSettings[i].AuthenticationRequired != null)
                    {
                        sb.AppendFormat("&General.Network.RTSP.R{0}.ProtViewer={1}", i, set.StreamSettings[i].AuthenticationRequired.Value ? "password" : "anonymous");
                    }
                }
            }

            return sb.ToString();
        }
    }
}
