/*
 * Helpers that turn device-setting parameters and related values into text, mainly for logs.
 * ExpandDeviceParameters renders a parameter list line by line. It relies on GetParameterRepresent
 * to format each value, and that method in turn uses the two ToStringFormat overloads for schedule
 * and motion-detector lists. ParamName and ToDeviceSettingsParameter translate between
 * DeviceSettingsParameter members and their snake_case wire names, so the two must be edited
 * together. FriendlyName gives display text from Messages, and the remaining methods name stream
 * types for logs or print MAC addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.Net;
using VideoSource;

namespace Peldatro.DeviceStreamReceptionInterface
{
	/// <summary>
	/// Набор методов-расширений методов трансляции видео с камеры устройства.
	/// </summary>
	public static class ExtensionMethods
	{
		/// <summary>
		/// Трансформировать параметры устройства в его строковое представление.
		/// </summary>
		/// <param name="deviceParameters"></param>
		/// <returns></returns>
		public static string ExpandDeviceParameters(this IEnumerable<KeyValuePair<string, object>> deviceParameters)
		{
			// Each parameter that has both a key and a value adds one indented line. Parameters
			// missing either are gathered and reported together on one final line. Example:
			// bitrate=512, login=null, resolution=null gives "  bitrate=512 (Int32)\r\n  login,
			// resolution=null\r\n". An empty sequence gives an empty string.
			string result = "";
			string nullParams = "";
			// deviceParameters must not be null, because a foreach over null throws
			// NullReferenceException.
			foreach(KeyValuePair<string, object> param in deviceParameters)
			{
				// This filter lets GetParameterRepresent assume a non-null name and a non-null
				// value.
				if(param.Key == null || param.Value == null)
				{
					// Keys are joined with ", " in input order. A null key adds only a separator,
					// or nothing at all when it comes first.
					nullParams = (nullParams.Length>0? nullParams + ", " : "") + param.Key;
					continue;
				}
				// Each line starts with two spaces and ends with CRLF, in input order. The key is
				// printed as given, not through FriendlyName.
				result += $"  {param.Key}={param.Key.GetParameterRepresent(param.Value)}\r\n";
			}
			// Printed once after all formatted lines, so null entries always appear last, whatever
			// their position in the input.
			if(nullParams.Length > 0) result += $"  {nullParams}=null\r\n";
			return result;
		}

		/// <summary>
		/// Returns the display text from Messages for a parameter. A member without a case falls
		/// back to its enum name, so a new member still gets readable text before a case is added.
		/// </summary>
		public static string FriendlyName(this DeviceSettingsParameter deviceParameter)
		{
			switch(deviceParameter)
			{
				// Both MAC members share one display text, although ParamName gives them different
				// wire names.
				case DeviceSettingsParameter.MacAddress:
				case DeviceSettingsParameter.DeviceMacAddress:
					return Messages.MAC;
				case DeviceSettingsParameter.Framerate:
					return Messages.Framerate;
				case DeviceSettingsParameter.Resolution:
					return Messages.Resolution;
				case DeviceSettingsParameter.VideoFormat:
					return Messages.VideoFormat;
				case DeviceSettingsParameter.AudioFormat:
					return Messages.AudioFormat;
				case DeviceSettingsParameter.AudioDisabled:
					return Messages.AudioDisabled;
				case DeviceSettingsParameter.KeyInterval:
					return Messages.KeyInterval;
				case DeviceSettingsParameter.Bitrate:
					return Messages.Bitrate;
				case DeviceSettingsParameter.MaxCompression:
					return Messages.MaxCompression;
				case DeviceSettingsParameter.MinCompression:
					return Messages.MinCompression;
				case DeviceSettingsParameter.RateControl:
					return Messages.RateControl;
				case DeviceSettingsParameter.MaxFramerate:
					return Messages.MaxFramerate;
				case DeviceSettingsParameter.FirmwareVersion:
					return Messages.FirmwareVersion;
				case DeviceSettingsParameter.WebVersion:
					return Messages.WebVersion;
				case DeviceSettingsParameter.FirmwareFileName:
					return Messages.FirmwareFileName;
				case DeviceSettingsParameter.AudioInputGain:
					return Messages.AudioInputGain;
				case DeviceSettingsParameter.TalkInputGain:
					return Messages.TalkInputGain;
				case DeviceSettingsParameter.AudioOutputGain:
					return Messages.AudioOutputGain;
				case DeviceSettingsParameter.TalkOutputGain:
					return Messages.TalkOutputGain;
				case DeviceSettingsParameter.Lighting:
					return Messages.Lighting;
				case DeviceSettingsParameter.LedIrLighting:
					return Messages.LedIrLighting;
				// Text keys do not always match member names: LedIndicatior uses Indication here,
				// and the NetworkStoragePermanent members below use the NetworkStorageRecord
				// texts.
				case DeviceSettingsParameter.LedIndicatior:
					return Messages.Indication;
				case DeviceSettingsParameter.BitrateLimit:
					return Messages.BitrateLimit;
				case DeviceSettingsParameter.RecordStreamAction:
					return Messages.RecordStreamAction;
				case DeviceSettingsParameter.RecordStreamTimeout:
					return Messages.RecordStreamTimeout;
				case DeviceSettingsParameter.NetworkStorageAlarmLimitType:
					return Messages.NetworkStorageAlarmLimitType;
				case DeviceSettingsParameter.NetworkStorageAlarmTime:
					return Messages.NetworkStorageAlarmTime;
				case DeviceSettingsParameter.NetworkStorageAlarmSize:
					return Messages.NetworkStorageAlarmSize;
				case DeviceSettingsParameter.NetworkStoragePermanentLimitType:
					return Messages.NetworkStorageRecordLimitType;
				case DeviceSettingsParameter.NetworkStoragePermanentTime:
					return Messages.NetworkStorageRecordTime;
				case DeviceSettingsParameter.NetworkStoragePermanentSize:
					return Messages.NetworkStorageRecordSize;
				case DeviceSettingsParameter.AlarmMonitoring:
					return Messages.AlarmMonitoring;
				case DeviceSettingsParameter.AlarmMonitoringEndTime:
					return Messages.AlarmMonitoringEndTime;
				case DeviceSettingsParameter.EventActionType:
					return Messages.EventActionType;
				case DeviceSettingsParameter.EventActionUdpIP:
					return Messages.EventActionUdpIP;
				case DeviceSettingsParameter.EventActionUdpPort:
					return Messages.EventActionUdpPort;
				case DeviceSettingsParameter.EventActionInterval:
					return Messages.EventActionInterval;
				case DeviceSettingsParameter.VideoMotionRecord:
					return Messages.VideoMotionRecord;
				case DeviceSettingsParameter.PirMotionRecord:
					return Messages.PirMotionRecord;
				case DeviceSettingsParameter.VideoMotionDetectorRecordSchedule:
					return Messages.VideoMotionDetectorRecordSchedule;
				case DeviceSettingsParameter.PirRecordSchedule:
					return Messages.PirRecordSchedule;
				case DeviceSettingsParameter.PermanentRecordSchedule:
					return Messages.PermanentRecordSchedule;
				case DeviceSettingsParameter.InputRecordSchedule:
					return Messages.InputRecordSchedule;
				case DeviceSettingsParameter.PirRecordLimitType:
					return Messages.PirRecordLimitType;
				case DeviceSettingsParameter.PirMaxRecordTime:
					return Messages.PirMaxRecordTime;
				case DeviceSettingsParameter.PirMaxRecordSize:
					return Messages.PirMaxRecordSize;
				case DeviceSettingsParameter.PirPreRecordTime:
					return Messages.PirPreRecordTime;
				case DeviceSettingsParameter.PirPostRecordTime:
					return Messages.PirPostRecordTime;
				case DeviceSettingsParameter.ScreenshotStorage:
					return Messages.ScreenshotStorage;
				case DeviceSettingsParameter.ScreenshotStorageLogin:
					return Messages.ScreenshotStorageLogin;
				case DeviceSettingsParameter.ScreenshotStoragePassword:
					return Messages.ScreenshotStoragePassword;
				case DeviceSettingsParameter.EventActionHttpUri:
					return Messages.EventActionHttpUri;
				case DeviceSettingsParameter.EventActionHttpMethod:
					return Messages.EventActionHttpMethod;
				case DeviceSettingsParameter.EventActionHttpContent:
					return Messages.EventActionHttpContent;
				case DeviceSettingsParameter.СlosedOutputContact:
					return Messages.ClosedOutputContact;
				case DeviceSettingsParameter.SipAccount:
					return Messages.SipAccount;
				case DeviceSettingsParameter.Apartment:
					return Messages.Apartment;
				case DeviceSettingsParameter.ApartmentNumber:
					return Messages.ApartmentNumber;
				case DeviceSettingsParameter.DeviceCommandType:
					return Messages.DeviceCommandType;
				case DeviceSettingsParameter.FirstApartmentNumber:
					return Messages.FirstApartmentNumber;
				case DeviceSettingsParameter.LastApartmentNumber:
					return Messages.LastApartmentNumber;
				case DeviceSettingsParameter.DeviceModel:
					return Messages.DeviceModel;
				case DeviceSettingsParameter.TempRfidRegistrationCode:
					return Messages.TempRfidRegistrationCode;
				case DeviceSettingsParameter.TempRfidRegistrationCodes:
					return Messages.TempRfidRegistrationCodes;
				case DeviceSettingsParameter.RfidKey:
					return Messages.RfidKey;
				case DeviceSettingsParameter.RfidKeys:
					return Messages.RfidKeys;
				case DeviceSettingsParameter.FirmwareUploadStatus:
					return Messages.FirmwareUploadStatus;
				case DeviceSettingsParameter.DeviceCapabilities:
					return Messages.DeviceCapabilities;
				case DeviceSettingsParameter.ApartmentsMaxNumber:
					return Messages.ApartmentsMaxNumber;
				case DeviceSettingsParameter.Timezone:
					return Messages.Timezone;
				case DeviceSettingsParameter.UtcDiffering:
					return Messages.UtcDiffering;
				case DeviceSettingsParameter.SOSOptions:
					return Messages.SOSOptions;
				case DeviceSettingsParameter.PushEnabled:
					return Messages.PushEnabled;
				case DeviceSettingsParameter.PushMainUri:
					return Messages.PushMainUri;
				case DeviceSettingsParameter.SipCallRetryTimeout:
					return Messages.SipCallRetryTimeout;
				case DeviceSettingsParameter.ExistingApartmentsNumbersRange:
					return Messages.ExistingApartmentsNumbersRange;
				case DeviceSettingsParameter.NewDevicePassword:
					return Messages.NewDevicePassword;
				case DeviceSettingsParameter.NtpServer:
					return Messages.NtpServer;
				case DeviceSettingsParameter.NonApiConfigureEnabled:
					return Messages.NonApiConfigureEnabled;
				case DeviceSettingsParameter.ServiceKtoTamEnabled:
					return Messages.ServiceKtoTamEnabled;
				case DeviceSettingsParameter.ApartmentsOptions:
					return Messages.ApartmentsOptions;
				case DeviceSettingsParameter.AudioBitrate:
					return Messages.AudioBitrate;
				case DeviceSettingsParameter.AudioChannels:
					return Messages.AudioChannels;
				case DeviceSettingsParameter.AudioSamplesPerSec:
					return Messages.AudioSamplesPerSec;
				case DeviceSettingsParameter.RfidKeysCiphers:
					return Messages.RfidKeysCiphers;
				case DeviceSettingsParameter.SupportedRfidKeysTypes:
					return Messages.SupportedRfidKeysTypes;
				case DeviceSettingsParameter.RfidKeysProtectedModeSupport:
					return Messages.RfidKeysProtectedModeSupport;
				case DeviceSettingsParameter.RebootCommand:
					return Messages.RebootCommand;
				case DeviceSettingsParameter.DisconnectCommand:
					return Messages.DisconnectCommand;
				case DeviceSettingsParameter.LicensePlates:
					return Messages.LicensePlates;
				// Also covers Unknown, which prints as its enum name.
				default:
					return deviceParameter.ToString();
			}
		}

		/// <summary>
		/// Formats one non-null value for ExpandDeviceParameters, usually as the value followed by
		/// its type name in parentheses. The checks run in order and the first match wins: MAC
		/// names, then password names, then the schedule, motion-detector and resolution types, and
		/// finally plain ToString. It is private, so it is reached only from inside this class.
		/// </summary>
		private static string GetParameterRepresent(this string parameterName, object parameterValue)
		{
			// Only these two exact, case-sensitive names get MAC formatting.
			if((parameterName == "device_mac") || (parameterName == "mac")
				)
			{
				// A MAC name whose value is not a byte array skips this branch and falls through
				// to the remaining checks.
				byte[] macAddress = parameterValue as byte[];
				if(macAddress != null)
				{
					// Prints the address from MacAddressToString with ":" as separator, followed
					// by " (Byte[])".
					return $"{MACAddress.MacAddressToString(macAddress, ":")} ({parameterValue.GetType().Name})";
				}
			}
			// Any name that contains "password" in any letter case is masked, such as
			// "new_password" or "screenshot_storage_password". This branch never prints the value
			// itself.
			if(parameterName.IndexOf("password", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				string password = parameterValue as string;
				// A non-string value, or a string with visible characters, prints "***". An empty
				// or whitespace-only string prints nothing. The log therefore shows whether a
				// password was given but not its content.
				return $"{(parameterValue != null && (password == null || !string.IsNullOrWhiteSpace(password))? "***" : "")}";
			}
			// Lists are matched by exact type: an array of these elements, or a list of another
			// element type, is not recognized and goes to the fallback.
			List<ScheduleSerializable> scheduleElements = parameterValue as List<ScheduleSerializable>;
			if(scheduleElements != null)
			{
				return $"{scheduleElements.ToStringFormat()} (List<ScheduleSerializable>)";
			}
			List<MotionDetectionConfigSerializable> detectorConfigElements = parameterValue as List<MotionDetectionConfigSerializable>;
			if(detectorConfigElements != null)
			{
				return $"{detectorConfigElements.ToStringFormat()} (List<MotionDetectionConfigSerializable>)";
			}
			VideoResolution videoResolution = parameterValue as VideoResolution;
			if(videoResolution != null)
			{
				// Resolutions print their Representation text instead of ToString.
				return $"{videoResolution.Representation} ({parameterValue.GetType().Name})";
			}
			List<VideoResolution> videoResolutionCollection = parameterValue as List<VideoResolution>;
			if(videoResolutionCollection != null)
			{
				// Representations are joined with ";" in list order. An empty list prints only "
				// (List<VideoResolution>)".
				return $"{string.Join(";", videoResolutionCollection.Select(r => r.Representation))} (List<VideoResolution>)";
			}
			// Fallback for everything else: for example 25 prints "25 (Int32)" and true prints
			// "True (Boolean)".
			return $"{parameterValue.ToString()} ({parameterValue.GetType().Name})";
		}

		/// <summary>
		/// Gives the wire name of a parameter and is the inverse of ToDeviceSettingsParameter. A
		/// member added to one switch must be added to the other, or its value will not round-trip.
		/// Example: Framerate gives "frame_rate", which maps back to Framerate.
		/// </summary>
		public static string ParamName(this DeviceSettingsParameter deviceParameter)
		{
			switch(deviceParameter)
			{
				// The two MAC names here are the only ones GetParameterRepresent formats as MAC
				// addresses.
				case DeviceSettingsParameter.MacAddress:
					return "mac";
				case DeviceSettingsParameter.DeviceMacAddress:
					return "device_mac";
				case DeviceSettingsParameter.Framerate:
					return "frame_rate";
				case DeviceSettingsParameter.Resolution:
					return "resolution";
				case DeviceSettingsParameter.VideoFormat:
					return "video_format";
				case DeviceSettingsParameter.AudioFormat:
					return "audio_format";
				case DeviceSettingsParameter.AudioDisabled:
					return "device_audio_disabled";
				case DeviceSettingsParameter.KeyInterval:
					return "key_interval";
				case DeviceSettingsParameter.Bitrate:
					return "bitrate";
				case DeviceSettingsParameter.MaxCompression:
					return "max_compression";
				case DeviceSettingsParameter.MinCompression:
					return "min_compression";
				case DeviceSettingsParameter.RateControl:
					return "rate_control";
				case DeviceSettingsParameter.MaxFramerate:
					return "max_fps";
				case DeviceSettingsParameter.FirmwareVersion:
					return "firmware_version";
				case DeviceSettingsParameter.WebVersion:
					return "web_version";
				case DeviceSettingsParameter.FirmwareFileName:
					return "firmware_file_name";
				case DeviceSettingsParameter.AudioInputGain:
					return "audio_input_gain";
				case DeviceSettingsParameter.TalkInputGain:
					return "talk_input_gain";
				case DeviceSettingsParameter.AudioOutputGain:
					return "audio_output_gain";
				case DeviceSettingsParameter.TalkOutputGain:
					return "talk_output_gain";
				case DeviceSettingsParameter.Lighting:
					return "lighting";
				case DeviceSettingsParameter.LedIrLighting:
					return "led_ir_lighting";
				case DeviceSettingsParameter.LedIndicatior:
					return "indication";
				case DeviceSettingsParameter.BitrateLimit:
					return "bitrate_limit";
				// Several wire names differ from the member names, such as the online_record names
				// here, "indication" above, and the schedule_record names and "upload_status"
				// below. Search for the wire string, not the member name, when tracing a payload.
				case DeviceSettingsParameter.RecordStreamAction:
					return "online_record_action";
				case DeviceSettingsParameter.RecordStreamTimeout:
					return "online_record_timeout";
				case DeviceSettingsParameter.NetworkStorageAlarmLimitType:
					return "network_storage_alarm_limit_type";
				case DeviceSettingsParameter.NetworkStorageAlarmTime:
					return "network_storage_alarm_time";
				case DeviceSettingsParameter.NetworkStorageAlarmSize:
					return "network_storage_alarm_size";
				case DeviceSettingsParameter.NetworkStoragePermanentLimitType:
					return "network_storage_record_limit_type";
				case DeviceSettingsParameter.NetworkStoragePermanentTime:
					return "network_storage_record_time";
				case DeviceSettingsParameter.NetworkStoragePermanentSize:
					return "network_storage_record_size";
				case DeviceSettingsParameter.AlarmMonitoring:
					return "alarm_monitoring";
				case DeviceSettingsParameter.AlarmMonitoringEndTime:
					return "alarm_monitoring_end_time";
				case DeviceSettingsParameter.EventActionType:
					return "event_action_type";
				case DeviceSettingsParameter.EventActionUdpIP:
					return "event_action_udp_ip";
				case DeviceSettingsParameter.EventActionUdpPort:
					return "event_action_udp_port";
				case DeviceSettingsParameter.EventActionInterval:
					return "event_action_interval";
				case DeviceSettingsParameter.VideoMotionRecord:
					return "video_motion_record";
				case DeviceSettingsParameter.PirMotionRecord:
					return "pir_motion_record";
				case DeviceSettingsParameter.VideoMotionDetectorRecordSchedule:
					return "schedule_record_alarm";
				case DeviceSettingsParameter.PirRecordSchedule:
					return "schedule_record_pir";
				case DeviceSettingsParameter.PermanentRecordSchedule:
					return "schedule_record_periodical";
				case DeviceSettingsParameter.InputRecordSchedule:
					return "schedule_record_input";
				case DeviceSettingsParameter.PirRecordLimitType:
					return "pir_record_limit_type";
				case DeviceSettingsParameter.PirMaxRecordTime:
					return "pir_max_record_time";
				case DeviceSettingsParameter.PirMaxRecordSize:
					return "pir_max_record_size";
				case DeviceSettingsParameter.PirPreRecordTime:
					return "pir_pre_record_time";
				case DeviceSettingsParameter.PirPostRecordTime:
					return "pir_post_record_time";
				case DeviceSettingsParameter.ScreenshotStorage:
					return "screenshot_storage";
				case DeviceSettingsParameter.ScreenshotStorageLogin:
					return "screenshot_storage_login";
				case DeviceSettingsParameter.ScreenshotStoragePassword:
					return "screenshot_storage_password";
				case DeviceSettingsParameter.EventActionHttpUri:
					return "event_action_http_uri";
				case DeviceSettingsParameter.EventActionHttpMethod:
					return "event_action_http_method";
				case DeviceSettingsParameter.EventActionHttpContent:
					return "event_action_http_content";
				case DeviceSettingsParameter.СlosedOutputContact:
					return "closed_output_contact";
				case DeviceSettingsParameter.SipAccount:
					return "sip_account";
				case DeviceSettingsParameter.Apartment:
					return "apartment";
				case DeviceSettingsParameter.ApartmentNumber:
					return "apartment_number";
				case DeviceSettingsParameter.DeviceCommandType:
					return "device_command_type";
				case DeviceSettingsParameter.FirstApartmentNumber:
					return "first_apartment_number";
				case DeviceSettingsParameter.LastApartmentNumber:
					return "last_apartment_number";
				case DeviceSettingsParameter.DeviceModel:
					return "device_model";
				case DeviceSettingsParameter.TempRfidRegistrationCode:
					return "temp_rfid_registration_code";
				case DeviceSettingsParameter.TempRfidRegistrationCodes:
					return "temp_rfid_registration_codes";
				case DeviceSettingsParameter.RfidKey:
					return "rfid_key";
				case DeviceSettingsParameter.RfidKeys:
					return "rfid_keys";
				case DeviceSettingsParameter.FirmwareUploadStatus:
					return "upload_status";
				case DeviceSettingsParameter.DeviceCapabilities:
					return "device_capabilities";
				case DeviceSettingsParameter.ApartmentsMaxNumber:
					return "apartments_max_number";
				case DeviceSettingsParameter.Timezone:
					return "timezone";
				case DeviceSettingsParameter.UtcDiffering:
					return "utc_differing";
				case DeviceSettingsParameter.SOSOptions:
					return "sos_options";
				case DeviceSettingsParameter.PushEnabled:
					return "push_enabled";
				case DeviceSettingsParameter.PushMainUri:
					return "push_main_uri";
				case DeviceSettingsParameter.SipCallRetryTimeout:
					return "sip_call_retry_timeout";
				case DeviceSettingsParameter.ExistingApartmentsNumbersRange:
					return "existing_apartments_numbers_range";
				// This wire name contains "password", so GetParameterRepresent masks its value in
				// logs. A wire name without that word would be printed in full.
				case DeviceSettingsParameter.NewDevicePassword:
					return "new_password";
				case DeviceSettingsParameter.NtpServer:
					return "ntp_server";
				case DeviceSettingsParameter.NonApiConfigureEnabled:
					return "non_api_configure_enabled";
				case DeviceSettingsParameter.ServiceKtoTamEnabled:
					return "service_ktotam_enabled";
				case DeviceSettingsParameter.ApartmentsOptions:
					return "apartments_options";
				case DeviceSettingsParameter.AudioBitrate:
					return "audio_bitrate";
				case DeviceSettingsParameter.AudioChannels:
					return "audio_channels";
				case DeviceSettingsParameter.AudioSamplesPerSec:
					return "audio_samples_per_sec";
				case DeviceSettingsParameter.RfidKeysCiphers:
					return "rfid_keys_ciphers";
				case DeviceSettingsParameter.SupportedRfidKeysTypes:
					return "supported_rfid_keys_types";
				case DeviceSettingsParameter.RfidKeysProtectedModeSupport:
					return "rfid_keys_protected_mode_support";
				case DeviceSettingsParameter.RebootCommand:
					return "reboot";
				case DeviceSettingsParameter.DisconnectCommand:
					return "disconnect";
				case DeviceSettingsParameter.LicensePlates:
					return "license_plates";
				// Unknown and any member without a case map to an empty name instead of throwing,
				// so callers can receive an empty key.
				default:
					return "";
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive. Null, an empty string and any unlisted name give
		/// DeviceSettingsParameter.Unknown instead of an exception.
		/// </summary>
		public static DeviceSettingsParameter ToDeviceSettingsParameter(this string paramName)
		{
			switch(paramName)
			{
				case "mac":
					return DeviceSettingsParameter.MacAddress;
				case "device_mac":
					return DeviceSettingsParameter.DeviceMacAddress;
				case "frame_rate":
					return DeviceSettingsParameter.Framerate;
				case "resolution":
					return DeviceSettingsParameter.Resolution;
				case "video_format":
					return DeviceSettingsParameter.VideoFormat;
				case "audio_format":
					return DeviceSettingsParameter.AudioFormat;
				case "device_audio_disabled":
					return DeviceSettingsParameter.AudioDisabled;
				case "key_interval":
					return DeviceSettingsParameter.KeyInterval;
				case "bitrate":
					return DeviceSettingsParameter.Bitrate;
				case "max_compression":
					return DeviceSettingsParameter.MaxCompression;
				case "min_compression":
					return DeviceSettingsParameter.MinCompression;
				case "rate_control":
					return DeviceSettingsParameter.RateControl;
				case "max_fps":
					return DeviceSettingsParameter.MaxFramerate;
				case "firmware_version":
					return DeviceSettingsParameter.FirmwareVersion;
				case "web_version":
					return DeviceSettingsParameter.WebVersion;
				case "firmware_file_name":
					return DeviceSettingsParameter.FirmwareFileName;
				case "audio_input_gain":
					return DeviceSettingsParameter.AudioInputGain;
				case "talk_input_gain":
					return DeviceSettingsParameter.TalkInputGain;
				case "audio_output_gain":
					return DeviceSettingsParameter.AudioOutputGain;
				case "talk_output_gain":
					return DeviceSettingsParameter.TalkOutputGain;
				case "lighting":
					return DeviceSettingsParameter.Lighting;
				case "led_ir_lighting":
					return DeviceSettingsParameter.LedIrLighting;
				case "indication":
					return DeviceSettingsParameter.LedIndicatior;
				case "bitrate_limit":
					return DeviceSettingsParameter.BitrateLimit;
				case "online_record_action":
					return DeviceSettingsParameter.RecordStreamAction;
				case "online_record_timeout":
					return DeviceSettingsParameter.RecordStreamTimeout;
				case "network_storage_alarm_limit_type":
					return DeviceSettingsParameter.NetworkStorageAlarmLimitType;
				case "network_storage_alarm_time":
					return DeviceSettingsParameter.NetworkStorageAlarmTime;
				case "network_storage_alarm_size":
					return DeviceSettingsParameter.NetworkStorageAlarmSize;
				// Two wire names lead to this member, but ParamName writes only the second. A
				// value read under the first name is therefore written back under the second.
				case "network_storage_alarm_record_type":
				case "network_storage_record_limit_type":
					return DeviceSettingsParameter.NetworkStoragePermanentLimitType;
				case "network_storage_record_time":
					return DeviceSettingsParameter.NetworkStoragePermanentTime;
				case "network_storage_record_size":
					return DeviceSettingsParameter.NetworkStoragePermanentSize;
				case "alarm_monitoring":
					return DeviceSettingsParameter.AlarmMonitoring;
				case "alarm_monitoring_end_time":
					return DeviceSettingsParameter.AlarmMonitoringEndTime;
				case "event_action_type":
					return DeviceSettingsParameter.EventActionType;
				case "event_action_udp_ip":
					return DeviceSettingsParameter.EventActionUdpIP;
				case "event_action_udp_port":
					return DeviceSettingsParameter.EventActionUdpPort;
				case "event_action_interval":
					return DeviceSettingsParameter.EventActionInterval;
				case "video_motion_record":
					return DeviceSettingsParameter.VideoMotionRecord;
				case "pir_motion_record":
					return DeviceSettingsParameter.PirMotionRecord;
				case "schedule_record_alarm":
					return DeviceSettingsParameter.VideoMotionDetectorRecordSchedule;
				case "schedule_record_pir":
					return DeviceSettingsParameter.PirRecordSchedule;
				case "schedule_record_periodical":
					return DeviceSettingsParameter.PermanentRecordSchedule;
				case "schedule_record_input":
					return DeviceSettingsParameter.InputRecordSchedule;
				case "pir_record_limit_type":
					return DeviceSettingsParameter.PirRecordLimitType;
				case "pir_max_record_time":
					return DeviceSettingsParameter.PirMaxRecordTime;
				case "pir_max_record_size":
					return DeviceSettingsParameter.PirMaxRecordSize;
				case "pir_pre_record_time":
					return DeviceSettingsParameter.PirPreRecordTime;
				case "pir_post_record_time":
					return DeviceSettingsParameter.PirPostRecordTime;
				case "screenshot_storage":
					return DeviceSettingsParameter.ScreenshotStorage;
				case "screenshot_storage_login":
					return DeviceSettingsParameter.ScreenshotStorageLogin;
				case "screenshot_storage_password":
					return DeviceSettingsParameter.ScreenshotStoragePassword;
				case "event_action_http_uri":
					return DeviceSettingsParameter.EventActionHttpUri;
				case "event_action_http_method":
					return DeviceSettingsParameter.EventActionHttpMethod;
				case "event_action_http_content":
					return DeviceSettingsParameter.EventActionHttpContent;
				case "closed_output_contact":
					return DeviceSettingsParameter.СlosedOutputContact;
				case "sip_account":
					return DeviceSettingsParameter.SipAccount;
				case "apartment":
					return DeviceSettingsParameter.Apartment;
				case "apartment_number":
					return DeviceSettingsParameter.ApartmentNumber;
				case "device_command_type":
					return DeviceSettingsParameter.DeviceCommandType;
				case "first_apartment_number":
					return DeviceSettingsParameter.FirstApartmentNumber;
				case "last_apartment_number":
					return DeviceSettingsParameter.LastApartmentNumber;
				case "device_model":
					return DeviceSettingsParameter.DeviceModel;
				case "temp_rfid_registration_code":
					return DeviceSettingsParameter.TempRfidRegistrationCode;
				case "temp_rfid_registration_codes":
					return DeviceSettingsParameter.TempRfidRegistrationCodes;
				case "rfid_key":
					return DeviceSettingsParameter.RfidKey;
				case "rfid_keys":
					return DeviceSettingsParameter.RfidKeys;
				case "upload_status":
					return DeviceSettingsParameter.FirmwareUploadStatus;
				case "device_capabilities":
					return DeviceSettingsParameter.DeviceCapabilities;
				case "apartments_max_number":
					return DeviceSettingsParameter.ApartmentsMaxNumber;
				case "timezone":
					return DeviceSettingsParameter.Timezone;
				case "utc_differing":
					return DeviceSettingsParameter.UtcDiffering;
				case "sos_options":
					return DeviceSettingsParameter.SOSOptions;
				case "push_enabled":
					return DeviceSettingsParameter.PushEnabled;
				case "push_main_uri":
					return DeviceSettingsParameter.PushMainUri;
				case "sip_call_retry_timeout":
					return DeviceSettingsParameter.SipCallRetryTimeout;
				case "existing_apartments_numbers_range":
					return DeviceSettingsParameter.ExistingApartmentsNumbersRange;
				case "new_password":
					return DeviceSettingsParameter.NewDevicePassword;
				case "ntp_server":
					return DeviceSettingsParameter.NtpServer;
				case "non_api_configure_enabled":
					return DeviceSettingsParameter.NonApiConfigureEnabled;
				case "service_ktotam_enabled":
					return DeviceSettingsParameter.ServiceKtoTamEnabled;
				case "apartments_options":
					return DeviceSettingsParameter.ApartmentsOptions;
				case "audio_bitrate":
					return DeviceSettingsParameter.AudioBitrate;
				case "audio_channels":
					return DeviceSettingsParameter.AudioChannels;
				case "audio_samples_per_sec":
					return DeviceSettingsParameter.AudioSamplesPerSec;
				case "rfid_keys_ciphers":
					return DeviceSettingsParameter.RfidKeysCiphers;
				case "supported_rfid_keys_types":
					return DeviceSettingsParameter.SupportedRfidKeysTypes;
				case "rfid_keys_protected_mode_support":
					return DeviceSettingsParameter.RfidKeysProtectedModeSupport;
				case "reboot":
					return DeviceSettingsParameter.RebootCommand;
				case "disconnect":
					return DeviceSettingsParameter.DisconnectCommand;
				case "license_plates":
					return DeviceSettingsParameter.LicensePlates;
				// Callers must check for Unknown; passing it back through ParamName yields an
				// empty name.
				default:
					return DeviceSettingsParameter.Unknown;
			}
		}

		/// <summary>
		/// Returns fixed Russian phrases written in the code, not resource texts, so they stay the
		/// same whatever resource culture is in use. Any other stream type gets the generic last
		/// phrase.
		/// </summary>
		public static string ToFullNameForLog(this DeviceStreamType deviceStreamType)
		{
			switch(deviceStreamType)
			{
				case DeviceStreamType.Video: return "получение видеопотока";
				case DeviceStreamType.MotionDetection: return "получение потока детектора движения";
				case DeviceStreamType.PirDetection: return "получение потока состояния PIR-датчика";
				case DeviceStreamType.Screenshot: return "получение снимка экрана";
				case DeviceStreamType.Talk: return "передачу аудио";
				default: return "получение чего-то ещё";
			}
		}

		/// <summary>
		/// Null gives an empty string. A byte array that MacAddress.IsValid accepts is printed with
		/// the MacAddress "C" format, and any other array is shown as its UTF-8 decoding.
		/// DeviceEventMessagePackException uses this for its message.
		/// </summary>
		public static string ToMacPresentation(this byte[] macAddress)
		{
			if(macAddress != null)
			{
				// MacAddress.IsValid alone decides which branch runs; for a valid array the output
				// format comes entirely from MacAddress.
				if(!MacAddress.IsValid(macAddress)) return System.Text.Encoding.UTF8.GetString(macAddress);
				return new MacAddress(macAddress).ToString("C");
			}
			return "";
		}

		/// <summary>
		/// Only video, motion-detection and PIR streams have their own names. Screenshot, Talk and
		/// any other type share ToLog_Default.
		/// </summary>
		public static string ToNameForLog(this DeviceStreamType deviceStreamType)
		{
			switch(deviceStreamType)
			{
				case DeviceStreamType.Video: return LogMessages.ToLog_VideoStreamTypeName;
				case DeviceStreamType.MotionDetection: return LogMessages.ToLog_MotionDetectionStreamTypeName;
				case DeviceStreamType.PirDetection: return LogMessages.ToLog_PirDetectionStreamTypeName;
				default: return LogMessages.ToLog_Default;
			}
		}

		/// <summary>
		/// Renders a schedule list as compact text grouped by record type, then by weekday.
		/// Example: Monday (DayWeek 0) permanent intervals 08:00-12:00 and 13:00-18:00, plus a
		/// Sunday motion interval 22:00-23:00, give
		/// "MotionDetection:sun&lt;22:00-23:00&gt;Permanent:mon&lt;08:00-12:00,13:00-18:00&gt;". An
		/// empty list gives an empty string.
		/// </summary>
		public static string ToStringFormat(this List<ScheduleSerializable> source)
		{
			string result = "";

			// Day prefixes, with DayWeek 0 for Monday through 6 for Sunday. Each accumulator below
			// starts equal to its day's prefix; if it is still equal at the end, that day got no
			// interval.
			string control = "mon<", control1 = "tue<", control2 = "wed<", control3 = "thu<", control4 = "fri<", control5 = "sat<", control6 = "sun<";
			// Each of these four lines holds seven day accumulators for one record type: this one
			// for video motion, the next for permanent, then input, then PIR. The number in each
			// name runs from 1 for Monday to 7 for Sunday.
			string motionDetectorVideoRecordSchedulePresent = "", TMDd1 = control, TMDd2 = control1, TMDd3 = control2, TMDd4 = control3, TMDd5 = control4, TMDd6 = control5, TMDd7 = control6;
			string permanentRecordSchedulePresent = "", TPRd1 = control, TPRd2 = control1, TPRd3 = control2, TPRd4 = control3, TPRd5 = control4, TPRd6 = control5, TPRd7 = control6;
			string inputRecordSchedulePresent = "", TIRd1 = control, TIRd2 = control1, TIRd3 = control2, TIRd4 = control3, TIRd5 = control4, TIRd6 = control5, TIRd7 = control6;
			string pirRecordSchedulePresent = "", PTRd1 = control, PTRd2 = control1, PTRd3 = control2, PTRd4 = control3, PTRd5 = control4, PTRd6 = control5, PTRd7 = control6;

			// Intervals keep their input order within a day. Days are always printed Monday to
			// Sunday, whatever order the list has.
			foreach(ScheduleSerializable scheduleElement in source)
			{
				// DayWeek values outside 0 to 6 match no case and are dropped without notice.
				switch(scheduleElement.DayWeek)
				{
					case 0:
						// Only four record types are collected; any other value falls to the
						// default branch and is dropped.
						switch((RecordType)scheduleElement.RecordType)//=VideoSource.RecordType
						{
							case RecordType.Permanent: //=0
								TPRd1 = AddScheduleElement(TPRd1, scheduleElement, control);
								break;
							case RecordType.VideoMotionDetected://=1
								TMDd1 = AddScheduleElement(TMDd1, scheduleElement, control);
								break;
							case RecordType.Input://=3
								TIRd1 = AddScheduleElement(TIRd1, scheduleElement, control);
								break;
							case RecordType.PIRMotionDetected://=7
								PTRd1 = AddScheduleElement(PTRd1, scheduleElement, control);
								break;
							default: //RecordType.None=2
								break;
						}
						break;
					case 1:
						switch((RecordType)scheduleElement.RecordType)//=VideoSource.RecordType
						{
							case RecordType.Permanent:
								TPRd2 = AddScheduleElement(TPRd2, scheduleElement, control1);
								break;
							case RecordType.VideoMotionDetected:
								TMDd2 = AddScheduleElement(TMDd2, scheduleElement, control1);
								break;
							case RecordType.Input:
								TIRd2 = AddScheduleElement(TIRd2, scheduleElement, control1);
								break;
							case RecordType.PIRMotionDetected:
								PTRd2 = AddScheduleElement(PTRd2, scheduleElement, control1);
								break;
							default: //RecordType.None=2
								break;
						}
						break;
					case 2:
						switch((RecordType)scheduleElement.RecordType)//=VideoSource.RecordType
						{
							case RecordType.Permanent:
								TPRd3 = AddScheduleElement(TPRd3, scheduleElement, control2);
								break;
							case RecordType.VideoMotionDetected:
								TMDd3 = AddScheduleElement(TMDd3, scheduleElement, control2);
								break;
							case RecordType.Input:
								TIRd3 = AddScheduleElement(TIRd3, scheduleElement, control2);
								break;
							case RecordType.PIRMotionDetected:
								PTRd3 = AddScheduleElement(PTRd3, scheduleElement, control2);
								break;
							default: //RecordType.None=2
								break;
						}
						break;
					case 3:
						switch((RecordType)scheduleElement.RecordType)//=VideoSource.RecordType
						{
							case RecordType.Permanent:
								TPRd4 = AddScheduleElement(TPRd4, scheduleElement, control3);
								break;
							case RecordType.VideoMotionDetected:
								TMDd4 = AddScheduleElement(TMDd4, scheduleElement, control3);
								break;
							case RecordType.Input:
								TIRd4 = AddScheduleElement(TIRd4, scheduleElement, control3);
								break;
							case RecordType.PIRMotionDetected:
								PTRd4 = AddScheduleElement(PTRd4, scheduleElement, control3);
								break;
							default: //RecordType.None=2
								break;
						}
						break;
					case 4:
						switch((RecordType)scheduleElement.RecordType)//=VideoSource.RecordType
						{
							case RecordType.Permanent:
								TPRd5 = AddScheduleElement(TPRd5, scheduleElement, control4);
								break;
							case RecordType.VideoMotionDetected:
								TMDd5 = AddScheduleElement(TMDd5, scheduleElement, control4);
								break;
							case RecordType.Input:
								TIRd5 = AddScheduleElement(TIRd5, scheduleElement, control4);
								break;
							case RecordType.PIRMotionDetected:
								PTRd5 = AddScheduleElement(PTRd5, scheduleElement, control4);
								break;
							default: //RecordType.None=2
								break;
						}
						break;
					case 5:
						switch((RecordType)scheduleElement.RecordType)//=VideoSource.RecordType
						{
							case RecordType.Permanent:
								TPRd6 = AddScheduleElement(TPRd6, scheduleElement, control5);
								break;
							case RecordType.VideoMotionDetected:
								TMDd6 = AddScheduleElement(TMDd6, scheduleElement, control5);
								break;
							case RecordType.Input:
								TIRd6 = AddScheduleElement(TIRd6, scheduleElement, control5);
								break;
							case RecordType.PIRMotionDetected:
								PTRd6 = AddScheduleElement(PTRd6, scheduleElement, control5);
								break;
							default: //RecordType.None=2
								break;
						}
						break;
					case 6:
						switch((RecordType)scheduleElement.RecordType)//=VideoSource.RecordType
						{
							case RecordType.Permanent:
								TPRd7 = AddScheduleElement(TPRd7, scheduleElement, control6);
								break;
							case RecordType.VideoMotionDetected:
								TMDd7 = AddScheduleElement(TMDd7, scheduleElement, control6);
								break;
							case RecordType.Input:
								TIRd7 = AddScheduleElement(TIRd7, scheduleElement, control6);
								break;
							case RecordType.PIRMotionDetected:
								PTRd7 = AddScheduleElement(PTRd7, scheduleElement, control6);
								break;
							default: //RecordType.None=2
								break;
						}
						break;
				}
			}
			// Comparisons are by string value, so a day whose accumulator still equals its prefix
			// contributes nothing.
			if(TMDd1 != control) motionDetectorVideoRecordSchedulePresent += TMDd1;
			if(TMDd2 != control1) motionDetectorVideoRecordSchedulePresent += TMDd2;
			if(TMDd3 != control2) motionDetectorVideoRecordSchedulePresent += TMDd3;
			if(TMDd4 != control3) motionDetectorVideoRecordSchedulePresent += TMDd4;
			if(TMDd5 != control4) motionDetectorVideoRecordSchedulePresent += TMDd5;
			if(TMDd6 != control5) motionDetectorVideoRecordSchedulePresent += TMDd6;
			if(TMDd7 != control6) motionDetectorVideoRecordSchedulePresent += TMDd7;
			// A record type with no intervals on any day is left out entirely, label included.
			if(motionDetectorVideoRecordSchedulePresent != "")
				result += "MotionDetection:" + motionDetectorVideoRecordSchedulePresent;

			if(TPRd1 != control) permanentRecordSchedulePresent += TPRd1;
			if(TPRd2 != control1) permanentRecordSchedulePresent += TPRd2;
			if(TPRd3 != control2) permanentRecordSchedulePresent += TPRd3;
			if(TPRd4 != control3) permanentRecordSchedulePresent += TPRd4;
			if(TPRd5 != control4) permanentRecordSchedulePresent += TPRd5;
			if(TPRd6 != control5) permanentRecordSchedulePresent += TPRd6;
			if(TPRd7 != control6) permanentRecordSchedulePresent += TPRd7;
			if(permanentRecordSchedulePresent != "")
				result += "Permanent:" + permanentRecordSchedulePresent;

			if(TIRd1 != control) inputRecordSchedulePresent += TIRd1;
			if(TIRd2 != control1) inputRecordSchedulePresent += TIRd2;
			if(TIRd3 != control2) inputRecordSchedulePresent += TIRd3;
			if(TIRd4 != control3) inputRecordSchedulePresent += TIRd4;
			if(TIRd5 != control4) inputRecordSchedulePresent += TIRd5;
			if(TIRd6 != control5) inputRecordSchedulePresent += TIRd6;
			if(TIRd7 != control6) inputRecordSchedulePresent += TIRd7;
			if(inputRecordSchedulePresent != "")
				result += "Input:" + inputRecordSchedulePresent;

			if(PTRd1 != control) pirRecordSchedulePresent += PTRd1;
			if(PTRd2 != control1) pirRecordSchedulePresent += PTRd2;
			if(PTRd3 != control2) pirRecordSchedulePresent += PTRd3;
			if(PTRd4 != control3) pirRecordSchedulePresent += PTRd4;
			if(PTRd5 != control4) pirRecordSchedulePresent += PTRd5;
			if(PTRd6 != control5) pirRecordSchedulePresent += PTRd6;
			if(PTRd7 != control6) pirRecordSchedulePresent += PTRd7;
			if(pirRecordSchedulePresent != "")
				result += "PIR:" + pirRecordSchedulePresent;
			// Nothing separates the sections: each ends with the ">" of its last day, and the next
			// label follows directly.
			return result;
		}

		/// <summary>
		/// Appends one interval to a day's text. After its first interval the day text ends with
		/// "&gt;". For each later interval that "&gt;" becomes "," so the new interval continues
		/// the same bracket instead of opening a new one.
		/// </summary>
		private static string AddScheduleElement(string schedulePresent, ScheduleSerializable scheduleElement, string controlSubstring)
		{
			if(schedulePresent != controlSubstring)
			{
				// Replace changes every ">", and the day text holds only one, the closing one,
				// because the prefix and the HH:mm-HH:mm pieces contain none.
				schedulePresent = schedulePresent.Replace(">", ","); //Patch for '>>'
			}
			// Both ends use the HH:mm pattern and are written as given, with no check that the end
			// follows the begin.
			return schedulePresent + scheduleElement.IntervalBegin.ToString("HH:mm") + "-" + scheduleElement.IntervalEnd.ToString("HH:mm") + ">";
		}

		/// <summary>
		/// Renders each motion-detector area config in brackets, one after another with no
		/// separator; an empty list gives an empty string.
		/// </summary>
		public static string ToStringFormat(this List<MotionDetectionConfigSerializable> source)
		{
			string result = string.Empty;
			foreach(MotionDetectionConfigSerializable detectorConfigElement in source)
			{
				// Bounds print in left, top, right, bottom order, separated by semicolons. For
				// example, values 0, 0, 100 and 50 give "Bound=(0;0;100;50)".
				result += string.Format("[dID={0};aNumber={1};Enabled={2};Bound=({3};{4};{5};{6});Sens={7};Thresh={8}]",
					detectorConfigElement.DeviceID,
					detectorConfigElement.AreaNumber,
					detectorConfigElement.Enabled,
					detectorConfigElement.LeftBound,
					detectorConfigElement.TopBound,
					detectorConfigElement.RightBound,
					detectorConfigElement.BottomBound,
					detectorConfigElement.Sensitivity,
					detectorConfigElement.Threshold);
			}
			return result;
		}
	}
}
