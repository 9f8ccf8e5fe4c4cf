/*
 * Converts TFRDateTimeSettings to and from the JSON of the SetSysNTP and GetSysNTP operations. The
 * set side writes the enable flag, server URL, port, time-zone index and sync interval under
 * "info". The parse side walks the "info" properties and fills the matching setting in place,
 * skipping names it does not know. GetDeviceDateTimeSyncMode and ToInt keep the mapping 0 = Manual
 * and 1 = NTP in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Peldatro.Camera;

namespace Peldatro.BSeries.TFR.Requests
{
	internal class SysNtpTFRJsonAssistant
		{
			public static string GetJsonStringForSetRequest(TFRDateTimeSettings set)
			{
				//  "info": {
				//    "NtpEnable": "1",
				//    "NtpPort": "123",
				//    "NtpTimeZone": "0",
				//    "NtpInterval": "3600"
				//  }
				JObject jb = null;
				// NtpEnable and NtpInterval are written as JSON numbers. The interval is cut to
				// whole hours, so 90 minutes is sent as 1. The time zone is sent as the index that
				// the settings object gives for it.
				jb = new JObject(new List<object>
					{
						new JProperty("NtpEnable",ToInt(set.SyncMode.Value)),
						new JProperty("NtpUrl",set.NtpServerAddress.Value),
						new JProperty("NtpPort",set.NtpServerPort.Value),
						new JProperty("NtpTimeZone",set.IndexFromTimeZone(set.TimeZone.Value)),
						new JProperty("NtpInterval",(int)set.NtpSyncInterval.Value.TotalHours)
					}.ToArray());
				var jBody = new JObject(
					new JProperty("operator", "SetSysNTP"),
					new JProperty("info", jb)
				);
				return jBody.ToString();
			}

			/// <summary>
			/// Если значение параметра не удаётся прочитать, то KeyNotFoundException
			/// </summary>
			internal static void GetOptionFromJson(string str, ref TFRDateTimeSettings set)
			{
				// Expects an "info" object, and casts each child of it to JProperty. The settings
				// object passed by ref is changed in place, so values read before an exception
				// stay applied.
				var jBody = JObject.Parse(str);
				JToken jInfo = jBody["info"];
				foreach (JToken token in jInfo)
				{
					JProperty param = (JProperty)token;
					switch (param.Name)
					{
						case "NtpEnable":
							// A value that cannot be read as an int throws KeyNotFoundException
							// named after the key. A readable int other than 0 or 1 throws
							// ParameterNotSupportedException from GetDeviceDateTimeSyncMode.
							if (param.TryGetValue(out int intEnable))
								set.SyncMode.Value = GetDeviceDateTimeSyncMode(intEnable);
							else throw new KeyNotFoundException("NtpEnable");
							break;
						case "NtpUrl":
							if (param.TryGetValue(out string strUrl))
								set.NtpServerAddress.Value = strUrl;
							else throw new KeyNotFoundException("NtpUrl");
							break;
						case "NtpPort":
							if (param.TryGetValue(out int intPort))
								set.NtpServerPort.Value = intPort;
							else throw new KeyNotFoundException("NtpPort");
							break;
						case "NtpTimeZone":
							if (param.TryGetValue(out int intTimeZone))
								set.TimeZone.Value = set.TimeZoneFromIndex(intTimeZone);
							else throw new KeyNotFoundException("NtpTimeZone");
							break;
						case "NtpInterval":
							// The interval is read as a uint and taken as hours, the same unit the
							// set side writes. For example, 24 becomes a 24-hour TimeSpan.
							if (param.TryGetValue(out uint intInterval))
								set.NtpSyncInterval.Value = TimeSpan.FromHours(intInterval);
							else throw new KeyNotFoundException("NtpInterval");
							break;
					}
				}
			}

			private static DeviceDateTimeSyncMode GetDeviceDateTimeSyncMode(int intValue)
			{
				switch (intValue)
				{
					case 0:
						return DeviceDateTimeSyncMode.Manual;
					case 1:
						return DeviceDateTimeSyncMode.NTP;
				}
				throw new ParameterNotSupportedException("NtpEnable");
			}

			/// <summary>
			/// Any enum value other than Manual or NTP throws, so the request is never built with
			/// an unmapped mode.
			/// </summary>
			private static int ToInt(DeviceDateTimeSyncMode value)
			{
				switch (value)
				{
					case DeviceDateTimeSyncMode.Manual:
						return 0;
					case DeviceDateTimeSyncMode.NTP:
						return 1;
					default:
						throw new EnumValueIsUnexpectedException<DeviceDateTimeSyncMode>(value);
				}
			}
		}
}
