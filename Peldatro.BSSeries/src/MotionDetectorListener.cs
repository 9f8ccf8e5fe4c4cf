/*
 * Polls a camera's alarm-state CGI once a second and turns its text replies into motion and sensor
 * on/off notifications; it also reads and writes the camera's motion-detection settings over HTTP.
 * Start attaches WorkerThread to a timer, and each tick requests the state. ParseAlarmState
 * reduces the reply to one MotionString per alarm type for the camera's channel. The
 * isDetectionRaised and isSensorRaised flags make the handlers fire only when a state changes.
 * GetMotionDetectionParamsFromCamera parses area rectangles, sensitivity and schedule into a
 * ThresholdDefinition cached in thresholds, and SaveMotionDetectionParamsToCamera encodes
 * definitions back into a query string.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;

using Peldatro.Camera;
using Peldatro.Core;
using Peldatro.MotionDetection;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;
using AlarmType = Peldatro.Camera.AlarmType;

namespace Peldatro.BSSeries
{
	public class MotionDetectorListener : IDisposable
	{
		protected VideoSource.ConString connectionParameters;
		/// <summary>
		/// Last reported sensor state; each poll compares against it so on and off handlers run
		/// once per transition, not on every tick.
		/// </summary>
		private bool isSensorRaised = false;
		protected bool isDetectionRaised = false;
		/// <summary>
		/// True only while a save or read request runs; exposed through IsSaveInProgress and
		/// IsGetInProgress.
		/// </summary>
		private bool isSaveInProgress = false;
		private bool isGetInProgress = false;
		private ushort port;


		/// <summary>
		/// Text the alarm-state reply contains when nothing is raised; when it appears,
		/// ParseAlarmState skips regex matching.
		/// </summary>
		const string NoAlarm = "No Alarm";

		protected MotionDetectionOnHandler motionDetectionOnHandlers;
		protected MotionDetectionOffHandler motionDetectionOffHandlers;
		protected MotionDetectorSignalGetHandler motionDetectorSignalGetHandlers;

		/// <summary>
		/// Group 1 is a single-digit channel, so only channels 0 to 9 can match; the date and time
		/// groups are captured but never read.
		/// </summary>
		private static readonly Regex MotionAlarmRegex = 
			new Regex(@"Alarm Type=MotionDetection channel=(\d) date=(\d+)-(\d+)-(\d+) time=(\d+):(\d+):(\d+)");
		private static readonly Regex SensorAlarmRegex = 
			new Regex(@"Alarm Type=SensorAlarm channel=(\d) date=(\d+)-(\d+)-(\d+) time=(\d+):(\d+):(\d+)");

		public Camera Camera { get; private set; }

		/// <summary>
		/// Camera is assigned after the chained constructor stores the connection string, and every
		/// request built later reads address, credentials and channel from Camera.
		/// </summary>
		public MotionDetectorListener(Camera camera, ushort port)
			: this(camera.conString, port)
		{
			Camera = camera;
		}

		/// <summary>
		/// Initializes a new instance of the MotionDetectorListener class. Class for listen port with 
		/// specified characteristics
		/// </summary>
		/// <param name="connectionParameters">Connection parameters</param>
		private MotionDetectorListener(VideoSource.ConString connectionParameters, ushort port)
		{
			this.connectionParameters = connectionParameters;
			this.port = port;
		}

		/// <summary>
		/// Список порогов детектора движения
		/// </summary>
		protected List<ThresholdDefinition> thresholds = new List<ThresholdDefinition>();

		/// <summary>
		/// Событие - требуется остановить прослушивание
		/// </summary>
		private ManualResetEvent stopEvent = new ManualResetEvent(false);

		/// <summary>
		/// Drives polling; Elapsed is raised on thread-pool threads, so ticks can overlap, and
		/// WorkerThread guards itself with workLock.
		/// </summary>
		private System.Timers.Timer workThreadTimer = new System.Timers.Timer();

		private readonly object workLock = new object();

		#region Public methods

		/// <summary>
		/// Очистка ресурсов
		/// </summary>
		public void Dispose()
		{
			// After Dispose, stopEvent is null, so Start and SignalToStop cannot be used on this
			// instance again.
			if (stopEvent != null)
			{
				stopEvent.Close();
				stopEvent = null;
			}
			workThreadTimer.Dispose();
		}

		/// <summary>
		/// Запуск рабочего потока. 
		/// </summary>
		/// <returns>Ничего</returns>
		public virtual void Start()
		{
			stopEvent.Reset();
			workThreadTimer.Interval = 1000;
			// Removing before adding keeps exactly one WorkerThread subscription when Start is
			// called again after SignalToStop.
			workThreadTimer.Elapsed -= WorkerThread;
			workThreadTimer.Elapsed += WorkerThread;
			workThreadTimer.Start();
		}

		/// <summary>
		/// Посылка запроса о прекращении фонового потока
		/// </summary>
		/// <returns>Ничего</returns>
		public void SignalToStop()
		{
			stopEvent.Set();
			workThreadTimer.Stop();
		}

		public void Stop()
		{
			// Unlike SignalToStop, which only pauses the timer, this releases the event and the
			// timer, ending the instance's use.
			Dispose();
		}

		/// <summary>
		/// Рабочий поток. Читает HTTP сообщения и передает их на обработку
		/// </summary>
		public virtual void WorkerThread(object sender, ElapsedEventArgs e)
		{
			// A tick that arrives while the previous request is still running is skipped rather
			// than queued, so this method never runs twice at once.
			if (!Monitor.TryEnter(workLock))
			{
				return;
			}
			try
			{
				ALARM_MSG_NOTIFY alarmMessage = new ALARM_MSG_NOTIFY();

				// Credentials travel URL-escaped in the query string; the plain-text reply is
				// scanned by the two regexes.
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(
					string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}",
									  Camera.IpAddPort,
									  "alarmstate_cgi",
									  "get",
									  Uri.EscapeDataString(Camera.conString.login),
									  Uri.EscapeDataString(Camera.conString.password)));

				using (var response = request.GetResponse().GetResponseStream())
				{
					using (StreamReader reader = new StreamReader(response))
					{
						var amStr = reader.ReadToEnd();

						// Both calls parse the same reply; each returns Active for the camera's
						// channel if a matching line exists, otherwise Inactive.
						MotionString motion = ParseAlarmState(amStr, AlarmType.MotionDetection, MotionAlarmRegex);
						MotionString sensor = ParseAlarmState(amStr, AlarmType.SensorAlarm, SensorAlarmRegex);

						var currentDateTime = DateTime.Now;
						// Only the low four bits of the year are kept for this field.
						alarmMessage.alarmStatus.year = (byte)(currentDateTime.Year & 0xF);
						alarmMessage.alarmStatus.month = (byte)currentDateTime.Month;
						// Converts .NET's Sunday-based numbering to Monday-based: Monday (1) gives
						// (1+6)%7 = 0, and Sunday (0) gives 6.
						alarmMessage.alarmStatus.week = (byte)((((int)currentDateTime.DayOfWeek) + 6) % 7);
						alarmMessage.alarmStatus.day = (byte)currentDateTime.Day;
						alarmMessage.alarmStatus.hour = (byte)currentDateTime.Hour;
						alarmMessage.alarmStatus.minute = (byte)currentDateTime.Minute;
						alarmMessage.alarmStatus.second = (byte)currentDateTime.Second;

						// ParseAlarmState returns a state other than None, with the camera's
						// channel, so this check passes on every successful poll and the sensor
						// block below is reached as well.
						if (motion.state != AlarmState.None && motion.channel == Camera.conString.channel)
						{
							if (motion.type == AlarmType.MotionDetection)
							{
								// Edge-triggered: Active fires the on handlers only when the
								// previous poll was not active, and repeated Active replies do
								// nothing.
								if (motion.state == AlarmState.Active && !isDetectionRaised)
								{
									if (thresholds.Count > 0)
									{
										// Only the first threshold mirrors the raised state.
										thresholds[0].isRaised = true;
									}

									// The delegate is copied to a local so that a concurrent
									// unsubscribe cannot set the field to null between the check
									// and the call.
									var motionOnHandlers = motionDetectionOnHandlers;
									if (motionOnHandlers != null)
									{
										// statusMotionAlarm is 1 for on here and 2 for off below;
										// SensorAlarmRec is the single byte 2 in both cases.
										alarmMessage.alarmStatus.statusMotionAlarm = 1;
										alarmMessage.alarmStatus.SensorAlarmRec = new byte[] { 2 };
										motionOnHandlers(this, alarmMessage);
									}

									// Set even when no handler is attached, so a handler added
									// during an alarm will not receive this on event.
									isDetectionRaised = true;
								}
								else if (motion.state == AlarmState.Inactive || motion.state == AlarmState.Disable)
								{
									if (isDetectionRaised)
									{
										if (thresholds.Count > 0)
										{
											thresholds[0].isRaised = false;
										}

										var motionOffHandlers = motionDetectionOffHandlers;
										if (motionOffHandlers != null)
										{
											alarmMessage.alarmStatus.statusMotionAlarm = 2;
											alarmMessage.alarmStatus.SensorAlarmRec = new byte[] { 2 };
											motionOffHandlers(this, alarmMessage);
										}

										isDetectionRaised = false;
									}
								}
							}

							// Sensor alarms go to the same motion on/off handler lists and are
							// told apart by statusSensorAlarm 1 or 2 instead of statusMotionAlarm.
							if (sensor.type == AlarmType.SensorAlarm)
							{
								if (sensor.state == AlarmState.Active && !isSensorRaised)
								{
									alarmMessage.alarmStatus.statusSensorAlarm = 1;
									var sensorOnHandlers = motionDetectionOnHandlers;
									if (sensorOnHandlers != null)
									{
										sensorOnHandlers(this, alarmMessage);
									}

									isSensorRaised = true;
								}
								if (sensor.state == AlarmState.Inactive || sensor.state == AlarmState.Disable)
								{
									if (isSensorRaised)
									{
										alarmMessage.alarmStatus.statusSensorAlarm = 2;

										var sensorOffHandlers = motionDetectionOffHandlers;
										if (sensorOffHandlers != null)
										{
											sensorOffHandlers(this, alarmMessage);
										}

										isSensorRaised = false;
									}
								}
							}
						}
					}
				}
			}
			catch (ThreadAbortException) { }
			catch (Exception ex)
			{
				// Any failure other than a thread abort, network errors included, is logged and
				// published; the finally block still releases workLock so the next tick can run.
				Console.WriteLine($@"Exception	{System.DateTime.Now:HH:mm:ss.ffffff}	{ex.Message}");
				ExceptionManager.Publish(new CameraMotionDetectionSignalReceivingException(connectionParameters, ex));
			}
			finally
			{
				Monitor.Exit(workLock);
			}
		}

		/// <summary>
		/// Returns one MotionString for alarmType: Active with the camera's channel if any regex
		/// match has that channel, otherwise Inactive. When the reply contains "No Alarm" the list
		/// stays empty, so the Disable value set first is replaced by Inactive. For example, a
		/// MotionDetection line with channel=2 on a camera using channel 1 gives Inactive.
		/// </summary>
		private MotionString ParseAlarmState(string str, AlarmType alarmType, Regex regex)
		{
			List<MotionString> channelAlarmMessages = new List<MotionString>();
			MotionString alarmMessage;
			if (str.Contains(NoAlarm))
			{
				alarmMessage = new MotionString((int)Camera.conString.channel, alarmType, AlarmState.Disable);
			}
			else
			{
				foreach (Match match in regex.Matches(str))
				{
					if (match.Length > 0 && match.Groups[1].Length > 0)
					{
						int channelNum = Convert.ToInt32(match.Groups[1].Value);
						channelAlarmMessages.Add(new MotionString(channelNum, alarmType, AlarmState.Active));
					}
				}
				// Matches for other channels are dropped, so First below can only return this
				// camera's channel.
				channelAlarmMessages = channelAlarmMessages.Where(d => d.channel == Camera.conString.channel).ToList();
			}
			if (channelAlarmMessages.Count() == 0)
			{
				alarmMessage = new MotionString((int)Camera.conString.channel, alarmType, AlarmState.Inactive);
			}
			else
			{
				alarmMessage = channelAlarmMessages.First();
			}
			return alarmMessage;
		}

		/// <summary>
		/// Получение параметров детектирования по данному коннекшену
		/// </summary>
		/// <returns>Список ThresholdList</returns>
		public List<ThresholdDefinition> GetMotionDetectionParams()
		{
			// Returns the cached list whenever it holds anything; only an empty cache triggers a
			// camera request, and the same list object is returned either way.
			if (thresholds.Count == 0)
				return GetMotionDetectionParamsFromCamera();
			else
				return thresholds;
		}

		/// <summary>
		/// Получение параметров детектирования по данному коннекшену из камеры
		/// </summary>
		/// <returns>Список ThresholdList</returns>
		public List<ThresholdDefinition> GetMotionDetectionParamsFromCamera()
		{
			HttpWebRequest httpWebRequest = null;
			isGetInProgress = true;

			try
			{
				// The cache is cleared before the request, so a failure leaves it empty and the
				// next GetMotionDetectionParams call asks the camera again.
				thresholds.Clear();

				httpWebRequest = HttpSource.GetWebRequestUseCredentionals(string.Format("http://"
					+ Camera.IpAddPort
					+ "/cgi-bin/{0}?action={1}&user={2}&pwd={3}&channel={4}", "motion_cgi", "get", Uri.EscapeDataString(Camera.conString.login), Uri.EscapeDataString(Camera.conString.password), Camera.conString.channel),
													   Camera.conString, Camera.NetworkTimeouts
					);
				CameraResponse httpResponse = new CameraResponse(httpWebRequest, null, 0, true, null, new CancellationToken(),
																				true);

				int sensitivity = 0;
				int MonitoredAreaCount = 0;
				int Area_X = 0;
				int Area_Y = 0;
				int Area_W = 0;
				int Area_H = 0;

				ThresholdDefinition threshold = new ThresholdDefinition();

				String regex_str = string.Empty;

				Regex motionswitch = new Regex(@"motionswitch=open");
				// State keeps the ThresholdDefinition default, Off, unless the lowercased body
				// contains motionswitch=open.
				if (motionswitch.IsMatch(httpResponse.BodyLinesStr.ToLower()))
				{
					threshold.State = MotionDetectorState.On;
				}
				// Captures every name=number pair. Since \w includes the underscore, names like
				// motionarea1_x are captured whole, while values that are not digits, such as
				// open, are not captured.
				Regex MonitoredAreaRegex = new Regex(@"(\w+)=(\d+)");

				var MonitoredArea_matches = MonitoredAreaRegex.Matches(httpResponse.BodyLinesStr.ToLower());

				// Four area slots, 1 to 4, each found by rescanning all pairs; for example,
				// motionarea2_x=10, _y=20, _w=100 and _h=50 yield area 2 at (10, 20), sized 100 by
				// 50.
				for (int i = 1; i < 5; i++)
				{
					MonitoredArea monitoredArea = new MonitoredArea();
					Area_X = 0;
					Area_Y = 0;
					Area_W = 0;
					Area_H = 0;
					foreach (Match match in MonitoredArea_matches)
					{
						var parameterName = match.Groups[1].Value.ToString();
						var parameterValue = match.Groups[2].Value.ToString();

						regex_str = "sensitivity";
						if (parameterName == regex_str)
						{
							// Sensitivity is one global value, so every kept area gets the last
							// one seen.
							sensitivity = Convert.ToInt32(parameterValue);
						}

						regex_str = $@"motionarea{i}_x";
						if (parameterName == regex_str)
						{
							Area_X = Convert.ToInt32(parameterValue);
						}

						regex_str = $@"motionarea{i}_y";
						if (parameterName == regex_str)
						{
							Area_Y = Convert.ToInt32(parameterValue);
						}

						regex_str = $@"motionarea{i}_w";
						if (parameterName == regex_str)
						{
							Area_W = Convert.ToInt32(parameterValue);
						}

						regex_str = $@"motionarea{i}_h";
						if (parameterName == regex_str)
						{
							Area_H = Convert.ToInt32(parameterValue);
						}
					}

					// A slot with zero width or height, or with no keys in the reply, is left out,
					// so MonitoredAreas can hold fewer than four entries.
					if (Area_H != 0 && Area_W != 0)
					{
						monitoredArea.Sensitivity = sensitivity;
						monitoredArea.IsEnabled = true;
						monitoredArea.Bounds = new System.Drawing.Rectangle(Area_X, Area_Y, Area_W, Area_H);
						threshold.MonitoredAreas.Add(monitoredArea);
					}
					MonitoredAreaCount++;
				}
				// Always 4 after the loop: the number of slots, not the number of areas found.
				threshold.MonitoredAreaMaxCount = MonitoredAreaCount;
				threshold.ScheduleIntervals = GetMotionDetectionScheduleFromCamera(httpResponse);
				thresholds.Add(threshold);
			}
			catch (ThreadAbortException) { }
			catch (Exception Ex)
			{
				// Failures are rethrown wrapped with the connection parameters; the finally block
				// still aborts the request and clears isGetInProgress.
				throw new CameraParamsReceptionException(connectionParameters, "MotionDetectionsParams",
														 Ex);
			}
			finally
			{
				if (httpWebRequest != null)
				{
					httpWebRequest.Abort();
				}

				isGetInProgress = false;
			}

			return thresholds;
		}

		/// @brief Read the DVR motion timing parameters from response
		public List<ScheduleInterval> GetMotionDetectionScheduleFromCamera(CameraResponse response)
		{
			// Parses timeNswitch=open or close into one ScheduleInterval per slot, then fills
			// begin and end times from four consecutive numeric time fields. For example,
			// time1_bgnhour=8 time1_bgnminute=30 time1_endhour=17 time1_endminute=0 gives slot 1
			// from 08:30 to 17:00, placed on today's date.
			String body = response.BodyLinesStr.ToLower();
			Regex reSwitch = new Regex(@"time(\d)switch=(\w+)");
			// The fields must come in the order begin hour, begin minute, end hour, end minute,
			// separated by whitespace, for groups 2 to 5 to line up.
			Regex reTimeSpan = new Regex(@"time(\d+)\w+=(\d+)\stime\d+\w+=\s{0,1}(\d+)\stime\d+\w+=\s{0,1}(\d+)\s{0,1}time\d+\w+=\s{0,1}(\d+)");
			var switches = reSwitch.Matches(body);
			var spans = reTimeSpan.Matches(body);
			List<ScheduleInterval> intervals = new List<ScheduleInterval>();

			foreach (Match match in switches)
			{
				if (match.Groups.Count > 2)
				{
					ScheduleInterval interval = new ScheduleInterval(Enum.GetValues(typeof(DayOfWeek)));
					interval.Index = Convert.ToInt32(match.Groups[1].Value);
					interval.IsActive = match.Groups[2].Value == "open";
					intervals.Add(interval);
				}
			}
			// Spans are applied after all switches are read, each one looked up by its index among
			// the intervals created above.
			foreach (Match match in spans)
			{
				var index = Convert.ToInt32(match.Groups[1].Value);
				var interval = ScheduleInterval.GetIntervalByIndex(intervals, index);
				interval.BeginTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32(match.Groups[2].Value), Convert.ToInt32(match.Groups[3].Value), 0);
				interval.EndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32(match.Groups[4].Value), Convert.ToInt32(match.Groups[5].Value), 0);
			}
			return intervals;
		}

		/// <summary>
		/// Сохранение параметров детектирования в камеру
		/// </summary>
		/// <param name="definitionList">Список ThresholdDefinition</param>
		internal void SaveMotionDetectionParamsToCamera(List<ThresholdDefinition> definitionList)
		{
			isSaveInProgress = true;
			try
			{
				// The set request is the motion_cgi URL followed by the area and schedule
				// parameters, sent with HttpSource.SendRequestOverSocket; no reply is read here.
				string Setting_url = string.Format("http://" + Camera.IpAddPort + "/cgi-bin/{0}?action={1}&user={2}&pwd={3}&channel={4}", "motion_cgi", "set", Uri.EscapeDataString(Camera.conString.login), Uri.EscapeDataString(Camera.conString.password), Camera.conString.channel);

				string str = GetStrFromArea(definitionList);
				str += GetStrFromSchedule(definitionList);

				HttpSource.SendRequestOverSocket(Setting_url + str, Camera.conString, Camera.NetworkTimeouts, false);
				return;
			}
			catch (ThreadAbortException) { }
			catch (Exception Ex)
			{
				throw new CameraParamsSetException(connectionParameters, "MotionDetectionsParams",
				  Ex);
			}
			finally
			{
				isSaveInProgress = false;
			}
		}

		private string GetStrFromArea(List<ThresholdDefinition> definitionList)
		{
			string str = string.Empty;
			foreach (ThresholdDefinition definition in definitionList)
			{
				// Keys are written as MotionSwitch, Sensitivity and DetectAreaN_x, _y, _w and _h.
				// Sensitivity comes from the first area only and is omitted when there are no
				// areas.
				str += string.Format("&MotionSwitch={0}", definition.State == MotionDetectorState.On ? @"open" : @"close");
				if (definition.MonitoredAreas.Count > 0)
				{
					str += string.Format("&Sensitivity={0}", definition.MonitoredAreas.First().Sensitivity);
				}
				// Always writes four slots and zeroes those past the list, so one area yields
				// DetectArea1 with its bounds and DetectArea2 to DetectArea4 all 0.
				for (int i = 0; i < 4; i++)
				{
					if (i < definition.MonitoredAreas.Count)
					{
						str += string.Format("&DetectArea{0}_x={1}", i + 1, definition.MonitoredAreas[i].Bounds.Location.X);
						str += string.Format("&DetectArea{0}_y={1}", i + 1, definition.MonitoredAreas[i].Bounds.Location.Y);
						str += string.Format("&DetectArea{0}_w={1}", i + 1, definition.MonitoredAreas[i].Bounds.Width);
						str += string.Format("&DetectArea{0}_h={1}", i + 1, definition.MonitoredAreas[i].Bounds.Height);
					}
					else
					{
						str += string.Format("&DetectArea{0}_x={1}", i + 1, 0);
						str += string.Format("&DetectArea{0}_y={1}", i + 1, 0);
						str += string.Format("&DetectArea{0}_w={1}", i + 1, 0);
						str += string.Format("&DetectArea{0}_h={1}", i + 1, 0);
					}
				}
			}
			return str;
		}

		private string GetStrFromSchedule(List<ThresholdDefinition> definitionList)
		{
			string str = string.Empty;
			foreach (ThresholdDefinition definition in definitionList)
			{
				// Writes slots 1 and 2 only, each spanning 00:00 to 23:59 and switched on when
				// State is On; ScheduleIntervals are not read.
				for (int i = 1; i < 3; i++)
				{
					str += string.Format("&Time{0}Switch={1}", i, definition.State == MotionDetectorState.On ? @"open" : @"close");
					str += string.Format("&Time{0}_BgnHour={1}", i, 0);
					str += string.Format("&Time{0}_BgnMinute={1}", i, 0);
					str += string.Format("&Time{0}_EndHour={1}", i, 23);
					str += string.Format("&Time{0}_EndMinute={1}", i, 59);
				}
			}
			return str;
		}

		public void SetSensorDataEnabled(bool enable)
		{

		}
		#endregion



		#region Internal methods

		/// <summary>
		/// No implementation now
		/// </summary>
		/// <param name="enable"></param>
		internal void SetMotionDetectorEnabled(bool enable)
		{

		}
		#endregion

		#region Internal properties

		/// <summary>
		/// He сброшен ли сигнал детекции движения
		/// </summary>
		internal bool IsDetectionRaised
		{
			get
			{
				return isDetectionRaised;
			}
		}

		/// <summary>
		/// He сброшен ли сигнал датчика
		/// </summary>
		internal bool IsSensorRaised
		{
			get
			{
				return isSensorRaised;
			}
		}

		public bool IsSaveInProgress
		{
			get
			{
				return isSaveInProgress;
			}
		}

		public bool IsGetInProgress
		{
			get
			{
				return isGetInProgress;
			}
		}

		/// <summary>
		/// Прослушиваемый порт
		/// </summary>
		public ushort Port
		{
			get
			{
				return port;
			}
		}

		#endregion

		#region Events

		public event MotionDetectionOnHandler MotionDetectionOnHandlers
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Removing before adding means subscribing the same delegate twice still registers
				// it once; both accessors are synchronized on the instance.
				motionDetectionOnHandlers -= value;
				motionDetectionOnHandlers += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				motionDetectionOnHandlers -= value;
			}
		}

		public event MotionDetectionOffHandler MotionDetectionOffHandlers
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				motionDetectionOffHandlers -= value;
				motionDetectionOffHandlers += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				motionDetectionOffHandlers -= value;
			}
		}

		public event MotionDetectorSignalGetHandler MotionDetectorSignalGet
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				motionDetectorSignalGetHandlers -= value;
				motionDetectorSignalGetHandlers += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				motionDetectorSignalGetHandlers -= value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Motion-detection settings for one detector: state, detection areas, schedule slots and the
	/// raised flag that WorkerThread sets on the first definition.
	/// </summary>
	public class ThresholdDefinition : ICloneable
	{
		public bool isRaised = false;

		public bool isSheduleEnabled = false;

		/// <summary>
		/// Null until filled from the camera; IsSheduleIntervalEnable treats null as having no
		/// active interval.
		/// </summary>
		public List<ScheduleInterval> ScheduleIntervals;

		public List<MonitoredArea> MonitoredAreas { get { return monitoredAreas; } }

		public bool IsSheduleIntervalEnable
		{
			get
			{
				if (ScheduleIntervals == null)
				{
					return false;
				}

				foreach (var interval in ScheduleIntervals)
				{
					if (interval.IsActive)
					{
						return true;
					}
				}
				return false;
			}
		}

		private List<MonitoredArea> monitoredAreas = new List<MonitoredArea>();

		private int monitoredAreaMaxCount = default;

		public int MonitoredAreaMaxCount
		{
			get
			{
				return monitoredAreaMaxCount;
			}

			set
			{
				monitoredAreaMaxCount = value;
			}
		}

		private MotionDetectorState state = MotionDetectorState.Off;

		public MotionDetectorState State
		{
			get { return state; }
			set
			{
				// Checks the state being replaced, not the new value, so isSheduleEnabled turns
				// true on the first assignment after Scheduled, and no setter path sets it back to
				// false.
				if (state == MotionDetectorState.Scheduled)
				{
					isSheduleEnabled = true;
				}
				state = value;
			}
		}

		public object Clone()
		{
			ThresholdDefinition cloned = new ThresholdDefinition();
			cloned.state = state;
			cloned.isRaised = isRaised;
			cloned.isSheduleEnabled = isSheduleEnabled;
			cloned.monitoredAreaMaxCount = monitoredAreaMaxCount;
			// A new list holding the same interval elements, whereas monitored areas are cloned
			// one by one below.
			cloned.ScheduleIntervals = ScheduleIntervals == null ? null : new List<ScheduleInterval>(ScheduleIntervals);
			for (int i = 0; i < monitoredAreas.Count; i++)
			{
				cloned.monitoredAreas.Add(monitoredAreas[i].Clone() as MonitoredArea);
			}
			return cloned;
		}
	}

	/// <summary>
	/// Result of ParseAlarmState: the channel, alarm type and state that one poll produced.
	/// </summary>
	public struct MotionString
	{
		public int channel;
		public AlarmType type;
		public AlarmState state;

		public MotionString(int channelIndex, AlarmType alarmType, AlarmState detectiorState)
		{
			channel = channelIndex;
			type = alarmType;
			state = detectiorState;
		}
	}
}
