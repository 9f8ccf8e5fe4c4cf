/*
 * Reads and writes the device's network settings through two POST endpoints, GetNetParam and
 * SetNetParam. A read checks the HTTP status and maps the "info" object of the JSON reply onto
 * NetworkOptions. A write first performs a read, then sends only the fields that differ from the
 * current values, so a successful write takes two round trips. Other failures abort the request
 * and are wrapped in the parameter reception or set exception along with the operation name.
 * ThreadAbortException is caught separately and not wrapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;

using log4net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
    using CError = Peldatro.Camera.CameraParamsReceptionException;
    using DError = Peldatro.Camera.CameraParamsSetException;

    internal class NetParamTFRRequest : BaseTFRRequest
    {
        internal NetParamTFRRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts) : base(conString, networkTimeouts) { }

        internal IAMNetworkOptions GetNetworkConfig()
        {
            HttpWebRequest request = null;
            // Starts as default options, which is what a ThreadAbortException path returns.
            VideoSource.NetworkOptions configs = new VideoSource.NetworkOptions();

            try
            {
                request = Peldatro.WebSourceView.HttpSource.GetWebRequest(GetRequestString("action/GetNetParam"), conString, networkTimeouts, true, true, "POST");
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // No body text is passed, so only the HTTP status is checked here; an API
                    // error code in the body is not examined.
                    CheckResponceStatusOK(response);
                    configs = NetworkOptionsTFRJsonAssistant.GetOptionFromJson(GetResponceBodyLines(response));
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                if(request != null)
                    request.Abort();

                // Any failure, including a JSON parse error in the reply, is wrapped with the
                // operation name.
                throw new CError(conString, "GetNetworkConfig", ex);
            }

            return configs;
        }

        internal void SetNetworkConfig(IAMNetworkOptions options)
        {
            HttpWebRequest request = null;
            // The current settings are read before the try block, so a failed read surfaces as the
            // reception exception, not the set exception.
            string json = NetworkOptionsTFRJsonAssistant.GetJsonStringForSetRequest(GetNetworkConfig(), options);
            byte[] jsonToSend = Encoding.UTF8.GetBytes(json);
            try
            {
                request = Peldatro.WebSourceView.HttpSource.GetWebRequest(GetRequestString("action/SetNetParam"), conString, networkTimeouts, true, true, "POST");
                request.ContentType = "application/json";
                // ContentLength and ContentType must be set before GetRequestStream, because
                // HttpWebRequest sends the headers once the stream is obtained.
                request.ContentLength = jsonToSend.Length;
                using (Stream streamToSend = request.GetRequestStream()) // sending params in request
                {
                    streamToSend.Write(jsonToSend, 0, jsonToSend.Length);
                    streamToSend.Close();
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    CheckResponceStatusOK(response);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                if (request != null)
                    request.Abort();

                throw new DError(conString, "SetNetworkConfig", ex);
            }
        }
    }

    internal class NetworkOptionsTFRJsonAssistant
    {
        public static string GetJsonStringForSetRequest(IAMNetworkOptions oldSet, IAMNetworkOptions newSet)
        {
            JObject obj;
            List<JProperty> ior = new List<JProperty>();
            if (newSet.DHCPOn)
            {
                ior.Add(new JProperty("DHCP", "1"));
            }
            else
            {
                if (newSet.DHCPOn != oldSet.DHCPOn)
                {
                    ior.Add(new JProperty("DHCP", "0"));
                }
                if (newSet.IP != oldSet.IP)
                {
                    ior.Add(new JProperty("IPAddr", newSet.IP));
                }
                if (newSet.Subnet != oldSet.Subnet)
                {
                    ior.Add(new JProperty("Submask", newSet.Subnet));
                }
                if (newSet.Gateway != oldSet.Gateway)
                {
                    ior.Add(new JProperty("Gateway", newSet.Gateway));
                }
                if(newSet.DNS != oldSet.DNS)
                {
                    ior.Add(new JProperty("DNS1", newSet.DNS));
                }
                if (newSet.DNS2 != oldSet.DNS2)
                {
                    ior.Add(new JProperty("DNS2", newSet.DNS2));
                }
            }
       
            if (newSet.WebPort != oldSet.WebPort)
            {
                ior.Add(new JProperty("WebPort", newSet.WebPort));
            }
            obj = new JObject(ior.ToArray());

            return new JObject(
                new JProperty("operator", "SetNetParam"),
                new JProperty("info", obj)
                ).ToString();
        }

        /// <summary>
        /// Missing or invalid fields leave the NetworkOptions defaults in place. Address fields are
        /// kept only when IPAddress.TryParse accepts them.
        /// </summary>
        public static VideoSource.NetworkOptions GetOptionFromJson(string str)
        {
            bool CheckValidAddress(string addrStr)
            {
                return IPAddress.TryParse(addrStr, out IPAddress ip);
            }

            VideoSource.NetworkOptions options = new VideoSource.NetworkOptions();
            // If the reply has no "info" object, obj is null and every lookup below returns false,
            // giving an all-default result.
            JToken obj = JObject.Parse(str)["info"];
            string strVal;

            if (BaseTFRRequest.TryGetParameterValue(obj, "MACAddr", out strVal))
            {
                options.MAC = MACAddress.StringToMacAddress(strVal);
            }

            if (BaseTFRRequest.TryGetParameterValue(obj, "DHCP", out strVal))
            {
                // Only the strings "0" and "1" are understood; any other DHCP value leaves the
                // default.
                if (strVal == "0")
                    options.DHCPOn = false;
                else if (strVal == "1")
                    options.DHCPOn = true;
            }

            if (BaseTFRRequest.TryGetParameterValue(obj, "IPAddr", out strVal) && CheckValidAddress(strVal))
                options.IP = strVal;

            if (BaseTFRRequest.TryGetParameterValue(obj, "Submask", out strVal) && CheckValidAddress(strVal))
                options.Subnet = strVal;

            if (BaseTFRRequest.TryGetParameterValue(obj, "Gateway", out strVal) && CheckValidAddress(strVal))
                options.Gateway = strVal;

            if (BaseTFRRequest.TryGetParameterValue(obj, "DNS1", out strVal) && CheckValidAddress(strVal))
                options.DNS = strVal;

            if (BaseTFRRequest.TryGetParameterValue(obj, "DNS2", out strVal) && CheckValidAddress(strVal))
                options.DNS2 = strVal;

            // WebPort is read as a string and then parsed, so a numeric or quoted port both work;
            // a non-numeric value leaves the default.
            if (BaseTFRRequest.TryGetParameterValue(obj, "WebPort", out strVal) && int.TryParse(strVal, out int wport))
                options.WebPort = wport;            
           
            return options;
        }
    }
}
