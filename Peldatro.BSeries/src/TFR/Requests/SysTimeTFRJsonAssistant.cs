/*
 * Converts a DateTime to the SetSysTime JSON body and parses GetSysTime JSON back into a DateTime.
 * Date and time parts are sent as JSON numbers. On parse, only the six known keys are read, so
 * keys such as WeekDay are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Peldatro.Camera;
using Peldatro.WebSourceView;


namespace Peldatro.BSeries.TFR.Requests
{
	internal class SysTimeTFRJsonAssistant
	{
//{
//		"operator": "GetSysTime",
//		"info": {
//			"Year": "2023",
//			"Month": "12",
//			"Day": "31",
//			"Hour": "10",
//			"Minute": "55",
//			"Second": "50",
//			"WeekDay": "7"
//		}
//}

		public static string GetJsonStringForSetRequest(DateTime opt)
		{

//			{
//				"operator": "SetSysTime",
//				"info": {
//					"Year": 2022,
//					"Month": 3,
//					"Day": 15,
//					"Hour": 9,
//					"Minute": 28,
//					"Second": 30
//				}
//			}
			JObject jb = null;
			// Only year through second are sent. Milliseconds and DateTimeKind are dropped, and no
			// conversion is made, so the value is sent exactly as given.
			jb = new JObject(new List<object>
				{
					new JProperty("Year",opt.Year),
					new JProperty("Month",opt.Month),
					new JProperty("Day",opt.Day),
					new JProperty("Hour",opt.Hour),
					new JProperty("Minute",opt.Minute),
					new JProperty("Second",opt.Second)
				}.ToArray());
			var jbody = new JObject(
				new JProperty("operator", "SetSysTime"),
				new JProperty("info", jb)
			);
			return jbody.ToString();
		}

		internal static DateTime GetOptionFromJson(string str)
		{

			// Each part starts at 0. If Year, Month or Day is missing, the DateTime constructor
			// below throws ArgumentOutOfRangeException. Missing Hour, Minute or Second simply
			// become 0.
			int year = 0, month = 0, day = 0, hour = 0, min = 0, sec = 0;
			var jbody = Newtonsoft.Json.Linq.JObject.Parse(str);
			var jinfo = jbody["info"];
			foreach (var j in jinfo)
			{
				var param = (JProperty)j;
				// continue moves on to the next property after a successful read. A value that
				// cannot be read throws KeyNotFoundException with the key name.
				switch (param.Name)
				{
					case "Year":
						if (param.TryGetValue(out year)) continue;
						throw new KeyNotFoundException("Year");
					case "Month":
						if (param.TryGetValue(out month)) continue;
						throw new KeyNotFoundException("Month");
					case "Day":
						if (param.TryGetValue(out day)) continue;
						throw new KeyNotFoundException("Day");
					case "Hour":
						if (param.TryGetValue(out hour)) continue;
						throw new KeyNotFoundException("Hour");
					case "Minute":
						if (param.TryGetValue(out min)) continue;
						throw new KeyNotFoundException("Minute");
					case "Second":
						if (param.TryGetValue(out sec)) continue;
						throw new KeyNotFoundException("Second");
				}
			}
			// The result has DateTimeKind.Unspecified, because the device's time zone is not
			// applied.
			return new DateTime(year, month, day, hour, min, sec);
		}
	}
}
