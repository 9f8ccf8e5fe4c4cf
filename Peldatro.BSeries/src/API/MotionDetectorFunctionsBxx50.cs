/*
 * Overrides only the writing side of MotionDetectorFunctionsAPIFW3Hi3516c and inherits reading
 * unchanged. Settings are sent in two "set" requests to motion_cgi. The first carries the detector
 * switch, the schedule under key 7 and the geometry of slot 0. The second carries slots 1 and up
 * plus one shared Sensitivity. Threshold is never sent by this class, even when IsThresholdEnabled
 * is set.
 */
using System;
using System.Net;
using System.Threading;
using Peldatro.Camera;
using Peldatro.MotionDetection;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.API
{
	/// <summary>
	/// Класс, реализующий функции одной маски детектора движения в устройствах с API hz для процессоров начиная с I15/b10
	/// </summary>
	public class MotionDetectorFunctionsBxx50 : MotionDetectorFunctionsAPIFW3Hi3516c
	{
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
				#region Параметры расписания и звука
				string cgiCommandGET = string.Format(
					"http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
					ConnectionString.HttpHost,
					"motion_cgi",
					"set",
					Uri.EscapeDataString(ConnectionString.login ?? string.Empty),
					Uri.EscapeDataString(ConnectionString.password ?? string.Empty),
					ConnectionString.channel);

				cgiCommandGET += string.Format("&MotionSwitch={0}", value.IsDetectorOn ? "open" : "close");

				Schedule.ScheduleTask st = new Schedule.ScheduleTask();
				if (value.WeeklySchedule.ContainsKey(7))
				{
					st = value.WeeklySchedule[7];
				}
				cgiCommandGET += string.Format("&Time1Switch={0}", st.IsUsed ? "open" : "close");
				cgiCommandGET += string.Format("&Time1_BgnHour={0}", st.StartTime.Hour);
				cgiCommandGET += string.Format("&Time1_BgnMinute={0}", st.StartTime.Minute);
				cgiCommandGET += string.Format("&Time1_EndHour={0}", st.EndTime.Hour);
				cgiCommandGET += string.Format("&Time1_EndMinute={0}", st.EndTime.Minute);

				#endregion

				int maxSens = 0;
				#region Сохраняем первую маску
				// The loop runs once, for slot 0. A missing or disabled first area is cleared with
				// zero geometry.
				for (int i = 0; i < 1; i++)
				{
					if (i < value.MonitoredAreas.Count && value.MonitoredAreas[i].IsEnabled)
					{
						MonitoredArea res = value.MonitoredAreas[i];
						cgiCommandGET += string.Format("&DetectArea{0}_x={1}", i, res.Bounds.X);
						cgiCommandGET += string.Format("&DetectArea{0}_y={1}", i, res.Bounds.Y);
						cgiCommandGET += string.Format("&DetectArea{0}_w={1}", i, res.Bounds.Width);
						cgiCommandGET += string.Format("&DetectArea{0}_h={1}", i, res.Bounds.Height);
						// maxSens is not reset between the two requests, so area 0's sensitivity
						// still counts toward the value sent with the second request.
						maxSens = Math.Max(res.Sensitivity, maxSens);
					}
					else
					{
						cgiCommandGET += string.Format("&DetectArea{0}_x={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_y={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_w={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_h={1}", i, 0);
					}
				}

				// If this first request fails, the exception is wrapped below and the second
				// request is never built.
				request = HttpSource.GetWebRequest(cgiCommandGET, ConnectionString, NetworkTimeouts);

				response = new CameraResponse(request);
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
				{
					throw new CameraParamsSetException(ConnectionString, "Saving fail");
				}
				#endregion


				#region Сохраняем остальные маски
				// The second URL carries only the base parameters and credentials; the switch and
				// schedule are not repeated.
				cgiCommandGET = string.Format(
					"http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
					ConnectionString.HttpHost,
					"motion_cgi",
					"set",
					Uri.EscapeDataString(ConnectionString.login ?? string.Empty),
					Uri.EscapeDataString(ConnectionString.password ?? string.Empty),
					ConnectionString.channel);

				// Slots start at 1. If MonitoredAreaMaxCount is 1 or less, this request carries
				// only Sensitivity.
				for (int i = 1; i < value.MonitoredAreaMaxCount; i++)
				{
					if (i < value.MonitoredAreas.Count && value.MonitoredAreas[i].IsEnabled)
					{
						MonitoredArea res = value.MonitoredAreas[i];
						cgiCommandGET += string.Format("&DetectArea{0}_x={1}", i, res.Bounds.X);
						cgiCommandGET += string.Format("&DetectArea{0}_y={1}", i, res.Bounds.Y);
						cgiCommandGET += string.Format("&DetectArea{0}_w={1}", i, res.Bounds.Width);
						cgiCommandGET += string.Format("&DetectArea{0}_h={1}", i, res.Bounds.Height);
						maxSens = Math.Max(res.Sensitivity, maxSens);
					}
					else
					{
						cgiCommandGET += string.Format("&DetectArea{0}_x={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_y={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_w={1}", i, 0);
						cgiCommandGET += string.Format("&DetectArea{0}_h={1}", i, 0);
					}
				}

				// Enabled areas 0 and 2 with sensitivities 50 and 80, and area 1 disabled, give
				// Sensitivity=80. With no enabled area, the value is 0.
				cgiCommandGET += string.Format("&Sensitivity={0}", maxSens);
				#endregion

				// The request variable is reused, so a failure from here on aborts the second
				// request, not the first.
				request = HttpSource.GetWebRequest(cgiCommandGET, ConnectionString, NetworkTimeouts);

				response = new CameraResponse(request);
				if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
				{
					throw new CameraParamsSetException(ConnectionString, "Saving fail");
				}

				// The delay is stored locally only after both requests have succeeded.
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
