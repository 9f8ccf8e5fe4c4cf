/*
 * Describes which combinations of stream resolutions a camera allows, and adjusts profile frame
 * rates and resolutions to fit them. Each MultyStreamDescriptionItem parses one comma-separated
 * combination, where position i holds the resolution for profile i, and can also carry a required
 * resolution per profile index. AbstractResolutionCombinations gets its list of items from the
 * subclass through GetResolutionsForStreamType, loading it the first time it is read. It then uses
 * the list to snap profile resolutions onto a matching combination. Its frame-rate helpers convert
 * each resolution's stored maximum into the value that fits the profile's PAL or NTSC system.
 */
using Peldatro.Camera;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoSource;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// One allowed set of stream resolutions; the entry at index i in ResolutionDescriptions
    /// belongs to profile i.
    /// </summary>
    [Serializable]
    public class MultyStreamDescriptionItem
    {
        /// <summary>
        /// Maps a profile index to the resolution that profile must use. It stays null unless the
        /// three-argument constructor sets it, and while null every check passes.
        /// </summary>
        public Dictionary<int, BDSeriesVideoResolutionFps> requirements { get; }
        public List<BDSeriesVideoResolutionFps> ResolutionDescriptions = new List<BDSeriesVideoResolutionFps>();

        public MultyStreamDescriptionItem(string description, Peldatro.AudioVideoFormats.TVSystem tVSystem)
        {
            // Empty pieces are dropped, so "A,,B" yields two entries.
            string[] resNames = description.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < resNames.Length; i++)
            {
                try
                {
                    // Each name is looked up for the given TV system. A name with no match is kept
                    // as a new entry built from the name and an empty string.
                    ResolutionDescriptions.Add(BDSeriesVideoResolutionFps.GetResolutionFpsByName(resNames[i], tVSystem) ?? new BDSeriesVideoResolutionFps(resNames[i], ""));
                }
                catch (Exception ex)
                {
                    // Any failure during lookup is rethrown with the offending name attached.
                    throw new ParseResolutionException(resNames[i], ex);
                }
            }

        }
        public MultyStreamDescriptionItem(string description, Peldatro.AudioVideoFormats.TVSystem tVSystem, Dictionary<int, BDSeriesVideoResolutionFps> req) : this(description, tVSystem)
        {
            requirements = req;
        }

        /// <summary>
        /// Returns true when there are no requirements, or none for this profile index. Otherwise
        /// the given resolution must equal the stored one under ==.
        /// </summary>
        public bool CheckMeetsRequirements(int profileIndex, Peldatro.AudioVideoFormats.VideoResolution resolution)
        {
            if (requirements is null || !requirements.ContainsKey(profileIndex))
                return true;
            else
            {
                return requirements.ContainsKey(profileIndex) && requirements[profileIndex] == resolution;
            }
        }
    }

    /// <summary>
    /// Base for devices whose streams may only use listed resolution combinations. Subclasses
    /// supply the combinations per stream type, the portrait variants and the filtering of
    /// available resolutions.
    /// </summary>
    [Serializable]
    public abstract class AbstractResolutionCombinations : BDBaseSettingsRangeUpdater
    {
        protected VideoSource.IRequestTimeout requestTimeout;
        private List<MultyStreamDescriptionItem> multyStreamDescriptions;
        protected StreamType streamType = StreamType.Undefined;

        public AbstractResolutionCombinations(VideoSource.IRequestTimeout requestTimeout, FirmwareVersion fwVersion, StreamType type, Peldatro.AudioVideoFormats.TVSystem tvSystem, string tvSystemStr, string model) : base(fwVersion, tvSystem, tvSystemStr, model)
        {
            this.requestTimeout = requestTimeout;
            this.streamType = type;
        }

        protected abstract List<MultyStreamDescriptionItem> GetResolutionsForStreamType(StreamType type);

        public abstract List<MultyStreamDescriptionItem> MultyStreamDescriptionsPortrate { get; }

        public abstract List<BDSeriesVideoResolutionFps> GetAvailableResolutions(List<string> selectedResolutions);

        public bool PartialFps { get; set; } = false;

        /// <summary>
        /// Filled on first read from GetResolutionsForStreamType(streamType). Assigning null makes
        /// the next read reload it, while assigning a list keeps that list until
        /// UpdateMultyStreamDescriptionsByStreamType replaces it.
        /// </summary>
        public List<MultyStreamDescriptionItem> MultyStreamDescriptions
        {
            get
            {
                if (multyStreamDescriptions is null)
                {
                    UpdateMultyStreamDescriptionsByStreamType(streamType);
                }

                return multyStreamDescriptions;
            }
            set
            {
                multyStreamDescriptions = value;
            }
        }

        /// <summary>
        /// The collection overload does nothing and reports no change; frame rates are worked out
        /// through the per-profile overloads below.
        /// </summary>
        public override bool UpdateMaxFrameRate(IEnumerable<VideoProfileInfo> profiles)
        {
            return false;
        }

        /// <summary>
        /// Находит значение максимальной частоты кадров для переданного профиля и конфигурации разрешений
        /// </summary>
        protected virtual int UpdateMaxFrameRate(BDProfileInfo profile)
        {
            // Only entries whose Name equals the profile's ResolutionDescription count. Under PAL,
            // a stored 0 becomes 25, 60 becomes 50, and 15 becomes 13 unless IsRightFps or
            // PartialFps is set. Under NTSC, 0 becomes 30. Other values pass through unchanged,
            // and any other TV format leaves the result at 0. Example under PAL: matching entries
            // 60 and then 25, where the second is the current representation, map to 50 and 25, so
            // 50 is returned.
            int maxfps = 0, tempfps = 0;
            foreach (BDSeriesVideoResolutionFps fResol in profile.AvailableResolutions)
            {
                if (profile.ResolutionDescription == fResol.Name)
                {
                    if (profile.TVFormat == Peldatro.AudioVideoFormats.TVSystem.PAL)
                    {
                        if (fResol.MaxFrameRate == 0)
                        {
                            tempfps = 25;
                        }
                        else if (fResol.MaxFrameRate == 60)
                        {
                            tempfps = 50;
                        }
                        else if (fResol.MaxFrameRate == 15 && !profile.IsRightFps && !PartialFps)
                        {
                            tempfps = 13;
                        }
                        else
                        {
                            tempfps = fResol.MaxFrameRate;
                        }
                    }
                    else if (profile.TVFormat == Peldatro.AudioVideoFormats.TVSystem.NTSC)
                    {
                        if (fResol.MaxFrameRate == 0)
                        {
                            tempfps = 30;
                        }
                        else
                        {
                            tempfps = fResol.MaxFrameRate;
                        }
                    }
                    if (maxfps < tempfps)
                    {
                        maxfps = tempfps;
                    }

                    // Scanning stops at the entry equal to the profile's current resolution, so
                    // matching entries listed after it are not considered.
                    if (fResol.Representation == profile.Resolution.Representation)
                    {
                        return maxfps;
                    }
                }
            }
            return maxfps;
        }

        /// <summary>
        /// Обновляет значения максимальной частоты кадров в переданном списке разрешений для профиля
        /// </summary>
        protected virtual void UpdateMaxFrameRate(BDProfileInfo profile, List<BDSeriesVideoResolutionFps> list)
        {
            // tmpFps uses the same PAL/NTSC mapping as the single-profile overload above.
            int tmpFps = 0;
            foreach (BDSeriesVideoResolutionFps fResol in list)
            {
                if (profile.TVFormat == Peldatro.AudioVideoFormats.TVSystem.PAL)
                {
                    if (fResol.MaxFrameRate == 0)
                    {
                        tmpFps = 25;
                    }
                    else if (fResol.MaxFrameRate == 60)
                    {
                        tmpFps = 50;
                    }
                    else if (fResol.MaxFrameRate == 15 && !profile.IsRightFps && !PartialFps)
                    {
                        tmpFps = 13;
                    }
                    else
                    {
                        tmpFps = fResol.MaxFrameRate;
                    }
                }
                else if (profile.TVFormat == Peldatro.AudioVideoFormats.TVSystem.NTSC)
                {
                    if (fResol.MaxFrameRate == 0)
                    {
                        tmpFps = 30;
                    }
                    else
                    {
                        tmpFps = fResol.MaxFrameRate;
                    }
                }

                // An entry is rewritten only when the mapped rate is nonzero and differs from its
                // stored rate. Under PAL, a stored 60 triggers UpdateRepresentation(50), while a
                // stored 25 is left alone.
                if (tmpFps != 0 && tmpFps != fResol.MaxFrameRate)
                    fResol.UpdateRepresentation(tmpFps);
            }
        }

        /// <summary>
        /// Leaves the profiles unchanged.
        /// </summary>
        public override void ResetToDefault(IEnumerable<VideoProfileInfo> profilesToReset)
        {
        }

        /// <summary>
        /// Reloads the cached list for the given type without changing the streamType field. If the
        /// list is later set to null, the getter reloads it using streamType.
        /// </summary>
        public void UpdateMultyStreamDescriptionsByStreamType(StreamType type)
        {
            multyStreamDescriptions = GetResolutionsForStreamType(type);
        }

        /// <summary>
        /// Picks the first combination where, for every profile position i, the i-th resolution
        /// name starts with profile i's ResolutionDescription. It then copies that combination's
        /// resolutions into the profiles and stops. When no combination matches, the profiles keep
        /// their resolutions. An empty profile list matches the first combination and changes
        /// nothing. Every profile is cast to BDProfileInfo.
        /// </summary>
        public void ProfileResolutionCorrection(List<VideoProfileInfo> profiles)
        {
            int correctCount;
            foreach (MultyStreamDescriptionItem msd in MultyStreamDescriptions)
            {
                correctCount = 0;

                for (int i = 0; i < profiles.Count; i++)
                {
                    // This is a prefix test, so a description "X" accepts any name beginning with
                    // "X". The first mismatching position abandons this combination.
                    if (!msd.ResolutionDescriptions[i].Name.StartsWith((profiles[i] as BDProfileInfo).ResolutionDescription))
                    {
                        break;
                    }
                    correctCount++;
                }
                if (correctCount == profiles.Count)
                {
                    for (int j = 0; j < profiles.Count; j++)
                    {
                        (profiles[j] as BDProfileInfo).Resolution = msd.ResolutionDescriptions[j];
                    }
                    return;
                }
            }
        }
    }
}
