/*
 * Narrows the resolution and frame-rate choices of BD-series video profiles using resolution
 * combinations that XmlParser returns for the firmware version, model, TV system and number of
 * enabled profiles. Those combinations are cached per enabled-profile count and reloaded when
 * UpdateAvailableResolutions sees that count change. Enabled profiles are matched to a
 * ProfileDescription key in list order, so each match can depend on the resolutions picked by
 * earlier profiles. Chosen resolutions then have their frame-rate labels adjusted for PAL or NTSC.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;

namespace Peldatro.BDSeries
{
    [Serializable]
    public class CarriedToXmlResolutionCombinations : BDBaseSettingsRangeUpdater
    {
        /// <summary>
        /// Enabled-profile count the cached combinations were loaded for; a different count in
        /// UpdateAvailableResolutions triggers a reload.
        /// </summary>
        private int enabledProfilesCount;
        /// <summary>
        /// Stays false until SetDescriptionToFishEyeLensCorrection is called, and from then on
        /// makes lensCorrection part of every key match.
        /// </summary>
        private bool isEPtz;
        private FisheyeCorrection lensCorrection;
        /// <summary>
        /// Lazily filled cache from XmlParser, read through the MultyStreamDescriptions property.
        /// </summary>
        private Dictionary<ProfileDescription, MultyStreamDescriptionItem> multyStreamDescriptions;

        /// <summary>
        /// The maximum bitrate comes from profiles[0], so the profile list must not be empty.
        /// </summary>
        public CarriedToXmlResolutionCombinations(DeviceProfiles profiles, FirmwareVersion fwVersion, string model, TVSystem tvSystem, string tvSystemStr) 
            : base(fwVersion, tvSystem, tvSystemStr, model)
        {
            maxBitrate = profiles[0].MaxBitrate;
            enabledProfilesCount = profiles.Count(p => p.IsEnable);
        }

        public Dictionary<ProfileDescription, MultyStreamDescriptionItem> MultyStreamDescriptions
        {
            // Reloads whenever the cache is empty, so an empty parser result is requested again on
            // every access.
            get
            {
                if (multyStreamDescriptions == null)
                {
                    multyStreamDescriptions = new Dictionary<ProfileDescription, MultyStreamDescriptionItem>();
                }
                if (multyStreamDescriptions.Count == 0)
                {
                    UpdateMultyStreamDescriptions(enabledProfilesCount);
                }
                return multyStreamDescriptions;
            }
        }
        /// <summary>
        /// Replaces the cache with the parser's combinations for the given enabled-profile count.
        /// </summary>
        private void UpdateMultyStreamDescriptions(int profilesCount)
        {
            if (multyStreamDescriptions.Count > 0)
            {
                multyStreamDescriptions.Clear();
            }
            multyStreamDescriptions = XmlParser.Instance.GetResolutionCombinations(fwVersion, deviceModel, profilesCount, tvSystem);
        }

        /// <summary>
        /// Once called, the fisheye mode cannot be switched off here; later calls only change which
        /// correction value keys must carry.
        /// </summary>
        public void SetDescriptionToFishEyeLensCorrection(FisheyeCorrection option)
        {
            if (!isEPtz)
            {
                isEPtz = true;
            }
            lensCorrection = option;
        }

        /// <summary>
        /// Enabled profiles are handled in list order, and each chosen resolution is added to the
        /// resolutions list before the next profile is matched. Returns true if any profile's
        /// current resolution had to be replaced.
        /// </summary>
        public override bool UpdateAvailableResolutions(IEnumerable<VideoProfileInfo> profilesToUpdate)
        {
            List<BDProfileInfo> profiles = profilesToUpdate.Cast<BDProfileInfo>().ToList();

            int profilesCount = profiles.Count(p => p.IsEnable);
            bool isResolutionsChanged = false;
            if (profilesCount != enabledProfilesCount)
            {
                enabledProfilesCount = profilesCount;
                UpdateMultyStreamDescriptions(profilesCount);
            }
            List<BDSeriesVideoResolutionFps> resolutions = new List<BDSeriesVideoResolutionFps>();

            // True if any enabled profile streams MJPEG. Keys with IfAnotherMjpeg set match only
            // when it equals this value.
            bool hasMjpeg = profiles.Any(p => p.IsEnable && p.VideoFormat == StreamFormat.MJPEG);

            foreach (var profile in profiles)
            {
                if (profile.IsEnable)
                {
                    // An MJPEG profile uses the key for the last enabled slot (profilesCount - 1)
                    // rather than its own index. Codec NONE and a null IfAnotherMjpeg act as
                    // wildcards. SingleOrDefault throws if more than one key matches.
                    ProfileDescription description = MultyStreamDescriptions.Keys.SingleOrDefault(key => (profile.VideoFormat == StreamFormat.MJPEG
                            ? key.Index == profilesCount - 1
                            : key.Index == profile.Index) &&
                            (key.IfAnotherMjpeg.HasValue && key.IfAnotherMjpeg == hasMjpeg || !key.IfAnotherMjpeg.HasValue) &&
                            (isEPtz ? key.FishEyeCorrection == lensCorrection : true) &&
                            (resolutions.Count > 0 && key.Resolutions != null ? key.Resolutions.SequenceEqual(resolutions) : true) &&
                            (key.Codec == StreamFormat.NONE || key.Codec == profile.VideoFormat));

                    if (MultyStreamDescriptions.ContainsKey(description))
                    {
                        // Copies the key's resolution list into the profile as its allowed
                        // choices.
                        profile.AvailableResolutions = MultyStreamDescriptions[description].ResolutionDescriptions.Cast<VideoResolution>().ToList();
                        if (profile.VideoFormat == StreamFormat.MJPEG)
                        {
                            // Drops entries from the front while the first one is wider or taller
                            // than mjpegLimit.
                            while (profile.AvailableResolutions[0].Width > mjpegLimit || profile.AvailableResolutions[0].Height > mjpegLimit)
                            {
                                profile.AvailableResolutions.RemoveAt(0);
                            }
                        }
                        // A current resolution no longer offered falls back to the first allowed
                        // entry and is reported as a change.
                        if (!profile.AvailableResolutions.Contains(profile.Resolution))
                        {
                            isResolutionsChanged = true;
                            profile.Resolution = profile.AvailableResolutions[0];
                        }
                        UpdateResolutionRepresentation(profile);
                        // Records this profile's pick so that later profiles only match keys whose
                        // Resolutions equal the picks so far.
                        resolutions.Add(profile.BDResolution);
                    }
                }
            }

            return isResolutionsChanged;
        }

        /// <summary>
        /// Maps each profile's raw maximum frame rate to its TV system. PAL turns 0 into 25, 60
        /// into 50, and 15 into 15 or 13 depending on IsRightFps. NTSC turns 0 into 30. Profiles
        /// with any other TVFormat are left unchanged.
        /// </summary>
        public override bool UpdateMaxFrameRate(IEnumerable<VideoProfileInfo> profiles)
        {
            bool isResolutionFpsChanged = false;
            foreach (BDProfileInfo profile in profiles)
            {
                if (profile.TVFormat == TVSystem.PAL)
                {
                    int fps = profile.BDResolution.MaxFrameRate;

                    switch (fps)
                    {
                        case 0:
                            isResolutionFpsChanged |= profile.MaxFramerate != VideoFramerate.FPS_25;
                            profile.MaxFramerate = VideoFramerate.FPS_25;
                            // For raw rate 0, the resolution's label is rewritten to the mapped
                            // rate as well.
                            profile.BDResolution.UpdateRepresentation(profile.MaxFramerate);
                            break;
                        case 60:
                            isResolutionFpsChanged |= profile.MaxFramerate != VideoFramerate.FPS_50;
                            profile.MaxFramerate = VideoFramerate.FPS_50;
                            break;
                        case 15:
                            int framerate = profile.IsRightFps ? VideoFramerate.FPS_15 : VideoFramerate.FPS_13;
                            isResolutionFpsChanged |= profile.MaxFramerate != framerate;
                            profile.MaxFramerate = framerate;
                            break;
                        default:
                            isResolutionFpsChanged |= profile.MaxFramerate != profile.BDResolution.MaxFrameRate;
                            profile.MaxFramerate = profile.BDResolution.MaxFrameRate;
                            break;
                    }
                }
                else if (profile.TVFormat == TVSystem.NTSC)
                {
                    if (profile.BDResolution.MaxFrameRate == 0)
                    {
                        isResolutionFpsChanged |= profile.MaxFramerate != VideoFramerate.FPS_30;
                        profile.MaxFramerate = VideoFramerate.FPS_30;
                        profile.BDResolution.UpdateRepresentation(profile.MaxFramerate);

                    }
                    else
                    {
                        isResolutionFpsChanged |= profile.MaxFramerate != profile.BDResolution.MaxFrameRate;
                        profile.MaxFramerate = profile.BDResolution.MaxFrameRate;
                    }
                }
            }

            return isResolutionFpsChanged;
        }

        /// <summary>
        /// Applies the same PAL/NTSC frame-rate mapping as UpdateMaxFrameRate to every allowed
        /// resolution and to the selected one. It only relabels them and does not touch
        /// MaxFramerate.
        /// </summary>
        private void UpdateResolutionRepresentation(BDProfileInfo profile)
        {
            // Shared by all calls of the lambda. Every PAL or NTSC path reassigns it, and for
            // other formats it stays 0, so no update is made.
            int fps = 0;

            Action<BDSeriesVideoResolutionFps> action = (BDSeriesVideoResolutionFps res) =>
            {
                if (profile.TVFormat == TVSystem.PAL)
                {
                    if (res.MaxFrameRate == 0)
                    {
                        fps = 25;
                    }
                    else
                    if (res.MaxFrameRate == 60)
                    {
                        fps = 50;
                    }
                    else
                    if (res.MaxFrameRate == 15 && !profile.IsRightFps)
                    {
                        fps = 13;
                    }
                    else
                    {
                        fps = res.MaxFrameRate;
                    }
                }
                else if (profile.TVFormat == TVSystem.NTSC)
                {
                    if (res.MaxFrameRate == 0)
                    {
                        fps = 30;
                    }
                    else
                    {
                        fps = res.MaxFrameRate;
                    }
                }
                // Relabels only when the mapped rate differs from the raw one. For example, PAL
                // raw 60 becomes UpdateRepresentation(50), while NTSC raw 25 is left alone.
                if (fps != 0 && fps != res.MaxFrameRate)
                {
                    res.UpdateRepresentation(fps);
                }
            };

            foreach (BDSeriesVideoResolutionFps res in profile.AvailableResolutions)
            {
                if (res != null)
                {
                    action(res);
                }
            }

            // The selected resolution may be a different instance from the list entries, so it is
            // relabeled separately.
            action(profile.BDResolution);
        }

        /// <summary>
        /// Passes the ProfileDefaultSettings node for this firmware and model to the base
        /// SetDefaultValues.
        /// </summary>
        public override void ResetToDefault(IEnumerable<VideoProfileInfo> profiles)
        {
            SetDefaultValues(profiles.Cast<BDProfileInfo>().ToList(), XmlParser.Instance.GetXmlNode(fwVersion, deviceModel, XmlRequests.ProfileDefaultSettings));
        }
    }
}
