/*
 * Applies a settings template to a camera by reading the device's current settings, changing only
 * the values that differ from the template, and writing back only what changed. Template items are
 * first grouped by their group string. Each known group then fetches its part of the
 * configuration, per channel where needed, and sets a dirty flag for each value that differs. A
 * write phase then pushes every dirty part in a fixed order, and makes at most two passes over the
 * parts that failed. The shared `_conString.channel` (and `_conString.ProfileKey` for video)
 * selects which channel or profile each Get/Set call addresses, so every loop that changes it
 * restores the saved value afterwards. Progress and a final success flag are reported through the
 * template-loading and file-upload events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.BSeries.API
{
    public partial class CameraAPI : BSeriesBaseCamera, IAPITransmittedParameters, ITransmittedParameters
    {
        /// <summary>
        /// Returns `HHERR_NOERROR` only when every changed part was written. Any part still
        /// unwritten after both passes raises `CameraTemplateLoadingException` instead of
        /// returning, so the return value carries no other result. Items whose group is null, and
        /// groups or item names not matched below, are ignored without error. The `template` list
        /// itself is never modified.
        /// </summary>
        public override HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
        {
            // The predicate accepts only the `Administrator` level. It runs before any device
            // access, so nothing is read or written unless this check is passed.
            CheckSecurityLevel(sl => { return sl == UserSecurityLevelType.Administrator; }, true);

            // A one-millisecond wait only samples whether `awaitReconnectEvent` is already
            // signalled; it does not really block. The result is passed to every `rebootDelay`
            // call after a write. At the end it decides whether the event is set again or reset.
            var reboot = awaitReconnectEvent.Wait(1);

            // Maps a group string to its items, in template order. Every group key is handled once
            // by the switch below, so one device read per group is enough for all the items in
            // that group.
            Dictionary<string, List<SettingsItemDescription>> SettingsItems = new Dictionary<string, List<SettingsItemDescription>>();

            // Both event families get the same percentages. Reading the template reports 0, 5 and
            // 10. The per-group phase reports values up to 80. Each write pass reports 82 through
            // 100.
            OnTemplateLoadingInProgress(this, 0);
            OnFileUploadInProgress(this, templateName, 0);

            // An item whose group already has a list is appended to it. Otherwise a new list is
            // created holding that item. For example, two items with group "Image." and one with
            // "OSD." produce two keys, with lists of two items and one item.
            foreach (SettingsItemDescription item in template)
            {
                // Items with no group cannot be matched to any switch case, so they are dropped
                // here.
                if (item.group != null)
                {
                    if (!SettingsItems.ContainsKey(item.group))
                    {
                        List<SettingsItemDescription> listTmp = new List<SettingsItemDescription>();
                        listTmp.Add(item);
                        SettingsItems.Add(item.group, listTmp);
                    }
                    else
                        SettingsItems[item.group].Add(item);
                }
            }

            // Grouping is complete at this point. No device call has been made since the security
            // check and the event sample.
            OnTemplateLoadingInProgress(this, 5);
            OnFileUploadInProgress(this, templateName, 5);

            // Saves the caller's channel. The read and write loops repoint `_conString.channel` at
            // each channel in turn and must put this value back, so later calls and the caller see
            // the original channel again.
            var parameter = _conString.channel;

            // Each settings part has a fetched copy and a flag. The copy stays null unless its
            // group was read, and the flag is true while the copy holds a change not yet written
            // to the device. The write phase checks both.
            var isSysConfigDirty = false;
            SysOptions sysOptions = null;

            var isDateTimeDirty = false;
            DateTime dateTime = DateTime.MinValue;
            var ntpChanged = false;
            NTPConfig ntpConfig = null;
            var isNetworkDirty = false;
            NetworkOptions networkOptions = null;
            var isrtpDirty = false;
            RtspSettings rtspSettings = null;

            // Two video profiles per channel are handled: index 0 for "Video.Profile1." and index
            // 1 for "Video.Profile2.". The same count bounds the profile loop in the write phase.
            var currentProfile = 2;

            // This is a per-profile, per-channel dirty map. Its size matches
            // `videoOptions[p].Length`, so `[setnum, i]` is valid for every channel index the
            // video code uses.
            bool[,] isVideoDirty = new bool[currentProfile, channelNum];
            var isVideoOptionsDitry = false;
            var isVideoTemplateFailed = false;
            Dictionary<int, BSeriesVideoOptions[]> videoOptions = null;

            // Slots 0 to `channelNum - 1` mark channels with unwritten image changes. The extra
            // slot at index `channelNum` is an aggregate failure flag that the write phase sets
            // when any image write fails. The text-overlay and audio arrays below use the same
            // layout.
            bool[] isImageDirty = new bool[channelNum + 1];
            BSeriesImageOptions[] imageSettings = null;

            bool[] isTextOverlayDirty = new bool[channelNum + 1];
            TextOverlay[] textOverlay = null;

            bool[] isAudioDirty = new bool[channelNum + 1];
            BaseAudioSettings[] audioSettings = null;

            var isUsersConfigDirty = false;
            List<UserOptions> users = null;

            // With more than one channel, each template item carries per-channel values in its
            // multi arrays, indexed by channel. With one channel, the single-value fields
            // (`selvalIndex`, `defval`, `Check`, `defstrval`) are used instead, and only element 0
            // of each fetched array is compared.
            bool isMultiChannel = channelNum > 1;

            OnTemplateLoadingInProgress(this, 10);
            OnFileUploadInProgress(this, templateName, 10);

            // This accumulator grows only when a group's processing reaches its end without an
            // exception. It is capped at 80 when reported. For example, Time (+5), Connection
            // (+5), both video profiles (+20 each) and Image (+10) give 10+5+5+20+20+10 = 70.
            int progressParameter = 10;

            // Each key is processed independently, in dictionary enumeration order. Any exception
            // inside a group's try stops the rest of that group's items. Flags already set before
            // the exception stay set, so those changes are still written later.
            foreach (var cmplx in SettingsItems.Keys)
            {
                switch (cmplx)
                {
                    #region Date
                    // Reads both the device clock and the NTP configuration first. Template values
                    // are compared against these, so only differing values are flagged for
                    // writing.
                    case "Time.":
                        {
                            try
                            {
                                // If either read throws, the whole group is skipped. Neither the
                                // date-time flag nor the NTP flag is set, and no failure is
                                // recorded for this group.
                                dateTime = GetDateTime();
                                ntpConfig = GetNTPConfig();

                                foreach (var item in SettingsItems[cmplx])
                                {
                                    switch (item.name)
                                    {
                                        case "DateTime":
                                            {
                                                // Compares as text. The device time is formatted
                                                // with the current culture's default `DateTime`
                                                // string, so the template string must match that
                                                // format exactly to count as unchanged. Any
                                                // difference, including seconds elapsed since the
                                                // template was saved, marks the time dirty.
                                                if (dateTime.ToString() != item.defstrval)
                                                {
                                                    // `Convert.ToDateTime` parses with the current
                                                    // culture. An unparsable string throws, which ends
                                                    // this group in the silent catch. NTP changes
                                                    // flagged by earlier items are kept.
                                                    dateTime = Convert.ToDateTime(item.defstrval);

                                                    isDateTimeDirty = true;
                                                }
                                            }
                                            break;

                                        case "NTPServer":
                                            {
                                                if (ntpConfig.ServerURL != item.defstrval)
                                                {
                                                    ntpConfig.ServerURL = item.defstrval;

                                                    ntpChanged = true;
                                                }
                                            }
                                            break;

                                        // Both item names write the same `TimeZone` field from the
                                        // selected index. If a template has both, the later item
                                        // wins.
                                        case "NTPTimeZone":
                                        case "Timezone":
                                            {
                                                if (ntpConfig.TimeZone != item.selvalIndex)
                                                {
                                                    ntpConfig.TimeZone = item.selvalIndex;

                                                    ntpChanged = true;
                                                }
                                            }
                                            break;
                                    }
                                }

                                // This is reached only if every item in the group was handled
                                // without an exception.
                                progressParameter += 5;
                            }
                            catch { }
                            break;
                        }
                    #endregion
                    #region Network
                    case "Connection.":
                        {
                            try
                            {
                                // The fetched configuration is cast to `NetworkOptions`, so every
                                // field not named in the template keeps its device value when the
                                // object is written back whole.
                                networkOptions = (NetworkOptions)GetNetworkConfig();

                                foreach (var item in SettingsItems[cmplx])
                                {
                                    switch (item.name)
                                    {
                                        case "IP":
                                            {
                                                if (networkOptions.IP != item.defstrval)
                                                {
                                                    networkOptions.IP = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "Mask":
                                            {
                                                if (networkOptions.Subnet != item.defstrval)
                                                {
                                                    networkOptions.Subnet = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "Gateway":
                                            {
                                                if (networkOptions.Gateway != item.defstrval)
                                                {
                                                    networkOptions.Gateway = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "DNS":
                                            {
                                                if (networkOptions.DNS != item.defstrval)
                                                {
                                                    networkOptions.DNS = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "DNS2":
                                            {
                                                if (networkOptions.DNS2 != item.defstrval)
                                                {
                                                    networkOptions.DNS2 = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        // The Boolean switches (`DHCPOn`, `DDNSOn`) take
                                        // `item.Check`. Port fields take the integer
                                        // `item.defval`. Every other network field takes
                                        // `item.defstrval`.
                                        case "DHCPOn":
                                            {
                                                if (networkOptions.DHCPOn != item.Check)
                                                {
                                                    networkOptions.DHCPOn = item.Check;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        // A port equal to the device value leaves the flag
                                        // untouched. If all items match, `isNetworkDirty` stays
                                        // false and no network write happens.
                                        case "WebPort":
                                            {
                                                if (networkOptions.WebPort != item.defval)
                                                {
                                                    networkOptions.WebPort = item.defval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "DataPort":
                                            {
                                                if (networkOptions.DataPort != item.defval)
                                                {
                                                    networkOptions.DataPort = item.defval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "DDNSOn":
                                            {
                                                if (networkOptions.DDNSOn != item.Check)
                                                {
                                                    networkOptions.DDNSOn = item.Check;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "DDNSProvider":
                                            {
                                                if (networkOptions.DDNSProvider != item.defstrval)
                                                {
                                                    networkOptions.DDNSProvider = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "DomainName":
                                            {
                                                if (networkOptions.DDNSDomainName != item.defstrval)
                                                {
                                                    networkOptions.DDNSDomainName = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "RegName":
                                            {
                                                if (networkOptions.DDNSRegname != item.defstrval)
                                                {
                                                    networkOptions.DDNSRegname = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "RegPwd":
                                            {
                                                if (networkOptions.DDNSPass != item.defstrval)
                                                {
                                                    networkOptions.DDNSPass = item.defstrval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;

                                        case "DDNSPort":
                                            {
                                                if (networkOptions.DDNSServerPort != item.defval)
                                                {
                                                    networkOptions.DDNSServerPort = item.defval;
                                                    isNetworkDirty = true;
                                                }
                                            }
                                            break;
                                    }
                                }

                                progressParameter += 5;
                            }
                            catch { }
                            break;
                        }
                    case "RTSP.":
                        {
                            try
                            {
                                // When the capability is absent, `rtspSettings` stays null and the
                                // group still adds its 5 progress points. RTSP items are then
                                // ignored without error.
                                if (Capabilities.Network.RtspSettingsSupported)
                                {
                                    rtspSettings = Network.RtspSettings.Get();
                                    foreach (var item in SettingsItems[cmplx])
                                    {
                                        if (item.name == "RTSPPort")
                                        {
                                            if (rtspSettings.Port != item.defval)
                                            {
                                                // Only the "RTSPPort" item is recognised in this
                                                // group. The comparison uses the integer value and
                                                // the assignment narrows it to `ushort`.
                                                rtspSettings.Port = (ushort)item.defval;
                                                isrtpDirty = true;
                                            }
                                        }
                                    }
                                }

                                // This increment happens whether or not RTSP is supported.
                                progressParameter += 5;
                            }
                            catch { }
                            break;
                        }
                    case "Video.Profile1.":
                    case "Video.Profile2.":
                        {
                            try
                            {
                                // The video options for both profiles are fetched on whichever
                                // video key comes first. The other profile's key finds
                                // `videoOptions` already filled and works on the same objects, so
                                // the device is read once for both profiles.
                                if (videoOptions == null)
                                {
                                    videoOptions = new Dictionary<int, BSeriesVideoOptions[]>();
                                    videoOptions.Add(0, new BSeriesVideoOptions[channelNum]);
                                    videoOptions.Add(1, new BSeriesVideoOptions[channelNum]);
                                    for (uint i = 0; i < channelNum; i++)
                                    {
                                        // `GetAvaliableProfiles` reads from the channel currently
                                        // in `_conString.channel`, so the channel is switched
                                        // before each call.
                                        _conString.channel = i;

                                        var avaliableProfiles = GetAvaliableProfiles();

                                        // Element 0 of the returned profiles feeds profile index 0
                                        // and element 1 feeds index 1, after a cast to
                                        // `BSeriesProfile`.
                                        videoOptions[0][i] = ((BSeriesProfile)avaliableProfiles[0]).ProfileOptions;
                                        videoOptions[1][i] = ((BSeriesProfile)avaliableProfiles[1]).ProfileOptions;
                                    }
                                    // Restores the caller's channel once all channels are read. If
                                    // a read throws, the catch below restores it instead.
                                    _conString.channel = parameter;
                                }

                                // "Video.Profile1." selects profile 0. Any other key reaching
                                // here, which can only be "Video.Profile2.", selects profile 1.
                                var setnum = "Video.Profile1." == cmplx ? 0 : 1;
                                foreach (var item in SettingsItems[cmplx])
                                {
                                    // Removes the profile prefix from the item name. For example,
                                    // "Profile2.Bitrate" with `setnum` 1 becomes "Bitrate". A name
                                    // without that prefix is passed through unchanged and then
                                    // matched as is.
                                    var vocabulary = item.name.Replace("Profile" + (setnum + 1).ToString() + ".", "");

                                    switch (vocabulary)
                                    {
                                        // Enum-valued settings are matched by name. The current
                                        // value's `GetName()` is compared to the template's
                                        // selected string, and on a difference the enum is
                                        // searched for a member with that name.
                                        case "VideoFormat":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < videoOptions[setnum].Length; i++)
                                                    {
                                                        // `item.multiSel[i]` indexes into `item.values` for
                                                        // channel `i`. So `multiSel` needs at least one
                                                        // entry per channel, and each entry must be a valid
                                                        // index into `values`. An index out of range throws
                                                        // into the catch, which marks the whole video
                                                        // template as failed.
                                                        if (videoOptions[setnum][i].VideoFormat.GetName() != item.values[item.multiSel[i]])
                                                        {
                                                            // The first `StreamFormat` member whose name equals
                                                            // the selected string is used. If none matches, the
                                                            // setting is left as it was and the channel is not
                                                            // flagged.
                                                            foreach (StreamFormat sFormat in Enum.GetValues(typeof(StreamFormat)))
                                                            {
                                                                if (sFormat.GetName() == item.values[item.multiSel[i]])
                                                                {
                                                                    videoOptions[setnum][i].VideoFormat = sFormat;
                                                                    isVideoDirty[setnum, i] = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The single-channel path always works on channel 0
                                                    // and picks the value through `item.selvalIndex`.
                                                    if (videoOptions[setnum][0].VideoFormat.GetName() != item.values[item.selvalIndex])
                                                    {
                                                        foreach (StreamFormat sFormat in Enum.GetValues(typeof(StreamFormat)))
                                                        {
                                                            if (sFormat.GetName() == item.values[item.selvalIndex])
                                                            {
                                                                videoOptions[setnum][0].VideoFormat = sFormat;
                                                                isVideoDirty[setnum, 0] = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        case "Resolution":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < videoOptions[setnum].Length; i++)
                                                    {
                                                        // Resolution is stored as text, so the template's
                                                        // selected string is copied directly with no enum
                                                        // lookup.
                                                        if (videoOptions[setnum][i].ResolutionRepresentation != item.values[item.multiSel[i]])
                                                        {
                                                            videoOptions[setnum][i].ResolutionRepresentation = item.values[item.multiSel[i]];
                                                            isVideoDirty[setnum, i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (videoOptions[setnum][0].ResolutionRepresentation != item.values[item.selvalIndex])
                                                    {
                                                        videoOptions[setnum][0].ResolutionRepresentation = item.values[item.selvalIndex];
                                                        isVideoDirty[setnum, 0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Bitrate":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < videoOptions[setnum].Length; i++)
                                                    {
                                                        // The comparison is numeric. `Convert.ToUInt32`
                                                        // throws for a negative value, which sends this
                                                        // group into the catch and marks the video template
                                                        // as failed.
                                                        if (videoOptions[setnum][i].Bitrate != item.multiVal[i])
                                                        {
                                                            // Bitrate, frame rate and key interval follow the
                                                            // same pattern. The per-channel value comes from
                                                            // `item.multiVal[i]`, and the single-channel value
                                                            // from `item.defval`.
                                                            videoOptions[setnum][i].Bitrate = Convert.ToUInt32(item.multiVal[i]);
                                                            isVideoDirty[setnum, i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (videoOptions[setnum][0].Bitrate != item.defval)
                                                    {
                                                        videoOptions[setnum][0].Bitrate = Convert.ToUInt32(item.defval);
                                                        isVideoDirty[setnum, 0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "FrameRate":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < videoOptions[setnum].Length; i++)
                                                    {
                                                        if (videoOptions[setnum][i].FrameRate != item.multiVal[i])
                                                        {
                                                            videoOptions[setnum][i].FrameRate = Convert.ToUInt32(item.multiVal[i]);
                                                            isVideoDirty[setnum, i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (videoOptions[setnum][0].FrameRate != item.defval)
                                                    {
                                                        videoOptions[setnum][0].FrameRate = Convert.ToUInt32(item.defval);
                                                        isVideoDirty[setnum, 0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "KeyInterval":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < videoOptions[setnum].Length; i++)
                                                    {
                                                        if (videoOptions[setnum][i].KeyInterval != item.multiVal[i])
                                                        {
                                                            videoOptions[setnum][i].KeyInterval = Convert.ToUInt32(item.multiVal[i]);
                                                            isVideoDirty[setnum, i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (videoOptions[setnum][0].KeyInterval != item.defval)
                                                    {
                                                        videoOptions[setnum][0].KeyInterval = Convert.ToUInt32(item.defval);
                                                        isVideoDirty[setnum, 0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Quality":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < videoOptions[setnum].Length; i++)
                                                    {
                                                        if (videoOptions[setnum][i].Quality != item.multiVal[i])
                                                        {
                                                            // `Convert.ToByte` accepts only 0 to 255. A value of
                                                            // 256 throws `OverflowException`, which reaches the
                                                            // catch below and fails the video part.
                                                            videoOptions[setnum][i].Quality = Convert.ToByte(item.multiVal[i]);
                                                            isVideoDirty[setnum, i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (videoOptions[setnum][0].Quality != item.defval)
                                                    {
                                                        videoOptions[setnum][0].Quality = Convert.ToByte(item.defval);
                                                        isVideoDirty[setnum, 0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "RateControl":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < videoOptions[setnum].Length; i++)
                                                    {
                                                        if (videoOptions[setnum][i].RateControl.GetName() != item.values[item.multiSel[i]])
                                                        {
                                                            foreach (RateControl rControl in Enum.GetValues(typeof(RateControl)))
                                                            {
                                                                if (rControl.GetName() == item.values[item.multiSel[i]])
                                                                {
                                                                    videoOptions[setnum][i].RateControl = rControl;
                                                                    isVideoDirty[setnum, i] = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (videoOptions[setnum][0].RateControl.GetName() != item.values[item.selvalIndex])
                                                    {
                                                        foreach (RateControl rControl in Enum.GetValues(typeof(RateControl)))
                                                        {
                                                            if (rControl.GetName() == item.values[item.selvalIndex])
                                                            {
                                                                videoOptions[setnum][0].RateControl = rControl;
                                                                isVideoDirty[setnum, 0] = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                }

                                // Each video profile key adds 20, so both profiles alone move
                                // progress from 10 to 50.
                                progressParameter += 20;
                            }
                            catch
                            {
                                // Unlike most groups, a video failure is recorded.
                                // `isVideoTemplateFailed` later seeds the video dirty flag on
                                // every write pass, so the method ends by throwing even if every
                                // video write succeeds.
                                _conString.channel = parameter;
                                isVideoTemplateFailed = true;
                            }
                            break;
                        }
                    #endregion
                    #region Image
                    case "Image.":
                        {
                            try
                            {
                                // Image settings are fetched fresh for every channel, cast to
                                // `BSeriesImageOptions`. The array has exactly `channelNum`
                                // entries, which the per-channel loops and the write phase iterate
                                // over.
                                imageSettings = new BSeriesImageOptions[channelNum];
                                for (uint i = 0; i < channelNum; i++)
                                {
                                    _conString.channel = i;
                                    imageSettings[i] = (BSeriesImageOptions)GetImageOptions();
                                }
                                // Restores the caller's channel after the reads. If a read throws,
                                // the channel is not restored here; the write phase and the final
                                // restore put it back.
                                _conString.channel = parameter;

                                foreach (var item in SettingsItems[cmplx])
                                {
                                    switch (item.name)
                                    {
                                        // Every numeric image property is byte-sized. A template
                                        // value above 255 makes `Convert.ToByte` throw. The silent
                                        // catch then drops the remaining image items without
                                        // recording a failure, while changes flagged earlier are
                                        // still written.
                                        case "Brightness":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].Brightness != item.multiVal[i])
                                                        {
                                                            imageSettings[i].Brightness = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].Brightness != item.defval)
                                                    {
                                                        imageSettings[0].Brightness = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Hue":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].Hue != item.multiVal[i])
                                                        {
                                                            imageSettings[i].Hue = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].Hue != item.defval)
                                                    {
                                                        imageSettings[0].Hue = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Saturation":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].Saturation != item.multiVal[i])
                                                        {
                                                            imageSettings[i].Saturation = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].Saturation != item.defval)
                                                    {
                                                        imageSettings[0].Saturation = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Contrast":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].Contrast != item.multiVal[i])
                                                        {
                                                            imageSettings[i].Contrast = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].Contrast != item.defval)
                                                    {
                                                        imageSettings[0].Contrast = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Acutance":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].Acutance != item.multiVal[i])
                                                        {
                                                            imageSettings[i].Acutance = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].Acutance != item.defval)
                                                    {
                                                        imageSettings[0].Acutance = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Gamma":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].Gamma != item.multiVal[i])
                                                        {
                                                            imageSettings[i].Gamma = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].Gamma != item.defval)
                                                    {
                                                        imageSettings[0].Gamma = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        // The template's "Red", "Green" and "Blue" items map to
                                        // the white-balance fields `WBRed`, `WBGreen` and
                                        // `WBBlue`.
                                        case "Red":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].WBRed != item.multiVal[i])
                                                        {
                                                            imageSettings[i].WBRed = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].WBRed != item.defval)
                                                    {
                                                        imageSettings[0].WBRed = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Green":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].WBGreen != item.multiVal[i])
                                                        {
                                                            imageSettings[i].WBGreen = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].WBGreen != item.defval)
                                                    {
                                                        imageSettings[0].WBGreen = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Blue":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].WBBlue != item.multiVal[i])
                                                        {
                                                            imageSettings[i].WBBlue = Convert.ToByte(item.multiVal[i]);
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].WBBlue != item.defval)
                                                    {
                                                        imageSettings[0].WBBlue = Convert.ToByte(item.defval);
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        // Flip and Mirror are Boolean. They are taken from
                                        // `item.multiCheck[i]` per channel, or `item.Check` for a
                                        // single channel.
                                        case "Flip":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].Flip != item.multiCheck[i])
                                                        {
                                                            imageSettings[i].Flip = item.multiCheck[i];
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].Flip != item.Check)
                                                    {
                                                        imageSettings[0].Flip = item.Check;
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Mirror":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < imageSettings.Length; i++)
                                                    {
                                                        if (imageSettings[i].Mirror != item.multiCheck[i])
                                                        {
                                                            imageSettings[i].Mirror = item.multiCheck[i];
                                                            isImageDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (imageSettings[0].Mirror != item.Check)
                                                    {
                                                        imageSettings[0].Mirror = item.Check;
                                                        isImageDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                }

                                // The Image and Audio groups each add 10 to progress.
                                progressParameter += 10;
                            }
                            catch { }
                            break;
                        }
                    #endregion
                    #region Audio
                    case "Audio.":
                        {
                            try
                            {
                                // An unsupported device throws here on purpose. The exception
                                // lands in the group's silent catch, so every audio item is
                                // skipped, `audioSettings` stays null and no audio write happens.
                                if (!Capabilities.Audio.AudioSettingsSupported)
                                    throw new NotSupportedException("AudioSettings");

                                audioSettings = new BaseAudioSettings[channelNum];
                                for (uint i = 0; i < channelNum; i++)
                                {
                                    _conString.channel = i;
                                    // A default cancellation token is passed, so the read cannot
                                    // be cancelled from here. The channel is selected through
                                    // `_conString` before each call.
                                    audioSettings[i] = AudioSettings.Get(default(CancellationToken));
                                }
                                _conString.channel = parameter;

                                foreach (var item in SettingsItems[cmplx])
                                {
                                    switch (item.name)
                                    {
                                        case "AudioOn":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < audioSettings.Length; i++)
                                                    {
                                                        if (audioSettings[i].AudioOn.Value != item.multiCheck[i])
                                                        {
                                                            audioSettings[i].AudioOn.Value = item.multiCheck[i];
                                                            isAudioDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (audioSettings[0].AudioOn.Value != item.Check)
                                                    {
                                                        audioSettings[0].AudioOn.Value = item.Check;
                                                        isAudioDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "AudioFormat":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < audioSettings.Length; i++)
                                                    {
                                                        // Unlike the video format, the dirty flag here is
                                                        // set whenever the names differ, even if no
                                                        // `StreamFormat` member matches. In that case the
                                                        // unchanged settings for that channel are still
                                                        // written back.
                                                        if (audioSettings[i].AudioFormat.GetName() != item.values[item.multiSel[i]])
                                                        {
                                                            foreach (StreamFormat sFormat in Enum.GetValues(typeof(StreamFormat)))
                                                            {
                                                                if (sFormat.GetName() == item.values[item.multiSel[i]])
                                                                {
                                                                    audioSettings[i].AudioFormat = sFormat;
                                                                    break;
                                                                }
                                                            }
                                                            // This flag is set outside the search loop. That is
                                                            // why a failed name lookup still marks the channel
                                                            // dirty.
                                                            isAudioDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (audioSettings[0].AudioFormat.GetName() != item.values[item.selvalIndex])
                                                    {
                                                        foreach (StreamFormat sFormat in Enum.GetValues(typeof(StreamFormat)))
                                                        {
                                                            if (sFormat.GetName() == item.values[item.selvalIndex])
                                                            {
                                                                audioSettings[0].AudioFormat = sFormat;
                                                                break;
                                                            }
                                                        }
                                                        isAudioDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "SampleRate":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < audioSettings.Length; i++)
                                                    {
                                                        // The selected sample-rate string is parsed with
                                                        // `Convert.ToInt32` both for the comparison and for
                                                        // the assignment. A non-numeric entry throws a
                                                        // `FormatException`, which skips the rest of the
                                                        // audio items.
                                                        if (audioSettings[i].SampleRateValue != Convert.ToInt32(item.values[item.multiSel[i]]))
                                                        {
                                                            audioSettings[i].SampleRateValue = Convert.ToInt32(item.values[item.multiSel[i]]);
                                                            isAudioDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (audioSettings[0].SampleRateValue != Convert.ToInt32(item.values[item.selvalIndex]))
                                                    {
                                                        audioSettings[0].SampleRateValue = Convert.ToInt32(item.values[item.selvalIndex]);
                                                        isAudioDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "Source":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < audioSettings.Length; i++)
                                                    {
                                                        if (audioSettings[i].AudioSourceValue.GetName() != item.values[item.multiSel[i]])
                                                        {
                                                            foreach (AudioSource audioSource in Enum.GetValues(typeof(AudioSource)))
                                                            {
                                                                if (audioSource.GetName() == item.values[item.multiSel[i]])
                                                                {
                                                                    audioSettings[i].AudioSourceValue = audioSource;
                                                                    break;
                                                                }
                                                            }
                                                            isAudioDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (audioSettings[0].AudioSourceValue.GetName() != item.values[item.selvalIndex])
                                                    {
                                                        foreach (AudioSource audioSource in Enum.GetValues(typeof(AudioSource)))
                                                        {
                                                            if (audioSource.GetName() == item.values[item.selvalIndex])
                                                            {
                                                                audioSettings[0].AudioSourceValue = audioSource;
                                                                break;
                                                            }
                                                        }
                                                        isAudioDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "AudioBitrate":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < audioSettings.Length; i++)
                                                    {
                                                        // The bitrate is compared as text. For example, 64
                                                        // renders as "64", so a template value of "64"
                                                        // counts as unchanged, while "064" would count as a
                                                        // difference and then parse to 64.
                                                        if (audioSettings[i].BitrateValue.ToString() != item.values[item.multiSel[i]])
                                                        {
                                                            audioSettings[i].BitrateValue = Convert.ToInt32(item.values[item.multiSel[i]]);
                                                            isAudioDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (audioSettings[0].BitrateValue.ToString() != item.values[item.selvalIndex])
                                                    {
                                                        audioSettings[0].BitrateValue = Convert.ToInt32(item.values[item.selvalIndex]);
                                                        isAudioDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "AudioInVolume":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < audioSettings.Length; i++)
                                                    {
                                                        // Input and output gains are copied straight from
                                                        // the integer template values into the `.Value` of
                                                        // the gain objects, with no conversion or range
                                                        // check here.
                                                        if (audioSettings[i].AudioInputGain.Value != item.multiVal[i])
                                                        {
                                                            audioSettings[i].AudioInputGain.Value = item.multiVal[i];
                                                            isAudioDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (audioSettings[0].AudioInputGain.Value != item.defval)
                                                    {
                                                        audioSettings[0].AudioInputGain.Value = item.defval;
                                                        isAudioDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "AudioOutVolume":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < audioSettings.Length; i++)
                                                    {
                                                        if (audioSettings[i].AudioOutputGain.Value != item.multiVal[i])
                                                        {
                                                            audioSettings[i].AudioOutputGain.Value = item.multiVal[i];
                                                            isAudioDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (audioSettings[0].AudioOutputGain.Value != item.defval)
                                                    {
                                                        audioSettings[0].AudioOutputGain.Value = item.defval;
                                                        isAudioDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                }

                                progressParameter += 10;
                            }
                            catch { }
                            break;
                        }
                    #endregion
                    #region Users
                    case "Users.":
                        {
                            try
                            {
                                // Reads the full user list from the device. Template entries
                                // overwrite existing users by position, so the list length never
                                // changes.
                                users = GetUserConfig();

                                foreach (var item in SettingsItems[cmplx])
                                {
                                    if (item.name == "UserList")
                                    {
                                        // Pairs users and template values up to the shorter of the
                                        // two lists. For example, 3 device users and 5 values
                                        // overwrite the 3 users and ignore the last 2 values,
                                        // while 5 users and 3 values leave users 4 and 5
                                        // untouched.
                                        for (int iterator = 0; iterator < users.Count && iterator < item.values.Count(); iterator++)
                                        {
                                            // Each value is split on ':' into name, password and
                                            // level. For example, "op:pw:2" gives `Username` "op",
                                            // `Password` "pw" and `Level` 2. Fewer than three
                                            // parts throws an index error, and "a:b:c:2" throws on
                                            // `Convert.ToInt32("c")`. Both go to the catch.
                                            string[] userContent = item.values[iterator].Split(':');
                                            users[iterator].Username = userContent[0];
                                            users[iterator].Password = userContent[1];
                                            users[iterator].Level = Convert.ToInt32(userContent[2]);
                                        }
                                    }
                                }

                                // The user list is flagged on every successful pass through this
                                // group, even if nothing differs. So it is always written when a
                                // "Users." group is present.
                                isUsersConfigDirty = true;
                                progressParameter += 5;
                            }
                            catch
                            {
                                // With `users` null and the flag true, the write phase skips the
                                // write but never clears the flag. Both passes therefore count as
                                // failures, and the method throws.
                                users = null;
                                isUsersConfigDirty = true;
                            }
                            break;
                        }
                    #endregion
                    #region System
                    case "System.":
                        {
                            try
                            {
                                sysOptions = (SysOptions)GetSysConfig();
                                foreach (var item in SettingsItems[cmplx])
                                {
                                    // Only the "CameraTitle" item is acted on. It is copied into
                                    // `SysName` when it differs from the device value, and any
                                    // other item in this group is ignored.
                                    if (item.name == "CameraTitle" && sysOptions.SysName != item.defstrval)
                                    {
                                        sysOptions.SysName = item.defstrval;
                                        isSysConfigDirty = true;
                                    }
                                }

                                progressParameter += 5;
                            }
                            catch { }
                            break;
                        }
                    #endregion
                    #region OnScreenDisplay
                    case "OSD.":
                        {
                            try
                            {
                                // Text overlay settings are fetched per channel, with the same
                                // channel switching and restore as the image and audio groups.
                                textOverlay = new TextOverlay[channelNum];
                                for (uint i = 0; i < channelNum; i++)
                                {
                                    _conString.channel = i;
                                    textOverlay[i] = (TextOverlay)GetOSDConfig();
                                }
                                _conString.channel = parameter;

                                foreach (var item in SettingsItems[cmplx])
                                {
                                    switch (item.name)
                                    {
                                        case "OSDBitrate":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < textOverlay.Length; i++)
                                                    {
                                                        if (textOverlay[i].IsVisibleBitrate != item.multiCheck[i])
                                                        {
                                                            textOverlay[i].IsVisibleBitrate = item.multiCheck[i];
                                                            isTextOverlayDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (textOverlay[0].IsVisibleBitrate != item.Check)
                                                    {
                                                        textOverlay[0].IsVisibleBitrate = item.Check;
                                                        isTextOverlayDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "OSDDate":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < textOverlay.Length; i++)
                                                    {
                                                        if (textOverlay[i].IsVisibleDate != item.multiCheck[i])
                                                        {
                                                            textOverlay[i].IsVisibleDate = item.multiCheck[i];
                                                            isTextOverlayDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (textOverlay[0].IsVisibleDate != item.Check)
                                                    {
                                                        textOverlay[0].IsVisibleDate = item.Check;
                                                        isTextOverlayDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "OSDTime":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < textOverlay.Length; i++)
                                                    {
                                                        if (textOverlay[i].IsVisibleTime != item.multiCheck[i])
                                                        {
                                                            textOverlay[i].IsVisibleTime = item.multiCheck[i];
                                                            isTextOverlayDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (textOverlay[0].IsVisibleTime != item.Check)
                                                    {
                                                        textOverlay[0].IsVisibleTime = item.Check;
                                                        isTextOverlayDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "OSDTitle":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < textOverlay.Length; i++)
                                                    {
                                                        if (textOverlay[i].IsVisibleTitle != item.multiCheck[i])
                                                        {
                                                            textOverlay[i].IsVisibleTitle = item.multiCheck[i];
                                                            isTextOverlayDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (textOverlay[0].IsVisibleTitle != item.Check)
                                                    {
                                                        textOverlay[0].IsVisibleTitle = item.Check;
                                                        isTextOverlayDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        case "OSDWeek":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < textOverlay.Length; i++)
                                                    {
                                                        if (textOverlay[i].IsVisibleWeek != item.multiCheck[i])
                                                        {
                                                            textOverlay[i].IsVisibleWeek = item.multiCheck[i];
                                                            isTextOverlayDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (textOverlay[0].IsVisibleWeek != item.Check)
                                                    {
                                                        textOverlay[0].IsVisibleWeek = item.Check;
                                                        isTextOverlayDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;

                                        // Overlay visibility items are Boolean, via `multiCheck`
                                        // or `Check`. The title text comes from `item.multiStr[i]`
                                        // per channel, or from `item.defstrval` for a single
                                        // channel.
                                        case "Title":
                                            {
                                                if (isMultiChannel)
                                                {
                                                    for (int i = 0; i < textOverlay.Length; i++)
                                                    {
                                                        if (textOverlay[i].Title != item.multiStr[i])
                                                        {
                                                            textOverlay[i].Title = item.multiStr[i];
                                                            isTextOverlayDirty[i] = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (textOverlay[0].Title != item.defstrval)
                                                    {
                                                        textOverlay[0].Title = item.defstrval;
                                                        isTextOverlayDirty[0] = true;
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                }

                                // The OSD, Time, Connection, RTSP, Users and System groups each
                                // add 5 to progress.
                                progressParameter += 5;
                            }
                            catch { }
                            break;
                        }

                        #endregion
                }

                // Progress is reported after every key, including keys with no matching case,
                // which leave the value unchanged. The cap keeps 80 to 100 free for the write
                // phase.
                OnTemplateLoadingInProgress(this, Math.Min(progressParameter, 80));
                OnFileUploadInProgress(this, templateName, Math.Min(progressParameter, 80));
            }

            #region Device parameter setting
            // The write phase runs at most two passes. Each part clears its flag only on success,
            // so the second pass retries only what failed in the first. The pass breaks early once
            // every flag is clear.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                try
                {
                    if (isSysConfigDirty)
                    {
                        // Success here means `SetSysConfig` did not throw. Its return value is not
                        // examined, unlike the date, NTP and user writes.
                        SetSysConfig(sysOptions);
                        isSysConfigDirty = false;
                        rebootDelay(reboot, "system");
                    }
                }
                catch
                {
                    isSysConfigDirty = true;
                }

                OnTemplateLoadingInProgress(this, 82);
                OnFileUploadInProgress(this, templateName, 82);

                try
                {
                    if (isDateTimeDirty)
                    {
                        // For date-time, NTP and users, the flag stays true when the call returns
                        // any code other than `HHERR_NOERROR`. That makes the next pass retry it.
                        isDateTimeDirty = SetDateTime(dateTime) != HHERR_CODE.HHERR_NOERROR;
                        rebootDelay(reboot, "dateTime");
                    }
                }
                catch
                {
                    isDateTimeDirty = true;
                }

                OnTemplateLoadingInProgress(this, 84);
                OnFileUploadInProgress(this, templateName, 84);

                try
                {
                    if (ntpChanged)
                    {
                        ntpChanged = SetNTPConfig(ntpConfig) != HHERR_CODE.HHERR_NOERROR;
                        rebootDelay(reboot, "ntp");
                    }
                }
                catch
                {
                    ntpChanged = true;
                }

                OnTemplateLoadingInProgress(this, 86);
                OnFileUploadInProgress(this, templateName, 86);

                try
                {
                    if (isNetworkDirty)
                    {
                        // Network settings are written after system, date and NTP. Each write is
                        // followed by `rebootDelay` with the same `reboot` sample and a label
                        // naming the part.
                        SetNetworkConfig(networkOptions);
                        isNetworkDirty = false;
                        rebootDelay(reboot, "network");
                    }
                }
                catch
                {
                    isNetworkDirty = true;
                }

                OnTemplateLoadingInProgress(this, 88);
                OnFileUploadInProgress(this, templateName, 88);

                try
                {
                    if (isrtpDirty)
                    {
                        // `rtspSettings` is only filled when the capability exists, and the flag
                        // is only set alongside it. So this double check passes whenever
                        // `isrtpDirty` is true.
                        if (rtspSettings != null)
                            if (Capabilities.Network.RtspSettingsSupported)
                            {
                                Network.RtspSettings.Set(rtspSettings);
                                isrtpDirty = false;
                                rebootDelay(reboot, "rtsp");
                            }
                    }
                }
                catch
                {
                    isrtpDirty = true;
                }

                OnTemplateLoadingInProgress(this, 90);
                OnFileUploadInProgress(this, templateName, 90);

                try
                {
                    // The flag is reset at the start of each pass to the read-phase result. A
                    // video read failure therefore keeps it true on both passes. Otherwise only
                    // write failures in this pass set it.
                    isVideoOptionsDitry = isVideoTemplateFailed;
                    if (videoOptions != null)
                    {
                        // The caller's profile key is saved because each dirty video write points
                        // `_conString.ProfileKey` at "0" or "1" together with the channel.
                        var parameterStr = _conString.ProfileKey;
                        for (int i = 0; i < currentProfile; i++)
                        {
                            for (uint j = 0; j < videoOptions[i].Length; j++)
                            {
                                if (isVideoDirty[i, j])
                                {
                                    // The channel and profile key must both be set before
                                    // `SetVideoConfig`, because the call addresses the profile
                                    // they select. For example, profile 1 on channel 2 sets
                                    // channel 2 and key "1".
                                    _conString.channel = j;
                                    _conString.ProfileKey = i.ToString();

                                    try
                                    {
                                        SetVideoConfig(videoOptions[i][j]);
                                        rebootDelay(reboot, "video");
                                        isVideoDirty[i, j] = false;
                                    }
                                    catch
                                    {
                                        isVideoOptionsDitry = true;
                                    }
                                }
                            }
                            // Profile key and channel are restored after each profile's channel
                            // loop. If the outer try throws, they are not restored here; the
                            // channel alone is restored after the pass loop ends.
                            _conString.ProfileKey = parameterStr;
                            _conString.channel = parameter;
                        }
                    }
                }
                catch
                {
                    isVideoOptionsDitry = true;
                }

                OnTemplateLoadingInProgress(this, 92);
                OnFileUploadInProgress(this, templateName, 92);

                try
                {
                    // The aggregate slot is cleared at the start of each pass and set again by any
                    // failed channel write. Per-channel flags cleared on success stop those
                    // channels from being rewritten on the retry.
                    isImageDirty[channelNum] = false;
                    if (imageSettings != null)
                    {
                        for (uint i = 0; i < imageSettings.Length; i++)
                        {
                            if (isImageDirty[i])
                            {
                                _conString.channel = i;

                                try
                                {
                                    // One failed channel sets the aggregate slot but does not stop
                                    // the loop, so the remaining dirty channels are still written
                                    // in this pass.
                                    SetImageOptions(imageSettings[i]);
                                    rebootDelay(reboot, "image");
                                    isImageDirty[i] = false;
                                }
                                catch
                                {
                                    // A failure leaves `isImageDirty[i]` true, so the second pass
                                    // retries only that channel.
                                    isImageDirty[channelNum] = true;
                                }
                            }
                        }
                        _conString.channel = parameter;
                    }
                }
                catch
                {
                    isImageDirty[channelNum] = true;
                }

                OnTemplateLoadingInProgress(this, 94);
                OnFileUploadInProgress(this, templateName, 94);

                try
                {
                    // Audio uses the same aggregate-slot scheme as image: the slot is reset per
                    // pass, per-channel flags are cleared on success, and failed channels are
                    // retried.
                    isAudioDirty[channelNum] = false;
                    if (audioSettings != null)
                    {
                        for (uint i = 0; i < audioSettings.Length; i++)
                        {
                            if (isAudioDirty[i])
                            {
                                _conString.channel = i;

                                try
                                {
                                    // The `false` argument and the default token are passed as
                                    // given for every channel. The channel is selected through
                                    // `_conString` beforehand.
                                    AudioSettings.Set(audioSettings[i], false, default(CancellationToken));
                                    rebootDelay(reboot, "audio");
                                    isAudioDirty[i] = false;
                                }
                                catch
                                {
                                    isAudioDirty[channelNum] = true;
                                }
                            }
                        }
                        _conString.channel = parameter;
                    }
                }
                catch
                {
                    isAudioDirty[channelNum] = true;
                }

                OnTemplateLoadingInProgress(this, 96);
                OnFileUploadInProgress(this, templateName, 96);

                try
                {
                    // Text overlays follow the same per-channel write, aggregate flag and retry
                    // scheme as image and audio.
                    isTextOverlayDirty[channelNum] = false;
                    if (textOverlay != null)
                    {
                        for (uint i = 0; i < textOverlay.Length; i++)
                        {
                            if (isTextOverlayDirty[i])
                            {
                                _conString.channel = i;

                                try
                                {
                                    SetOSDConfig(textOverlay[i]);
                                    rebootDelay(reboot, "textOverlay");
                                    isTextOverlayDirty[i] = false;
                                }
                                catch
                                {
                                    isTextOverlayDirty[channelNum] = true;
                                }
                            }
                        }
                        _conString.channel = parameter;
                    }
                }
                catch
                {
                    isTextOverlayDirty[channelNum] = true;
                }

                OnTemplateLoadingInProgress(this, 98);
                OnFileUploadInProgress(this, templateName, 98);

                try
                {
                    // The user write runs only when a list was read. A failed read leaves `users`
                    // null, so the flag stays true through both passes and the method fails.
                    if (isUsersConfigDirty && users != null)
                    {
                        isUsersConfigDirty = SetUserConfig(users) != HHERR_CODE.HHERR_NOERROR;
                        rebootDelay(reboot, "users");
                    }
                }
                catch
                {
                    isUsersConfigDirty = true;
                }

                // 100 is reported at the end of every pass, so a second pass moves progress back
                // down from 100 to 82 and up again.
                OnTemplateLoadingInProgress(this, 100);
                OnFileUploadInProgress(this, templateName, 100);

                // Per-channel flags are not listed; only the aggregate slot at index `channelNum`
                // counts for image, overlay and audio. The loop ends as soon as no part has an
                // unwritten change.
                if (!isSysConfigDirty &&
                    !isDateTimeDirty &&
                    !ntpChanged &&
                    !isNetworkDirty &&
                    !isrtpDirty &&
                    !isVideoOptionsDitry &&
                    !isImageDirty[channelNum] &&
                    !isTextOverlayDirty[channelNum] &&
                    !isAudioDirty[channelNum] &&
                    !isUsersConfigDirty)
                    break;
            }
            #endregion

            // Guarantees the caller's channel is restored even when an exception skipped the
            // restore inside a read or write loop.
            _conString.channel = parameter;

            // Puts the reconnect event back in the state sampled at the start: signalled if it was
            // signalled then, reset otherwise, whatever happened during the writes.
            if (reboot)
                awaitReconnectEvent.Set();
            else
                awaitReconnectEvent.Reset();

            // The same flags as the early break are checked here, so this branch is taken exactly
            // when two passes did not clear every part.
            if (isSysConfigDirty |
                isDateTimeDirty |
                ntpChanged |
                isNetworkDirty |
                isrtpDirty |
                isVideoOptionsDitry |
                isImageDirty[channelNum] |
                isTextOverlayDirty[channelNum] |
                isAudioDirty[channelNum] |
                isUsersConfigDirty)
            {
                OnTemplateLoadingFinished(this, false);
                OnFileUploadFinished(this, templateName, false);

                // Listeners receive the finished events with `false` before the exception is
                // thrown. The exception carries the connection data, whose channel has already
                // been restored.
                throw new CameraTemplateLoadingException(_conString);
            }
            else
            {
                OnTemplateLoadingFinished(this, true);
                OnFileUploadFinished(this, templateName, true);
                // This is the only return statement in the method. Every other outcome ends with
                // an exception.
                return HHERR_CODE.HHERR_NOERROR;
            }
        }
    }
}
