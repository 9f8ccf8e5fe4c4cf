/*
 * Reads and writes a camera's motion-detector settings through its HTTP CGI interface. The base
 * class holds the connection, timeout and device properties that the API subclass reads to build a
 * "motion_cgi" query string with action get or set. The subclass sends that string through
 * HttpSource.GetWebRequest and wraps the reply in CameraResponse. Get parses key=value pairs into
 * a MotionDetectorConfig holding one schedule entry under key 7 and up to four rectangles, and set
 * encodes the same shape back. ProgramMotionDetectionDelay is state shared by both: get copies it
 * into each area and a successful set updates it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using VideoSource;
using Peldatro.MotionDetection;

using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;

using Schedule;

namespace Peldatro.BSeries.API {
	/// <summary>
	/// ConnectionString and NetworkTimeouts must be assigned before either config call, because
	/// both build their request from them.
	/// </summary>
	public abstract class MotionDetectorFunctionsBase: IMotionDetectorFunctions {

		public string DeviceModel { get; set; }
		public FirmwareVersion FirmwareVersion { get; set; }
		public virtual byte[] MacAddress { get; set; }
		public ConString ConnectionString { get; set; }
		public INetworkTimeoutAggregator NetworkTimeouts { get; set; }
		public VideoResolution MaxVideoResolution { get; set; }
		/// <summary>
		/// The alarm delay is kept on the program side, not read from the camera: get gives it to
		/// every area it finds, and set stores the first area's delay only after the camera accepts
		/// the change.
		/// </summary>
		public ushort ProgramMotionDetectionDelay { get; set; }

		public abstract MotionDetectorConfig GetMotionDetectorConfig();
		public abstract void SetMotionDetectorConfig(MotionDetectorConfig value);
	}

	public class MotionDetectorFunctionsAPI : MotionDetectorFunctionsBase {

		public override MotionDetectorConfig GetMotionDetectorConfig() {
			HttpWebRequest httpRequest = null;
			CameraResponse response = null;
			MotionDetectorConfig result = new MotionDetectorConfig();
			try {
				// The password is URL-escaped, and null is sent as empty; login and channel go in
				// unescaped.
				string requestStr = string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
									ConnectionString.HttpHost, "motion_cgi", "get", ConnectionString.login, Uri.EscapeDataString(ConnectionString.password ?? string.Empty), ConnectionString.channel);
				httpRequest = HttpSource.GetWebRequest(requestStr, ConnectionString, NetworkTimeouts);
				response = new CameraResponse(httpRequest, null, 0);

				// A 200 status is not enough, since a body containing "Request failed" also counts
				// as an error; newlines are flattened for the exception message.
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0) {
					throw new CameraErrorResponseException(ConnectionString, response.BodyLinesStr.Replace('\n', ' '), response.ResponseCode);
				}

				// The body is lowercased first so keys match the lowercase names below; a value is
				// captured only up to its first non-word character.
				Regex templateRegex = new Regex(@"(\w+)=(\w+)");
				MatchCollection matches = templateRegex.Matches(response.BodyLinesStr.ToLower());
				Hashtable settings = new Hashtable();

				foreach (Match m in matches) {
					string key = m.Groups[1].Value.ToString();
					string value = m.Groups[2].Value.ToString();
					// Hashtable.Add throws on a repeated key, which the catch below rewraps as
					// CameraParamsReceptionException.
					settings.Add(key, value);
				}

				result.MonitoredAreaMaxCount = 4;
				result.MonitoredRowCount = 576;
				result.MonitoredColumnCount = 704;

				// пока неизвестно как узнать эти значения для старых моделей, поэтому ставим такие.
				result.ScheduleOnOff = true;
				result.IsScheduleEnabled = true;
				result.IsThresholdEnabled = false;

				result.IsSensitivityShared = true;
				result.IsAlarmDelayShared = true;
				result.IsAreaIntersectPossible = false;

				string selectedKey = string.Empty;

				// These defaults stand when a key is absent: sensitivity 1, both times at midnight
				// of the base date, and the schedule switched off.
				int sensitivity = 1;
				DateTime startTime = new DateTime(2000, 1, 1);
				DateTime endTime = new DateTime(2000, 1, 1);
				bool isTimeOn = false;

				selectedKey = "motionswitch";
				if (settings.Contains(selectedKey)) { result.IsDetectorOn = settings[selectedKey].ToString() == "open"; }

				selectedKey = "sensitivity";
				// Maps the camera level to the config scale: level 1 gives 0, level 3 gives
				// (3-1)*25 = 50.
				if (settings.Contains(selectedKey)) { sensitivity = (Convert.ToInt32(settings[selectedKey].ToString()) - 1) * 25; }

				selectedKey = "time1_bgnminute";
				// Hours and minutes are added to the base date, so bgnhour 8 and bgnminute 30 give
				// 08:30; the date part carries no meaning.
				if (settings.Contains(selectedKey)) { startTime = startTime.AddMinutes(Convert.ToInt32(settings[selectedKey].ToString())); }

				selectedKey = "time1_bgnhour";
				if (settings.Contains(selectedKey)) { startTime = startTime.AddHours(Convert.ToInt32(settings[selectedKey].ToString())); }

				selectedKey = "time1_endminute";
				if (settings.Contains(selectedKey)) { endTime = endTime.AddMinutes(Convert.ToInt32(settings[selectedKey].ToString())); }

				selectedKey = "time1_endhour";
				if (settings.Contains(selectedKey)) { endTime = endTime.AddHours(Convert.ToInt32(settings[selectedKey].ToString())); }

				selectedKey = "time1switch";
				if (settings.Contains(selectedKey)) { isTimeOn = settings[selectedKey].ToString() == "open"; }

				result.WeeklySchedule = new Dictionary<int, ScheduleTask>(1);
				// The only schedule entry is stored under key 7, the same key the setter reads
				// back.
				result.WeeklySchedule[7] = new ScheduleTask(7, startTime, endTime) { IsUsed = isTimeOn };

				for (int i = 0; i < result.MonitoredAreaMaxCount; i++) {
					Rectangle tmpRect = new Rectangle();

					selectedKey = string.Format("detectarea{0}_x", i);
					if (settings.Contains(selectedKey)) { tmpRect.X = Convert.ToInt32(settings[selectedKey].ToString()); }

					selectedKey = string.Format("detectarea{0}_y", i);
					if (settings.Contains(selectedKey)) { tmpRect.Y = Convert.ToInt32(settings[selectedKey].ToString()); }

					selectedKey = string.Format("detectarea{0}_w", i);
					if (settings.Contains(selectedKey)) { tmpRect.Width = Convert.ToInt32(settings[selectedKey].ToString()); }

					selectedKey = string.Format("detectarea{0}_h", i);
					if (settings.Contains(selectedKey)) { tmpRect.Height = Convert.ToInt32(settings[selectedKey].ToString()); }

					// A slot with zero width or height counts as unused and is skipped. Kept areas
					// are renumbered by list position, so if slot 0 is empty and slot 1 is set,
					// slot 1 becomes index 0 and is written back as DetectArea0.
					if (tmpRect.Height != 0 && tmpRect.Width != 0) {
						MonitoredArea monitoredArea = new MonitoredArea();
						monitoredArea.Bounds = tmpRect;
						monitoredArea.IsEnabled = true;
						monitoredArea.AlarmDelay = ProgramMotionDetectionDelay;
						monitoredArea.Sensitivity = sensitivity;
						result.MonitoredAreas.Add(monitoredArea);
					}
				}

			} catch (ThreadAbortException) {
			} catch (Exception ex) {
				if (httpRequest != null) {
					httpRequest.Abort(response);
				}
				throw new CameraParamsReceptionException(
					ConnectionString,
					string.Format("{0}.{1}", "MotionDetectorFunctionsAPI", "GetMotionDetectorConfig"),
					ex
				);
			}
			return result;
		}

		public override void SetMotionDetectorConfig(MotionDetectorConfig value) {
			if (value == null) throw new ArgumentNullException("value");

			HttpWebRequest httpRequest = null;
			CameraResponse response = null;

			try {
				string requestStr = string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
									ConnectionString.HttpHost, "motion_cgi", "set", ConnectionString.login, Uri.EscapeDataString(ConnectionString.password ?? string.Empty), ConnectionString.channel);

				// Detector On / Off
				if (value.IsDetectorOn != null) {
					requestStr += string.Format("&MotionSwitch={0}", value.IsDetectorOn ? "open" : "close");
				}

				// Schedule fields are always sent, taken from key 7 if present and otherwise from
				// a new ScheduleTask.
				ScheduleTask task = new ScheduleTask();
				if (value.WeeklySchedule.ContainsKey(7)) {
					task = value.WeeklySchedule[7];
				}
				requestStr += string.Format("&Time1Switch={0}", task.IsUsed ? "open" : "close");

				requestStr += string.Format("&Time1_BgnHour={0}", task.StartTime.Hour);
				requestStr += string.Format("&Time1_BgnMinute={0}", task.StartTime.Minute);
				requestStr += string.Format("&Time1_EndHour={0}", task.EndTime.Hour);
				requestStr += string.Format("&Time1_EndMinute={0}", task.EndTime.Minute);

				//Области детекта
				int commonSensetivity = 1;
				// Every slot up to MonitoredAreaMaxCount is sent, with slots past the list zeroed
				// so the camera clears them; areas beyond the maximum are dropped.
				for (int i = 0; i < value.MonitoredAreaMaxCount; i++) {
					if (i < value.MonitoredAreas.Count) {
						MonitoredArea area = value.MonitoredAreas[i];
						requestStr += string.Format("&DetectArea{0}_x={1}", i, area.Bounds.X);
						requestStr += string.Format("&DetectArea{0}_y={1}", i, area.Bounds.Y);
						requestStr += string.Format("&DetectArea{0}_w={1}", i, area.Bounds.Width);
						requestStr += string.Format("&DetectArea{0}_h={1}", i, area.Bounds.Height);

						// Чувствительность
						commonSensetivity = Math.Max((int)Math.Round(area.Sensitivity / 25.0f, 0) + 1, commonSensetivity);
					} else {
						requestStr += string.Format("&DetectArea{0}_x={1}", i, 0);
						requestStr += string.Format("&DetectArea{0}_y={1}", i, 0);
						requestStr += string.Format("&DetectArea{0}_w={1}", i, 0);
						requestStr += string.Format("&DetectArea{0}_h={1}", i, 0);
					}
				}
				requestStr += string.Format("&Sensitivity={0}", commonSensetivity);

				httpRequest = HttpSource.GetWebRequest(requestStr, ConnectionString, NetworkTimeouts);
				response = new CameraResponse(httpRequest, null, 0);

				// The exception thrown here is caught below and wrapped in a second
				// CameraParamsSetException.
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0) {
					throw new CameraParamsSetException(ConnectionString, "Saving fail");
				}

				if (value.MonitoredAreas.Count != 0) {
					ProgramMotionDetectionDelay = (ushort)value.MonitoredAreas[0].AlarmDelay;
				}
				
			} catch (ThreadAbortException) {
			} catch (Exception ex) {
				if (httpRequest != null) {
					httpRequest.Abort(response);
				}
				throw new CameraParamsSetException(ConnectionString, "SetMotionDetectorConfig", ex);
			}
		}
	}
}
