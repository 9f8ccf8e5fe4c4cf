/*
 * Reads and writes a camera's motion detector settings over HTTP through the device's motion_cgi
 * endpoint. GetMotionDetectorConfig sends one "get" request and lower-cases the reply. It collects
 * each key=value pair into a table and maps the table onto a MotionDetectorConfig: up to four
 * rectangular areas, one schedule stored under key 7, and a sensitivity read from the area 0
 * entry. SetMotionDetectorConfig does the reverse in one "set" request, whose query string carries
 * the switch, the schedule, and the geometry and sensitivity of each area slot. The alarm delay is
 * never exchanged with the device; both methods use ProgramMotionDetectionDelay, which the base
 * class keeps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.MotionDetection;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.API
{
	/// <summary>
	/// Класс, реализующий функции детектора движения в устройствах с API bz ,hz ,oz и ipc
	/// </summary>
	public class MotionDetectorFunctionsAPIFW3 : MotionDetectorFunctionsBase
	{
		/// <summary>
		/// Выполняет получение настроек детектора движения <see cref="MotionDetectorConfig"/>
		/// Может бросать:
		/// CameraParamsReceptionException
		/// </summary>
		public override MotionDetectorConfig GetMotionDetectorConfig()
		{
			HttpWebRequest request = null;
			CameraResponse response = null;
			var result = new MotionDetectorConfig();
			try
			{
				// Login and password go in the query string, escaped with Uri.EscapeDataString. A
				// null login or password is sent as an empty value.
				request = HttpSource.GetWebRequest(
					string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
						ConnectionString.HttpHost,
						"motion_cgi",
						"get",
						Uri.EscapeDataString(ConnectionString.login ?? string.Empty),
						Uri.EscapeDataString(ConnectionString.password ?? string.Empty),
						ConnectionString.channel),
					ConnectionString, NetworkTimeouts);

				response = new CameraResponse(request);
				// A 200 reply whose body contains "Request failed" is also an error. The exception
				// thrown here is caught below and wrapped in CameraParamsReceptionException.
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
				{
					throw new CameraErrorResponseException(ConnectionString, response.BodyLinesStr.Replace('\n', ' '),
						response.ResponseCode);
				}
				// Names and values must consist of letters, digits or underscores, so a pair such
				// as "x=-5" does not match and that field keeps its default. The body is
				// lower-cased first because every lookup below uses a lower-case key.
				Regex r = new Regex("(\\w+)=(\\w+)");
				MatchCollection matches = r.Matches(response.BodyLinesStr.ToLower());
				Hashtable keyValuePairs = new Hashtable();
				foreach (Match m in matches)
				{
					string key = m.Groups[1].Value.ToString();
					string value = m.Groups[2].Value.ToString();
					// Hashtable.Add throws on a repeated key, so a reply that names the same field
					// twice ends in CameraParamsReceptionException.
					keyValuePairs.Add(key, value);
				}

				// The area count is fixed at 4, not read from the device. The grid's rows and
				// columns equal the height and width of MaxVideoResolution.
				result.MonitoredAreaMaxCount = 4;
				VideoResolution resol = MaxVideoResolution;
				result.MonitoredRowCount = resol.Height;
				result.MonitoredColumnCount = resol.Width;

				result.ScheduleOnOff = true;
				result.IsScheduleEnabled = true;
				result.IsThresholdEnabled = false;
				result.IsSensitivityShared = true;
				result.IsAlarmDelayShared = true;
				result.IsAreaIntersectPossible = false;
				string key0 = string.Empty;

				// These are the values kept when a key is missing: sensitivity 0, both times at
				// midnight of a fixed date, and the schedule off.
				int sensitivity = 0;
				DateTime timeStart = new DateTime(2000, 1, 1);
				DateTime timeStop = new DateTime(2000, 1, 1);
				bool isSchedule = false;

				key0 = "motionswitch";
				if (keyValuePairs.Contains(key0))
				{
					result.IsDetectorOn = keyValuePairs[key0].ToString() == "open";
				}
				key0 = "sensitivity0";
				if (keyValuePairs.Contains(key0))
				{
					sensitivity = Convert.ToInt32(keyValuePairs[key0].ToString());
				}

				key0 = "time1_bgnminute";
				if (keyValuePairs.Contains(key0))
				{
					// Times are built by adding minutes and hours to midnight. For example,
					// time1_bgnhour=8 and time1_bgnminute=30 give 08:30. A value of 24 hours or
					// more rolls into the next day, and SetMotionDetectorConfig writes back only
					// Hour and Minute.
					timeStart = timeStart.AddMinutes(Convert.ToInt32(keyValuePairs[key0].ToString()));
				}
				key0 = "time1_bgnhour";
				if (keyValuePairs.Contains(key0))
				{
					timeStart = timeStart.AddHours(Convert.ToInt32(keyValuePairs[key0].ToString()));
				}
				key0 = "time1_endminute";
				if (keyValuePairs.Contains(key0))
				{
					timeStop = timeStop.AddMinutes(Convert.ToInt32(keyValuePairs[key0].ToString()));
				}

				key0 = "time1_endhour";
				if (keyValuePairs.Contains(key0))
				{
					timeStop = timeStop.AddHours(Convert.ToInt32(keyValuePairs[key0].ToString()));
				}
				key0 = "time1switch";
				if (keyValuePairs.Contains(key0))
				{
					isSchedule = keyValuePairs[key0].ToString() == "open";
				}

				// The device has a single schedule, stored under key 7, and key 7 is the only key
				// SetMotionDetectorConfig reads from WeeklySchedule.
				result.WeeklySchedule = new Dictionary<int, Schedule.ScheduleTask>(1);
				result.WeeklySchedule[7] = new Schedule.ScheduleTask(7, timeStart, timeStop) { IsUsed = isSchedule };


				// Slots with zero width or height are skipped, so the list can have fewer than
				// four entries and indices can shift. For example, if only slot 2 is set, it
				// becomes MonitoredAreas[0], and a later Set writes it to DetectArea0.
				for (int i = 0; i < result.MonitoredAreaMaxCount; i++)
				{
					Rectangle area = new Rectangle();

					key0 = string.Format("detectarea{0}_x", i);
					if (keyValuePairs.Contains(key0))
					{
						area.X = Convert.ToInt32(keyValuePairs[key0].ToString());
					}
					key0 = string.Format("detectarea{0}_y", i);
					if (keyValuePairs.Contains(key0))
					{
						area.Y = Convert.ToInt32(keyValuePairs[key0].ToString());
					}
					key0 = string.Format("detectarea{0}_w", i);
					if (keyValuePairs.Contains(key0))
					{
						area.Width = Convert.ToInt32(keyValuePairs[key0].ToString());
					}
					key0 = string.Format("detectarea{0}_h", i);
					if (keyValuePairs.Contains(key0))
					{
						area.Height = Convert.ToInt32(keyValuePairs[key0].ToString());
					}

					if (area.Height != 0 && area.Width != 0)
					{
						// Every area gets the one sensitivity read from sensitivity0, fixed 0..100
						// limits, and the locally kept delay.
						MonitoredArea monitoredArea = new MonitoredArea
						{
							Bounds = area,
							IsEnabled = true,
							AlarmDelay = (int)ProgramMotionDetectionDelay,
							SensitivityMax = 100,
							SensitivityMin = 0,
							Sensitivity = sensitivity
						};
						result.MonitoredAreas.Add(monitoredArea);
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				// Abort is called only when the request was created; if building the URL or
				// request fails, request is still null.
				if (request != null)
				{
					request.Abort(response);
				}
				// ThreadAbortException has its own empty handler above, so it is never wrapped
				// here.
				throw new CameraParamsReceptionException(ConnectionString, string.Format("{0}.{1}", nameof(MotionDetectorFunctionsAPIFW3), "GetMotionDetectorConfig"), ex);
			}
			return result;
		}

		/// <summary>
		/// Выполняет запись параметров детектора движения <see cref="MotionDetectorConfig"/>
		/// Может выбросить исключения:
		/// ArgumentNullException
		/// CameraParamsSetException
		/// </summary>
		public override void SetMotionDetectorConfig(MotionDetectorConfig value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			HttpWebRequest request = null;
			CameraResponse response = null;
			try
			{
				string cgiCommandGET = string.Format(
					"http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
					ConnectionString.HttpHost,
					"motion_cgi",
					"set",
					Uri.EscapeDataString(ConnectionString.login ?? string.Empty),
					Uri.EscapeDataString(ConnectionString.password ?? string.Empty),
					ConnectionString.channel);

				// The device's switches take "open" or "close", the same words
				// GetMotionDetectorConfig compares against.
				cgiCommandGET += string.Format("&MotionSwitch={0}", value.IsDetectorOn ? "open" : "close");

				Schedule.ScheduleTask st = new Schedule.ScheduleTask();
				// If WeeklySchedule has no key 7, a default ScheduleTask supplies the switch and
				// times.
				if (value.WeeklySchedule.ContainsKey(7))
				{
					st = value.WeeklySchedule[7];
				}
				cgiCommandGET += string.Format("&Time1Switch={0}", st.IsUsed ? "open" : "close");
				cgiCommandGET += string.Format("&Time1_BgnHour={0}", st.StartTime.Hour);
				cgiCommandGET += string.Format("&Time1_BgnMinute={0}", st.StartTime.Minute);
				cgiCommandGET += string.Format("&Time1_EndHour={0}", st.EndTime.Hour);
				cgiCommandGET += string.Format("&Time1_EndMinute={0}", st.EndTime.Minute);


				// Every index below MonitoredAreaMaxCount is written. A slot with no area, or with
				// a disabled area, is cleared with zero geometry.
				int maxSens = 0;
				for (int i = 0; i < value.MonitoredAreaMaxCount; i++)
				{
					if (i < value.MonitoredAreas.Count && value.MonitoredAreas[i].IsEnabled)
					{
						MonitoredArea res = value.MonitoredAreas[i];
						cgiCommandGET += string.Format("&DetectArea{0}_x={1}", i, res.Bounds.X);
						cgiCommandGET += string.Format("&DetectArea{0}_y={1}", i, res.Bounds.Y);
						cgiCommandGET += string.Format("&DetectArea{0}_w={1}", i, res.Bounds.Width);
						cgiCommandGET += string.Format("&DetectArea{0}_h={1}", i, res.Bounds.Height);
						cgiCommandGET += string.Format("&Sensitivity{0}={1}", i, res.Sensitivity);
						maxSens = Math.Max(res.Sensitivity, maxSens);
					}
					else
					{
						cgiCommandGET += string.Format("&DetectArea{0}_x={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_y={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_w={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_h={1}", i, 0);
						// A cleared slot takes the highest sensitivity among earlier enabled slots
						// only. For sensitivities 40, disabled, 70, disabled, the query carries
						// Sensitivity0=40, Sensitivity1=40, Sensitivity2=70, Sensitivity3=70. If
						// slot 0 is cleared, it gets 0.
						cgiCommandGET += string.Format("&Sensitivity{0}={1}", i, maxSens);
					}
				}

				request = HttpSource.GetWebRequest(cgiCommandGET, ConnectionString, NetworkTimeouts);

				response = new CameraResponse(request);
				// As when reading, a 200 reply containing "Request failed" counts as failure. This
				// exception is caught below and wrapped in a second CameraParamsSetException.
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
				{
					throw new CameraParamsSetException(ConnectionString, "Saving fail");
				}

				// The first area's alarm delay is stored locally only after the device has
				// accepted the request.
				if (value.MonitoredAreas.Count != 0)
				{
					ProgramMotionDetectionDelay = (ushort)value.MonitoredAreas[0].AlarmDelay;
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				if (request != null)
				{
					request.Abort(response);
				}
				throw new CameraParamsSetException(ConnectionString, "SetMotionDetectorConfig", ex);
			}
		}

	}
}
