/*
 * Turns one device's reply to a multicast search into a DeviceInfo, or returns null when the reply
 * is unusable. The reply text is loaded as XML and its top-level child elements become name/value
 * pairs. Required fields and a firmware version test decide whether the reply is accepted, and
 * then optional fields are copied. Any exception during parsing yields null instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Peldatro.NetworkDeviceInfo;
using VideoSource;

namespace Peldatro.SVSeries.DeviceSearch
{
    class DeviceInfoParser
    {
        public static DeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength, IPEndPoint deviceEndPoint)
        {
            try
            {
                // The final two bytes of the received range are left out of the text. A range
                // shorter than two bytes makes GetString throw, which ends in null.
                var searchResponse = Encoding.UTF8.GetString(buffer, bufferOffset, bufferLength - 2);

                var xmlDoc = new XmlDocument();
                // With no resolver set, the loader fetches no external DTDs or entities named in
                // the reply.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(searchResponse);

                if (xmlDoc.DocumentElement == null) return null;

                var parameters = new Dictionary<string, string>();
                // Only elements whose first child carries a value, such as text, are kept. A
                // repeated element name keeps its last value.
                foreach (XmlNode param in xmlDoc.DocumentElement.ChildNodes)
                {
                    if (param.FirstChild != null && param.FirstChild.Value != null)
                    {
                        parameters[param.Name] = param.FirstChild.Value;
                    }
                }

                if (!parameters.ContainsKey("Types") || parameters["Types"] != "search") return null;
                if (!parameters.ContainsKey("MAC") || String.IsNullOrEmpty(parameters["MAC"]) ||
                    !parameters.ContainsKey("IPv4Address") || String.IsNullOrEmpty(parameters["IPv4Address"])) return null;
                if (!parameters.ContainsKey("Software") || String.IsNullOrEmpty(parameters["Software"])) return null;

                var match = Regex.Match(parameters["Software"], @"^(?<version>\d+\.\d+\.\d+\.\d+)",
                    RegexOptions.ExplicitCapture);
                if (!match.Success) return null;

                var fwVersion = new Version(match.Groups["version"].Value);
                if (fwVersion.Build != 58) return null;

                var deviceInfo = new DeviceInfo
                {
                    Series = CamType.Peldatro_SV_SERIES,
                    MacAddress = MACAddress.StringToMacAddress(parameters["MAC"]),
                    IPAddress = parameters["IPv4Address"],
                    AnswererIPAddress = deviceEndPoint.Address.ToString(),
                    FirmwareVersion = parameters["Software"]
                };

                if (parameters.ContainsKey("HttpPort"))
                {
                    // A non-numeric HttpPort throws, and the catch below discards the whole reply,
                    // not just the port.
                    deviceInfo.WebPort = int.Parse(parameters["HttpPort"]);
                    deviceInfo.DataPort = deviceInfo.WebPort;
                }

                if (parameters.ContainsKey("IPv4SubnetMask"))
                    deviceInfo.Mask = parameters["IPv4SubnetMask"];

                if (parameters.ContainsKey("IPv4Gateway"))
                    deviceInfo.Gateway = parameters["IPv4Gateway"];

                if (parameters.ContainsKey("DNSIp"))
                    deviceInfo.DNS = parameters["DNSIp"];

                if (parameters.ContainsKey("DeviceName"))
                    deviceInfo.Name = parameters["DeviceName"];

                if (parameters.ContainsKey("OemModel"))
                    deviceInfo.Model = parameters["OemModel"];

                return deviceInfo;
            }
            catch
            {
            }
            return null;
        }
    }
}
