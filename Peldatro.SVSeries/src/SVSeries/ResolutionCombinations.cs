/*
 * Keeps SV video profiles, date and time options and the settings container consistent with each
 * device model. ResolutionCombinations holds each profile's full resolution list from
 * construction. From that list it trims MJPEG resolutions, caps frame rates by model family, and
 * resets profiles to VideoConfig defaults. SVSeriesDateTimeSettings builds each date and time
 * option on first access; its enabled checks read SyncMode each time they run. SVSettingsContainer
 * owns the video, audio, image and date-time settings, and creates audio and date-time only when
 * SupportFunctions for the model and firmware report support.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Settings;


namespace Peldatro.SVSeries
{
    /// <summary>
    /// Range updater for SV video profiles; an update always starts from the source lists captured
    /// at construction, not from a profile's current list.
    /// </summary>
    [Serializable]
    public class ResolutionCombinations : ISettingsRangeUpdater
    {
        /// <summary>
        /// Longest side, in pixels, allowed for an MJPEG profile; a resolution whose width or
        /// height exceeds it is removed.
        /// </summary>
        private const int mjpegLimit = 2040;

        private readonly string model;
        private readonly SVFirmwareVersion fw;
        /// <summary>
        /// Not serialized; after deserialization the VideoConfig property rebuilds it from model
        /// and firmware on first use.
        /// </summary>
        [NonSerialized]
        private VideoConfigStandard videoConfig;

		/// <summary>
		/// Full resolution list per profile index. Every update starts from it, so trimming a
		/// profile's list for MJPEG never loses entries needed when the profile changes format
		/// later.
		/// </summary>
		private Dictionary<int, List<VideoResolution>> sourceResolutions =
            new Dictionary<int, List<VideoResolution>>();

        public ResolutionCombinations(string model, FirmwareVersion fw, VideoConfigStandard videoConfig, 
            DeviceProfiles profiles)
        {
            this.model = model;
            // fw must be an SVFirmwareVersion; any other non-null firmware type makes this cast
            // throw InvalidCastException.
            this.fw = (SVFirmwareVersion)fw;
			this.videoConfig = videoConfig;

            foreach (var p in profiles)
            {
                // Each list is copied, so later edits to a profile leave the source untouched; a
                // duplicate profile index makes Dictionary.Add throw ArgumentException.
                sourceResolutions.Add(p.Index, new List<VideoResolution>(p.AvailableResolutions));
            }
        }

		private VideoConfigStandard VideoConfig
		{
            get
            {
				// Null after deserialization or when null was passed to the constructor; it is
				// then built from model and firmware and cached.
				if (videoConfig == null)
				{
					videoConfig = VideoConfigStandard.Distribute(model, fw);
				}

				return videoConfig;
			}
		}

        // MJPEG max resolution
        public bool UpdateAvailableResolutions(IEnumerable<VideoProfileInfo> profiles)
        {
            // Returns true when any profile's list was replaced.
            bool hasChanges = false;
            foreach (var p in profiles)
            {
                var hasChangedProfile = false;
                if (p.VideoFormat == StreamFormat.MJPEG)
                {
                    var resolutions = new List<VideoResolution>();
                    resolutions.AddRange(sourceResolutions[p.Index]);

                    // Only leading entries are removed, so this expects lists ordered largest
                    // first. For example, [2592x1944, 1920x1080, 1280x720] loses only its first
                    // entry. If every entry exceeds the limit, the list empties and resolutions[0]
                    // throws ArgumentOutOfRangeException.
                    while ((resolutions[0].Width > mjpegLimit) || (resolutions[0].Height > mjpegLimit))
                    {
                        resolutions.RemoveAt(0);
                        hasChangedProfile = true;
                    }
                    // The list is replaced only when something was removed; an MJPEG profile whose
                    // source has nothing over the limit keeps its current list.
                    if (hasChangedProfile)
                    {
                        p.AvailableResolutions.Clear();
                        p.AvailableResolutions = resolutions;
                    }
                    // If the selected resolution is no longer offered, the largest remaining one
                    // is chosen.
                    if (!p.AvailableResolutions.Contains(p.Resolution))
                    {
                        p.Resolution = p.AvailableResolutions[0];
                    }
                }
                else if (p.AvailableResolutions.Count < sourceResolutions[p.Index].Count)
                {
                    // A non-MJPEG profile whose list is shorter than its source, for example after
                    // being trimmed while it was MJPEG, gets the full list back. Only counts are
                    // compared, not contents.
                    var resolutions = new List<VideoResolution>();
                    resolutions.AddRange(sourceResolutions[p.Index]);
                    hasChangedProfile = true;
                    
                    // Clear empties the old list object itself, so any other holder of that list
                    // sees it empty, before the property is pointed at the new copy.
                    p.AvailableResolutions.Clear();
                    p.AvailableResolutions = resolutions;
                }
                hasChanges = hasChanges || hasChangedProfile;
            }
            return hasChanges;
        }

        /// <summary>
        /// Sets a maximum frame rate on every profile from the model family, profile index, format,
        /// resolution and TV system, and returns whether any value changed. PAL gives 25 or 50;
        /// other systems give 30 or 60. The branches are tried in order, so a model matched early
        /// never reaches later tests. Each profile must be an SVSeriesProfile because the loops
        /// cast to it.
        /// </summary>
        public bool UpdateMaxFrameRate(IEnumerable<VideoProfileInfo> profiles)
        {
            bool hasChanges = false;
            int maxFrameRate = 0;
            if (SupportFunctions.IsSV3210(model))
            {
                // SV3210 
                foreach (SVSeriesProfile p in profiles)
                {
                    // в случае MJPEG
                    if ((p.VideoFormat == StreamFormat.MJPEG && p.Resolution.Width >= 1920 && p.Resolution.Height >= 1080)
                        || p.Resolution.Width >= 2592 && p.Resolution.Height >= 1520 || p.Resolution.Width >= 2560 && p.Resolution.Height >= 1920)
                    {
                        // && binds tighter than ||. So the cap of 20 applies to MJPEG at 1920x1080
                        // or more, and to any format at 2592x1520 or 2560x1920 or more. For
                        // example, 1280x720 H.264 on PAL gets 25.
                        hasChanges |= p.MaxFramerate != 20;
                        p.MaxFramerate = 20;
                    }
                    else
                    {
                        maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                }
            }
            else if (model.In(new[] { "SV2215-R36P2", "BVAS3561-R36HPHB", "BV96-30H" }))
            {
                // Profile index 2 and MJPEG profiles get 25 or 30; every other profile gets 90
                // whatever the TV system.
                foreach (SVSeriesProfile p in profiles)
                {
                    // в случае MJPEG
                    if ((p.Index == 2) ||
                        (p.VideoFormat == StreamFormat.MJPEG))
                    {
                        maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                    else
                    {
                        hasChanges |= p.MaxFramerate != 90;
                        p.MaxFramerate = 90;
                    }
                }
            }
            else if (SupportFunctions.IsSV2012(model))
            {
                // 2mp
                foreach (SVSeriesProfile p in profiles)
                {
                    // Only these two models give profile 0 with MPEG4 or H.264 a cap of 50 or 60;
                    // their other profiles, and all other SV2012 models, get 25 or 30.
                    if (model.In(new[] { "SV2012DZ", "SV2012DZ-PDA" }))
                    {
                        if (p.Index == 0 && p.VideoFormat.In(new[] { StreamFormat.MPEG4, StreamFormat.H264 }))
                        {
                            maxFrameRate = p.TVFormat == TVSystem.PAL ? 50 : 60;
                            hasChanges |= p.MaxFramerate != maxFrameRate;
                            p.MaxFramerate = maxFrameRate;
                        }
                        else
                        {
                            maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                            hasChanges |= p.MaxFramerate != maxFrameRate;
                            p.MaxFramerate = maxFrameRate;
                        }
                    }
                    else
                    {
                        maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                }
            }
            // SV2015xx & SV2016xx & SV2017xx 
            // MIPS-Sony 2mp
            else if (SupportFunctions.IsSV2015(model) || SupportFunctions.IsSV2016(model) || SupportFunctions.IsSV2017(model)
                || SupportFunctions.IsSV2018(model) || SupportFunctions.IsSV2215(model) || SupportFunctions.IsSV2216(model)
                || (SupportFunctions.IsSV2218(model) && (fw.Platform == 61)))
            {
                // The Any check applies the same rule as the loop below: index 2 or MJPEG gets 25
                // or 30, the rest get 50 or 60. The later |= keeps the result equal to one pass.
                // SV2218 comes here only with firmware platform 61.
                hasChanges = profiles.Any(p => (((p.Index != 2) && (p.VideoFormat != StreamFormat.MJPEG))
                    ? (p.MaxFramerate != (p.TVFormat == TVSystem.PAL ? 50 : 60))
                    : (p.MaxFramerate != (p.TVFormat == TVSystem.PAL ? 25 : 30))));

                foreach (SVSeriesProfile p in profiles)
                {
                    // в первом случае MJPEG
                    if ((p.Index == 2) ||
                        (p.VideoFormat == StreamFormat.MJPEG))
                    {
                        maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                    else
                    {
                        maxFrameRate = p.TVFormat == TVSystem.PAL ? 50 : 60;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                }
            }
            else if (SupportFunctions.IsSV2217(model) || SupportFunctions.IsSV2218(model))
            {
                // SV2218 with platform 61 was taken by the branch above, so only its other
                // platforms reach here.
                foreach (SVSeriesProfile p in profiles)
                {
                    // в первом случае MJPEG
                    if ((p.Index == 2) ||
                        (p.VideoFormat == StreamFormat.MJPEG))
                    {
                        maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                    else
                    {
                        // Non-MJPEG profiles other than index 2 get 100, whatever the TV system.
                        maxFrameRate = 100;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                }
            }
            else if (SupportFunctions.IsSV3212(model) || SupportFunctions.IsSV3216(model) || SupportFunctions.IsSV3218(model))
            {
                foreach (SVSeriesProfile p in profiles)
                {
                    // Every profile of these models gets 25 or 30, whatever its format or
                    // resolution.
                    maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                    hasChanges |= p.MaxFramerate != maxFrameRate;
                    p.MaxFramerate = maxFrameRate;
                }
            }
            else if (SupportFunctions.IsSV3215(model) || SupportFunctions.IsSV3217(model))
            {
                foreach (SVSeriesProfile p in profiles)
                {
                    if (p.Index == 2)
                    {
                        p.MaxFramerate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                    }
                    else
                    {
                        // The first profile's resolution affects all profiles except index 2: at
                        // 2592x1520 or more, all of them get 25 or 30. Otherwise a profile at
                        // 2048x1536 or more gets 45, and smaller ones get 50 or 60. Example on
                        // PAL: a first profile at 2048x1536 H.264 gets 45, and a second at
                        // 1280x720 H.264 gets 50.
                        if ((p.VideoFormat == StreamFormat.MJPEG) ||
                            ((profiles.First().Resolution.Width >= 2592) &&
                             (profiles.First().Resolution.Height >= 1520)))
                        {
                            maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                            hasChanges |= p.MaxFramerate != maxFrameRate;
                            p.MaxFramerate = maxFrameRate;
                        }
                        else if ((p.Resolution.Width >= 2048) && (p.Resolution.Height >= 1536))
                        {
                            hasChanges |= p.MaxFramerate != 45;
                            p.MaxFramerate = 45;
                        }
                        else
                        {
                            hasChanges |= p.MaxFramerate != (p.TVFormat == TVSystem.PAL ? 50 : 60);
                            p.MaxFramerate = p.TVFormat == TVSystem.PAL ? 50 : 60;
                        }
                    }
                }
            }
            // SV4218xx 
            else if (SupportFunctions.IsSV4218(model))
            {
                // The Any rule matches the loop: index 0 without MJPEG gets 50 or 60, while index
                // 1 and above, or MJPEG, gets 25 or 30.
                hasChanges = profiles.Any(p => p.Index < 1 && p.VideoFormat != StreamFormat.MJPEG
                    ? p.MaxFramerate != (p.TVFormat == TVSystem.PAL ? 50 : 60)
                    : p.MaxFramerate != (p.TVFormat == TVSystem.PAL ? 25 : 30));

                foreach (SVSeriesProfile p in profiles)
                {
                    if (p.Index >= 1 || p.VideoFormat == StreamFormat.MJPEG)
                    {
                        maxFrameRate = p.TVFormat == TVSystem.PAL ? 25 : 30;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                    else
                    {
                        maxFrameRate = p.TVFormat == TVSystem.PAL ? 50 : 60;
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                }
            }
            else if (model.In(new[] { "SV5017RBZ" }))
            {
                foreach (SVSeriesProfile p in profiles)
                {
                    // Fixed cap of 15 for every profile, whatever the TV system.
                    maxFrameRate = 15;
                    hasChanges |= p.MaxFramerate != maxFrameRate;
                    p.MaxFramerate = maxFrameRate;
                }
            }
            else if (model == "SV6020FLM")
            {
                // The first profile's TV system sets the cap for all profiles, and an empty
                // sequence makes First throw InvalidOperationException. Widths of 4000 or more get
                // 25 even on non-PAL systems.
                maxFrameRate = profiles.First().TVFormat == TVSystem.PAL ? 25 : 30;
                foreach (SVSeriesProfile p in profiles)
                {
                    if (p.Resolution.Width >= 4000)
                    {
                        hasChanges |= p.MaxFramerate != 25;
                        p.MaxFramerate = 25;
                    }
                    else
                    {
                        hasChanges |= p.MaxFramerate != maxFrameRate;
                        p.MaxFramerate = maxFrameRate;
                    }
                }
            }
            // Остальные
            else
            {
                // The first profile's TV system decides for every profile, and profiles are
                // written only when at least one differs from the result.
                maxFrameRate = profiles.First().TVFormat == TVSystem.PAL ? 25 : 30;
                hasChanges = profiles.Any(p => p.MaxFramerate != maxFrameRate);
                if (hasChanges)
                {
                    foreach (SVSeriesProfile p in profiles)
                    {
                        p.MaxFramerate = maxFrameRate;
                    }
                }
            }
            return hasChanges;
        }

        /// <summary>
        /// Resets each profile to the VideoConfig defaults for its index; only indexes 0 and 1 stay
        /// enabled.
        /// </summary>
        public void ResetToDefault(IEnumerable<VideoProfileInfo> profiles)
        {
            foreach (var profile in profiles)
            {
                profile.IsEnable = profile.Index <= 1;
                profile.VideoFormat = VideoConfig.CodecDefault;
                profile.RateControl = VideoConfig.RateControlDefault;
                // The default tables are indexed by profile index, so each table needs an entry
                // for every index present.
                profile.Bitrate = VideoConfig.BitrateDefault[profile.Index];
                profile.VideoKeyFrameInterval = VideoConfig.GopDefault[profile.Index];
                // The default resolution is looked up by width and height in that index's source
                // list, so the profile gets an instance from the list it will be offered.
                profile.Resolution = sourceResolutions[profile.Index].FirstOrDefault(r =>
                    (r.Width == VideoConfig.ResolutionDefault[profile.Index].Width)
                    && (r.Height == VideoConfig.ResolutionDefault[profile.Index].Height));
                if (profile.Resolution == null)
                {
                    // No source entry matches the default size, so the largest source resolution
                    // is used.
                    profile.Resolution = sourceResolutions[profile.Index][0];
                }
                profile.FrameRate = VideoConfig.FrameRateDefault[profile.Index];
            }
            // Order matters: resolutions are trimmed first because the frame-rate rules read each
            // profile's final Resolution.
            UpdateAvailableResolutions(profiles);
            UpdateMaxFrameRate(profiles);
        }
    }

    /// <summary>
    /// Date and time options for SV devices. Each getter builds its option once, stores it in the
    /// inherited field and then returns that same instance.
    /// </summary>
    [Serializable]
    public class SVSeriesDateTimeSettings : BaseDateTimeSettings
    {
        private SVFirmwareVersion firmware;

        public SVSeriesDateTimeSettings(SVFirmwareVersion firmware, string model)
            : base(model)
        {
            this.firmware = firmware;
        }

        /// <summary>
        /// Used by Clone; the firmware object is shared with the original rather than copied.
        /// </summary>
        public SVSeriesDateTimeSettings(SVSeriesDateTimeSettings original)
            : base(original)
        {
            this.firmware = original.firmware;
        }

        public override DateTimeOption DeviceDateTime
        {
            get
            {
                if (deviceDateTime == null)
                {
                    // Manual date and time are editable only while SyncMode is Manual; the lambda
                    // reads SyncMode on each call, so it follows later mode changes.
                    Func<bool> enabledGetter = () => (SyncMode.Value == DeviceDateTimeSyncMode.Manual);
                    deviceDateTime = new DateTimeOption(enabledGetter);
                }

                return deviceDateTime;
            }
        }

        public override TimeSpanOption TimeZone
        {
            get
            {
                if (timeZone == null)
                {
                    // 33 fixed UTC offsets, including half- and quarter-hour ones: -3:30, +3:30,
                    // +5:30, +5:45, +6:30, +9:30, +10:30 and +12:45.
                    var timeZones = new List<TimeSpan>
                        {
                            new TimeSpan(-11, 0, 0),
                            new TimeSpan(-10, 0, 0),
                            new TimeSpan(-9, 0, 0),
                            new TimeSpan(-8, 0, 0),
                            new TimeSpan(-7, 0, 0),
                            new TimeSpan(-6, 0, 0),
                            new TimeSpan(-5, 0, 0),
                            new TimeSpan(-4, 0, 0),
                            new TimeSpan(-3, -30, 0),
                            new TimeSpan(-3, 0, 0),
                            new TimeSpan(-2, 0, 0),
                            new TimeSpan(-1, 0, 0),
                            new TimeSpan(0, 0, 0),
                            new TimeSpan(1, 0, 0),
                            new TimeSpan(2, 0, 0),
                            new TimeSpan(3, 0, 0),
                            new TimeSpan(3, 30, 0),
                            new TimeSpan(4, 0, 0),
                            new TimeSpan(5, 0, 0),
                            new TimeSpan(5, 30, 0),
                            new TimeSpan(5, 45, 0),
                            new TimeSpan(6, 0, 0),
                            new TimeSpan(6, 30, 0),
                            new TimeSpan(7, 0, 0),
                            new TimeSpan(8, 0, 0),
                            new TimeSpan(9, 0, 0),
                            new TimeSpan(9, 30, 0),
                            new TimeSpan(10, 0, 0),
                            new TimeSpan(10, 30, 0),
                            new TimeSpan(11, 0, 0),
                            new TimeSpan(12, 0, 0),
                            new TimeSpan(12, 45, 0),
                            new TimeSpan(13, 0, 0),
                        };

                    var available = new List<OptionRangeItem<TimeSpan>>();
                    // Each item's display name is produced by GetTimeZoneName from that item's own
                    // value.
                    available.AddRange(timeZones.Select(x => new OptionRangeItem<TimeSpan>(x, y => GetTimeZoneName(y.Option))));

                    timeZone = new TimeSpanOption(available, null);
                }

                return timeZone;
            }
        }

        public override EnumOption<DeviceDateTimeSyncMode> SyncMode
        {
            get
            {
                if (syncMode == null)
                {
                    // Three modes are offered: manual, sync with the PC, and NTP.
                    var syncModes = new List<DeviceDateTimeSyncMode>
                        {
                            DeviceDateTimeSyncMode.Manual,
                            DeviceDateTimeSyncMode.PC_SYNC,
                            DeviceDateTimeSyncMode.NTP,
                        };
                    var available = new List<OptionRangeItem<DeviceDateTimeSyncMode>>();
                    available.AddRange(syncModes.Select(x => new OptionRangeItem<DeviceDateTimeSyncMode>(x, y => y.Option.GetName())));

                    syncMode = new EnumOption<DeviceDateTimeSyncMode>(available, null);
                }

                return syncMode;
            }
        }

        public override StringOption NtpServerAddress
        {
            get
            {
                if (ntpServerAddress == null)
                {
                    // The server address is enabled only while SyncMode is NTP.
                    Func<bool> enabledGetter = () => (SyncMode.Value == DeviceDateTimeSyncMode.NTP);
                    ntpServerAddress = new StringOption(enabledGetter, null);
                }

                return ntpServerAddress;
            }
        }

        public override TimeSpanOption NtpSyncInterval
        {
            get
            {
                if (ntpSyncInterval == null)
                {
                    // Nine intervals from one hour to thirty days; their labels come from
                    // GetHumanFriendlyTimeSpanInterval, and the option is enabled only in NTP
                    // mode.
                    var intervals = new List<TimeSpan>
                        {
                            TimeSpan.FromHours(1),
                            TimeSpan.FromHours(2),
                            TimeSpan.FromHours(5),
                            TimeSpan.FromHours(10),
                            TimeSpan.FromDays(1),
                            TimeSpan.FromDays(2),
                            TimeSpan.FromDays(5),
                            TimeSpan.FromDays(10),
                            TimeSpan.FromDays(30),
                        };

                    var available = new List<OptionRangeItem<TimeSpan>>();
                    available.AddRange(intervals.Select(x => new OptionRangeItem<TimeSpan>(x, y => GetHumanFriendlyTimeSpanInterval(y.Option))));

                    Func<bool> enabledGetter = () => (SyncMode.Value == DeviceDateTimeSyncMode.NTP);
                    ntpSyncInterval = new TimeSpanOption(available, enabledGetter);
                }

                return ntpSyncInterval;
            }
        }

        public override object Clone()
        {
            return new SVSeriesDateTimeSettings(this);
        }

    }

    /// <summary>
    /// Settings container for SV cameras. Video and image settings always exist. Audio and
    /// date-time settings are created on first access only when support is reported, and otherwise
    /// stay null.
    /// </summary>
    [Serializable]
    public class SVSettingsContainer : BaseSettingsContainer
    {
        #region private
        /// <summary>
        /// Not serialized; rebuilt by CamSupportFunctions from model and firmware on first use
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        private SupportFunctions camSupportFunctions;
        private SVSeriesVideoSettings videoSettings;
        private SVSeriesAudioSettings audioSettings;
        private SVSeriesImageSettings imageSettings = new SVSeriesImageSettings();
        private SVSeriesDateTimeSettings dateTimeSettings;
        #endregion

        public SVSettingsContainer()
        {
            // Audio and date-time settings start null here and are created lazily by their
            // getters.
            videoSettings = new SVSeriesVideoSettings();
        }

        public SVSettingsContainer(SVSettingsContainer original)
            : base(original)
        {
            // Reading AudioSettings and DateTimeSettings on the original can create them on the
            // original first; they may still be null, hence ?. here while image and video are
            // cloned directly.
            this.audioSettings = (SVSeriesAudioSettings)original.AudioSettings?.Clone();
            this.imageSettings = (SVSeriesImageSettings)original.ImageSettings.Clone();
            this.videoSettings = (SVSeriesVideoSettings)original.VideoSettings.Clone();
            this.dateTimeSettings = (SVSeriesDateTimeSettings)original.DateTimeSettings?.Clone();
        }

        #region override

        /// <summary>
        /// Casts the inherited firmWare field; a non-null firmware of another type throws
        /// InvalidCastException.
        /// </summary>
        public SVFirmwareVersion FirmWare => (SVFirmwareVersion)firmWare;

        public SupportFunctions CamSupportFunctions
        {
            get
            {
                if (camSupportFunctions == null)
                {
                    // Cached after first access, so later changes to model or firmware are not
                    // reflected.
                    camSupportFunctions = SupportFunctions.Distribute(this.model, this.FirmWare);
                }
                return camSupportFunctions;
            }
        }

        public override BaseVideoSettings VideoSettings
        {
            get { return videoSettings; }
        }
        

        public override BaseAudioSettings AudioSettings
        {
            get
            {
                if ((audioSettings == null) && CamSupportFunctions.IsAudioSupported)
                {
                    audioSettings = new SVSeriesAudioSettings(FirmWare, model); // конструктор, принимающий в себя FirmWare
                }
                return audioSettings;
            }
        }

        public override BaseImageSettings ImageSettings
        {
            get { return imageSettings; }
        }

        public override BaseDateTimeSettings DateTimeSettings
        {
            get
            {
                // The date-time settings are created once per container, and only when the model's
                // support functions allow it; otherwise null is returned.
                if ((dateTimeSettings == null) && CamSupportFunctions.IsDateTimeSupported)
                {
                    dateTimeSettings = new SVSeriesDateTimeSettings(this.FirmWare, this.model);
                }
                return dateTimeSettings;
            }
        }

        public override void Init(IAMCamera device)
		{
			// Base initialisation runs first; among the child settings only the video settings are
			// given the device here.
			base.Init(device);
			videoSettings?.Init(device);
		}

		public override object Clone()
        {
            // Cloning goes through the copy constructor, which clones each child settings object.
            return new SVSettingsContainer(this);
        }
        #endregion
    }
}
