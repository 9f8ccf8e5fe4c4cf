/*
 * Reads and writes a camera's FTP upload and event settings, and reads its time settings, through
 * the camera's param.cgi and date.cgi requests. GetFTPConfig fetches the Event and EventServers
 * groups in one request and maps the flat "root...." key lines onto an FtpOptions. SetFTPConfig
 * turns an FtpOptions back into one param.cgi update query that uses the same keys. Both branch on
 * CamModel: for BD75_5, events e3, e4 and e5 are handled as inputs 2 to 4, and for other models,
 * e1 is handled as the motion event. The getters collect the names of absent parameters and throw
 * CameraParamsReceptionException listing them once the reading is done, and they wrap request or
 * conversion failures in the same exception type.
 */
using System;
using System.Text;
using Peldatro.Camera;
using System.Threading;
using Peldatro.WebSourceView;

namespace Peldatro.BDSeries
{
	public partial class Camera : BaseCamera, IJointUseElementProvider, System.Runtime.Serialization.ISerializable  
	{
        /// <summary>
        /// Builds an FtpOptions from a single list request. Each setting is read only if its key is
        /// in answer.BodyLines. A missing key leaves the FtpOptions default and, for most settings,
        /// appends the setting's name to missingParams. Flags are string comparisons against cYes,
        /// and numbers are parsed with Convert, so a malformed number throws inside the try and
        /// gets wrapped.
        /// </summary>
        public FtpOptions GetFTPConfig()
		{
			// Holds the comma-separated names of absent settings. For example, if FTPAddress and
			// then FTPLogin are missing, it reads "FTPAddress, FTPLogin". It stays empty when
			// every reported key was found.
			string missingParams = "";
			FtpOptions options = new FtpOptions();
			try
			{
                // Requesting both groups in one query returns the event definitions and the FTP
                // server entries together, so every lookup below works on this single response.
                CameraResponse answer = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list&group=Event&group=EventServers", _conString, NetworkTimeouts);

				// Input alarm e0 counts as on only when the event and both its actions a1 and a3
				// are enabled. If any of the three keys is absent, InputAlarm keeps its default
				// and nothing is added to missingParams.
				if (answer.BodyLines.ContainsKey("root.event.e0.enabled")&&
					answer.BodyLines.ContainsKey("root.event.e0.actions.a1.enabled")&&
					answer.BodyLines.ContainsKey("root.event.e0.actions.a3.enabled"))
				{
					// The non-short-circuit & evaluates all three comparisons; because the keys
					// were checked above, the result is the same as with &&. A single non-cYes
					// value among the three gives false.
					if ((string)answer.BodyLines["root.event.e0.enabled"]==cYes & 
						(string)answer.BodyLines["root.event.e0.actions.a1.enabled"]==cYes & 
						(string)answer.BodyLines["root.event.e0.actions.a3.enabled"]==cYes)
					{
						options.InputAlarm = true;
					}
					else
					{
						options.InputAlarm = false;
					}
				}
		
				// For BD75_5 the e1 block is skipped and events e3, e4 and e5 are read as inputs 2
				// to 4. The same model split recurs below for the server choices and the
				// best-effort settings.
				if (CamModel!=BD75_5)
				{
					// Motion event e1 uses the same three-key rule as e0, but unlike e0 an absent
					// key is reported as FTPMotionAlarm.
					if (answer.BodyLines.ContainsKey("root.event.e1.enabled")&&
						answer.BodyLines.ContainsKey("root.event.e1.actions.a1.enabled") &&
						answer.BodyLines.ContainsKey("root.event.e1.actions.a3.enabled"))
					{
						if ((string)answer.BodyLines["root.event.e1.enabled"]==cYes & 
							(string)answer.BodyLines["root.event.e1.actions.a1.enabled"]==cYes &
							(string)answer.BodyLines["root.event.e1.actions.a3.enabled"]==cYes)
						{
							options.MotionAlarm = true;
						}
						else
						{
							options.MotionAlarm = false;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"FTPMotionAlarm";
				}
				else 
				{
					//если событие есть, то обрабатываем его
					if (
						answer.BodyLines.ContainsKey("root.event.e3.enabled")&&
						answer.BodyLines.ContainsKey("root.event.e3.actions.a1.enabled")&&
						answer.BodyLines.ContainsKey("root.event.e3.actions.a3.enabled"))
					{
						// Input 2 (e3) is on only if the event, a1 and a3 all equal cYes.
						if ((string)answer.BodyLines["root.event.e3.enabled"]==cYes & 
							(string)answer.BodyLines["root.event.e3.actions.a1.enabled"]==cYes &
							(string)answer.BodyLines["root.event.e3.actions.a3.enabled"]==cYes)
						{
							options.InputAlarm2 = true;
						}
						else
						{
							options.InputAlarm2 = false;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"FTPInputAlarm2";
					

					// Input 3 comes from e4 under the same three-key rule and is reported as
					// FTPInputAlarm3 when absent.
					if (
						answer.BodyLines.ContainsKey("root.event.e4.enabled") &&
						answer.BodyLines.ContainsKey("root.event.e4.actions.a1.enabled") &&
						answer.BodyLines.ContainsKey("root.event.e4.actions.a3.enabled"))
					{
						if ((string)answer.BodyLines["root.event.e4.enabled"]==cYes & 
							(string)answer.BodyLines["root.event.e4.actions.a1.enabled"]==cYes &
							(string)answer.BodyLines["root.event.e4.actions.a3.enabled"]==cYes)
						{
							options.InputAlarm3 = true;
						}
						else
						{
							options.InputAlarm3 = false;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"FTPInputAlarm3";

					// Input 4 comes from e5, which completes the e3 to e5 mapping onto inputs 2 to
					// 4.
					if (
						answer.BodyLines.ContainsKey("root.event.e5.enabled") &&
						answer.BodyLines.ContainsKey("root.event.e5.actions.a1.enabled") &&
						answer.BodyLines.ContainsKey("root.event.e5.actions.a3.enabled"))
					{
						if ((string)answer.BodyLines["root.event.e5.enabled"]==cYes & 
							(string)answer.BodyLines["root.event.e5.actions.a1.enabled"]==cYes &
							(string)answer.BodyLines["root.event.e5.actions.a3.enabled"]==cYes)
						{
							options.InputAlarm4 = true;
						}
						else
						{
							options.InputAlarm4 = false;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"FTPInputAlarm4";

				}
				// Reads server f0. Strings are taken as they stand, so an empty address stays an
				// empty string and is not counted as missing.
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f0.address"))
				{
					options.FTPAddress = (string)answer.BodyLines["root.eventservers.ftp.f0.address"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPAddress";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f0.login"))
				{
					options.FTPLogin = (string)answer.BodyLines["root.eventservers.ftp.f0.login"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPLogin";
				// The password is copied into options as plain text, exactly as the camera listed
				// it.
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f0.password"))
				{
					options.FTPPassword = (string)answer.BodyLines["root.eventservers.ftp.f0.password"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPPassword";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f0.uploadpath"))
				{
					options.FTPPath = (string)answer.BodyLines["root.eventservers.ftp.f0.uploadpath"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPPath";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f0.port"))
				{
					// Convert.ToUInt16 throws FormatException on an empty or non-numeric port and
					// OverflowException above 65535, for example "70000". Both reach the generic
					// catch and become a CameraParamsReceptionException naming GetFTPConfig.
					options.FTPPort = Convert.ToUInt16((string)answer.BodyLines["root.eventservers.ftp.f0.port"]);
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPPort";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f0.passive"))
				{
					// Any value other than cYes, including an empty string, sets passive mode to
					// false.
					if ((string)answer.BodyLines["root.eventservers.ftp.f0.passive"]==cYes)
					{
						options.FTPPassive = true;
					}
					else
					{
						options.FTPPassive = false;
					}
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPPassive";

				// Server f1 mirrors f0 key for key, and its settings are reported with a 2 suffix.
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f1.address"))
				{
					options.FTPAddress2 = (string)answer.BodyLines["root.eventservers.ftp.f1.address"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPAddress2";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f1.login"))
				{
					options.FTPLogin2 = (string)answer.BodyLines["root.eventservers.ftp.f1.login"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPLogin2";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f1.password"))
				{
					options.FTPPassword2 = (string)answer.BodyLines["root.eventservers.ftp.f1.password"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPPassword2";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f1.uploadpath"))
				{
					options.FTPPath2 = (string)answer.BodyLines["root.eventservers.ftp.f1.uploadpath"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPPath2";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f1.port"))
				{
					// The same UInt16 conversion rules as for the f0 port apply here.
					options.FTPPort2 = Convert.ToUInt16((string)answer.BodyLines["root.eventservers.ftp.f1.port"]);
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPPort2";
				if (answer.BodyLines.ContainsKey("root.eventservers.ftp.f1.passive"))
				{
					if ((string)answer.BodyLines["root.eventservers.ftp.f1.passive"]==cYes)
					{
						options.FTPPassive2 = true;
					}
					else
					{
						options.FTPPassive2 = false;
					}
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"FTPPassive2";

				// For the e0 actions, the server is 0 only when both a1 and a3 point at "F0". Any
				// other combination, such as a1 "F0" with a3 "F1", gives 1. Absent keys here are
				// not reported.
				if (answer.BodyLines.ContainsKey("root.event.e0.actions.a1.server")&&
					answer.BodyLines.ContainsKey("root.event.e0.actions.a3.server"))
				{
					if ((string)answer.BodyLines["root.event.e0.actions.a1.server"]=="F0" &&
						(string)answer.BodyLines["root.event.e0.actions.a3.server"]=="F0")
					{
						options.InputServer = 0;
					}
					else
					{
						options.InputServer = 1;
					}
				}
				// For models other than BD75_5, a missing e1 server key is reported as
				// MotionServer.
				if (CamModel!=BD75_5)
				{
					if (answer.BodyLines.ContainsKey("root.event.e1.actions.a1.server")&&
						answer.BodyLines.ContainsKey("root.event.e1.actions.a3.server"))
					{
						if ((string)answer.BodyLines["root.event.e1.actions.a1.server"]=="F0" &&
							(string)answer.BodyLines["root.event.e1.actions.a3.server"]=="F0")
						{
							options.MotionServer = 0;
						}
						else
						{
							options.MotionServer = 1;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"MotionServer";
				}
				else
				{
					// The servers for inputs 2 to 4 follow the same two-action rule, but unlike
					// MotionServer, absent keys here leave the default silently.
					if (answer.BodyLines.ContainsKey("root.event.e3.actions.a1.server")&&
						answer.BodyLines.ContainsKey("root.event.e3.actions.a3.server"))
					{
						if ((string)answer.BodyLines["root.event.e3.actions.a1.server"]=="F0" &&
							(string)answer.BodyLines["root.event.e3.actions.a3.server"]=="F0")
						{
							options.InputServer2 = 0;
						}
						else
						{
							options.InputServer2 = 1;
						}
					}
					if (answer.BodyLines.ContainsKey("root.event.e4.actions.a1.server")&&
						answer.BodyLines.ContainsKey("root.event.e4.actions.a3.server"))
					{
						if ((string)answer.BodyLines["root.event.e4.actions.a1.server"]=="F0" &&
							(string)answer.BodyLines["root.event.e4.actions.a3.server"]=="F0")
						{
							options.InputServer3 = 0;
						}
						else
						{
							options.InputServer3 = 1;
						}
					}
					if (answer.BodyLines.ContainsKey("root.event.e5.actions.a1.server")&&
						answer.BodyLines.ContainsKey("root.event.e5.actions.a3.server"))
					{
						if ((string)answer.BodyLines["root.event.e5.actions.a1.server"]=="F0" &&
							(string)answer.BodyLines["root.event.e5.actions.a3.server"]=="F0")
						{
							options.InputServer4 = 0;
						}
						else
						{
							options.InputServer4 = 1;
						}
					}
				}
				// The best-effort and frame settings for input e0 are optional for every model:
				// absent keys leave the defaults and are not reported.
				if (answer.BodyLines.ContainsKey("root.event.e0.actions.a3.includebesteffort"))
				{
					if ((string)answer.BodyLines["root.event.e0.actions.a3.includebesteffort"]==cYes)
					{
						options.InputBestEffort = true;
					}
					else
					{
						options.InputBestEffort = false;
					}
				}
				if (answer.BodyLines.ContainsKey("root.event.e0.actions.a3.preframe"))
				{
					// An empty preframe is skipped instead of being passed to Convert.ToByte,
					// where it would throw FormatException. A value above 255 still throws
					// OverflowException and fails the whole call.
					if ((string)answer.BodyLines["root.event.e0.actions.a3.preframe"] != "")
						options.InputPreFrame = Convert.ToByte((string)answer.BodyLines["root.event.e0.actions.a3.preframe"]);
				}

				if (answer.BodyLines.ContainsKey("root.event.e0.actions.a3.postframe"))
				{
					if ((string)answer.BodyLines["root.event.e0.actions.a3.postframe"] != "")
						options.InputPostFrame = Convert.ToByte((string)answer.BodyLines["root.event.e0.actions.a3.postframe"]);
				}

				if (answer.BodyLines.ContainsKey("root.event.e0.actions.a3.besteffortduration"))
				{
					// Duration has no empty-string guard, so an empty value throws FormatException
					// and the call ends in the wrapped exception.
					options.InputEffortDuration = Convert.ToInt32((string)answer.BodyLines["root.event.e0.actions.a3.besteffortduration"]);
				}
				if (answer.BodyLines.ContainsKey("root.event.e0.actions.a3.besteffortinterval"))
				{
					// The interval is parsed as a byte, so only 0 to 255 is accepted.
					options.InputEffortInterval = Convert.ToByte((string)answer.BodyLines["root.event.e0.actions.a3.besteffortinterval"]);
				}

				// For BD75_5, the a3 best-effort settings of e3, e4 and e5 are required, and each
				// absent key is reported under its numbered name. Other models require the same
				// settings of e1 instead.
				if (CamModel==BD75_5)
				{
					if (answer.BodyLines.ContainsKey("root.event.e3.actions.a3.includebesteffort"))
					{
						if ((string)answer.BodyLines["root.event.e3.actions.a3.includebesteffort"]==cYes)
						{
							options.InputBestEffort2 = true;
						}
						else
						{
							options.InputBestEffort2 = false;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputBestEffort2";

					if (answer.BodyLines.ContainsKey("root.event.e3.actions.a3.preframe"))
					{
						// An empty frame count is skipped just as for e0, but an absent key is
						// reported here.
						if ((string)answer.BodyLines["root.event.e3.actions.a3.preframe"] != "")
							options.InputPreFrame2 = Convert.ToByte((string)answer.BodyLines["root.event.e3.actions.a3.preframe"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputPreFrame2";

					if (answer.BodyLines.ContainsKey("root.event.e3.actions.a3.postframe"))
					{
						if ((string)answer.BodyLines["root.event.e3.actions.a3.postframe"] != "")
							options.InputPostFrame2 = Convert.ToByte((string)answer.BodyLines["root.event.e3.actions.a3.postframe"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputPostFrame2";

					if (answer.BodyLines.ContainsKey("root.event.e3.actions.a3.besteffortduration"))
					{
						options.InputEffortDuration2 = Convert.ToInt32((string)answer.BodyLines["root.event.e3.actions.a3.besteffortduration"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputEffortDuration2";

					if (answer.BodyLines.ContainsKey("root.event.e3.actions.a3.besteffortinterval"))
					{
						options.InputEffortInterval2 = Convert.ToByte((string)answer.BodyLines["root.event.e3.actions.a3.besteffortinterval"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputEffortInterval2";

					// Event e4 supplies the settings numbered 3.
					if (answer.BodyLines.ContainsKey("root.event.e4.actions.a3.includebesteffort"))
					{
						if ((string)answer.BodyLines["root.event.e4.actions.a3.includebesteffort"]==cYes)
						{
							options.InputBestEffort3 = true;
						}
						else
						{
							options.InputBestEffort3 = false;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputBestEffort3";

					if (answer.BodyLines.ContainsKey("root.event.e4.actions.a3.preframe"))
					{
						if ((string)answer.BodyLines["root.event.e4.actions.a3.preframe"] != "")
							options.InputPreFrame3 = Convert.ToByte((string)answer.BodyLines["root.event.e4.actions.a3.preframe"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputPreFrame3";

					if (answer.BodyLines.ContainsKey("root.event.e4.actions.a3.postframe"))
					{
						if ((string)answer.BodyLines["root.event.e4.actions.a3.postframe"] != "")
							options.InputPostFrame3 = Convert.ToByte((string)answer.BodyLines["root.event.e4.actions.a3.postframe"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputPostFrame3";

					if (answer.BodyLines.ContainsKey("root.event.e4.actions.a3.besteffortduration"))
					{
						options.InputEffortDuration3 = Convert.ToInt32((string)answer.BodyLines["root.event.e4.actions.a3.besteffortduration"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputEffortDuration3";

					if (answer.BodyLines.ContainsKey("root.event.e4.actions.a3.besteffortinterval"))
					{
						options.InputEffortInterval3 = Convert.ToByte((string)answer.BodyLines["root.event.e4.actions.a3.besteffortinterval"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputEffortInterval3";

					// Event e5 supplies the settings numbered 4.
					if (answer.BodyLines.ContainsKey("root.event.e5.actions.a3.includebesteffort"))
					{
						if ((string)answer.BodyLines["root.event.e5.actions.a3.includebesteffort"]==cYes)
						{
							options.InputBestEffort4 = true;
						}
						else
						{
							options.InputBestEffort4 = false;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputBestEffort4";

					if (answer.BodyLines.ContainsKey("root.event.e5.actions.a3.preframe"))
					{
						if ((string)answer.BodyLines["root.event.e5.actions.a3.preframe"] != "")
							options.InputPreFrame4 = Convert.ToByte((string)answer.BodyLines["root.event.e5.actions.a3.preframe"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputPreFrame4";

					if (answer.BodyLines.ContainsKey("root.event.e5.actions.a3.postframe"))
					{
						if ((string)answer.BodyLines["root.event.e5.actions.a3.postframe"] != "")
							options.InputPostFrame4 = Convert.ToByte((string)answer.BodyLines["root.event.e5.actions.a3.postframe"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputPostFrame4";

					if (answer.BodyLines.ContainsKey("root.event.e5.actions.a3.besteffortduration"))
					{
						options.InputEffortDuration4 = Convert.ToInt32((string)answer.BodyLines["root.event.e5.actions.a3.besteffortduration"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputEffortDuration4";

					if (answer.BodyLines.ContainsKey("root.event.e5.actions.a3.besteffortinterval"))
					{
						options.InputEffortInterval4 = Convert.ToByte((string)answer.BodyLines["root.event.e5.actions.a3.besteffortinterval"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"InputEffortInterval4";
				}
				else
				{
					// For models other than BD75_5, the a3 settings of motion event e1 are
					// required and are reported under Motion names when absent.
					if (answer.BodyLines.ContainsKey("root.event.e1.actions.a3.includebesteffort"))
					{
						if ((string)answer.BodyLines["root.event.e1.actions.a3.includebesteffort"]==cYes)
						{
							options.MotionBestEffort = true;
						}
						else
						{
							options.MotionBestEffort = false;
						}
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"MotionBestEffort";

					if (answer.BodyLines.ContainsKey("root.event.e1.actions.a3.preframe"))
					{
						if ((string)answer.BodyLines["root.event.e1.actions.a3.preframe"] != "")
							options.MotionPreFrame = Convert.ToByte((string)answer.BodyLines["root.event.e1.actions.a3.preframe"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"MotionPreFrame";

					if (answer.BodyLines.ContainsKey("root.event.e1.actions.a3.postframe"))
					{
						if ((string)answer.BodyLines["root.event.e1.actions.a3.postframe"] != "")
							options.MotionPostFrame = Convert.ToByte((string)answer.BodyLines["root.event.e1.actions.a3.postframe"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"MotionPostFrame";

					if (answer.BodyLines.ContainsKey("root.event.e1.actions.a3.besteffortduration"))
					{
						options.MotionEffortDuration = Convert.ToInt32((string)answer.BodyLines["root.event.e1.actions.a3.besteffortduration"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"MotionEffortDuration";

					if (answer.BodyLines.ContainsKey("root.event.e1.actions.a3.besteffortinterval"))
					{
						options.MotionEffortInterval = Convert.ToByte((string)answer.BodyLines["root.event.e1.actions.a3.besteffortinterval"]);
					}
					else
						missingParams+=(missingParams.Length==0?"":", ")+"MotionEffortInterval";
				}
			}

			catch (ThreadAbortException ex)
			{
				// An abort is rethrown before the generic catch below can wrap it in
				// CameraParamsReceptionException.
				throw ex;
			}
			catch(Exception ex)
			{
				// Any other failure, from the HTTP request or from a Convert call, is wrapped
				// together with the connection string and the method name.
				throw new CameraParamsReceptionException(_conString, "GetFTPConfig", ex);
			}
			// This check runs outside the try, so its exception is not caught and re-wrapped by
			// the handler above. A response lacking even one required key produces no FtpOptions
			// at all.
			if (missingParams.Length>0)
                throw new CameraParamsReceptionException(_conString, missingParams, "");
            return options;
		}

		/// <summary>
		/// Writes every field of options in one update request. Strings pass through
		/// Uri.EscapeDataString, with null sent as empty, so characters such as &amp; or = in a
		/// password do not split the query. Each alarm flag is written to the event and to both its
		/// actions, and each server choice to both actions, which matches the rules GetFTPConfig
		/// uses to read them back.
		/// </summary>
		public VideoSource.HHERR_CODE SetFTPConfig(FtpOptions options)
		{
			
			StringBuilder cgi = new StringBuilder();
			// Server values map 0 to "F0" and any other number to "F1". For example, an
			// InputServer of 2 is sent as F1 and later read back as 1. Numeric fields are written
			// with ToString and are not escaped.
			cgi.Append(
				"/cgi-bin/admin/param.cgi?action=update"+
				"&EventServers.FTP.F0.Address="+Uri.EscapeDataString(options.FTPAddress ?? string.Empty)+
				"&EventServers.FTP.F0.Login="+Uri.EscapeDataString(options.FTPLogin ?? string.Empty)+
				"&EventServers.FTP.F0.Password="+Uri.EscapeDataString(options.FTPPassword ?? string.Empty)+
				"&EventServers.FTP.F0.UploadPath="+Uri.EscapeDataString(options.FTPPath ?? string.Empty)+
				"&EventServers.FTP.F0.Port="+options.FTPPort.ToString()+
				"&EventServers.FTP.F0.Passive="+(options.FTPPassive?cYes:cNo)+
				"&EventServers.FTP.F1.Address="+Uri.EscapeDataString(options.FTPAddress2 ?? string.Empty)+
				"&EventServers.FTP.F1.Login="+Uri.EscapeDataString(options.FTPLogin2 ?? string.Empty)+
				"&EventServers.FTP.F1.Password="+Uri.EscapeDataString(options.FTPPassword2 ?? string.Empty)+
				"&EventServers.FTP.F1.UploadPath="+Uri.EscapeDataString(options.FTPPath2 ?? string.Empty)+
				"&EventServers.FTP.F1.Port="+options.FTPPort2.ToString()+
				"&Event.E0.Enabled="+(options.InputAlarm?cYes:cNo)+
				"&Event.E0.Actions.A1.Enabled="+(options.InputAlarm?cYes:cNo)+
				"&Event.E0.Actions.A3.Enabled="+(options.InputAlarm?cYes:cNo)+
				"&Event.E0.Actions.A3.PreFrame="+options.InputPreFrame.ToString()+
				"&Event.E0.Actions.A3.PostFrame="+options.InputPostFrame.ToString()+
				"&Event.E0.Actions.A3.BestEffortDuration="+options.InputEffortDuration.ToString()+
				"&Event.E0.Actions.A3.BestEffortInterval="+options.InputEffortInterval.ToString()+
				"&Event.E0.Actions.A3.IncludeBestEffort="+(options.InputBestEffort?cYes:cNo)+
				"&Event.E0.Actions.A1.Server="+(options.InputServer==0?"F0":"F1")+
				"&Event.E0.Actions.A3.Server="+(options.InputServer==0?"F0":"F1")+
				"&EventServers.FTP.F1.Passive="+(options.FTPPassive2?cYes:cNo));

			// The model branch mirrors GetFTPConfig: most models send the e1 motion settings, and
			// BD75_5 sends the e3 to e5 input settings. The set that does not apply is left out of
			// the query.
			if (CamModel!=BD75_5)
			{
				// MotionAlarm is written to all three enable keys, which GetFTPConfig requires to
				// be cYes before it reports motion as on.
				cgi.Append(
					"&Event.E1.Actions.A3.PreFrame="+options.MotionPreFrame.ToString()+
					"&Event.E1.Actions.A3.PostFrame="+options.MotionPostFrame.ToString()+
					"&Event.E1.Actions.A3.BestEffortDuration="+options.MotionEffortDuration.ToString()+
					"&Event.E1.Actions.A3.BestEffortInterval="+options.MotionEffortInterval.ToString()+
					"&Event.E1.Actions.A3.IncludeBestEffort="+(options.MotionBestEffort?cYes:cNo)+
					"&Event.E1.Actions.A1.Server="+(options.MotionServer==0?"F0":"F1")+
					"&Event.E1.Actions.A3.Server="+(options.MotionServer==0?"F0":"F1")+

					"&Event.E1.Enabled="+(options.MotionAlarm?cYes:cNo)+
					"&Event.E1.Actions.A1.Enabled="+(options.MotionAlarm?cYes:cNo)+
					"&Event.E1.Actions.A3.Enabled="+(options.MotionAlarm?cYes:cNo));
			}
			else 
			{
                // Inputs 2 to 4 map onto e3, e4 and e5 in that order. Each event gets its a3 frame
                // and best-effort values, three enable keys and two server keys, laid out like e0.
                cgi.Append(
					"&Event.E3.Actions.A3.PreFrame="+options.InputPreFrame2.ToString()+
					"&Event.E3.Actions.A3.PostFrame="+options.InputPostFrame2.ToString()+
					"&Event.E3.Actions.A3.BestEffortDuration="+options.InputEffortDuration2.ToString()+
					"&Event.E3.Actions.A3.BestEffortInterval="+options.InputEffortInterval2.ToString()+
					"&Event.E3.Actions.A3.IncludeBestEffort="+(options.InputBestEffort2?cYes:cNo)+
					"&Event.E4.Actions.A3.PreFrame="+options.InputPreFrame3.ToString()+
					"&Event.E4.Actions.A3.PostFrame="+options.InputPostFrame3.ToString()+
					"&Event.E4.Actions.A3.BestEffortDuration="+options.InputEffortDuration3.ToString()+
					"&Event.E4.Actions.A3.BestEffortInterval="+options.InputEffortInterval3.ToString()+
					"&Event.E4.Actions.A3.IncludeBestEffort="+(options.InputBestEffort3?cYes:cNo)+
					"&Event.E5.Actions.A3.PreFrame="+options.InputPreFrame4.ToString()+
					"&Event.E5.Actions.A3.PostFrame="+options.InputPostFrame4.ToString()+
					"&Event.E5.Actions.A3.BestEffortDuration="+options.InputEffortDuration4.ToString()+
					"&Event.E5.Actions.A3.BestEffortInterval="+options.InputEffortInterval4.ToString()+
					"&Event.E5.Actions.A3.IncludeBestEffort="+(options.InputBestEffort4?cYes:cNo)+

					"&Event.E3.Enabled="+(options.InputAlarm2?cYes:cNo)+
					"&Event.E3.Actions.A1.Enabled="+(options.InputAlarm2?cYes:cNo)+
					"&Event.E3.Actions.A3.Enabled="+(options.InputAlarm2?cYes:cNo)+
					"&Event.E3.Actions.A1.Server="+(options.InputServer2==0?"F0":"F1")+
					"&Event.E3.Actions.A3.Server="+(options.InputServer2==0?"F0":"F1")+

					"&Event.E4.Enabled="+(options.InputAlarm3?cYes:cNo)+
					"&Event.E4.Actions.A1.Enabled="+(options.InputAlarm3?cYes:cNo)+
					"&Event.E4.Actions.A3.Enabled="+(options.InputAlarm3?cYes:cNo)+
					"&Event.E4.Actions.A1.Server="+(options.InputServer3==0?"F0":"F1")+
					"&Event.E4.Actions.A3.Server="+(options.InputServer3==0?"F0":"F1")+

					"&Event.E5.Enabled="+(options.InputAlarm4?cYes:cNo)+
					"&Event.E5.Actions.A1.Enabled="+(options.InputAlarm4?cYes:cNo)+
					"&Event.E5.Actions.A3.Enabled="+(options.InputAlarm4?cYes:cNo)+
					"&Event.E5.Actions.A1.Server="+(options.InputServer4==0?"F0":"F1")+
					"&Event.E5.Actions.A3.Server="+(options.InputServer4==0?"F0":"F1"));
			}
			try 
			{
				// The response is not inspected; only an exception signals a failed update.
				HttpSource.GetCameraResponse(cgi.ToString(), _conString, NetworkTimeouts);
			}
			catch (ThreadAbortException)
			{
			}
			catch(Exception ex)
			{
				// Request failures are wrapped in CameraParamsSetException together with the
				// method name.
				throw new CameraParamsSetException(conString, "SetFTPConfig", ex);
			}
			// Returns 0, converted to HHERR_CODE, once the request completes without an exception.
			return 0;
		}

		//получить настройки даты и времени
        public TimeOptions GetTimeConfig()
		{
			// Reads the time settings in two requests: first the Time parameter group, then the
			// camera's current date. All four Time keys and a parseable date are required, and any
			// failure is collected in missingParams and thrown after the try.
			string missingParams = "";
			TimeOptions options = new TimeOptions();

			try
			{
                // Only the Time group is listed, so the keys below are the ones under root.time.
                CameraResponse answer = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list&group=Time", _conString, NetworkTimeouts);

				if (answer.BodyLines.ContainsKey("root.time.synsource"))
				{
					// Sync source, time zone, NTP server and update interval are stored as the
					// camera's raw strings, so none of them can fail to parse.
					options.SyncSource = (string)answer.BodyLines["root.time.synsource"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"SyncSource";

				if (answer.BodyLines.ContainsKey("root.time.timezone"))
				{
					options.TimeZone = (string)answer.BodyLines["root.time.timezone"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"TimeZone";
	
				if (answer.BodyLines.ContainsKey("root.time.ntp.server"))
				{
					options.NTPServer = (string)answer.BodyLines["root.time.ntp.server"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"NTPServer";

				if (answer.BodyLines.ContainsKey("root.time.ntp.update"))
				{
					options.UpdateInterval = (string)answer.BodyLines["root.time.ntp.update"];
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"UpdateInterval";


				// The second request reuses answer, since the Time group values have already been
				// copied into options.
				answer = HttpSource.GetCameraResponse("/cgi-bin/admin/date.cgi?action=get", _conString, NetworkTimeouts);
	
				// The date reply carries its text as a key of BodyLines rather than as a value, so
				// the first key is taken as the date string. An empty reply is reported as
				// DateTime.
				if (answer.BodyLines.Keys.Count!=0)
				{
					// The keys are copied into a one-element array, and only ar[0] is parsed.
					object[] ar = new Object[1];
					// Copy the keys to the array.
					answer.BodyLines.Keys.CopyTo(ar, 0);

					DateTime dtime;
					// Parsing is exact with the en-US culture. "MMM d, yyyy HH:mm:ss" requires an
					// abbreviated English month name, a day without a leading zero, a comma, a
					// four-digit year and a 24-hour time with seconds. Any other shape, such as a
					// 12-hour time with AM/PM, fails the parse.
					if (!DateTime.TryParseExact((string)ar[0], "MMM d, yyyy HH:mm:ss", new System.Globalization.CultureInfo("en-US"),
						System.Globalization.DateTimeStyles.None, out dtime))
						missingParams+=(missingParams.Length==0?"":", ")+"DateTime";
					// After a failed parse, dtime holds DateTime.MinValue and is still assigned.
					// The DateTime entry already added to missingParams makes the method throw, so
					// that value never reaches a caller.
					options.SysTime = dtime;
				}
				else
					missingParams+=(missingParams.Length==0?"":", ")+"DateTime";
         	}
			catch (ThreadAbortException ex)
			{
				// An abort is passed on unwrapped, as in GetFTPConfig.
				throw ex;
            }
			catch(Exception ex)
			{
				// Request failures are wrapped with the method name GetTimeConfig.
				throw new CameraParamsReceptionException(_conString, "GetTimeConfig", ex);
			}
			// Missing Time keys and a bad or absent date are reported together in one exception,
			// for example "NTPServer, DateTime".
			if (missingParams.Length>0)
                throw new CameraParamsReceptionException(_conString, missingParams, "");
			return options;
		}

	}
}
