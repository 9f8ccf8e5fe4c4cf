/*
 * Base for BD-series settings range updaters. It holds the device model, firmware version and TV
 * system, and adds shared logic for two jobs: fitting per-profile bitrate caps under a device-wide
 * total, and applying default profile values from an XML node. The total limit is read through
 * XmlParser on the first RegulateBitrateLimits call and then cached. Subclasses supply the
 * resolution, frame-rate and reset logic through the abstract members, and SetDefaultValues calls
 * two of these when a default stream format is applied.
 */
using Peldatro.Camera;
using Schedule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Peldatro.BDSeries
{
    [Serializable]
    public abstract class BDBaseSettingsRangeUpdater : ISettingsRangeUpdater
    {
        public const int mjpegLimit = 2040;
        protected Peldatro.AudioVideoFormats.TVSystem tvSystem = Peldatro.AudioVideoFormats.TVSystem.NONE;
        protected int maxBitrate;
        /// <summary>
        /// null means the limit has not been read yet; -1 after loading means the device has no
        /// total limit.
        /// </summary>
        protected int? totalBitrateLimit = null;
        protected readonly string deviceModel;
        protected string tvSystemStr;
        protected BDFirmwareVersion fwVersion;

        public BDBaseSettingsRangeUpdater(FirmwareVersion fwVersion, Peldatro.AudioVideoFormats.TVSystem tvSystem, string tvSystemStr, string model)
        {
            // The argument must be a BDFirmwareVersion: null throws ArgumentNullException, and any
            // other firmware type fails the cast.
            this.fwVersion = ((BDFirmwareVersion)fwVersion) ?? throw new ArgumentNullException("fwVersion");
            this.tvSystem = tvSystem;
            this.tvSystemStr = tvSystemStr;
            this.deviceModel = model;
        }

        public abstract void ResetToDefault(IEnumerable<VideoProfileInfo> profiles);
        public abstract bool UpdateAvailableResolutions(IEnumerable<VideoProfileInfo> profiles);
        public abstract bool UpdateMaxFrameRate(IEnumerable<VideoProfileInfo> profiles);

        /// <summary>
        /// Регулирует значение битрейта если сумма отдельных битрейтов превышает общий или меньше его в случаее режима представлений
        /// </summary>
        public bool RegulateBitrateLimits(List<VideoProfileInfo> profiles)
        {
            // Read once per instance. A value that cannot be parsed is stored as -1, so later
            // calls return false at once without reading again.
            if (!totalBitrateLimit.HasValue)
                totalBitrateLimit = int.TryParse(XmlParser.Instance.GetCamInfo(fwVersion, deviceModel, XmlRequests.BitrateTotalLimit), out int lim) ? lim : -1;

            if (totalBitrateLimit == -1)
                return false;

            // These two types sum every profile, disabled ones included; any other updater counts
            // only enabled profiles.
            bool IsCombination = (this is ResolutionCombinations) || (this is CarriedToXmlResolutionCombinations);

            bool retVal = false;

            int sum = 0;

            if (IsCombination)
                sum = profiles.Sum(p => p.Bitrate);
            else
                sum = profiles.Where(p => p.IsEnable).Sum(p => p.Bitrate);

            // The sum minus the limit: positive when over the total, zero or negative when under
            // it.
            int excess = sum - totalBitrateLimit ?? 0;

            // Over the limit, profiles are walked from the last down to index 1, so the first
            // profile is never reduced, and MJPEG profiles are skipped. An enabled profile's
            // MaxBitrate is first set to its current Bitrate and then cut by the remaining excess,
            // but never below MinBitrate. Example: limit 10000, bitrates 6000, 4000 and 3000,
            // MinBitrate 500. The excess is 3000; the third cap drops to 500 (excess now 500),
            // then the second to 3500 (excess 0). This branch always returns true.
            if (sum > totalBitrateLimit)
            {
                //Отрицательно значение - битрейт занижен, положительное - завышен
                int oldBitrate = 0, deltaBitrate = 0;
                retVal = excess > 0;
                for (int i = (profiles.Count - 1); i > 0; i--)
                {
                    if (profiles[i].VideoFormat != AudioVideoFormats.StreamFormat.MJPEG)
                    {
                        if (profiles[i].IsEnable)
                        {
                            if (excess > 0)
                            {
                                // Only the cap changes here; the Bitrate itself is left as it is.
                                profiles[i].MaxBitrate = oldBitrate = profiles[i].Bitrate;

                                if (profiles[i].MaxBitrate - excess >= profiles[i].MinBitrate)
                                {
                                    profiles[i].MaxBitrate -= excess;
                                    excess -= oldBitrate - profiles[i].MaxBitrate;
                                }
                                else
                                {
                                    if (profiles[i].MaxBitrate > profiles[i].MinBitrate)
                                    {
                                        deltaBitrate = profiles[i].MaxBitrate - profiles[i].MinBitrate;
                                        profiles[i].MaxBitrate -= deltaBitrate;
                                        excess -= deltaBitrate;
                                    }
                                    else
                                        continue;
                                }
                            }
                            else
                            {
                                // Once the excess is exactly zero, the next enabled profile whose
                                // Bitrate is below its cap has the cap lowered to that Bitrate,
                                // and the walk ends.
                                if (excess == 0 && profiles[i].Bitrate < profiles[i].MaxBitrate)
                                {
                                    profiles[i].MaxBitrate = profiles[i].Bitrate;
                                    break;
                                }
                            }
                        }
                        else if (IsCombination)
                        {
                            // In combination mode a disabled profile still counts toward the sum,
                            // so its Bitrate is dropped to MinBitrate and the amount freed is
                            // taken off the excess.
                            excess -= (profiles[i].Bitrate - profiles[i].MinBitrate);
                            profiles[i].Bitrate = profiles[i].MinBitrate;
                        }
                    }
                }
            }
            else if (sum <= totalBitrateLimit)
            {
                // At or under the limit, the unused headroom is handed out in profile order to
                // enabled non-MJPEG profiles whose cap is below maxBitrate. Example: maxBitrate
                // 8000, headroom 1000, caps 7500 and then 6000. The first cap rises to 8000
                // (headroom 500), the second to 6500, and the loop stops once headroom reaches
                // zero.
                excess = (totalBitrateLimit ?? 0) - sum;
                foreach (var profile in profiles)
                {
                    if (profile.IsEnable && profile.VideoFormat != AudioVideoFormats.StreamFormat.MJPEG && profile.MaxBitrate < maxBitrate)
                    {
                        // Profile index 3 is passed over when the headroom equals exactly the gap
                        // between its cap and its Bitrate.
                        if (profile.Index == 3 && excess == (profile.MaxBitrate - profile.Bitrate))
                            continue;

                        int tempLim = maxBitrate - profile.MaxBitrate;

                        if (tempLim > excess)
                        {
                            // Clamps the raise to the remaining headroom; after this line tempLim
                            // equals excess.
                            tempLim -= tempLim - excess;
                        }

                        profile.MaxBitrate += tempLim;

                        excess -= tempLim;

                        retVal = true;

                        if (excess == 0)
                            break;
                    }

                }
            }
            return retVal;
        }

        /// <summary>
        /// Applies defaults from the child elements of defNode, matched by element name and applied
        /// in document order. For most elements the first attribute is either "general", which
        /// applies the value to every profile, or a 1-based profile number. "enabled" always takes
        /// a number, while "qfactor" and "rateControlMode" always apply to all profiles. Elements
        /// without attributes and unknown names are ignored, and a null node does nothing.
        /// </summary>
        protected void SetDefaultValues(List<BDProfileInfo> profiles, XmlNode defNode)
        {
            if (defNode == null)
                return;

            foreach (XmlNode node in defNode.ChildNodes)
            {
                if (node.Attributes != null && node.Attributes.Count > 0)
                    switch (node.Name)
                    {
                        case "enabled":
                            profiles[Convert.ToInt32(node.Attributes[0].InnerText) - 1].IsEnable = Convert.ToBoolean(node.InnerText);
                            break;
                        case "encodedType":

                            // A format name that does not parse skips the element.
                            if (!Enum.TryParse(node.InnerText, true, out AudioVideoFormats.StreamFormat videoStFormat))
                                break;

                            if (node.Attributes[0].InnerText == "general")
                                profiles.ForEach((p) => { p.VideoFormat = videoStFormat; });
                            else
                                profiles[Convert.ToInt32(node.Attributes[0].InnerText) - 1].VideoFormat = videoStFormat;

                            // The subclass range updates run right after a format change, before
                            // any later element is applied.
                            this.UpdateAvailableResolutions(profiles);
                            this.UpdateMaxFrameRate(profiles);

                            break;
                        case "resolution":

                            // The name is looked up using the first profile's TV system, whichever
                            // profile it is applied to.
                            BDSeriesVideoResolutionFps resFpsVal = BDSeriesVideoResolutionFps.GetResolutionFpsByName(node.InnerText, profiles[0].TVFormat);

                            if (node.Attributes[0].InnerText == "general")
                                profiles.ForEach((p) => { p.Resolution = resFpsVal; });
                            else
                                profiles[Convert.ToInt32(node.Attributes[0].InnerText) - 1].Resolution = resFpsVal;
                            break;
                        case "frameRate":

                            int fpsVal = 0;

                            // Child elements are matched when their first attribute equals the
                            // lowercased TV system name of the first profile. If no child matches,
                            // or the matched value is 0, the last child's text is used. This also
                            // covers an element holding only a number, since that text node is its
                            // only child and has no attributes.
                            if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                            {
                                foreach (XmlNode childNode in node.ChildNodes)
                                {
                                    if (childNode.Attributes != null && childNode.Attributes.Count > 0)
                                    {
                                        if ((profiles[0].TVFormat.ToString().ToLower() == childNode.Attributes[0].InnerText))
                                        {
                                            fpsVal = Convert.ToInt32(childNode.InnerText);
                                            break;
                                        }
                                    }
                                }

                                if (fpsVal == 0)
                                {
                                    fpsVal = Convert.ToInt32(node.LastChild.InnerText);
                                }
                            }
                            else
                            {
                                fpsVal = Convert.ToInt32(node.InnerText);
                            }

                            if (node.Attributes[0].InnerText == "general")
                                profiles.ForEach((p) => { p.FrameRate = fpsVal; });
                            else
                            {
                                int profIndex = Convert.ToInt32(node.Attributes[0].InnerText) - 1;
                                profiles[profIndex].FrameRate = fpsVal;
                            }
                            break;
                        case "videoKeyFrameInterval":

                            int videoKeyFrameIntervalVal = Convert.ToInt32(node.InnerText);

                            if (node.Attributes[0].InnerText == "general")
                                profiles.ForEach((p) => { p.VideoKeyFrameInterval = videoKeyFrameIntervalVal; });
                            else
                                profiles[Convert.ToInt32(node.Attributes[0].InnerText) - 1].VideoKeyFrameInterval = videoKeyFrameIntervalVal;
                            break;
                        case "qfactor":

                            byte qFactorVal = Convert.ToByte(node.InnerText);

                            profiles.ForEach((p) => { p.MjpegQFactor = qFactorVal; });
                            break;
                        case "rateControlMode":

                            if (!Enum.TryParse(node.InnerText, true, out VideoSource.RateControl rateControlVal))
                                break;

                            profiles.ForEach((p) => { p.RateControl = rateControlVal; });
                            break;
                        case "bitrate":
                            // The text is converted again for each profile inside the lambda.
                            if (node.Attributes[0].InnerText == "general")
                                profiles.ForEach((p) => { p.Bitrate = Convert.ToInt32(node.InnerText); });
                            else
                                profiles[Convert.ToInt32(node.Attributes[0].InnerText) - 1].Bitrate = Convert.ToInt32(node.InnerText);
                            break;
                        default:
                            break;
                    }
            }
        }
    }
}
