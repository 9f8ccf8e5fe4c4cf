/*
 * Reads a camera's on-screen display settings, writes them back, and reads its network-storage
 * recording settings, all through parameter CGI requests over HTTP. Each method builds its URL
 * from conString, sends it through HttpSource.GetWebRequest and reads the reply as the BodyLines
 * map of lowercase parameter names to string values held by CameraResponse. The readers fill a
 * config object and record the name of every missing parameter in an error string. When any are
 * missing they throw CameraParamsReceptionException after the whole reply has been parsed. Network
 * storage is read from the Event group first and falls back to the NetworkStorage and AlarmBuffer
 * groups when the Event reply is empty. Writing OSD needs at least Operator rights, looked up once
 * and cached in the shared securityLevel field.
 */
using System;
using Peldatro.Camera;
using Peldatro.WebSourceView;
using System.Net;
using System.Text.RegularExpressions;
using VideoSource;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;
using System.Runtime.Serialization;

namespace Peldatro.NSeries
{
	public partial class Camera : BaseCamera,ISerializable
	{
		#region Settings
		#region OSD

		//*******************************************************************
		//******        GetNOSDConfig            ****************************
		//*******************************************************************

		public OSDConfig GetNOSDConfig()
		{
			// Fields whose keys are missing keep their defaults. OSDOn is nullable, so its absence
			// stays visible to SetNOSDConfig.
			OSDConfig response = new OSDConfig();

			HttpWebRequest request = null;
			// Collects the names of missing parameters, separated by ", ". For example, a reply
			// lacking both date and alias keys ends with "DateOn, Title".
			string error = "";

			try
			{
				request = HttpSource.GetWebRequest( "http://" + conString.ip + (((conString.port > 0) && (conString.port != 80 )) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=list&group=Image", conString, NetworkTimeouts, true, true ); // "GET" is default method

				// Everything below reads from this reply's BodyLines.
				CameraResponse cameraResponse = new CameraResponse( request );

				// Each setting is looked up first under the channel-qualified "i0" key and then
				// under the flat key. A missing enabled flag only leaves OSDOn null and is not
				// counted as an error, unlike the other settings.
				if( cameraResponse.BodyLines.ContainsKey( "root.image.i0.osd.enabled" ) )
				{
					// String == is an ordinal, case-sensitive comparison, so only exactly "on"
					// gives true; "On" or "off" gives false.
					if( ((string)cameraResponse.BodyLines[ "root.image.i0.osd.enabled" ] ) == "on" )
						response.OSDOn = true;
					else
						response.OSDOn = false;
				}
				else if( cameraResponse.BodyLines.ContainsKey( "root.image.osd.enabled" ) )
				{
					if( ((string)cameraResponse.BodyLines[ "root.image.osd.enabled" ] ) == "on" )
						response.OSDOn = true;
					else
						response.OSDOn= false;
				}
				else
					response.OSDOn = null;

				// A missing date flag is reported as "DateOn".
				if( cameraResponse.BodyLines.ContainsKey( "root.image.i0.osd.date" ) )
				{	
					if( ((string)cameraResponse.BodyLines[ "root.image.i0.osd.date" ] ) == "on" )
						response.DateOn = true;
					else
						response.DateOn = false;
				}
				else if( cameraResponse.BodyLines.ContainsKey( "root.image.osd.date" ) )
				{	
					if( ((string)cameraResponse.BodyLines[ "root.image.osd.date" ] ) == "on" )
						response.DateOn = true;
					else
						response.DateOn = false;
				}
				else
					error += ((error.Length > 0) ? ", " : "") + "DateOn";

				// Only exactly "top" gives true; any other value, such as "bottom", gives false.
				if( cameraResponse.BodyLines.ContainsKey( "root.image.i0.osd.position" ) )
				{	
					if( ((string)cameraResponse.BodyLines[ "root.image.i0.osd.position" ] ) == "top" )
						response.PositionTop = true;
					else
						response.PositionTop = false;
				}
				else if( cameraResponse.BodyLines.ContainsKey( "root.image.osd.position" ) )
				{	
					if( ((string)cameraResponse.BodyLines[ "root.image.osd.position" ] ) == "top" )
						response.PositionTop = true;
					else
						response.PositionTop = false;
				}
				else
					error += ((error.Length > 0) ? ", " : "") + "Position";
				
				// Text and background colours are copied as the raw strings the camera reports,
				// with no parsing.
				if( cameraResponse.BodyLines.ContainsKey( "root.image.i0.osd.textcolor" ) )
				{	
					response.TColor = (string)cameraResponse.BodyLines[ "root.image.i0.osd.textcolor" ];
				}
				else if( cameraResponse.BodyLines.ContainsKey( "root.image.osd.textcolor" ) )
				{	
					response.TColor = (string)cameraResponse.BodyLines[ "root.image.osd.textcolor" ];
				}
				else
					error += ((error.Length > 0) ? ", " : "") + "TextColor";

				if( cameraResponse.BodyLines.ContainsKey( "root.image.i0.osd.bkcolor" ) )
				{	
					response.BColor = (string)cameraResponse.BodyLines[ "root.image.i0.osd.bkcolor" ];
				}
				else if( cameraResponse.BodyLines.ContainsKey( "root.image.osd.bkcolor" ) )
				{	
					response.BColor = (string)cameraResponse.BodyLines[ "root.image.osd.bkcolor" ];
				}
				else
					error += ((error.Length > 0) ? ", " : "") + "BackColor";

				// The alias parameter fills Title.
				if( cameraResponse.BodyLines.ContainsKey( "root.image.i0.osd.alias" ) )
				{	
					response.Title = (string)cameraResponse.BodyLines[ "root.image.i0.osd.alias" ];
				}
				else if( cameraResponse.BodyLines.ContainsKey( "root.image.osd.alias" ) )
				{	
					response.Title = (string)cameraResponse.BodyLines[ "root.image.osd.alias" ];
				}
				else
					error += ((error.Length > 0) ? ", " : "") + "Title";
			}
			catch(System.Threading.ThreadAbortException){}
			catch(Exception ex)
			{
				// Any other failure, including a FormatException or network error, is wrapped with
				// the "OSDParams" label. In the .NET Framework the empty ThreadAbortException
				// handler does not end an abort: the runtime re-raises it after that catch block
				// unless Thread.ResetAbort is called.
				throw new CameraParamsReceptionException( _conString, "OSDParams", ex );
			}
			finally
			{
				//  Ensure that resources are freed and any outstanding request aborted...
				if( request != null )
					request.Abort();
			}

			// This check runs after the finally block, so the request is already aborted. It is
			// reached only when the try block finished, and it throws with the list of missing
			// names.
			if( error.Length > 0 )
				throw new CameraParamsReceptionException( _conString, error, "" );

			return response;			
		}

		//*******************************************************************
		//******        SetNOSDConfig            ****************************
		//*******************************************************************

		private HHERR_CODE SetNOSDConfig(OSDConfig options)
		{
			// securityLevel is a shared field. The camera is asked only while it is Unknown, and
			// later calls reuse the cached level.
			if( securityLevel is UserSecurityLevelType.Unknown )
				securityLevel = GetUserSecurityLevel();

			// This relies on the enum's numeric order; any level below Operator is refused with an
			// exception rather than an error code.
			if( securityLevel < UserSecurityLevelType.Operator )
				throw new PermissionRestrictionException( _conString, securityLevel );

			// Stays NOERROR unless the request fails in the catch below.
			HHERR_CODE ret_val = HHERR_CODE.HHERR_NOERROR;

			HttpWebRequest request = null;

			try
			{
				// Normal cameras take channel-qualified names, and every other subtype takes flat
				// ones. For example, Normal produces "&Image.I0.OSD.Alias=...", and any other
				// subtype produces "&Image.OSD.Alias=...".
				string prefix = (cameraSubtype == CameraSubtype.Normal) ? "&Image.I0.OSD." : "&Image.OSD.";

				// The update query carries all fields in one GET. Text values are escaped with
				// Uri.EscapeDataString and nulls become empty strings. Enabled is sent only when
				// OSDOn has a value. Example: Title "Gate 1", DateOn true, OSDOn null and
				// PositionTop false on a Normal camera give
				// "...action=update&Image.I0.OSD.Alias=Gate%201&...&Image.I0.OSD.Date=on&Image.I0.OSD.Position=bottom".
				request = HttpSource.GetWebRequest( "http://" + conString.ip + (((conString.port > 0) && (conString.port != 80 )) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=update" +
													prefix + "Alias=" + Uri.EscapeDataString( options.Title ?? "" ) 
													+ prefix + "TextColor=" + Uri.EscapeDataString( options.TColor ?? "" ) 
													+ prefix + "BkColor=" + Uri.EscapeDataString( options.BColor ?? "" ) 
													+ prefix + "Date=" + (options.DateOn ? "on" : "off") 
													+ ((options.OSDOn != null) ? (prefix + "Enabled=" + ((bool)options.OSDOn ? "on" : "off")) : "")
													+ prefix + "Position=" + (options.PositionTop ? "top" : "bottom"), conString, NetworkTimeouts, true, true ); // "GET" is default method

				// The reply object is discarded. Any exception raised while building it goes to
				// the catch below, and the body is not examined.
				new CameraResponse( request );
			}
			catch(System.Threading.ThreadAbortException){}
			catch(Exception ex)
			{
				// A failure is published through ExceptionManager and reported as ERR_SDK_PARAM
				// rather than thrown, so callers must check the return value.
				ExceptionManager.Publish( new CameraParamsSetException( conString, "OSDParams", ex ) );
				ret_val = HHERR_CODE.ERR_SDK_PARAM;
			}
			finally
			{
				//  Ensure that resources are freed and any outstanding request aborted...
				if( request != null )
					request.Abort();
			}
			
			// Permission failures never reach this point; they leave as exceptions from the check
			// above.
			return ret_val;			
		}


		#endregion

		#region Motion Report Record to Network Disk

		/// <summary>
		/// Two camera layouts are supported. If the Event group returns any lines, the event-based
		/// layout is parsed; otherwise a second request asks for the NetworkStorage and AlarmBuffer
		/// groups together.
		/// </summary>
		public NetworkStorageConfig GetNetworkStorageConfig()
		{
			// This placeholder is always replaced: both branches below either assign a parsed
			// result or throw.
			NetworkStorageConfig response = new NetworkStorageConfig();

			HttpWebRequest request = null;

			try
			{
				// The port rule is the same as in GetNOSDConfig: it is appended only when positive
				// and not 80.
				request = HttpSource.GetWebRequest( "http://" + conString.ip + 
					(((conString.port > 0) && (conString.port != 80 )) ? ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param?action=list&group=Event", conString, 
					NetworkTimeouts, true, true  ); // "GET" is default method

				CameraResponse cameraResponse = new CameraResponse( request );

				// An empty reply, not an error code, decides which layout the camera uses.
				if( cameraResponse.BodyLines.Count > 0 )
				{
					response = ParseNetworkStorageEventParams( cameraResponse );
				}
				else
				{
					// Both groups are requested in one query so that the AlarmBuffer pre-alarm and
					// post-alarm values arrive with the storage settings.
					request = HttpSource.GetWebRequest( "http://" + conString.ip + 
						(((conString.port > 0) && (conString.port != 80 )) ? ":" + conString.port.ToString() : "") + 
						"/cgi-bin/admin/param?action=list&group=NetworkStorage&group=AlarmBuffer", conString, NetworkTimeouts, true, true   ); // "GET" is default method

					cameraResponse = new CameraResponse( request );

					if( cameraResponse.BodyLines.Count > 0 )
					{
						// When this reply is also empty, the exception below names
						// "NetworkStorageParams".
						response = ParseNetworkStorageParams( cameraResponse );
					}
					else
						throw new CameraParamsReceptionException( _conString, "NetworkStorageParams", "" );
				}
			}
			catch(System.Threading.ThreadAbortException){throw;}
			catch(CameraParamsReceptionException) {throw;}
			catch(Exception ex)
			{
				//  Ensure that resources are freed and any outstanding request aborted...
				if( request != null )
					request.Abort();

				// ThreadAbortException and CameraParamsReceptionException are rethrown unchanged,
				// so the parsers' lists of missing names keep their detail. Anything else is
				// wrapped here, for example a FormatException or OverflowException from Convert
				// while parsing a value.
				throw new CameraParamsReceptionException( _conString, "NetworkStorageParams", ex );
			}

			return response;			
		}

		/// <summary>
		/// Parses the event-based layout. It finds the first server slot of type "ns", then reads
		/// that slot's server, media and scheduled entries by the same index, plus event list entry
		/// 0. Missing server and media keys are errors, while missing scheduled and event-list keys
		/// fall back to defaults.
		/// </summary>
		private NetworkStorageConfig ParseNetworkStorageEventParams(CameraResponse response)
		{
			NetworkStorageConfig adapterSettings = new NetworkStorageConfig();

			string error = "";

			// Marks which layout produced the settings.
			adapterSettings.RequestType = "event";

			// Sets how many server slots are scanned, 5 when the camera does not say. A
			// non-numeric value throws a FormatException from Convert.
			string key = "root.event.server.maxcnt";
			int number = 5;
			if( response.BodyLines.ContainsKey(key ) )
			{
				number = System.Convert.ToInt32( response.BodyLines[key] );
			}

			// Each prefix defaults to one letter and is lowercased when slot keys are built. For
			// example, server prefix "S" with slot 2 gives "root.event.server.s2.type".
			key = "root.event.server.prifix";
			adapterSettings.ServerPrifix = "S";
			if( response.BodyLines.ContainsKey(key ) )
			{
				adapterSettings.ServerPrifix = (string)response.BodyLines[key];
			}

			adapterSettings.MediaPrefix = "M";
			key = "root.event.media.prifix";
			if( response.BodyLines.ContainsKey(key ) )
			{
				adapterSettings.MediaPrefix = (string)response.BodyLines[key];
			}

			adapterSettings.EventPrefix = "E";
			key = "root.event.list.prifix";
			if( response.BodyLines.ContainsKey(key ) )
			{
				adapterSettings.EventPrefix = (string)response.BodyLines[key];
			}

			adapterSettings.SchedulePrifix = "S";
			key = "root.event.scheduled.prifix";
			if( response.BodyLines.ContainsKey(key ) )
			{
				adapterSettings.SchedulePrifix = (string)response.BodyLines[key];
			}

			// These flags start false so that a reply without matching keys reports neither.
			adapterSettings.IsEventServerExist = false;
			adapterSettings.IsScheduledExist = false;

			// Matches event-list name keys for the event prefix and captures exactly one digit.
			// With prefix "E", "root.event.list.e3.name" yields 3, but "root.event.list.e12.name"
			// does not match. The unescaped dots match any character, and the match ignores case.
			Regex event_list_name_regex = new Regex(@"^root.event.list." + adapterSettings.EventPrefix.ToLower() + @"(?<number>\d{1})\.name", RegexOptions.IgnoreCase | RegexOptions.Compiled);

			Match match; 

			int event_number;
			// One pass over all keys collects event numbers. For keys that are not event names, it
			// marks scheduled recording present as soon as any key contains the scheduled prefix
			// path.
			foreach(string key1 in response.BodyLines.Keys)
			{
				match = event_list_name_regex.Match(key1);

				if( match.Success )
				{
					event_number = System.Convert.ToInt32(match.Groups["number"].Value);

					// Several keys can give the same number, so the number is added only once.
					if( ! adapterSettings.EventsNumber.Contains(event_number) )
						adapterSettings.EventsNumber.Add(event_number);
				}
				else if( (! adapterSettings.IsScheduledExist) && (key1.IndexOf("root.event.scheduled." + adapterSettings.SchedulePrifix.ToLower() ) >= 0) )
				   adapterSettings.IsScheduledExist = true;
			}

			// Scans slots 0 to number-1 and stops at the first whose type is exactly "ns". For
			// example, with s0 typed "email" and s1 typed "ns", ServerNumber becomes 1. When
			// number is 0 or less, no slot is scanned and On stays false.
			adapterSettings.On = false;
			adapterSettings.ServerNumber = 0;

			for(int cnt = 0; cnt < number; cnt ++ )
			{
				key = "root.event.server." + adapterSettings.ServerPrifix.ToLower() + cnt.ToString() + ".type";
				if( response.BodyLines.ContainsKey(key ) && ((string)response.BodyLines[key] == "ns") )
				{
					adapterSettings.IsEventServerExist = true;
					adapterSettings.On = true;
					adapterSettings.ServerNumber = cnt;
					break;
				}
			}

			// After the scan, IsEventServerExist equals On whether or not a slot matched.
			adapterSettings.IsEventServerExist = adapterSettings.On;

			// Without an "ns" slot, nothing below is read, error stays empty, and the defaults are
			// returned without an exception.
			if( adapterSettings.On )
			{
        // Server keys are required; each missing one adds its name to the list, joined by ","
        // without a space.
        key = "root.event.server." + adapterSettings.ServerPrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".protocol";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.FsType = (string)response.BodyLines[key];
				else
					error = ((error.Length == 0) ? "" : (error + ",")) + "FSType";

				key = "root.event.server." + adapterSettings.ServerPrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".location";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.Path = (string)response.BodyLines[key];
				else
					error = ((error.Length == 0) ? "" : (error + ",")) + "Path";

				key = "root.event.server." + adapterSettings.ServerPrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".workgroup";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.Workgroup = (string)response.BodyLines[key];
				else
					error = ((error.Length == 0) ? "" : (error + ",")) + "Workgroup";

				key = "root.event.server." + adapterSettings.ServerPrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".username";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.Login = (string)response.BodyLines[key];
				else
					error = ((error.Length == 0) ? "" : (error + ",")) + "Login";

				key = "root.event.server." + adapterSettings.ServerPrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".password";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.Password = (string)response.BodyLines[key];
				else
					error = ((error.Length == 0) ? "" : (error + ",")) + "Password";

				// Media and scheduled entries are read at the server's slot index. With
				// ServerNumber 1 and media prefix "M", this reads "root.event.media.m1.type", and
				// only exactly "video" sets VideoRecord.
				key = "root.event.media." + adapterSettings.MediaPrefix.ToLower() + adapterSettings.ServerNumber.ToString() + ".type";
				if( response.BodyLines.ContainsKey(key ) )
				{
					if( (string)response.BodyLines[key] == "video" )
						adapterSettings.VideoRecord = true;
					else
						adapterSettings.VideoRecord = false;
				}
				else
					error = ((error.Length == 0) ? "" : (error + ",")) + "VideoRecord";

				// Scheduled recording counts as enabled when the key is absent.
				key = "root.event.scheduled." + adapterSettings.SchedulePrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".enabled";
				if( response.BodyLines.ContainsKey(key ) )
				{
					if( (string)response.BodyLines[key] == "on" )
						adapterSettings.RecordEnabled = true;
					else
						adapterSettings.RecordEnabled = false;
				}
				else
					adapterSettings.RecordEnabled = true;

				// One image name fills both RecordFile and AlarmFile, so its absence is reported
				// as the combined "RecordFile, AlarmFile".
				key = "root.event.media." + adapterSettings.MediaPrefix.ToLower() + adapterSettings.ServerNumber.ToString() + ".imagename";
				if( response.BodyLines.ContainsKey(key ) )
				{
					adapterSettings.RecordFile = (string)response.BodyLines[key];
					adapterSettings.AlarmFile = adapterSettings.RecordFile;
				}
				else
					error = ((error.Length == 0) ? "" : (error + ",")) + "RecordFile, AlarmFile";

				key = "root.event.media." + adapterSettings.MediaPrefix.ToLower() + adapterSettings.ServerNumber.ToString() + ".suffix";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.AlarmSuffix = (string)response.BodyLines[key];
				else
					error = ((error.Length == 0) ? "" : (error + ",")) + "AlarmSuffix";

				// A non-numeric pre-alarm or post-alarm value throws a FormatException, which
				// GetNetworkStorageConfig wraps.
				key = "root.event.media." + adapterSettings.MediaPrefix.ToLower() + adapterSettings.ServerNumber.ToString() + ".prealarm";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.PreAlarm = System.Convert.ToInt32(response.BodyLines[key]);
				else
					error = ((error.Length == 0) ? "" : (error + ",")) +"PreAlarm";

				key = "root.event.media." + adapterSettings.MediaPrefix.ToLower() + adapterSettings.ServerNumber.ToString() + ".postalarm";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.PostAlarm = System.Convert.ToInt32(response.BodyLines[key]);
				else
					error = ((error.Length == 0) ? "" : (error + ",")) +"PostAlarm";

				// Scheduled-recording keys are optional, with defaults: suffix "date", file size
				// 2, cyclic size 1024000, periodical true and schedule -1.
				key = "root.event.scheduled." + adapterSettings.SchedulePrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".suffix";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.RecordSuffix = (string)response.BodyLines[key];
				else
					adapterSettings.RecordSuffix = "date";

				key = "root.event.scheduled." + adapterSettings.SchedulePrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".filesize";
				// Convert.ToByte throws an OverflowException for values above 255.
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.RecordSize = System.Convert.ToByte((string)response.BodyLines[key]);
				else
					adapterSettings.RecordSize = 2;

				key = "root.event.scheduled." + adapterSettings.SchedulePrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".cyclicsize";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.RecordFullSize = System.Convert.ToUInt32((string)response.BodyLines[key]);
				else
					adapterSettings.RecordFullSize = 1024000;

				key = "root.event.scheduled." + adapterSettings.SchedulePrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".period";
				if( response.BodyLines.ContainsKey(key ) )
				{
					if( (string)response.BodyLines[key] == "period" )
						adapterSettings.RecordPeriodical = true;
					else
						adapterSettings.RecordPeriodical = false;
				}
				else
					adapterSettings.RecordPeriodical = true;

				key = "root.event.scheduled." + adapterSettings.SchedulePrifix.ToLower() + adapterSettings.ServerNumber.ToString() + ".schedule";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.ScheduleNumberRecord = System.Convert.ToInt32((string)response.BodyLines[key]);
				else
					adapterSettings.ScheduleNumberRecord = -1;

				// The event list is always read at entry 0, not at ServerNumber.
				key = "root.event.list." + adapterSettings.EventPrefix.ToLower() + "0.schedule";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.ScheduleNumberAlarm = System.Convert.ToInt32((string)response.BodyLines[key]);
				else
					adapterSettings.ScheduleNumberAlarm = -1;

				key = "root.event.list." + adapterSettings.EventPrefix.ToLower() + "0.enabled";
				if( response.BodyLines.ContainsKey(key ) )
				{
					if( (string)response.BodyLines[key] == "on" )
						adapterSettings.AlarmReact = true;
					else
						adapterSettings.AlarmReact = false;
				}
				else
					adapterSettings.AlarmReact = true;

				// Only the exact, case-sensitive value "Motion" sets AlarmMotion; an absent key
				// also counts as true.
				key = "root.event.list." + adapterSettings.EventPrefix.ToLower() + "0.trigger.type";
				if( response.BodyLines.ContainsKey(key ) )
				{
					if( (string)response.BodyLines[key] == "Motion" )
						adapterSettings.AlarmMotion = true;
					else
						adapterSettings.AlarmMotion = false;
				}
				else
					adapterSettings.AlarmMotion = true;

				// Here "schedule" means periodical, while the scheduled-recording period above
				// compares against "period".
				key = "root.event.list." + adapterSettings.EventPrefix.ToLower() + "0.period";
				if( response.BodyLines.ContainsKey(key ) )
				{
					if( (string)response.BodyLines[key] == "schedule" )
						adapterSettings.Periodical = true;
					else
						adapterSettings.Periodical = false;
				}
				else
					adapterSettings.Periodical = true;

				// Defaults are interval 0 and trigger condition "x".
				key = "root.event.list." + adapterSettings.EventPrefix.ToLower() + "0.interval";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.Interval = System.Convert.ToInt32(response.BodyLines[key]);
				else
					adapterSettings.Interval = 0;

				key = "root.event.list." + adapterSettings.EventPrefix.ToLower() + "0.trigger.condition";
				if( response.BodyLines.ContainsKey(key ) )
					adapterSettings.TriggerCondition = (string)response.BodyLines[key];
				else
					adapterSettings.TriggerCondition = "x";
			}

			// Runs only after every key has been tried, so the message names all the missing ones.
			// For example, missing username and password give "Login,Password".
			if( error.Length > 0 )
				throw new CameraParamsReceptionException( _conString, error, "" );

			return adapterSettings;
		}

		/// <summary>
		/// Parses the flat NetworkStorage layout. Every key is required and has no default, except
		/// the audio flag, which is read only on Megapixel cameras. Pre-alarm and post-alarm come
		/// from the AlarmBuffer group of the same reply.
		/// </summary>
		private NetworkStorageConfig ParseNetworkStorageParams(CameraResponse response)
		{
			NetworkStorageConfig adapterSettings = new NetworkStorageConfig();

			string error = "";

			// Marks which layout produced the settings.
			adapterSettings.RequestType = "networkstorage";

			// This is the first check, so a missing key can set error directly without a
			// separator.
			if( response.BodyLines.ContainsKey( "root.networkstorage.enabled" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.enabled" ] == "on" )
					adapterSettings.On = true;
				else
					adapterSettings.On = false;
			}
			else
				error = "Enabled";


			// Only exactly "mpeg4" counts as video recording; any other image type gives false.
			if( response.BodyLines.ContainsKey( "root.networkstorage.imagetype" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.imagetype" ] == "mpeg4" )
					adapterSettings.VideoRecord = true;
				else
					adapterSettings.VideoRecord = false;
			}
			else
				error = ((error.Length == 0) ? "" : (error + ",")) + "VideoRecord";

			if( response.BodyLines.ContainsKey( "root.networkstorage.workgroup" ) )
				adapterSettings.Workgroup = (string)response.BodyLines[ "root.networkstorage.workgroup" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"Workgroup";

			if( response.BodyLines.ContainsKey( "root.networkstorage.type" ) )
				adapterSettings.FsType = (string)response.BodyLines[ "root.networkstorage.type" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"FSType";

			if( response.BodyLines.ContainsKey( "root.networkstorage.location" ) )
				adapterSettings.Path = (string)response.BodyLines[ "root.networkstorage.location" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"Path";

			if( response.BodyLines.ContainsKey( "root.networkstorage.username" ) )
				adapterSettings.Login = (string)response.BodyLines[ "root.networkstorage.username" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"Login";

			if( response.BodyLines.ContainsKey( "root.networkstorage.password" ) )
				adapterSettings.Password = (string)response.BodyLines[ "root.networkstorage.password" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"Password";

			if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.enabled" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.alarm.enabled" ] == "on" )
					adapterSettings.AlarmReact = true;
				else
					adapterSettings.AlarmReact = false;
			}
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"AlarmReaction";

			if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.filename" ) )
				adapterSettings.AlarmFile = (string)response.BodyLines[ "root.networkstorage.alarm.filename" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"AlarmFile";

			if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.suffix" ) )
				adapterSettings.AlarmSuffix = (string)response.BodyLines[ "root.networkstorage.alarm.suffix" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"AlarmSuffix";

			if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.motion" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.alarm.motion" ] == "on" )
					adapterSettings.AlarmMotion = true;
				else
					adapterSettings.AlarmMotion = false;
			}
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"MotionAlarm";

			// Other subtypes skip the audio key entirely, so AlarmAudio keeps its default and its
			// absence is not an error.
			if( cameraSubtype == CameraSubtype.Megapixel )
			{
				if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.audio" ) )
				{
					if( (string)response.BodyLines[ "root.networkstorage.alarm.audio" ] == "on" )
						adapterSettings.AlarmAudio = true;
					else
						adapterSettings.AlarmAudio = false;
				}
				else
					error = ((error.Length == 0) ? "" : (error + ",")) +"AudioAlarm";
			}

			if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.sensorin" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.alarm.sensorin" ] == "on" )
					adapterSettings.AlarmSensor = true;
				else
					adapterSettings.AlarmSensor = false;
			}
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"SensorAlarm";

			if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.bufferenabled" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.alarm.bufferenabled" ] == "on" )
					adapterSettings.AlarmBuffer = true;
				else
					adapterSettings.AlarmBuffer = false;
			}
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"NetAlarm";

			// Convert.ToByte limits the record time to 0 through 255 and throws an
			// OverflowException beyond that.
			if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.recordtime" ) )
				adapterSettings.RecordTime = System.Convert.ToByte((string)response.BodyLines[ "root.networkstorage.alarm.recordtime" ]);
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"RecordTime";

			// Only exactly "period" sets Periodical.
			if( response.BodyLines.ContainsKey( "root.networkstorage.alarm.period" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.alarm.period" ] == "period" )
					adapterSettings.Periodical = true;
				else
					adapterSettings.Periodical = false;
			}
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"Periodical";

			if( response.BodyLines.ContainsKey( "root.networkstorage.record.enabled" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.record.enabled" ] == "on" )
					adapterSettings.RecordEnabled = true;
				else
					adapterSettings.RecordEnabled = false;
			}
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"RecordEnabled";

			if( response.BodyLines.ContainsKey( "root.networkstorage.record.suffix" ) )
				adapterSettings.RecordSuffix = (string)response.BodyLines[ "root.networkstorage.record.suffix" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"RecordSuffix";

			if( response.BodyLines.ContainsKey( "root.networkstorage.record.filename" ) )
				adapterSettings.RecordFile = (string)response.BodyLines[ "root.networkstorage.record.filename" ];
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"RecordFile";

			if( response.BodyLines.ContainsKey( "root.networkstorage.record.filesize" ) )
				adapterSettings.RecordSize = System.Convert.ToByte((string)response.BodyLines[ "root.networkstorage.record.filesize" ]);
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"RecordFileSize";

			// The cyclic size is parsed as unsigned, so a negative value throws an
			// OverflowException.
			if( response.BodyLines.ContainsKey( "root.networkstorage.record.cyclicsize" ) )
				adapterSettings.RecordFullSize = System.Convert.ToUInt32((string)response.BodyLines[ "root.networkstorage.record.cyclicsize" ]);
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"RecordFullSize";

			if( response.BodyLines.ContainsKey( "root.networkstorage.record.period" ) )
			{
				if( (string)response.BodyLines[ "root.networkstorage.record.period" ] == "period" )
					adapterSettings.RecordPeriodical = true;
				else
					adapterSettings.RecordPeriodical = false;
			}
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"RecordPeriod";

			// These values come from the AlarmBuffer group, which is fetched in the same request
			// as NetworkStorage.
			if( response.BodyLines.ContainsKey( "root.alarmbuffer.recordtime.prealarm" ) )
				adapterSettings.PreAlarm = System.Convert.ToInt32((string)response.BodyLines[ "root.alarmbuffer.recordtime.prealarm" ]);
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"PreAlarm";

			if( response.BodyLines.ContainsKey( "root.alarmbuffer.recordtime.postalarm" ) )
				adapterSettings.PostAlarm = System.Convert.ToInt32((string)response.BodyLines[ "root.alarmbuffer.recordtime.postalarm" ]);
			else
				error = ((error.Length == 0) ? "" : (error + ",")) +"PostAlarm";

			// Raised only after every key has been checked, with all missing names joined by ",".
			if( error.Length > 0 )
				throw new CameraParamsReceptionException( _conString, error, "" );

			return adapterSettings;
		}

		#endregion
		#endregion //Settings
	}
}
