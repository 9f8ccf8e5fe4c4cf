/*
 * Reads and writes cloud connection settings through zenrorel_cgi. GetCloudSettings sends a get
 * request, and ParseGetResponse maps the reply keys into CloudSettings, including working out
 * CloudServiceType. SetCloudSettings builds its query with FillSetRequest and checks the reply.
 * Failures are rethrown as CameraParamsReceptionException or CameraParamsSetException, with
 * ThreadAbortException excluded from that wrapping.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSeries.API
{
    class ZenrorelCgiRequest : BSeriesCgiRequest
    {
        public ZenrorelCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts) { }
        public CloudSettings GetCloudSettings()
        {
            CloudSettings settings = new CloudSettings();
            try
            {
                string requestStr = "/cgi-bin/zenrorel_cgi?action=get";
                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);

                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);

                // Replaces the instance created above with a fresh one built by the parser.
                settings = ParseGetResponse(response.BodyLines);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "CloudSettings", exc, "");
            }
            return settings;
        }
        public void SetCloudSettings(CloudSettings set)
        {
            try
            {
                string requestStr = FillSetRequest(set, "/cgi-bin/zenrorel_cgi?action=set");
                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);

                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "CloudSettings", exc);
            }
        }
        /// <summary>
        /// Only "open" makes a flag true; any other text leaves it false. enable is parsed before
        /// type because case "0" reads ConnectEnabled.
        /// </summary>
        CloudSettings ParseGetResponse(Hashtable respBodyLines)
        {
            CloudSettings settings = new CloudSettings();

            string fieldName = "config";
            if (respBodyLines.Contains(fieldName))
            {
                settings.NonApiConfigureEnabled = respBodyLines[fieldName].ToString() == "open";
            }
            fieldName = "enable";
            if (respBodyLines.Contains(fieldName))
            {
                settings.ConnectEnabled = respBodyLines[fieldName].ToString() == "open";
            }
            fieldName = "confserver1";
            if (respBodyLines.Contains(fieldName))
            {
                settings.ConfServer1 = respBodyLines[fieldName].ToString();
            }
            fieldName = "confserver2";
            if (respBodyLines.Contains(fieldName))
            {
                settings.ConfServer2 = respBodyLines[fieldName].ToString();
            }
            fieldName = "mediaserver";
            if (respBodyLines.Contains(fieldName))
            {
                settings.MediaServer = respBodyLines[fieldName].ToString();
            }

            fieldName = "type";
            if (respBodyLines.Contains(fieldName))
            {
                switch (respBodyLines[fieldName].ToString())
                {
                    // Type 0 counts as ZenroRel only when enable was open, and as Unknown
                    // otherwise. Types 1 and 2 map directly, and any other value leaves
                    // CloudServiceType as the new CloudSettings set it.
                    case "0":
                        if (settings.ConnectEnabled)
                        {
                            settings.CloudServiceType = CloudType.ZenroRel;
                        }
                        else
                        {
                            settings.CloudServiceType = CloudType.Unknown;
                        }
                        break;
                    case "1":
                        settings.CloudServiceType = CloudType.KtoTam;
                        break;
                    case "2":
                        settings.CloudServiceType = CloudType.CloudBward;
                        break;
                }
            }
            else if (settings.ConnectEnabled)
            {
                // in some models such as MV31, there is no EnableType field, and we could not get an exact result even for V3 firmware MV31-VF/MF, 
                // that supports all three cloud providers. It is detected that on the camera the Cam.Drive is definetly present and we cannot determine
                // the another providers definitely.

                // let's determine the cloud server type on servers address.
                string servierstr = string.Empty;
                // Without a type field, and only when connection is enabled, the first non-empty
                // value of ConfServer1, ConfServer2 and MediaServer is lowercased and checked for
                // words. If connection is disabled, CloudServiceType is left as constructed.
                if (!string.IsNullOrEmpty(settings.ConfServer1))
                {
                    servierstr = settings.ConfServer1.ToLower();
                }
                else if (!string.IsNullOrEmpty(settings.ConfServer2))
                {
                    servierstr = settings.ConfServer2.ToLower();
                }
                else if (!string.IsNullOrEmpty(settings.MediaServer))
                {
                    servierstr = settings.MediaServer.ToLower();
                }

                if (!string.IsNullOrEmpty(servierstr))
                {
                    // The tests run in order and each needs both words anywhere in the string. So
                    // "camdrivecloud" matches the second test and gives ZenroRel, not CloudBward.
                    // A server with none of the words, or no server at all, also yields ZenroRel.
                    // Example: "KtoTamConf" lowercases to "ktotamconf" and gives KtoTam.
                    if (servierstr.Contains("kto") && servierstr.Contains("tam"))
                    {
                        settings.CloudServiceType = CloudType.KtoTam;
                    }
                    else if (servierstr.Contains("cam") && servierstr.Contains("drive"))
                    {
                        settings.CloudServiceType = CloudType.ZenroRel;
                    }
                    else if (servierstr.Contains("cloud"))
                    {
                        settings.CloudServiceType = CloudType.CloudBward;
                    }
                    else
                    {
                        settings.CloudServiceType = CloudType.ZenroRel;
                    }
                }
                else
                {
                    settings.CloudServiceType = CloudType.ZenroRel;
                }

            }

            return settings;
        }
        /// <summary>
        /// Config is sent only when NonApiConfigureEnabled has a value; Enable and the three server
        /// fields are always sent. A null server is written as an empty value because AppendFormat
        /// formats null as empty.
        /// </summary>
        string FillSetRequest(CloudSettings set, string requestStr)
        {
            StringBuilder sb = new StringBuilder(requestStr);
            if (set.NonApiConfigureEnabled.HasValue)
            {
                sb.AppendFormat("&Config={0}", set.NonApiConfigureEnabled.Value ? "open" : "close");
            }
            sb.AppendFormat("&Enable={0}", set.ConnectEnabled ? "open" : "close");
            sb.AppendFormat("&ConfServer1={0}", set.ConfServer1);
            sb.AppendFormat("&ConfServer2={0}", set.ConfServer2);
            sb.AppendFormat("&MediaServer={0}", set.MediaServer);

            return sb.ToString();
        }
    }
}
