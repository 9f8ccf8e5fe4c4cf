/*
 * Adapts one device family's HTTP/JSON interface to the shared DeviceConfiguration contract. It
 * reads system info, network and DDNS settings, channel streams and user accounts through GET
 * requests on nvrDeviceContext, and builds command paths for reboot, factory reset and network
 * restart. Network options are loaded into a cache guarded by networkOptionsSyncObject and read
 * through the NetworkOptions property; ReleaseNetworkInfo drops the cache so the next read
 * refetches it. Recorded intervals come from the device's overall recording range, which is
 * scanned hour by hour as a bit string of recorded seconds. Adjacent seconds are merged into
 * bounds that feed one FrameStreamBDR per channel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading;

using VideoSource;

using Peldatro.Camera;
using Peldatro.Core;
using Peldatro.NVR;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.BDRSeries
{
	internal class DeviceConfiguration24 : DeviceConfiguration
	{
		public override Boolean IsDefaultNetworkSettingsSupported => true;

		/// <summary>
		/// Cached options; null until LoadNetworkConfig runs, and null again after
		/// ReleaseNetworkInfo.
		/// </summary>
		private NetworkOptions24 _networkOptions;

		/// <summary>
		/// Loads on first access. Callers read it while holding networkOptionsSyncObject, and the
		/// nested lock inside LoadNetworkConfig is allowed because a C# lock can be re-entered by
		/// the thread that already holds it.
		/// </summary>
		private NetworkOptions24 NetworkOptions
		{
			get
			{
				if (_networkOptions == null)
				{
					LoadNetworkConfig();
				}
				return _networkOptions;
			}
		}

		public override Int32 RtspPort
		{
			get
			{
				lock (networkOptionsSyncObject)
				{
					// Returns 554 when no options are available; HttpPort below falls back to 80
					// in the same way.
					return NetworkOptions != null ? _networkOptions.RtspPort : 554;
				}
			}
		}

		public override Int32 HttpPort
		{
			get
			{
				lock (networkOptionsSyncObject)
				{
					return NetworkOptions != null ? _networkOptions.WebPort : 80;
				}
			}
		}

		/// <summary>
		/// Filled lazily by GetAccountSetting on the first security-level query.
		/// </summary>
		private List<AccountSetting> accountSettings = new List<AccountSetting>();

		private readonly Object networkOptionsSyncObject = new Object();

		public DeviceConfiguration24(CommonDeviceContextBDR commonDeviceComponent)
			: base(commonDeviceComponent)
		{
		}

		public override void FillDeviceInfo()
		{
			// A null response or a missing key leaves FirmwareVersion and DeviceModel as they
			// were.
			var deviceInfo = nvrDeviceContext.GetResponseJSON($"/information/sys_info_get", "GET");

			if (deviceInfo != null)
			{
				const String softwareVersion = "SW";

				if (deviceInfo.ContainsKey(softwareVersion))
				{
					FirmwareVersion = new FirmwareVersion(deviceInfo[softwareVersion]);
				}

				const String deviceModel = "MODEL";

				if (deviceInfo.ContainsKey(deviceModel))
				{
					DeviceModel = deviceInfo[deviceModel];
				}
			}
		}

		public override void FillNetworkSettings(NVRNetworkSettings networkSettings)
		{
			// Base values are filled first, so the device's own options, when present, overwrite
			// them.
			base.FillNetworkSettings(networkSettings);
			lock (networkOptionsSyncObject)
			{
				if (NetworkOptions != null)
				{
					NetworkOptions.CopyTo(networkSettings);
					networkSettings.networkFilled = true;
				}
			}
		}

		public override String GetRebootCommandText() => "/configuration/system_reboot";

		public override String GetSetDefaultParametersCommandText() => "/configuration/load_factory_default";

		/// <summary>
		/// Builds a semicolon-separated list of network_restart requests, one for each interface
		/// whose settings differ from the device's current ones. Interfaces other than eth0 come
		/// first and eth0 comes last. Each piece is prefixed with ';', so two changed interfaces
		/// give ';A;B', and Substring(1) turns that into 'A;B'. When nothing changed, the result is
		/// NO_UPDATE_TEXT.
		/// </summary>
		public override String GetNetworkRestartCommandText(IAMNetworkOptions modifiedNetworkOptions)
		{
			String command = String.Empty;
			var modifiedInterfaceSettings = modifiedNetworkOptions as NetworkOptions24;
			// The comparison uses the cached device state returned by GetNetworkInfo.
			var currentOptions = GetNetworkInfo() as NetworkOptions24;
			var otherInterfaces = modifiedInterfaceSettings.DeviceNetworkInterfaces.Values.
				Where(i => i.InterfaceName != "eth0");
			foreach (var modifiedInterface in otherInterfaces)
			{
				var cmd = GetNetworkInterfaceRestartCommandText(modifiedInterface, currentOptions);
				if (!String.IsNullOrEmpty(cmd))
				{
					command += ";/configuration/network_restart?" + cmd;
				}
			}

			var wiredInterface = modifiedInterfaceSettings.DeviceNetworkInterfaces.Values.
				FirstOrDefault(i => i.InterfaceName == "eth0");

			if (wiredInterface != null)
			{
				var cmd = GetNetworkInterfaceRestartCommandText(wiredInterface, currentOptions);
				if (!String.IsNullOrEmpty(cmd))
				{
					command += ";/configuration/network_restart?" + cmd;
				}
			}
			if (!String.IsNullOrEmpty(command))
			{
				command = command.Substring(1);
			}
			else
			{
				command = NO_UPDATE_TEXT;
			}
			return command;
		}

		private String GetNetworkInterfaceRestartCommandText(NetworkInterfaceInfo24 modifiedInterface,
			NetworkOptions24 currentOptions)
		{
			// Matches by interface name. If the device has no such interface, the default pair
			// yields null, which differs from any instance, so a full command is still produced.
			var currentInterface =
				currentOptions.DeviceNetworkInterfaces.FirstOrDefault(i =>
					i.Value.InterfaceName == modifiedInterface.InterfaceName).Value;
			var command = String.Empty;
			// Uses the overloaded != of NetworkInterfaceInfo24, which compares every public
			// property and compares MAC by its text form.
			if (modifiedInterface != currentInterface)
			{
				command = $"net_idx={modifiedInterface.InterfaceIndex}" +
					$"&dhcp={(modifiedInterface.DHCPOn ? 1 : 0)}" +
					$"&ip={modifiedInterface.IP}" +
					$"&netmask={modifiedInterface.Netmask}" +
					$"&gateway={modifiedInterface.Gateway}" +
					$"&dnssrv1={modifiedInterface.PDNS}" +
					$"&dnssrv2={modifiedInterface.SDNS}" +
					$"&httpPort={modifiedInterface.HttpPort}" +
					$"&httpSecurityPort={modifiedInterface.HttpsPort}" +
					$"&rtspPort={modifiedInterface.RtspPort}";
			}
			return command;
		}

		public override IAMNetworkOptions GetNetworkInfo()
		{
			lock (networkOptionsSyncObject)
			{
				// Callers get the result of Clone rather than the cached instance, or null when no
				// options exist.
				return NetworkOptions != null ? (IAMNetworkOptions)_networkOptions.Clone() : null;
			}
		}

		public override void ReleaseNetworkInfo()
		{
			lock (networkOptionsSyncObject)
			{
				// The next access to NetworkOptions reloads the options from the device.
				_networkOptions = null;
			}
		}

		public override IAMDefaultConnectOptions GetDefaultConnectOptions()
		{
			var options = new DefaultConnectOptions();
			options.DefaultConString = new ConString
			{
				login = "admin",
				password = "12345",
				ip = "192.168.0.199",
				port = 80
			};
			return options;
		}

		protected override void LoadConfiguration()
		{
			LoadNetworkConfig();
			LoadChannelsConfig();
		}

		private void LoadNetworkConfig()
		{
			// Double-checked: the outer test skips the lock once the cache is set, and the inner
			// test stops a thread that waited on the lock from loading a second time.
			if (_networkOptions == null)
			{
				lock (networkOptionsSyncObject)
				{
					if (_networkOptions == null)
					{
						// The cache is assigned before the requests, so if a response lacks its
						// key, the options stay as constructed and are still copied to the
						// context.
						_networkOptions = new NetworkOptions24();
						Object response;
						response = nvrDeviceContext.GetResponseJSONObject("/information/network_info_get2", "GET");
						if (response is Dictionary<String, Object> && ((Dictionary<String, Object>)response).Keys.Contains("Network"))
						{
							_networkOptions.ParseNetworkInfo(((Dictionary<String, Object>)response)["Network"] as Object[]);
						}

						response = nvrDeviceContext.GetResponseJSONObject("/config_file/ddns_config.json", "GET");
						if (response is Dictionary<String, Object> && ((Dictionary<String, Object>)response).Keys.Contains("DDNS_Setting"))
						{
							_networkOptions.ParseDdnsInfo(((Dictionary<String, Object>)response)["DDNS_Setting"] as Dictionary<String, Object>);
						}

						// Mirrors the parsed options into the shared context settings under this
						// lock alone, as FillNetworkSettings does: the context takes its own lock
						// before this one, so taking it here would deadlock.
						_networkOptions.CopyTo(nvrDeviceContext.NetworkSettings);
						nvrDeviceContext.NetworkSettings.networkFilled = true;
					}
				}
			}
		}

		/// <summary>
		/// Matches keys such as 'CH1-Main' or 'ch12-dual', ignoring case: the channel number has
		/// one or two digits and the stream name follows the hyphen. Only the start of the key is
		/// anchored.
		/// </summary>
		private static Regex channelNameTemplate = new Regex(@"^CH(?<channel>\d{1,2})-(?<streamName>(Dual|Main))",
															RegexOptions.Compiled | RegexOptions.IgnoreCase);
		private void LoadChannelsConfig()
		{
			var responseObject = nvrDeviceContext.GetResponseJSONObject("/config_file/connection_config.json",
				"GET") as Dictionary<String, Object>;
			if (responseObject != null && responseObject.Keys.Contains("Camera_Connect_Setting"))
			{
				responseObject = responseObject["Camera_Connect_Setting"] as Dictionary<String, Object>;
				if (responseObject != null)
				{
					var matches = responseObject.Keys.Select(k => channelNameTemplate.Match(k)).
						Where(r => r.Success);
					// Several stream keys can name the same channel, so the channel item is looked
					// up by number and created only once, and each stream is then parsed into that
					// item.
					foreach (var match in matches)
					{
						var channelNumber = Convert.ToInt32(match.Groups["channel"].Value);
						if (channels == null)
						{
							channels = new List<IChannelItem>();
						}
						var channel = channels.Cast<ChannelItem24>().Where(c => c.Number == channelNumber).FirstOrDefault();
						if (channel == null)
						{
							channel = new ChannelItem24(channelNumber);
							channels.Add(channel);
						}
						// match.ToString() is the matched text, and it serves as the key back into
						// the response.
						channel.ParseStreamInfo(match.Groups["streamName"].Value,
							responseObject[match.ToString()] as Dictionary<String, Object>);
					}

					// Runs once, after all streams have been parsed.
					ActualizeChannelsConfig();
				}
			}
		}

		public override UserSecurityLevelType GetUserSecurityLevel(String username, Int32 channel)
		{
			UserSecurityLevelType securityLevel = UserSecurityLevelType.Unknown;
			// Accounts are fetched on first use. If the device returned none, the list stays empty
			// and every call fetches again.
			if (accountSettings.Count == 0)
			{
				GetAccountSetting();
			}

			var setting = accountSettings.Find(s => s.Username == username);
			// channel indexes the per-channel flags from account_covert. An unknown user, an index
			// past the flags or a cleared flag gives Unknown.
			if (setting != null && channel < setting.ChannelsPermission.Length &&
				setting.ChannelsPermission[channel])
			{
				// The highest permission decides: menu or camera gives Administrator, otherwise
				// PTZ gives Operator, otherwise live or playback gives Viewer. An account with
				// none of these stays Unknown.
				if (setting.MenuPermission || setting.CameraPermission)
				{
					securityLevel = UserSecurityLevelType.Administrator;
				}
				else if (setting.PtzPermission)
				{
					securityLevel = UserSecurityLevelType.Operator;
				}
				else if (setting.LivePermission || setting.PlaybackPermission)
				{
					securityLevel = UserSecurityLevelType.Viewer;
				}
			}

			return securityLevel;
		}

		private void GetAccountSetting()
		{
			// Cleared first so that a reload replaces the entries rather than appending to them.
			accountSettings.Clear();
			var settings = nvrDeviceContext.GetResponseJSONObject("/config_file/account_config.json",
				"GET") as Dictionary<String, Object>;
			if (settings != null && settings.Keys.Contains("Account_Setting"))
			{
				settings = settings["Account_Setting"] as Dictionary<String, Object>;
				foreach (String key in settings.Keys)
				{
					accountSettings.Add(new AccountSetting(key, settings[key] as Dictionary<String, Object>));
				}
			}
		}

		/// <summary>
		/// One account parsed from account_config.json; its dictionary key is the user name.
		/// </summary>
		private class AccountSetting
		{
			public String Username { get; private set; }

			public Boolean PlaybackPermission { get; private set; }

			public Boolean CameraPermission { get; private set; }

			public Boolean PtzPermission { get; private set; }

			public Boolean LivePermission { get; private set; }

			public Boolean MenuPermission { get; private set; }

			public Boolean[] ChannelsPermission { get; private set; }

			public AccountSetting(String username, Dictionary<String, Object> settings)
			{
				Username = username;
				foreach (var key in settings.Keys)
				{
					switch (key.ToLower())
					{
						case "account_authority":
							// BitArray indexes a byte starting from its least significant bit. For
							// example, 9 (binary 1001) sets bits 0 and 3, meaning playback and
							// live, which GetUserSecurityLevel maps to Viewer.
							BitArray authority = new BitArray(new Byte[] { Convert.ToByte(settings[key]) });
							PlaybackPermission = authority[0];
							CameraPermission = authority[1];
							PtzPermission = authority[2];
							LivePermission = authority[3];
							MenuPermission = authority[4];
							break;

						case "account_covert":
							// One character per channel, with the first character for channel 0.
							// Only '1' grants access, so '101' allows channels 0 and 2.
							String channelsSetting = Convert.ToString(settings[key]);
							ChannelsPermission = new Boolean[channelsSetting.Length];
							for (Int32 channel = 0; channel < ChannelsPermission.Length; channel++)
							{
								ChannelsPermission[channel] = channelsSetting.Substring(channel, 1) == "1";
							}
							break;
					}
				}
			}
		}

		public override List<FrameStream> GetFrameStreams(Int32 channel, TimeSpanBound interval, System.Data.DataTable descriptor)
		{
			List<FrameStream> frameStreams = null;
			try
			{
				var recordBounds = GetRecordBounds(channel, interval);
				if (recordBounds != null)
				{
					// All merged bounds are written to the descriptor under this one name, and a
					// single FrameStreamBDR is built over the whole list.
					var name = $"frameStreammBDR_{channel}";
					foreach (var bound in recordBounds)
					{
						AddDescriptorRow(descriptor, channel, name, bound, RecordType.ServerRequest);
					}
					frameStreams = new List<FrameStream> { new FrameStreamBDR(name, nvrDeviceContext, channel, 
						recordBounds) };
				}
			}
			catch { throw; }
			return frameStreams;
		}

		private List<TimeSpanBound> GetRecordBounds(Int32 channel, TimeSpanBound interval)
		{
			// Clamps the requested interval to the device's recorded range and queries it in
			// one-hour windows. Each next window starts one second after the previous end, and the
			// last window is cut at the limit. If the range request returns null, the interval is
			// used as given. Example: a request for 10:00–12:30 with records at 09:00–12:00
			// queries 10:00–11:00 and then 11:00:01–12:00.
			DateTime startTime = DateTime.MinValue;
			DateTime endTime = DateTime.MaxValue;
			var response = nvrDeviceContext.GetResponseJSONObject("/datasearch/playback_pbtime_get", 
				"GET") as Dictionary<String, Object>;
			if (response != null)
			{
				startTime = FromLinuxTime(Convert.ToInt64(response["Start_Time"]));
				endTime = FromLinuxTime(Convert.ToInt64(response["End_Time"]));
			}
			
			DateTime lowBound = startTime < interval.lowBound ? interval.lowBound : startTime;
			DateTime highBound = lowBound.AddHours(1);
			DateTime limit = endTime < interval.highBound ? endTime : interval.highBound;
			var bounds = new List<TimeSpanBound>();
			while (true)
			{
				if (limit < highBound)
				{
					highBound = limit;
				}

				FillRecordBounds(channel, new TimeSpanBound(lowBound, highBound), bounds);

				// The loop ends only after the window cut to limit has been queried, so at least
				// one window is always queried.
				if (highBound == limit)
				{
					break;
				}

				lowBound = highBound.AddSeconds(1);
				highBound = lowBound.AddHours(1);
			}
			return bounds;
		}

		private void FillRecordBounds(Int32 channel, TimeSpanBound interval, List<TimeSpanBound> bounds)
		{
			// Rounds the window's length in seconds up to a multiple of four: 3600 s stays 3600,
			// and 10 s becomes 12.
			var sectionNumber = (Int32)Math.Ceiling((interval.highBound - interval.lowBound).TotalSeconds /
				4) * 4;
			// AssignCh counts channels from one, while this method counts them from zero.
			var param = $"/datasearch/playback_pbbar_get?StartTime={ToLinuxTime(interval.lowBound)}" +
				$"&EndTime={ToLinuxTime(interval.highBound)}" +
				$"&SectionNum={sectionNumber}" +
				$"&AssignCh={channel + 1}";

			var response = nvrDeviceContext.GetResponseJSONObject(param, "GET") as Dictionary<String, Object>;
			if (response != null)
			{
				var hexPlaybackBar = Convert.ToString(response["PbBar"]);
				var intervals = ParsePlaybackBar(HexConvert.StringToByteArray(hexPlaybackBar), interval.lowBound);
				if (0 < intervals.Count)
				{
					foreach (var bound in intervals)
					{
						// bounds spans all hourly windows, so a bound that starts one second after
						// the last one extends it in place, joining runs across window edges.
						var lastBound = 0 < bounds.Count ? bounds.Last() : null;
						if (lastBound != null && lastBound.highBound.AddSeconds(1) == bound.lowBound)
						{
							lastBound.highBound = bound.highBound;
						}
						else
						{
							bounds.Add(bound);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the bar as one bit per second starting at initTime, most significant bit first.
		/// startSection is DateTime.MinValue while no run is open; during a run it holds the run's
		/// end, advancing one second per set bit, while localTime keeps the run's start. A clear
		/// bit closes the run as (start, end) and moves localTime to its end. Example: bits 0110
		/// from T give one idle second to T+1, a run from T+1 to T+3, then T+3 to T+4. A run still
		/// open at the end is added after the loop.
		/// </summary>
		private unsafe List<TimeSpanBound> ParsePlaybackBar(Byte[] pbBar, DateTime initTime)
		{
			var localTime = initTime;
			var startSection = DateTime.MinValue;
			var sections = new List<TimeSpanBound>();
			fixed (Byte* pPbBuffer = pbBar)
			{
				Byte* pData = pPbBuffer;
				for (Int32 addr = 0; addr < pbBar.Length; addr++)
				{
					for (Int32 i = 7; i > -1; i--)
					{
						if (((*pData >> i) & 1) == 0)
						{
							if (startSection != DateTime.MinValue)
							{
								sections.Add(new TimeSpanBound(localTime, startSection));
								localTime = startSection;
								startSection = DateTime.MinValue;
							}
							localTime = localTime.AddSeconds(1);
						}
						else
						{
							if (startSection == DateTime.MinValue)
							{
								startSection = localTime;
							}
							startSection = startSection.AddSeconds(1);
						}
					}
					pData++;
				}
			}
			
			if (startSection != DateTime.MinValue)
			{
				sections.Add(new TimeSpanBound(localTime, startSection));
			}

			return sections;
		}

		public override void PlaybackStart(String playbackKey, DateTime initTime,
												Int32 direction = 0, Double speed = 1)
		{
			try
			{
				// speed is truncated to an integer, so 1.5 is sent as 1.
				nvrDeviceContext.GetResponseJSON($"/datasearch/playback_start?KEY={playbackKey}" +
					$"&DIR={direction}&Speed={(Int32)speed}&PBtime={ToLinuxTime(initTime)}", "GET");
			}
			catch (ThreadAbortException)
			{
				// Thread aborts pass through unchanged; any other failure is wrapped together with
				// the device address and the start time.
				throw;
			}
			catch (Exception ex)
			{
				throw new PlaybackStartException(nvrDeviceContext.ConString.ip, initTime, ex);
			}
		}
	}
}
