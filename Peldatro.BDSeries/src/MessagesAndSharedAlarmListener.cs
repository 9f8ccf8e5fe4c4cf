using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.MotionDetection;
using Peldatro.Net;
using Peldatro.WebSourceView;
using VideoSource;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using HttpAuthentication = Peldatro.Net.HttpAuthentication;

namespace Peldatro.BDSeries
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute(), System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Messages
	{
		
		private static System.Resources.ResourceManager resourceMan;
		
		private static System.Globalization.CultureInfo resourceCulture;
		
		[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Messages() {}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Peldatro.BDSeries.Messages", typeof(Messages).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		internal static string ATW {
			get {
				return ResourceManager.GetString("ATW", resourceCulture);
			}
		}
		
		internal static string Auto {
			get {
				return ResourceManager.GetString("Auto", resourceCulture);
			}
		}
		
		internal static string AutoExposure {
			get {
				return ResourceManager.GetString("AutoExposure", resourceCulture);
			}
		}
		
		internal static string AutoIris {
			get {
				return ResourceManager.GetString("AutoIris", resourceCulture);
			}
		}
		
		internal static string AutoPan {
			get {
				return ResourceManager.GetString("AutoPan", resourceCulture);
			}
		}
		
		internal static string AvailableProfilesWarning {
			get {
				return ResourceManager.GetString("AvailableProfilesWarning", resourceCulture);
			}
		}
		
		internal static string Bitrate {
			get {
				return ResourceManager.GetString("Bitrate", resourceCulture);
			}
		}
		
		internal static string Black {
			get {
				return ResourceManager.GetString("Black", resourceCulture);
			}
		}
		
		internal static string Camera_GroupName {
			get {
				return ResourceManager.GetString("Camera_GroupName", resourceCulture);
			}
		}
		
		internal static string ImpossibleDisableAllProfiles {
			get {
				return ResourceManager.GetString("ImpossibleDisableAllProfiles", resourceCulture);
			}
		}
		
		internal static string MaxProfileCount {
			get {
				return ResourceManager.GetString("MaxProfileCount", resourceCulture);
			}
		}
		
		internal static string Compression {
			get {
				return ResourceManager.GetString("Compression", resourceCulture);
			}
		}
		
		internal static string Cruise {
			get {
				return ResourceManager.GetString("Cruise", resourceCulture);
			}
		}
		
		internal static string D3Deinterlace {
			get {
				return ResourceManager.GetString("D3Deinterlace", resourceCulture);
			}
		}
		
		internal static string DateTime {
			get {
				return ResourceManager.GetString("DateTime", resourceCulture);
			}
		}
		
		internal static string Day {
			get {
				return ResourceManager.GetString("Day", resourceCulture);
			}
		}
		
		internal static string DDNSCustom {
			get {
				return ResourceManager.GetString("DDNSCustom", resourceCulture);
			}
		}
		
		internal static string DDNSDynamic {
			get {
				return ResourceManager.GetString("DDNSDynamic", resourceCulture);
			}
		}

		internal static string DescribeTrablewithFPS {
			get {
				return ResourceManager.GetString("DescribeTrablewithFPS", resourceCulture);
			}
		}
		
		internal static string DescribeTrablewithFPS_Title {
			get {
				return ResourceManager.GetString("DescribeTrablewithFPS_Title", resourceCulture);
			}
		}
		
		internal static string Disable {
			get {
				return ResourceManager.GetString("Disable", resourceCulture);
			}
		}
		
		internal static string FixedShutter {
			get {
				return ResourceManager.GetString("FixedShutter", resourceCulture);
			}
		}
		
		internal static string Flickerless {
			get {
				return ResourceManager.GetString("Flickerless", resourceCulture);
			}
		}
		
		internal static string FlipVideo {
			get {
				return ResourceManager.GetString("FlipVideo", resourceCulture);
			}
		}
		
		internal static string Framerate {
			get {
				return ResourceManager.GetString("Framerate", resourceCulture);
			}
		}
		
		internal static string FrameSkip {
			get {
				return ResourceManager.GetString("FrameSkip", resourceCulture);
			}
		}
		
		internal static string FullDuplex {
			get {
				return ResourceManager.GetString("FullDuplex", resourceCulture);
			}
		}
		
		internal static string GetInProgress {
			get {
				return ResourceManager.GetString("GetInProgress", resourceCulture);
			}
		}
		
		internal static string HalfDuplex {
			get {
				return ResourceManager.GetString("HalfDuplex", resourceCulture);
			}
		}
		
		internal static string High {
			get {
				return ResourceManager.GetString("High", resourceCulture);
			}
		}
		
		internal static string Hour {
			get {
				return ResourceManager.GetString("Hour", resourceCulture);
			}
		}
		
		internal static string Image {
			get {
				return ResourceManager.GetString("Image", resourceCulture);
			}
		}
		
		internal static string Indoor {
			get {
				return ResourceManager.GetString("Indoor", resourceCulture);
			}
		}
		
		internal static string Intelligent {
			get {
				return ResourceManager.GetString("Intelligent", resourceCulture);
			}
		}
		
		internal static string InterDeinterlace {
			get {
				return ResourceManager.GetString("InterDeinterlace", resourceCulture);
			}
		}
		
		internal static string IntraDeinterlace {
			get {
				return ResourceManager.GetString("IntraDeinterlace", resourceCulture);
			}
		}
		
		internal static string Irispriority {
			get {
				return ResourceManager.GetString("Irispriority", resourceCulture);
			}
		}
		
		internal static string IrOff {
			get {
				return ResourceManager.GetString("IrOff", resourceCulture);
			}
		}
		
		internal static string IrOn {
			get {
				return ResourceManager.GetString("IrOn", resourceCulture);
			}
		}
		
		internal static string Lightoff {
			get {
				return ResourceManager.GetString("Lightoff", resourceCulture);
			}
		}
		
		internal static string Lighton {
			get {
				return ResourceManager.GetString("Lighton", resourceCulture);
			}
		}
		
		internal static string Lightsensor {
			get {
				return ResourceManager.GetString("Lightsensor", resourceCulture);
			}
		}
		
		internal static string Log_AddFrameStreamToList {
			get {
				return ResourceManager.GetString("Log_AddFrameStreamToList", resourceCulture);
			}
		}
		
		internal static string Log_SearchQuerySent {
			get {
				return ResourceManager.GetString("Log_SearchQuerySent", resourceCulture);
			}
		}
		
		internal static string Low {
			get {
				return ResourceManager.GetString("Low", resourceCulture);
			}
		}
		
		internal static string Manual {
			get {
				return ResourceManager.GetString("Manual", resourceCulture);
			}
		}
		
		internal static string ManualMode {
			get {
				return ResourceManager.GetString("ManualMode", resourceCulture);
			}
		}
		
		internal static string Max {
			get {
				return ResourceManager.GetString("Max", resourceCulture);
			}
		}
		
		internal static string ME {
			get {
				return ResourceManager.GetString("ME", resourceCulture);
			}
		}
		
		internal static string Middle {
			get {
				return ResourceManager.GetString("Middle", resourceCulture);
			}
		}
		
		internal static string Min {
			get {
				return ResourceManager.GetString("Min", resourceCulture);
			}
		}
		
		internal static string MirrorVideo {
			get {
				return ResourceManager.GetString("MirrorVideo", resourceCulture);
			}
		}
		
		internal static string MjpegQFactor {
			get {
				return ResourceManager.GetString("MjpegQFactor", resourceCulture);
			}
		}
		
		internal static string MSG_FileNotFound {
			get {
				return ResourceManager.GetString("MSG_FileNotFound", resourceCulture);
			}
		}
		
		internal static string MSG_RotateNotSupported {
			get {
				return ResourceManager.GetString("MSG_RotateNotSupported", resourceCulture);
			}
		}
		
		internal static string Multipleshutter {
			get {
				return ResourceManager.GetString("Multipleshutter", resourceCulture);
			}
		}
		
		internal static string Multipleshutter_rss {
			get {
				return ResourceManager.GetString("Multipleshutter_rss", resourceCulture);
			}
		}
		
		internal static string No {
			get {
				return ResourceManager.GetString("No", resourceCulture);
			}
		}
		
		internal static string NotSupported {
			get {
				return ResourceManager.GetString("NotSupported", resourceCulture);
			}
		}
		
		internal static string NTP {
			get {
				return ResourceManager.GetString("NTP", resourceCulture);
			}
		}
		
		internal static string Off {
			get {
				return ResourceManager.GetString("Off", resourceCulture);
			}
		}
		
		internal static string On {
			get {
				return ResourceManager.GetString("On", resourceCulture);
			}
		}
		
		internal static string OnState {
			get {
				return ResourceManager.GetString("OnState", resourceCulture);
			}
		}
		
		internal static string Outdoor {
			get {
				return ResourceManager.GetString("Outdoor", resourceCulture);
			}
		}
		
		internal static string Overwrite {
			get {
				return ResourceManager.GetString("Overwrite", resourceCulture);
			}
		}
		
		internal static string PC {
			get {
				return ResourceManager.GetString("PC", resourceCulture);
			}
		}
		
		internal static string Pirispriority {
			get {
				return ResourceManager.GetString("Pirispriority", resourceCulture);
			}
		}
		
		internal static string Preset {
			get {
				return ResourceManager.GetString("Preset", resourceCulture);
			}
		}
		
		internal static string Primary {
			get {
				return ResourceManager.GetString("Primary", resourceCulture);
			}
		}
		
		internal static string RateControl {
			get {
				return ResourceManager.GetString("RateControl", resourceCulture);
			}
		}
		
		internal static string Red {
			get {
				return ResourceManager.GetString("Red", resourceCulture);
			}
		}
		
		internal static string Resolution {
			get {
				return ResourceManager.GetString("Resolution", resourceCulture);
			}
		}
		
		internal static string RotateVideo {
			get {
				return ResourceManager.GetString("RotateVideo", resourceCulture);
			}
		}
		
		internal static string SaveInProgress {
			get {
				return ResourceManager.GetString("SaveInProgress", resourceCulture);
			}
		}
		
		internal static string Secondary {
			get {
				return ResourceManager.GetString("Secondary", resourceCulture);
			}
		}
		
		internal static string Sequence {
			get {
				return ResourceManager.GetString("Sequence", resourceCulture);
			}
		}
		
		internal static string SequenceNoLimit {
			get {
				return ResourceManager.GetString("SequenceNoLimit", resourceCulture);
			}
		}
		
		internal static string SequenceToMax {
			get {
				return ResourceManager.GetString("SequenceToMax", resourceCulture);
			}
		}
		
		internal static string ShortMillisecond {
			get {
				return ResourceManager.GetString("ShortMillisecond", resourceCulture);
			}
		}
		
		internal static string ShutterPriority {
			get {
				return ResourceManager.GetString("ShutterPriority", resourceCulture);
			}
		}
		
		internal static string SimplexListen {
			get {
				return ResourceManager.GetString("SimplexListen", resourceCulture);
			}
		}
		
		internal static string SimplexTalk {
			get {
				return ResourceManager.GetString("SimplexTalk", resourceCulture);
			}
		}
		
		internal static string Smart {
			get {
				return ResourceManager.GetString("Smart", resourceCulture);
			}
		}
		
		internal static string SPQ {
			get {
				return ResourceManager.GetString("SPQ", resourceCulture);
			}
		}
		
		internal static string SPQHigh {
			get {
				return ResourceManager.GetString("SPQHigh", resourceCulture);
			}
		}
		
		internal static string SPQLow {
			get {
				return ResourceManager.GetString("SPQLow", resourceCulture);
			}
		}
		
		internal static string SPQMiddle {
			get {
				return ResourceManager.GetString("SPQMiddle", resourceCulture);
			}
		}

		internal static string Strong {
			get {
				return ResourceManager.GetString("Strong", resourceCulture);
			}
		}
		
		internal static string Transparent {
			get {
				return ResourceManager.GetString("Transparent", resourceCulture);
			}
		}
		
		internal static string UpdateAvailableResolutions {
			get {
				return ResourceManager.GetString("UpdateAvailableResolutions", resourceCulture);
			}
		}
		
		internal static string VideoFormat {
			get {
				return ResourceManager.GetString("VideoFormat", resourceCulture);
			}
		}
		
		internal static string VideoKeyFrameInterval {
			get {
				return ResourceManager.GetString("VideoKeyFrameInterval", resourceCulture);
			}
		}
		
		internal static string VideoSettings {
			get {
				return ResourceManager.GetString("VideoSettings", resourceCulture);
			}
		}
		
		internal static string Warning {
			get {
				return ResourceManager.GetString("Warning", resourceCulture);
			}
		}
		
		internal static string Weak {
			get {
				return ResourceManager.GetString("Weak", resourceCulture);
			}
		}
		
		internal static string Week {
			get {
				return ResourceManager.GetString("Week", resourceCulture);
			}
		}
		
		internal static string White {
			get {
				return ResourceManager.GetString("White", resourceCulture);
			}
		}
	}

	internal class SharedAlarmListener_bw20120902NSA : SharedAlarmListener
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private static readonly Regex MotionValueRegex = new Regex(@"Motion(\d+){0,1}:Level=(\d+);Triggered=(\d)|Motion(\d+){0,1}");

		private static readonly Regex SensorValueRegex = new Regex(@"IO:Status=(.+);");

		protected ushort motionDetectorCount;

		protected virtual MotionString ParseMotionDetectionData(string value)
		{
			MotionString motion = new MotionString((int)conString.channel, -1, 0, AlarmState.None);

			Match motionMatch = MotionValueRegex.Match(value);
			if (motionMatch.Length > 0)
			{
				int detector = 0;
				if (motionMatch.Groups[1].Length > 0)
					detector = Convert.ToInt32(motionMatch.Groups[1].Value);
				if (motionMatch.Groups[4].Length > 0)
					detector = Convert.ToInt32(motionMatch.Groups[4].Value);
				motion.Detector = detector;
				if (motionMatch.Groups[2].Length > 0)
					motion.Level = Convert.ToInt32(motionMatch.Groups[2].Value);
				if (motionMatch.Groups[3].Length > 0)
				{
					if (motionMatch.Groups[3].Value == "1")
						motion.State = AlarmState.Active;
					else if (motionMatch.Groups[3].Value == "0")
						motion.State = AlarmState.Inactive;
				}
			}

			return motion;
		}

		protected virtual AlarmString ParseSensorData(string value)
		{
			byte[] bytes = null;
			Match sensorMatch = SensorValueRegex.Match(value);
			if (sensorMatch.Length > 0 && sensorMatch.Groups[1].Length == 14)
				bytes = sensorMatch.Groups[1].Value.Select(b => Convert.ToByte(b)).ToArray();
			return ParseSensorData(bytes);
		}

		protected override void WorkerThread()
		{
			while (isRunning)
			{
				bool exceptionOccured = false;
				try
				{
					bool[] detectors = new bool[motionDetectorCount];
					for (int i = 0; i < detectors.Length; ++i)
						detectors[i] = true;

					string ip = conString.ip;
					string port = conString.port.ToString();
					string groups = "";
					for (int i = 0; i < motionDetectorCount; ++i)
					{
						if (i == 0)
							groups += "Motion";
						else
							groups += ",Motion" + i.ToString();
					}
					string urlfragment = "/cgi-bin/admin/eventdata.cgi?action=monitor&group=" + groups + ",IO,"
						+ "&MotionParam=Triggered,Level";
					string url = "http://" + ip + ":" + port + urlfragment;
					Dictionary<string, string> authParameters = AuthenticationCache.Instance.GetAuthParameters(conString.HttpHost);
					HttpWebRequest request = null;
					request = HttpSource.GetWebRequest(url, conString, requestTimeout, true, authParameters == null);
					if (authParameters != null)
					{
						string authHeaderValue = HttpAuthentication.GetAuthorizationHeadValue(authParameters, conString, urlfragment, request.Method);
						if (!String.IsNullOrEmpty(authHeaderValue))
							request.Headers.Add(HttpRequestHeader.Authorization, authHeaderValue);
					}
					Stream responseStream = request.GetResponse().GetResponseStream();
					int reqTimeout = requestTimeout.GetRequestTimeoutByIP(conString.ip);
					if (reqTimeout >= 0)
						responseStream.ReadTimeout = reqTimeout;

					using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8))
					{
						while (isRunning)
						{
							lock (scheduleLock)
							{
								if (motionDetectionSchedule != null)
								{
									if ((DateTime.Now - lastTimeCheckSchedules).TotalSeconds > intervalCheckSchedules)
									{
										for (int i = 0; i < detectors.Length; ++i)
										{
											if (i >= motionDetectionSchedule.Count || motionDetectionSchedule[i] == null)
												detectors[i] = true;
											else
												detectors[i] = IsFoundSchedule(motionDetectionSchedule[i], DateTime.Now);
										}
										lastTimeCheckSchedules = DateTime.Now;
									}
								}
								else
								{
									for (int i = 0; i < detectors.Length; ++i)
										detectors[i] = true;
								}
							}

							string value = sr.ReadLine();

							if (value == null)
							{
								exceptionOccured = true;
								break;
							}

							MotionString motion = ParseMotionDetectionData(value);
							if (motion.Detector >= 0 && motion.Detector < detectors.Length)
							{
								if (!detectors[motion.Detector])
									motion.State = AlarmState.Inactive;
								RaiseMotionAlarm(motion);
							}

							AlarmString alarm = ParseSensorData(value);
							RaiseSensorAlarm(alarm);

							MotionDetectorPacket md = new MotionDetectorPacket();
							md.Level = motion.Level;
							OnMotionDetectorSignalGet(md);
						};
					}
				}
				catch (ThreadAbortException)
				{
					// nop: exit from thread
				}
				catch (Exception ex)
				{
					exceptionOccured = true;
					if (IsAllowedToPublishException(ex))
						ExceptionManager.Publish(new CameraMotionDetectionSignalReceivingException(conString, ex));
				}
				finally
				{
					ClearAlarmStatus();
				}
				if (isRunning && exceptionOccured)
				{
					Thread.Sleep(2500);
					if (log.IsDebugEnabled)
					{
						string defaultValue = "undefined";
						string ip = conString == null ? defaultValue : conString.ip;
						string port = conString == null ? defaultValue : conString.port.ToString();
						log.DebugFormat(LogMessages.Log_AlarmListenerReset, this.GetType().Name, ip, port);
					}
				}
			}
		}

		public SharedAlarmListener_bw20120902NSA(ConString conString, ushort port, IRequestTimeout requestTimeout, ushort motionDetectorCount)
			: base(conString, port, requestTimeout)
		{
			this.motionDetectorCount = motionDetectorCount;
		}
	}
}
