/*
 * Works out, for each video stream profile, which resolutions it may use and the highest frame
 * rate it can run at, using capability data looked up through XmlParser by firmware and model.
 * UpdateAvailableResolutions loads per-profile resolution combinations and narrows each enabled
 * profile's AvailableResolutions by what other profiles chose, replacing any resolution that is no
 * longer allowed. UpdateMaxFrameRate reads those lists and spends a shared capacity budget in
 * profile order, lowering resolutions or disabling a profile when nothing fits. The nested
 * ProfilesCapacity holds that budget as per-profile costs of resolution coefficient times frame
 * rate. The total budget is read once at construction or ReInit, or re-read on every frame-rate
 * update for firmware where IsCapacityVolatile holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;

namespace Peldatro.BDSeries
{
    [Serializable]
    public class XmlResolutionCombinations : BDBaseSettingsRangeUpdater
    {
        /// <summary>
        /// Firmware threshold: RP builds at or above it count as volatile-capacity and use the
        /// resolution-based HighFpsCapacity key in GetMaxFps.
        /// </summary>
        private static readonly BDFirmwareVersion fwWithNewFpsLogic = new BDFirmwareVersion("bw20181207RP");

        private const String key = "root.image.i0.appearance.stream.s{0}.resolution";

        /// <summary>
        /// Codec suffixes appended to capacity lookup keys.
        /// </summary>
        private const String h265 = "/H265";
        private const String h264 = "/H264";

        /// <summary>
        /// Enabled-profile count used to load combinations and build HighFpsCapacity keys; set by
        /// the constructor, ReInit and UpdateAvailableResolutions.
        /// </summary>
        private int enabledProfilesCount;

        /// <summary>
        /// Frame-rate ceiling GetMaxFps returns while resolutions stay within the high-FPS
        /// threshold.
        /// </summary>
        private int maxFps;

        /// <summary>
        /// Cached MaxFrameRate value for tvSystemStr; 0 means not loaded yet, and ReInit resets it
        /// so GetMaxFps reads it again.
        /// </summary>
        private int highResFps;

        private bool resolutionsDeclarative;

        /// <summary>
        /// Per-profile selection rules keyed by 1-based profile number, filled by the same call
        /// that loads the combinations; the rule-based branch of UpdateAvailableResolutions
        /// evaluates them.
        /// </summary>
        private Dictionary<int, List<String>> logic;

        /// <summary>
        /// Resolution combinations paired with keys made of "p" and a 1-based profile number;
        /// several pairs may share a key.
        /// </summary>
        private List<KeyValuePair<String, MultyStreamDescriptionItem>> multyStreamDescriptions;

        public List<KeyValuePair<String, MultyStreamDescriptionItem>> MultyStreamDescriptions
        {
            // Loads lazily: a missing or empty list triggers a load for the stored
            // enabledProfilesCount without changing that count.
            get
            {
                if (multyStreamDescriptions == null)
                    multyStreamDescriptions = new List<KeyValuePair<string, MultyStreamDescriptionItem>>();
                if (multyStreamDescriptions.Count == 0)
                    UpdateMultyStreamDescriptions(enabledProfilesCount, false);
                return multyStreamDescriptions;
            }
        }

        private ProfilesCapacity profilesCapacity;

        /// <summary>
        /// Profile 0 supplies the max bitrate for the base class. With volatile capacity the budget
        /// starts at 0 until UpdateCapacity sets it; otherwise it is read once with a key of
        /// tvSystemStr, plus "/H265" when any enabled profile uses H265 or MJPEG_H265, then "/" and
        /// the enabled count, e.g. tvSystemStr + "/H265/2". An empty answer gives a budget of 1.
        /// </summary>
        public XmlResolutionCombinations(Camera cam, DeviceProfiles profiles, int maxFps, TVSystem tvSystem, String tvSystemStr)
            : base(cam.FirmwareVersion, tvSystem, tvSystemStr, cam.CamModel)
        {
            this.enabledProfilesCount = profiles.Count(p => p.IsEnable);
            this.maxFps = maxFps;
            this.maxBitrate = profiles[0].MaxBitrate;
            resolutionsDeclarative = IsResolutionDeclarative(cam.FirmwareVersion, cam.CamModel);

            if (IsCapacityVolatile(cam.FirmwareVersion))
            {
                profilesCapacity = new ProfilesCapacity(this, profiles.Count);
                return;
            }
            var capacity = XmlParser.Instance.GetCamInfo(cam.FirmwareVersion, cam.CamModel, XmlRequests.ProfileCapacity,
                String.Concat((profiles.Any(p => p.IsEnable && (p.VideoFormat == StreamFormat.H265 || p.VideoFormat == StreamFormat.MJPEG_H265))? tvSystemStr + h265 : tvSystemStr),
                "/", profiles.Count(p => p.IsEnable)));
            profilesCapacity = new ProfilesCapacity(this,
                String.IsNullOrEmpty(capacity) ? 1 : Convert.ToInt32(capacity), profiles.Count);
        }

        /// <summary>
        /// Refreshes counts, TV system and firmware without reloading the combinations. Volatile
        /// firmware passes capacity 0, which ProfilesCapacity.ReInit ignores, so the old total
        /// stays until UpdateMaxFrameRate calls UpdateCapacity.
        /// </summary>
        public void ReInit(Camera cam, DeviceProfiles profiles, int maxFps, TVSystem tvSystem, String tvSystemStr)
        {
            this.enabledProfilesCount = profiles.Count(p => p.IsEnable);
            this.maxFps = maxFps;
            
            this.tvSystem = tvSystem;
            this.tvSystemStr = tvSystemStr;
            this.fwVersion = (BDFirmwareVersion)cam.FirmwareVersion;
            this.highResFps = 0;
            
            int capacity = 0;
            if (!IsCapacityVolatile(cam.FirmwareVersion))
            {
                var capacityValue = XmlParser.Instance.GetCamInfo(cam.FirmwareVersion, cam.CamModel, XmlRequests.ProfileCapacity,
                String.Concat((profiles.Any(p => p.IsEnable && (p.VideoFormat == StreamFormat.H265 || p.VideoFormat == StreamFormat.MJPEG_H265)) ? tvSystemStr + h265 : tvSystemStr),
                "/", profiles.Count(p => p.IsEnable)));
                capacity = String.IsNullOrEmpty(capacityValue) ? 1 : Convert.ToInt32(capacityValue);
            }
            
            profilesCapacity.ReInit(profiles.Count, capacity);
        }

        //Волатильность кода обеспечивается различиями в rdf файлах и проверкой текущей прошивки  
        private static bool IsCapacityVolatile(FirmwareVersion fw)
        {
            // RS firmware is always volatile, RP only from fwWithNewFpsLogic on, and every other
            // suffix never.
            switch (fw.Suffix)
            {
                case "RS":
                    return true;
                case "RP":
                    return fw >= fwWithNewFpsLogic;
            }
            return false;
        }

        /// <summary>
        /// True only when the ResolutionIntegrating entry is exactly "declarative"; this picks the
        /// branch UpdateAvailableResolutions runs.
        /// </summary>
        public bool IsResolutionDeclarative(FirmwareVersion fw, String model)
        {
            return XmlParser.Instance.GetCamInfo(fw, model, XmlRequests.ResolutionIntegrating, "") == "declarative";
        }

        /// <summary>
        /// With updateStreamType false the stored enabledProfilesCount is left alone, which the
        /// lazy getter relies on. The list is replaced rather than refilled, and logic is
        /// overwritten by the same call.
        /// </summary>
        private void UpdateMultyStreamDescriptions(int profilesCount, bool updateStreamType)
        {
            if (updateStreamType)
                this.enabledProfilesCount = profilesCount;
            if (multyStreamDescriptions != null)
                multyStreamDescriptions.Clear();
            multyStreamDescriptions = XmlParser.Instance.GetResolutionCombinations(fwVersion, deviceModel, profilesCount, resolutionsDeclarative, tvSystem, out logic);
        }

        public override bool UpdateAvailableResolutions(IEnumerable<VideoProfileInfo> profilesToUpdate)
        {
            var profiles = profilesToUpdate.Cast<BDProfileInfo>().ToList();

            int enabledProfilesCount = profiles.Count(p => p.IsEnable);

            bool isChange = false;

            // Combinations are reloaded for the current enabled count unless the previous load
            // returned an empty rule set, in which case the existing list is reused.
            if (logic == null || logic.Count > 0)
                UpdateMultyStreamDescriptions(enabledProfilesCount, true);

            // Without combinations there is nothing to narrow, so no change is reported.
            if (multyStreamDescriptions == null)
                return isChange;

            if (resolutionsDeclarative)
            {
                // Declarative mode: each enabled profile starts from the combinations keyed for it
                // and keeps only those whose requirements accept the resolution of every enabled
                // profile with a lower index.
                foreach (var curProf in profiles.Where(p=>p.IsEnable))
                {
                    var item = this.MultyStreamDescriptions.FindAll(pair => pair.Key == "p" + (curProf.Index + 1));
                    foreach (var prof in profiles.Where(p => p.IsEnable))
                    {
                        // Profiles are enumerated in order, so earlier ones filter first; the
                        // first profile at or after curProf applies the first surviving
                        // combination and ends the inner loop.
                        if (prof.Index < curProf.Index)
                        {
                            item = item.FindAll(pr => pr.Value.CheckMeetsRequirements(prof.Index, prof.Resolution));
                        }
                        else if (item != null && item.Count > 0)
                        {
                            // For MJPEG_H265 only resolutions with both sides below mjpegLimit are
                            // kept.
                            if (curProf.VideoFormat == StreamFormat.MJPEG_H265)
                                curProf.AvailableResolutions = item.First().Value.ResolutionDescriptions.Cast<VideoResolution>().Where(res => res.Width < mjpegLimit && res.Height < mjpegLimit).ToList();
                            else
                                curProf.AvailableResolutions = item.First().Value.ResolutionDescriptions.Cast<VideoResolution>().ToList();

                            // A resolution still on the list is kept; otherwise the first
                            // available one replaces it and a change is reported. If no
                            // combination survives the filter, the profile is left untouched.
                            if (curProf.AvailableResolutions.Contains(curProf.Resolution))
                                break;
                            isChange = true;
                            curProf.Resolution = curProf.AvailableResolutions.First();
                            break;
                        }
                    }
                }
            }
            else
            {
                // Rule-based mode handles the first enabledProfilesCount positions, treating
                // position i as profile number i+1 both for the combination key and for logic.
                for (int i = 0; i < enabledProfilesCount; i++)
                {
                    var resolutions = MultyStreamDescriptions.FindAll(pair => pair.Key == "p" + (i + 1));
                    List<BDSeriesVideoResolutionFps> resDesc = null;
                    // With several candidate combinations, this profile's rules are tried in order
                    // until one yields a list; a single candidate or no rules means the first
                    // combination is used.
                    if (resolutions.Count > 1 && logic != null)
                    {
                        foreach (var element in logic[i + 1])
                        {
                            string[] subelements = element.Split(':');
                            // A "tvStandart:S:n" rule picks combination n when tvSystemStr
                            // contains S.
                            if (subelements[0] == "tvStandart")
                            {
                                if (!tvSystemStr.Contains(subelements[1]))
                                    continue;
                                resDesc = resolutions[Convert.ToInt32(subelements[2])].Value.ResolutionDescriptions.ToList();
                                break;
                            }
                            // An "aN:r1:...:rN:n" rule picks combination n, the last field, only
                            // when each of the N resolution descriptions is used by some profile,
                            // enabled or not; e.g. "a2:x:y:1" needs both x and y present.
                            if (subelements[0].StartsWith("a"))
                            {
                                int itemsCount = 0;
                                int findCount = 0;
                                int.TryParse(subelements[0].Substring(1), out itemsCount);
                                if (itemsCount > 0)
                                {
                                    for (int c = 1; c <= itemsCount; c++)
                                    {
                                        if (profiles.Any(p => p.ResolutionDescription == subelements[c]))
                                            findCount++;
}
                                    if (itemsCount == findCount)
                                        resDesc = resolutions[Convert.ToInt32(subelements.Last())].Value.ResolutionDescriptions.ToList();
                                }
                            }
                            else
                            {
                                // Any other rule is a letter plus K, a description and n: profiles
                                // from position K-1 up to the one before i are scanned, and the
                                // first with that resolution description selects combination n.
                                for (int r = Convert.ToInt32(subelements[0].Substring(1)) - 1; r < i; r++)
                                {
                                    if (profiles[r].ResolutionDescription == subelements[1])
                                    {
                                        resDesc = resolutions[Convert.ToInt32(subelements[2])].Value.ResolutionDescriptions.ToList();
                                        break;
                                    }
                                }
                            }
                            if (resDesc != null)
                                break;
                        }
                        // When no rule matched, the last candidate combination is the fallback.
                        if (resDesc == null)
                            resDesc = resolutions.Last().Value.ResolutionDescriptions.ToList();
                        }
                    else
                    {
                        resDesc = resolutions[0].Value.ResolutionDescriptions.ToList();
                    }
                    if (profiles[i].VideoFormat == StreamFormat.MJPEG_H265)
                    {
                        // Entries are removed from the front until the first one fits within
                        // mjpegLimit in both width and height, so only a leading run is trimmed.
                        while (resDesc.ElementAt(0).Width > mjpegLimit || resDesc.ElementAt(0).Height > mjpegLimit)
                            resDesc.RemoveAt(0);
                    }
                    profiles[i].AvailableResolutions = resDesc.Cast<VideoResolution>().ToList();
                    // As in declarative mode, an unavailable resolution is replaced by the first
                    // available one and a change is reported.
                    if (!profiles[i].AvailableResolutions.Contains(profiles[i].Resolution))
                    {
                        isChange = true;
                        profiles[i].Resolution = profiles[i].AvailableResolutions.First();
                    }
                }
            }
            
            // T2 firmware adds a cross-profile restriction on widths of 3200 and more.
            if (this.fwVersion.Suffix == "T2")
                isChange |= T2Specific(profiles);

            return isChange;
        }

        /// <summary>
        /// Walks enabled profiles in order up to the first disabled one. The first profile whose
        /// current width is at least 3200 fixes that width, and each later profile then loses, per
        /// call, its first available resolution at least 3200 wide with a different width. Example:
        /// profile 0 at width 3840 makes profile 1 drop its first entry 3200 or wider that is not
        /// 3840.
        /// </summary>
        private bool T2Specific(List<BDProfileInfo> profiles)
        {
            bool isChange = false;
            int curWidthRes = 0;

            for (int i = 0; i < profiles.Count; i++)
            {
                if(!profiles[i].IsEnable)
                    break;
                if (curWidthRes != 0)
                {
                    var ind = profiles[i].AvailableResolutions.FindIndex(r => r.Width != curWidthRes && r.Width >= 3200);
                    if (ind > -1)
                    {
                        profiles[i].AvailableResolutions.RemoveAt(ind);
                        isChange = true;
                    }
                }
                else if (profiles[i].Resolution.Width >= 3200)
                    curWidthRes = profiles[i].Resolution.Width;
            }
            return isChange;
        }

        /// <summary>
        /// Re-reads the total budget for volatile firmware. The key is tvSystemStr plus "/H265" for
        /// H.265, or "/H264" only when every profile, enabled or not, is H264, then "/" and the
        /// enabled count, e.g. tvSystemStr + "/H264/2". A null answer converts to 0, and
        /// TotalCapacity ignores that, so the old total is kept.
        /// </summary>
        private void UpdateCapacity(List<BDProfileInfo> profiles, bool isH265)
        {
            var format = new StringBuilder(tvSystemStr);
            if (isH265)
            {
                format.Append(h265);
            }
            else
            {
                if (profiles.All(p => p.VideoFormat == StreamFormat.H264)) format.Append(h264);
            }
            format.Append("/");
            format.Append(profiles.Count(p => p.IsEnable));

            var capacity = XmlParser.Instance.GetCamInfo(fwVersion, deviceModel, XmlRequests.ProfileCapacity, format.ToString());
            profilesCapacity.TotalCapacity = Convert.ToInt32(capacity);
        }

        /// <summary>
        /// ReSetCapacity(0) first charges every enabled profile at its current resolution and frame
        /// rate; each profile's limit is then what remains after the profiles before it, divided by
        /// its resolution coefficient. Returns true when a profile had to be lowered or disabled.
        /// </summary>
        public override bool UpdateMaxFrameRate(IEnumerable<VideoProfileInfo> profilesToUpdate)
        {
            var profiles = profilesToUpdate.Cast<BDProfileInfo>().ToList();
            bool decreased = false;
            double origFrate = 0;
            bool isH265 = profiles.Any(p => p.IsEnable && (p.VideoFormat == StreamFormat.H265 || p.VideoFormat == StreamFormat.MJPEG_H265));

            if (IsCapacityVolatile(this.fwVersion))
                UpdateCapacity(profiles, isH265);

            profilesCapacity.ReSetCapacity(0, profiles, false);

            // The loop stops at the first disabled profile, so profiles after a gap get no new
            // limit.
            for (int i = 0; i < profiles.Count; i++)
            {
                if (!profiles[i].IsEnable)
                    break;

                if (profiles[i].AvailableResolutions == null || !profiles[i].AvailableResolutions.Any())
                    continue;

                origFrate = profiles[i].FrameRate;
                // Integer division against the top available resolution: 60000 units left and a
                // coefficient of 8100 give a limit of 7.
                int res = profilesCapacity.GetRemainCapacityForProfile(i)/
                          profilesCapacity.GetResolutionCoefficient(profiles[i].AvailableResolutions[0]);

                // Zero means not even one frame of the top resolution fits, so resolutions are
                // lowered; if DecreaseResolutions disables the profile the method returns at once
                // and later profiles keep their previous limits.
                if (res == 0)
                {
                    decreased = true;
                    origFrate = profiles[i].FrameRate;
                    profiles[i].MaxFramerate = 1;
                    if (DecreaseResolutions(profiles, i))
                    {
                        res = profilesCapacity.GetRemainCapacityForProfile(i)/
                          profilesCapacity.GetResolutionCoefficient(profiles[i].Resolution);
                    }
                    else
                    {
                        return true;
                    }
                }
                else if (profiles[i].Resolution != profiles[i].AvailableResolutions[0])
                {
                    // When the current resolution is not the top one, the limit is recomputed for
                    // the resolution actually selected.
                    res = profilesCapacity.GetRemainCapacityForProfile(i)/
                          profilesCapacity.GetResolutionCoefficient(profiles[i].Resolution);
                }

                // GetMaxFps caps the limit as well. Once decreased is set, this profile and every
                // later one get their frame rate clamped to the new limit.
                profiles[i].MaxFramerate = Math.Min(GetMaxFps(profiles, isH265), res);
                if (decreased)
                    profiles[i].FrameRate = Convert.ToSingle(origFrate <= profiles[i].MaxFramerate ? origFrate : profiles[i].MaxFramerate);

                // Re-charges this profile and the later ones with the updated frame rate, so the
                // next profile sees the correct remainder.
                profilesCapacity.ReSetCapacity(i, profiles, false);
            }

            return decreased;
        }

        /// <summary>
        /// Returns highResFps when resolutions exceed the HighFpsCapacity threshold, otherwise
        /// maxFps. For RP firmware from fwWithNewFpsLogic with at most two enabled profiles the key
        /// adds codec and resolutions, e.g. "2/H264" plus ConcatResVal, and the summed coefficients
        /// are compared; otherwise the key is the enabled count alone and the largest single
        /// coefficient is compared. A missing threshold counts as 0, and both figures come from the
        /// latest ReSetCapacity.
        /// </summary>
        private int GetMaxFps(List<BDProfileInfo> profiles, bool isH265)
        {
            var str = (fwVersion.Suffix == "RP" && fwVersion >= fwWithNewFpsLogic && !(enabledProfilesCount > 2)) ? 
                (isH265 ? h265 : h264) + ConcatResVal(profiles) : String.Empty;

            var capacity =
                XmlParser.Instance.GetCamInfo(this.fwVersion, deviceModel, XmlRequests.HighFpsCapacity, enabledProfilesCount.ToString() + str);

            int fpsCapacity = Convert.ToInt32(String.IsNullOrEmpty(capacity) ? "0" : capacity);

            if (highResFps == 0)
            {
                highResFps = Convert.ToInt32(XmlParser.Instance.GetCamInfo(this.fwVersion, deviceModel, XmlRequests.MaxFrameRate, tvSystemStr));
            }

            if (str != String.Empty)
                return profilesCapacity.SumResCapacity > fpsCapacity ? this.highResFps : this.maxFps;

            return profilesCapacity.MaxProfileCapacity > fpsCapacity ? this.highResFps : this.maxFps;
        }

        /// <summary>
        /// The do-while appends profile 0 at least once and stops before index enabledProfilesCount
        /// - 1, so with two enabled profiles only profile 0's representation is included.
        /// </summary>
        private String ConcatResVal(List<BDProfileInfo> profiles)
        {
            var sb = new StringBuilder();
            
            int i = 0;
            do
            {
                sb.Append("/" + profiles[i].Resolution.Representation);
                i++;
            }
            while (i + 1 < enabledProfilesCount);
            return sb.ToString();
        }

        /// <summary>
        /// Drops the top available resolution, moving the current resolution to the next entry when
        /// it was the top, and repeats until the remaining budget exceeds this profile's cost at
        /// the new top resolution and current frame rate. With one resolution left the profile is
        /// disabled and false is returned. GetCapacityForProfile also stores that cost.
        /// </summary>
        private bool DecreaseResolutions(List<BDProfileInfo> profiles, int index)
        {
            var curProfile = profiles[index];
            var decreased = true;
            const int shift = 1;
            do
            {
                if (curProfile.AvailableResolutions.Count > shift)
                {
                    if (curProfile.AvailableResolutions[0] == curProfile.Resolution)
                        curProfile.Resolution = curProfile.AvailableResolutions[shift];
                    curProfile.AvailableResolutions.RemoveAt(0);
                }
                else
                {
                    return curProfile.IsEnable = false;
                }
                decreased = profilesCapacity.GetRemainCapacityForProfile(index) - profilesCapacity.GetCapacityForProfile(profiles, index, true) <= 0;
    }
            while (decreased);
            return true;
        }

        /// <summary>
        /// Default values come from the ProfileDefaultSettings XML node for this firmware and
        /// model.
        /// </summary>
        public override void ResetToDefault(IEnumerable<VideoProfileInfo> profilesToReset)
        {
            SetDefaultValues(profilesToReset.Cast<BDProfileInfo>().ToList(), XmlParser.Instance.GetXmlNode(fwVersion, deviceModel, XmlRequests.ProfileDefaultSettings));
        }
        
        /// <summary>
        /// Holds a total budget and, per profile position, a cost of coefficient times integer
        /// frame rate; a profile's remainder is the total minus the costs stored for positions
        /// before it.
        /// </summary>
        [Serializable]
        class ProfilesCapacity
        {
            /// <summary>
            /// Once any lookup answers "count", every later coefficient is computed from the pixel
            /// count without further lookups.
            /// </summary>
            private bool countableCoefficient = false;
            private Int32 totalCapacity = 0;
            
            public Int32 TotalCapacity
            {
                get { return totalCapacity; }
                set
                {
                    // Non-positive values are ignored, so a zero lookup never clears the budget.
                    if (value > 0 && totalCapacity != value)
                        totalCapacity = value;
                }
            }
            public Int32 MaxProfileCapacity { get; private set; }
            public Int32 SumResCapacity { get; private set; }

            private Int32[] capacityArray;
            private XmlResolutionCombinations owner;

            public ProfilesCapacity(XmlResolutionCombinations owner, Int32 capacity, Int32 profilesCount) : this(owner, profilesCount)
            {
                this.totalCapacity = capacity;
            }

            public ProfilesCapacity(XmlResolutionCombinations owner, Int32 profileCount)
            {
                this.owner = owner;
                this.capacityArray = new Int32[profileCount];
            }

            /// <summary>
            /// A capacity of 0 or less keeps the current total; stored costs survive when the array
            /// length already matches.
            /// </summary>
            public void ReInit(Int32 profileCount, Int32 capacity)
            {
                if (capacityArray.Length != profileCount)
                    this.capacityArray = new Int32[profileCount];
                if (capacity > 0)
                    this.totalCapacity = capacity;
            }

            /// <summary>
            /// Коэффициент разрешения - количество дискрет, израсходованное на обработку разрешения.
            /// </summary>
            /// <param name="resolution">Разрешение</param>
            /// <returns>Коэффициент разрешения</returns>
            public Int32 GetResolutionCoefficient(VideoResolution resolution)
            {
                // Pixel count divided by 256 with integer division, e.g. 1920x1080 gives 8100;
                // used when the lookup answers "count" or nothing, otherwise the looked-up value
                // is parsed as the coefficient.
                if (countableCoefficient)
                    return resolution.Width * resolution.Height / 256;

                var capString = XmlParser.Instance.GetCamInfo(owner.fwVersion, owner.deviceModel, XmlRequests.ResolutionCoefficient, resolution.Representation);
                
                if (capString == "count" || capString == null)
                {
                    if(!countableCoefficient && capString == "count")
                        countableCoefficient = true;
                    return resolution.Width * resolution.Height / 256;
                }
                return Convert.ToInt32(capString);
            }

            /// <summary>
            /// Recomputes costs from position start up to the enabled count, while positions before
            /// start keep their stored costs and only reduce the running total. Start 0 also resets
            /// MaxProfileCapacity and SumResCapacity, which otherwise keep accumulating. Returns
            /// false at the first position that overdraws the budget, leaving later positions with
            /// their previous costs; checkMaxAvailable charges the top available resolution instead
            /// of the current one.
            /// </summary>
            public Boolean ReSetCapacity(Int32 start, List<BDProfileInfo> profiles, Boolean checkMaxAvailable = false)
            {
                var count = profiles.Count(p => p.IsEnable);
                int curCapacity = totalCapacity;

                if (start == 0)
                    MaxProfileCapacity = SumResCapacity = 0;

                if (start > 0)
                {
                    for (int i = 0; i < start; i++)
                    {
                        curCapacity -= capacityArray[i];
                    }
                }

                for (int i = start; i < count; i++)
                {
                    if (profiles[i].IsEnable)
                        capacityArray[i] = GetResolutionCoefficient(checkMaxAvailable
                            ? profiles[i].AvailableResolutions[0]
                            : profiles[i].Resolution);
                    else
                        capacityArray[i] = 0;
                    // Max and sum use the coefficient before the frame-rate multiply, so GetMaxFps
                    // compares resolution size rather than frame load.
                    SumResCapacity += capacityArray[i];
                    if (capacityArray[i] > MaxProfileCapacity)
                    {
                        MaxProfileCapacity = capacityArray[i];
                    }
                    // Fractional frame rates are truncated, e.g. 12.5 counts as 12.
                    capacityArray[i] *= (int)profiles[i].FrameRate;
                    curCapacity -= capacityArray[i];
                    if (curCapacity < 0)
                        return false;
                }
                return curCapacity >= 0;
            }

            /// <summary>
            /// E.g. a total of 100000 with stored costs of 40000 and 20000 at positions 0 and 1
            /// leaves 40000 for index 2.
            /// </summary>
            public Int32 GetRemainCapacityForProfile(Int32 index)
            {
                Int32 i = 0;
                for (int j = 0; j < index; j++)
                    i += capacityArray[j];
                return totalCapacity - i;
            }

            /// <summary>
            /// Also overwrites the stored cost at this position, which later remainder calculations
            /// use.
            /// </summary>
            public int GetCapacityForProfile(List<BDProfileInfo> profiles, int index, Boolean checkMaxAvailable = false)
            {
                capacityArray[index] = GetResolutionCoefficient(checkMaxAvailable
                                        ? profiles[index].AvailableResolutions[0]
                                        : profiles[index].Resolution)*(int) profiles[index].FrameRate;
                return capacityArray[index];
            }
        }
    }
}
