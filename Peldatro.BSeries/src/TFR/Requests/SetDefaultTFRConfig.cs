/*
 * Builds the JSON body of a "SetFactoryDefault" request, where each boolean flag selects whether
 * one settings group on the device is reset. All fifteen flags start as true, and the bool
 * constructor can set them all to one value at once. GetReguestBody writes each flag under "info"
 * as the string "1" or "0". Two JSON keys differ from their property names: DefaultNetParams is
 * sent as "DefaultNetPar" and DefaultSystemSetting as "DefaultSystemSettings".
 */
using Newtonsoft.Json.Linq;

namespace Peldatro.BSeries.TFR.Requests
{
	internal class SetDefaultTFRConfig
	{
		/// <summary>
		/// Вспомогательный класс для задания настроек для запроса сброса к заводским настройкам
		/// </summary>
		public bool DefaultDoorSet { get; set; } = true;
		public bool DefaultSoundSet { get; set; } = true;
		public bool DefaultNetParams { get; set; } = true;
		public bool DefaultCapture { get; set; } = true;
		public bool DefaultLog { get; set; } = true;
		public bool DefaultPerson { get; set; } = true;
		public bool DefaultRecord { get; set; } = true;
		public bool DefaultMaintainTime { get; set; } = true;
		public bool DefaultSystemSetting { get; set; } = true;
		public bool DefaultSIP { get; set; } = true;
		public bool DefaultTimeParams { get; set; } = true;
		public bool DefaultEncode { get; set; } = true;
		public bool DefaultRtsp { get; set; } = true;
		public bool DefaultMqtt { get; set; } = true;
		public bool DefaultWifi { get; set; } = true;

		public SetDefaultTFRConfig()
		{
		}

		/// <summary>
		/// Assigns one value to all fifteen flags. For example, pass false and then set DefaultWifi
		/// = true so that the request resets only the Wi-Fi group.
		/// </summary>
		public SetDefaultTFRConfig(bool defaultValues)
		{
			DefaultEncode = DefaultRtsp = DefaultMqtt = DefaultWifi = 
				DefaultTimeParams = DefaultSIP = DefaultSystemSetting = 
				DefaultMaintainTime = DefaultRecord =DefaultPerson = DefaultLog = 
				DefaultCapture = DefaultNetParams = DefaultSoundSet =
				DefaultDoorSet = defaultValues;

		}

		/// <summary>
		/// The device format carries flags as the strings "1" and "0", not as JSON booleans, so
		/// true becomes "1" and false becomes "0".
		/// </summary>
		private JProperty GetJProperty(string name, bool val)
		{
			return new JProperty(name, val ? "1" : "0");
		}

		/// <summary>
		/// Keys are written in the order listed below. Keep the JSON key strings as they are, even
		/// where they don't match the property names.
		/// </summary>
		public string GetReguestBody()
		{
//{
//	"operator": "SetFactoryDefault",
//	"info": {
//		"DefaultDoorSet": "1",
//		"DefaultSoundSet": "1",
//		"DefaultNetPar": "1",
//		"DefaultCapture": "1",
//		"DefaultLog": "1",
//		"DefaultPerson": "1",
//		"DefaultRecord": "1",
//		"DefaultMaintainTime": "1",
//		"DefaultSystemSettings": "1",
//		"DefaultSIP": "1",
//		"DefaultTimeParams": "1",
//		"DefaultEncode": "1",
//		"DefaultRtsp": "1",
//		"DefaultMqtt": "1",
//		"DefaultWifi": "1"
//	}
//}
			var jBody = new JObject(
				new JProperty("operator", "SetFactoryDefault"),
				new JProperty("info", new JObject(
					GetJProperty("DefaultDoorSet",DefaultDoorSet),
					GetJProperty("DefaultSoundSet",DefaultSoundSet),
					GetJProperty("DefaultNetPar",DefaultNetParams),
					GetJProperty("DefaultCapture",DefaultCapture),
					GetJProperty("DefaultLog",DefaultLog),
					GetJProperty("DefaultPerson",DefaultPerson),
					GetJProperty("DefaultRecord",DefaultRecord),
					GetJProperty("DefaultMaintainTime",DefaultMaintainTime),
					GetJProperty("DefaultSystemSettings",DefaultSystemSetting),
					GetJProperty("DefaultSIP",DefaultSIP),
					GetJProperty("DefaultTimeParams",DefaultTimeParams),
					GetJProperty("DefaultEncode",DefaultEncode),
					GetJProperty("DefaultRtsp",DefaultRtsp),
					GetJProperty("DefaultMqtt",DefaultMqtt),
					GetJProperty("DefaultWifi",DefaultWifi)
					))
				);
			// Returns the JSON text that Newtonsoft produces by default, which is indented.
			return jBody.ToString();
		}
	}
}
