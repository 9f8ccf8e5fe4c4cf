/*
 * Converts system parameters to and from TFR JSON: a set request carries only the name under
 * "info", while a reply's "info" object is read field by field into a new BSeriesSystemOptions.
 */
using Newtonsoft.Json.Linq;
using System;
using VideoSource;

namespace Peldatro.BSeries.TFR.Requests
{
    internal class SysParamTFRJsonAssistant
    {
        #region Methods

        #region GetSetRequest

        #region USED

        /// <summary>
        /// Builds {"operator":"SetSysParam","info":{"Name":...}}; no other option is sent.
        /// </summary>
        public static string GetJsonStringForSetRequest(IAMSysOptions opt)
        {
            return new JObject(
                new JProperty("operator", "SetSysParam"),
                new JProperty("info",
                    new JObject(
                        new JProperty("Name", opt.SysName)
                    )
                )).ToString();
        }

        #endregion

        #endregion

        #region GetCommonOptionFromJson

        /// <summary>
        /// Any field whose lookup fails keeps the value the new options object starts with.
        /// </summary>
        public static BSeriesSystemOptions GetOptionFromJson(string str)
        {
            var opts = new BSeriesSystemOptions();
            var json = JObject.Parse(str);
            var infoToken = json["info"];
            string s;

            if (BaseTFRRequest.TryGetParameterValue(infoToken, "Name", out s))
                opts.SysName = s;
            uint u;
            // SysID is set only when DeviceID parses as a uint, so "-1" or "abc" leaves it
            // unchanged.
            if (BaseTFRRequest.TryGetParameterValue(infoToken, "DeviceID", out s) && uint.TryParse(s, out u))
                opts.SysID = u;
            if (BaseTFRRequest.TryGetParameterValue(infoToken, "DeviceModel", out s))
                opts.SysModel = s;
            if (BaseTFRRequest.TryGetParameterValue(infoToken, "Version", out s))
                opts.SysVer = s;
            return opts;
        }

        #endregion

        #endregion
    }
}
