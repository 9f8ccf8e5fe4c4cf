/*
 * Reads a camera's parameter and option lists over HTTP, builds its stream profiles from them, and
 * turns edits to those profiles back into a param.cgi update query. RefreshAvailableProfiles
 * fetches both responses and passes them to the XML or HTML builder, depending on the
 * profile-management mode. The result is stored through the Profiles setter, which also pushes it
 * to the joint-use parameters under jointUseElementLock. GetRequestStr_XmlProfiles and
 * GetRequestStr_HtmlProfiles compare Profiles with Profiles.EditingProfiles and emit only the
 * fields that changed. They set NeedReconnect when enable state, format or resolution is
 * rewritten, and CalculateResolutionForSaving builds the per-stream resolution token they write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Text;
using System.Globalization;
using VideoSource;
using Peldatro.AudioVideoFormats;
using System.Net.Http.Headers;
using Peldatro.Net;
using Peldatro.Camera;
using Peldatro.WebSourceView;

namespace Peldatro.BDSeries
{
	public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
	{
		/// <summary>
		/// Builds the profile set from two flat dictionaries: values holds the camera's current
		/// parameters and options holds their allowed ranges. It reuses the existing profiles
		/// object if there is one, emptying it first, so callers holding that reference see the
		/// refreshed contents.
		/// </summary>
		private DeviceProfiles GetHtmlProfiles (IDictionary values, IDictionary options)
		{
			List<string> resolutionNames = null;
			string[] videoFormatsStrings = null;
			string[] fpsStrings = null;
			string[] bitratesStrings = null;
			List<double> fpsList = null;

			var tempProfiles = profiles ?? new BDDeviceProfiles(conString, MinActiveProfileCount, MaxActiveProfileCount);
			var streamList = new List<BDProfileInfo>();
			// Removing the handler before adding it keeps exactly one subscription when the same
			// profiles object is rebuilt on every refresh.
			tempProfiles.CurrentProfileChanged -= CurrentProfileChanged;
			tempProfiles.CurrentProfileChanged += CurrentProfileChanged;
			tempProfiles.Clear();
			
			int profileIndex = 0;
			string key = string.Empty;

			TVSystem detectedTvSystem = default(TVSystem);
			// If the camera reports no detected type, the TV system stays at the enum default and
			// is passed as such to resolution lookup and the settings ranges.
			if (values.Contains(detectedTypeKey))
			{
				detectedTvSystem = BDSettingsContainer.ParseTVSystem(values[detectedTypeKey].ToString().ToLower());
			}

			key = "root.image.i0.appearance.resolution";
			if (values.Contains(key))
			{
				// There is one entry per stream slot, and an entry of "disable" marks a slot that
				// is off.
				resolutionNames = values[key].ToString().Split(',').ToList();
			}
			key = "root.properties.image.format";
			if (values.Contains(key))
			{
				videoFormatsStrings = values[key].ToString().Split(',');
			}

			// Names that do not parse case-insensitively as StreamFormat are left out here. The
			// same name reaching Enum.Parse inside the loop throws and is rethrown as
			// GetProfileConfigException.
			AvailableStreamFormats.Clear();
			foreach (string videoStreamFormatStr in videoFormatsStrings)
			{
				StreamFormat resultFormat;
				if (Enum.TryParse(videoStreamFormatStr, true, out resultFormat))
				{
					AvailableStreamFormats.Add(resultFormat);
				}
			}
			string currentVideoStreamFormat = string.Empty;
			// Each resolution entry becomes one profile. When there are more resolutions than
			// formats, the last format read is reused: with resolutions "a,b,c" and formats
			// "h264,mjpeg", the third entry is treated as mjpeg.
			for (int i = 0; i < resolutionNames.Count; i++)
			{
				if (i < videoFormatsStrings.Length)
				{
					currentVideoStreamFormat = videoFormatsStrings[i];
				}
				try 
				{
					string key0 = currentVideoStreamFormat;
					// Counts the H264 profiles already added; the count serves as the key suffix
					// and as the H264 insertion position. With two H264 profiles already present,
					// key0 becomes "h264_3". The suffix is added to whatever the current format is
					// whenever the count is above zero.
					int curJpegCount = tempProfiles.Count(p => p.VideoFormat == StreamFormat.H264);
					StreamFormat currentVideoStreamEnum = (StreamFormat)Enum.Parse(typeof(StreamFormat), currentVideoStreamFormat, true);

					if (curJpegCount > 0)
					{
						key0 += "_" + (curJpegCount + 1);
					}

					// With four resolution entries, MJPEG gets index 3, MPEG4 gets index 2 and
					// H264 profiles get 0, 1 in order of appearance.
					if (currentVideoStreamEnum == StreamFormat.MJPEG)
					{
						profileIndex = resolutionNames.Count() - 1;
					}
					else if (currentVideoStreamEnum == StreamFormat.MPEG4)
					{
						profileIndex = resolutionNames.Count() - 2;
					}
					else if (currentVideoStreamEnum == StreamFormat.H264)
					{
						profileIndex = curJpegCount;
					}

					var bdProfile = new BDProfileInfo(profileIndex, currentSettings.BDVideoSettings.ProfileType);
				
					// Frame-rate options are used only when they form a comma list. Each entry is
					// parsed with the invariant culture, and MaxFramerate comes from the last
					// entry.
					if (options.Contains("root.framerate." + key0) && options["root.framerate." + key0].ToString().Contains(","))
					{
						fpsStrings = options["root.framerate." + key0].ToString().Split(',');
						if (fpsStrings != null && fpsStrings.Count() > 0)
						{
							fpsList = new List<double>();
							foreach (var s in fpsStrings)
								fpsList.Add(Convert.ToDouble(s.Replace(',', '.'), CultureInfo.InvariantCulture));
							bdProfile.AvailableFps = fpsList;
                        }
						bdProfile.MaxFramerate = Convert.ToInt32(fpsStrings.Last());
					}
					// On cameras flagged IsBadMultiStreamDescriptions that lack a per-stream frame
					// rate, maxfps is used, and min and max are pinned to it.
					if (values.Contains("root.framerate." + key0))
					{
						bdProfile.FrameRate = Convert.ToSingle(values["root.framerate." + key0]);
					}
					else if (IsBadMultiStreamDescriptions)
					{
						bdProfile.FrameRate = Convert.ToSingle(values["root.image.i0.ratecontrol.maxfps"]);
						bdProfile.MaxFramerate = bdProfile.MinFramerate = (int)bdProfile.FrameRate;
					}
						
					key = "root.image.i0.appearance." + key0 + "bitrate";
					if (values.Contains(key))
					{
						bdProfile.Bitrate = Convert.ToInt32(values[key]);
					}
					int maxBitrate;
					int minBitrate;
					// Bitrate limits come first from the model/firmware table, and both limits
					// must parse. Otherwise the option range "min-max" is split, so
					// "20000-4000000" gives min 20000 and max 4000000.
					if (Int32.TryParse(XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.BitrateMax), out maxBitrate) && Int32.TryParse(XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.BitrateMin), out minBitrate))
					{
						bdProfile.MaxBitrate = maxBitrate;
						bdProfile.MinBitrate = minBitrate;
					}
					else
					{
						key = "root.image.i0.appearance." + key0 + "bitrate";
						if (options.Contains(key) && options[key].ToString().Contains("-"))
						{
							bitratesStrings = options[key].ToString().Split('-');
							bdProfile.MinBitrate = Convert.ToInt32(bitratesStrings[0]);
							bdProfile.MaxBitrate = Convert.ToInt32(bitratesStrings[1]);
						}
					}
				
					key = "root.image.i0.ratecontrol." + key0 + "mode";
					RateControl rateControl;
					if (values.Contains(key) && Enum.TryParse(values[key].ToString(), true, out rateControl))
					{
						bdProfile.RateControl = rateControl;
					}
				
					key = "root.frameskip." + key0;
					if (values.Contains(key))
					{
						// The "0" prefix lets an empty value convert to 0, while "5" becomes "05"
						// and converts to 5.
						bdProfile.FrameSkip = Convert.ToInt32("0" + values[key]);
					}
						
					key = "root.image.i0.appearance." + key0 + "qfactor";
					if (values.Contains(key))
					{
						bdProfile.MjpegQFactor = Convert.ToByte(values[key]);
					}
						
					key = "root.image.i0.appearance." + key0 + "videokeyframeinterval";
					if (values.Contains(key))
					{
						int frameIntervalMin;
						// Key-frame interval limits come from the model/firmware table and fall
						// back to 2 and 64. They are set only when the camera reports an interval
						// for this stream.
						bdProfile.FrameIntervalMin = Int32.TryParse(XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.FrameIntervalMin), out frameIntervalMin) ? frameIntervalMin : 2;
						int frameIntervalMax;
						bdProfile.FrameIntervalMax = Int32.TryParse(XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.FrameIntervalMax), out frameIntervalMax) ? frameIntervalMax : 64;
						bdProfile.VideoKeyFrameInterval = Convert.ToInt32(values[key]);
					}
				
					bdProfile.VideoFormat = currentVideoStreamEnum;
					bdProfile.TVFormat = detectedTvSystem; 
					// MJPEG streams use the fixed path "jpeg"; other streams use the parameter
					// suffix, such as "h264_2".
					bdProfile.Uri = currentVideoStreamEnum == StreamFormat.MJPEG ? "jpeg" : key0;

					// Disabled slots get no resolution lookup and keep whatever resolution
					// BDProfileInfo starts with.
					if (resolutionNames[i] != "disable")
					{
						bdProfile.Resolution = BDSeriesVideoResolutionFps.GetResolutionFpsByName(resolutionNames[i], detectedTvSystem);
						bdProfile.IsEnable = true;
					}
					else
					{
						bdProfile.IsEnable = false;
					}
                    
					// Ordering keeps H264 profiles at the front in the order they appear and
					// appends MJPEG at the end. MPEG4 goes two places from the end, or to index 0
					// when one profile exists, so with three profiles already present it lands at
					// index 1. Both lists receive the same inserts so they stay aligned.
					if (currentVideoStreamEnum == StreamFormat.H264)
					{
						tempProfiles.Insert(curJpegCount, bdProfile);
						streamList.Insert(curJpegCount, bdProfile);
					}
					else if (currentVideoStreamEnum == StreamFormat.MPEG4)
					{
						tempProfiles.Insert(tempProfiles.Count == 1 ? 0 : tempProfiles.Count - 2, bdProfile);
						streamList.Insert(streamList.Count == 1 ? 0 : streamList.Count - 2, bdProfile);
					}
					else
					{
						tempProfiles.Add(bdProfile);
						streamList.Add(bdProfile);
					}
                    profileIndex++;
                }
				catch (Exception ex)
				{
					// A failure in any stream aborts the whole build and carries the camera IP in
					// the exception.
					throw new GetProfileConfigException(conString.ip, ex);
				}
            }

            // The settings range depends on the camera kind: the old-camera combinations, ranges
            // taken from the XML table for HtmlXmlProfiles, or the regular ResolutionCombinations
            // otherwise.
            if (IsBadMultiStreamDescriptions)
            {
                ((BDProfileInfo)tempProfiles.Current).IsDifferentPermissions = true;
                tempProfiles.SettingsRange = new ResolutionCombinationsForOldCam(conString, FirmwareVersion, detectedTvSystem, NetworkTimeouts, BDProfileInfo.GetAvailableStreamType(streamList), CamModel);
            }
            else if (currentSettings.BDVideoSettings.ProfileType == ProfileManagement.HtmlXmlProfiles)
            {
                var carriedToXmlResolutionCombinations = new CarriedToXmlResolutionCombinations(tempProfiles, FirmwareVersion, CamModel, detectedTvSystem, currentSettings.TVSystemStr);
                if (isEPTZSupported)
                {
                    var correction = "root.fisheye.f0.correction";
                    FisheyeCorrection correctionValue;
                    if (values.Contains(correction) && Enum.TryParse(values[correction].ToString(), true, out correctionValue))
                    {
                        carriedToXmlResolutionCombinations.SetDescriptionToFishEyeLensCorrection(correctionValue);
                        // With Grid fisheye correction and exactly five profiles, at most two can
                        // be active, and profiles 2 and 3 cannot be switched on.
                        if (correctionValue == FisheyeCorrection.Grid && tempProfiles.Count == 5)
                        {
                            tempProfiles.MaxActiveProfilesCount = 2;
                            tempProfiles[2].CanBeTurnedOn = tempProfiles[3].CanBeTurnedOn = false;
                        }

                    }
                }
                tempProfiles.SettingsRange = carriedToXmlResolutionCombinations;
            }
            else
            {
                var bdSeriesProf = tempProfiles;
                var resCombinations = new ResolutionCombinations(tempProfiles, conString, FirmwareVersion, CamModel, detectedTvSystem, currentSettings.TVSystemStr, NetworkTimeouts, BDProfileInfo.GetAvailableStreamType(streamList));
                // Partial frame rates are enabled only for BD46C and BD3570RCV2.
                resCombinations.PartialFps = CamModel.In(BD46C, BD3570RCV2);
                bdSeriesProf.SettingsRange = resCombinations;
            }

            // When the camera's profile names carry no fps, the enabled profiles' resolutions are
            // corrected through the settings range. This happens only when that range is an
            // AbstractResolutionCombinations.
            if (IsNoFpsInProfileName())
            {
                var resCombin = tempProfiles.SettingsRange as AbstractResolutionCombinations;
                if (resCombin != null)
                {
                    resCombin.ProfileResolutionCorrection(tempProfiles.Where(p => p.IsEnable).ToList());
                }
            }

            // The IsRightFps flag is looked up once per model and copied to every profile.
            var rightFps = XmlParser.Instance.GetBoolean(CamModel, "IsRightFps");
            foreach (BDProfileInfo profile in tempProfiles)
            {
                if (IsBadMultiStreamDescriptions)
                    profile.IsDifferentPermissions = true;
                profile.IsRightFps = rightFps;
            }

            // Derived resolution and frame-rate ranges are refreshed after the settings range is
            // attached. The current profile's resolution is then copied into currentSettings so
            // both agree.
            tempProfiles.UpdateAvailableResolutions(false);
            tempProfiles.UpdateMaxFrameRates(false);
            if (tempProfiles.Current != null)
            {
                currentSettings.Resolution.CopyValues(tempProfiles.Current.Resolution);
            }
			return tempProfiles;
		}

		/// <summary>
		/// GetHtmlProfiles changes this list in place with Clear and Add, which does not go through
		/// the setter. The setter ignores the same reference and mirrors a new list to
		/// jointParameters under the lock.
		/// </summary>
		private List<StreamFormat> AvailableStreamFormats
		{
			get
			{
				return availableStreamFormats;
			}
			set
			{
				if (availableStreamFormats == value)
					return;
				availableStreamFormats = value;
				if (jointParameters != null)
				lock (jointUseElementLock)
				{
					jointParameters.AvailableStreamFormats = value;
				}
			}
		}
		
		
		/// <summary>
		/// The getter loads profiles on first use. The setter ignores the same reference and any
		/// value that is not a BDDeviceProfiles, null included. It then gives the new set this
		/// camera's connection string and notifies the joint-use element.
		/// </summary>
		public override Peldatro.Camera.DeviceProfiles Profiles
		{ get
			{
				if (profiles == null)
					RefreshAvailableProfiles();
				return profiles;
			}
			set
			{
				if (profiles == value || !(value is BDDeviceProfiles))
					return;
				profiles = (BDDeviceProfiles)value;
				if (profiles != null)
				{
					profiles.ConString = _conString;
				}
				if (jointParameters != null)
				lock (jointUseElementLock)
				{
					jointParameters.Profiles = (BDDeviceProfiles)value;
					jointUseElement.SendMessage(this, BDJointParametersMessage.AvailableProfiles);
				}
			}
		}

        
        public override void RefreshAvailableProfiles()
        {
            // An unset profile mode is resolved from the model/firmware table, which defaults to
            // None.
            if (currentSettings.BDVideoSettings.ProfileType == ProfileManagement.None)
            {
                currentSettings.BDVideoSettings.ProfileType = XmlParser.Instance.GetEnumCamInfo(FirmwareVersion, CamModel, ProfileManagement.None);
            }

            RefreshAvailableProfiles(currentSettings.BDVideoSettings.ProfileType);
        }

        /// <summary>
        /// Callers may pass an already fetched parameter list. Otherwise the relevant groups are
        /// requested, and the Fisheye group is added only when EPTZ is supported.
        /// </summary>
        public void RefreshAvailableProfiles(ProfileManagement profileManagement, Hashtable options = null)
        {
            try
            {
                if (options == null)
                {
                    options =
                        HttpSource.GetCameraResponse(string.Concat("/cgi-bin/admin/param.cgi?action=list", "&group=Image.I0.Appearance", "&group=Properties.Image.Resolution", "&group=Properties.Image.Format", "&group=Framerate", "&group=Frameskip", "&group=Image.I0.RateControl", "&group=Image.I0.ROI", "&group=ImageSource.I0.Video.DetectedType", isEPTZSupported ? "&group=Fisheye" : string.Empty), conString, NetworkTimeouts, 0, null, default(CancellationToken), null, true).BodyLines;
                }

                // Option ranges are always fetched, even when options were supplied.
                var paramOptionsList = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=options", conString, NetworkTimeouts, 0, null, default(CancellationToken), null, true);

                if (profileManagement == ProfileManagement.XmlProfiles)
                {
                    Profiles = GetXmlProfiles(options, paramOptionsList.BodyLines);
                }
                else
                {
                    Profiles = GetHtmlProfiles(options, paramOptionsList.BodyLines);
                }
            }
            catch(ThreadAbortException) { }
            catch (Exception ex)
            {
                // Thread aborts are swallowed; any other failure, including
                // GetProfileConfigException, is wrapped as a "ProfileConfig" reception error.
                throw new CameraParamsReceptionException(conString, "ProfileConfig", ex);
            }
        }

		/// <summary>
		/// Builds an update for cameras whose streams are addressed as Stream.S{i}, pairing
		/// Profiles and EditingProfiles by position. An empty builder means nothing changed.
		/// </summary>
		private StringBuilder GetRequestStr_XmlProfiles()
		{
			StringBuilder requestSb = new StringBuilder();
			bool isWrittenResolution = false;
			for (int i = 0; i < Profiles.Count; i++)
			{
					
				if (Profiles[i].IsEnable != Profiles.EditingProfiles[i].IsEnable)
				{
					// When a stream is toggled on, its resolution is written even if unchanged.
					// The flag keeps its value for later streams until another stream toggles.
					isWrittenResolution = Profiles.EditingProfiles[i].IsEnable; 
					string value = Profiles.EditingProfiles[i].IsEnable ? cYes : cNo;
					
					requestSb.Append("&Image.I0.Appearance.Stream.S" + i + ".Enabled=" + value);
					NeedReconnect = true;
				}
				
				if (Profiles.EditingProfiles[i].IsEnable)
				{
					BDProfileInfo newProfile = (BDProfileInfo)Profiles.EditingProfiles[i];
					BDProfileInfo oldProfile = (BDProfileInfo)Profiles[i];
					
					if (newProfile.VideoFormat != oldProfile.VideoFormat)
					{
						requestSb.Append("&Image.I0.Appearance.Stream.S" + i + ".EncodeType=" + newProfile.VideoFormat.ToString().ToLower());
						NeedReconnect = true;
					}
					
					if (newProfile.Resolution.Representation != oldProfile.Resolution.Representation || isWrittenResolution)
					{
						requestSb.Append("&Image.I0.Appearance.Stream.S" + i + ".Resolution=" + newProfile.Resolution);
						NeedReconnect = true;
					}
						
					
					if (newProfile.FrameRate != oldProfile.FrameRate)
						requestSb.Append("&Image.I0.Appearance.Stream.S" + i + ".Framerate=" + newProfile.FrameRate);
					
					if (newProfile.Bitrate != oldProfile.Bitrate)
						requestSb.Append("&Image.I0.Appearance.Stream.S" + i + ".Bitrate=" + newProfile.Bitrate);
					
					if (newProfile.RateControl != oldProfile.RateControl)
						requestSb.Append("&Image.I0.Appearance.Stream.S" + i + ".RateControl.Mode=" + newProfile.RateControl.ToString().ToLower());
										
					if (newProfile.VideoKeyFrameInterval != oldProfile.VideoKeyFrameInterval)
						requestSb.Append("&Image.I0.Appearance.Stream.S" + i + ".VideoKeyFrameInterval=" + newProfile.VideoKeyFrameInterval);
						
					
					// Qfactor is sent only for MJPEG streams.
					if (newProfile.VideoFormat == StreamFormat.MJPEG)
					{
						if (newProfile.MjpegQFactor != oldProfile.MjpegQFactor)
							requestSb.Append("&Image.I0.Appearance.Stream.S" + i + ".Qfactor=" + newProfile.MjpegQFactor);
					}
					
				}	
			}
			// The action prefix is added only when at least one parameter was appended.
			if (requestSb.Length > 0)
			{
				requestSb.Insert(0,"/cgi-bin/admin/param.cgi?action=update");
			}
			return requestSb;
		}
		
		
		/// <summary>
		/// Builds an update for cameras that keep all stream resolutions in one comma list ordered
		/// MJPEG, MPEG4, then H264 slots, with per-format parameter names for the other settings.
		/// </summary>
		private StringBuilder GetRequestStr_HtmlProfiles()
		{
			bool isResolutionFound = false;
			StringBuilder resultRequestSb = new StringBuilder();
			bool isWrittenResolution = true;

			for (int i = 0; i < Profiles.Count; i++)
			{
				// The whole resolution list is rewritten if any stream toggles, any resolution
				// changes, or the camera is rebooting.
				if (Profiles[i].IsEnable != Profiles.EditingProfiles[i].IsEnable || (Profiles[i] as BDProfileInfo).Resolution.Representation != (Profiles.EditingProfiles[i] as BDProfileInfo).Resolution.Representation || status == ConStatus.Rebooting)
				{
					isResolutionFound = true;
				}
			}
			
			if (isResolutionFound)
			{
				// count holds the number of enabled MJPEG and MPEG4 entries written. The first
				// (enabled − count) H264 slots take EditingProfiles by position, which relies on
				// H264 profiles sitting at the front. For example, with three H264 slots, four
				// enabled profiles and both MJPEG and MPEG4 enabled, two slots get resolutions and
				// the third gets "disable".
				int count = 0;
				if (AvailableStreamFormats.Contains(StreamFormat.MJPEG))
				{
					var jpegProfile = (BDProfileInfo)Profiles.EditingProfiles.Where(p => p.IsEnable && p.VideoFormat == StreamFormat.MJPEG).FirstOrDefault();
					if (jpegProfile != null)
					{
						resultRequestSb.Append(CalculateResolutionForSaving(((BDSeriesVideoResolutionFps)jpegProfile.Resolution), jpegProfile.MaxFramerate));
						count++;
					}
					else
					{
						resultRequestSb.Append("disable");
					}
				}
				if (AvailableStreamFormats.Contains(StreamFormat.MPEG4))
				{
					var mpegProfile = (BDProfileInfo)Profiles.EditingProfiles.Where(p => p.IsEnable && p.VideoFormat == StreamFormat.MPEG4).FirstOrDefault();
					if (mpegProfile != null)
					{
						resultRequestSb.Append((resultRequestSb.Length > 0 ? "," : string.Empty) + CalculateResolutionForSaving(((BDSeriesVideoResolutionFps)mpegProfile.Resolution), mpegProfile.MaxFramerate));
						count++;
					}
					else
					{
						resultRequestSb.Append((resultRequestSb.Length > 0 ? "," : string.Empty) + "disable");
					}
				}
				BDProfileInfo h264Profile = null;
				int h264Profiles = Profiles.EditingProfiles.Where(p => p.VideoFormat == StreamFormat.H264).Count();
				for (int i = 0; i < h264Profiles; i++)
				{
					if (i < Profiles.EditingProfiles.Where(p => p.IsEnable).Count() - count)
					{
						h264Profile = (BDProfileInfo)Profiles.EditingProfiles[i];
						resultRequestSb.Append((resultRequestSb.Length > 0 ? "," : string.Empty) + CalculateResolutionForSaving(((BDSeriesVideoResolutionFps) h264Profile.Resolution), h264Profile.MaxFramerate));
					}
					else
					{
						resultRequestSb.Append((resultRequestSb.Length > 0 ? "," : string.Empty) + "disable");
					}
				}
				if (resultRequestSb.Length > 0)
				{
					// The resolution update already starts the query with the action prefix.
					// Clearing isWrittenResolution stops the prefix from being added again at the
					// end.
					resultRequestSb.Insert(0,"/cgi-bin/admin/param.cgi?action=update&Image.I0.Appearance.Resolution=");
					isWrittenResolution = false;
					NeedReconnect = true;
				}
			}

			int iH264 = 0;
			string param_H264_ = "";
		
			// Disabled non-MJPEG profiles still send bitrate changes. The suffix comes from Index,
			// so Index 0 gives "H264Bitrate" and Index 1 gives "H264_2Bitrate". The old profile is
			// matched by ProfileKey, and First throws if none matches.
			foreach (var p in Profiles.EditingProfiles.Where(p => !p.IsEnable && p.VideoFormat != StreamFormat.MJPEG))
			{
				var newP = p as BDProfileInfo;
				var oldP = Profiles.First(prf => newP.ProfileKey == prf.ProfileKey) as BDProfileInfo;
					
				// BITRATE
				if (newP.Bitrate != oldP.Bitrate)
				{
					resultRequestSb.Append(string.Format("&Image.I0.Appearance.H264{0}Bitrate={1}", newP.Index > 0 ? "_" + (newP.Index+1).ToString() : string.Empty, newP.Bitrate));
				}
			}

			// Enabled profiles send only changed fields. Frame rate is skipped on
			// IsBadMultiStreamDescriptions cameras, and a decimal comma is written as a point.
			foreach (var p in Profiles.EditingProfiles.Where(p => p.IsEnable))
			{
				var newProfile = p as BDProfileInfo;
				var oldProfile = Profiles.First(prf => newProfile.ProfileKey == prf.ProfileKey) as BDProfileInfo;
				
				if (newProfile.VideoFormat == StreamFormat.MJPEG)
				{
					// FRAMESKIP
					if (newProfile.FrameSkip != oldProfile.FrameSkip)
						resultRequestSb.Append("&Frameskip.Mjpeg=" + newProfile.FrameSkip);
					
					// MJPEG QUALITY
					if (newProfile.MjpegQFactor != oldProfile.MjpegQFactor)
						resultRequestSb.Append("&Image.I0.Appearance.MjpegQfactor=" + newProfile.MjpegQFactor);
						
					// FRAMERATE					
					if (newProfile.FrameRate != oldProfile.FrameRate && !IsBadMultiStreamDescriptions)
						resultRequestSb.Append("&Framerate.Mjpeg=" + newProfile.FrameRate.ToString().Replace(',', '.'));
				}
				else if (newProfile.VideoFormat == StreamFormat.MPEG4)
				{
					// RATE CONTROL
					if (newProfile.RateControl != oldProfile.RateControl)
						resultRequestSb.Append("&Image.I0.RateControl.Mpeg4Mode=" + newProfile.RateControl.ToString().ToLower());

					// BITRATE
					if (newProfile.Bitrate != oldProfile.Bitrate)
						resultRequestSb.Append("&Image.I0.Appearance.Mpeg4Bitrate=" + newProfile.Bitrate);
						
					// FRAMESKIP
					if (newProfile.FrameSkip != oldProfile.FrameSkip)
						resultRequestSb.Append("&Frameskip.Mpeg4=" + newProfile.FrameSkip);
						
					// VIDEO KEY FRAME INTERVAL
					if (newProfile.VideoKeyFrameInterval != oldProfile.VideoKeyFrameInterval)
						resultRequestSb.Append("&Image.I0.Appearance.Mpeg4VideoKeyFrameInterval=" + newProfile.VideoKeyFrameInterval);
				}
				else if (newProfile.VideoFormat == StreamFormat.H264)
				{
					// Here the suffix follows the running count of enabled H264 profiles, not
					// Index: the first gives "", the second "_2", the third "_3".
					param_H264_ = iH264 > 0 ? "_" + (iH264+1).ToString() : "";

					// RATE CONTROL
					if (newProfile.RateControl != oldProfile.RateControl)
						resultRequestSb.Append("&Image.I0.RateControl.H264" + param_H264_ + "Mode=" + newProfile.RateControl.ToString().ToLower());
					
					// BITRATE
					if (newProfile.Bitrate != oldProfile.Bitrate)
						resultRequestSb.Append("&Image.I0.Appearance.H264" + param_H264_ + "Bitrate=" + newProfile.Bitrate);

					// FRAMESKIP
					if (newProfile.FrameSkip != oldProfile.FrameSkip)
						resultRequestSb.Append("&Frameskip.H264" + param_H264_ + "=" + newProfile.FrameSkip);
						
					// FRAMERATE
					if (newProfile.FrameRate != oldProfile.FrameRate && !IsBadMultiStreamDescriptions)
						resultRequestSb.Append("&Framerate.H264" + param_H264_ + "=" + newProfile.FrameRate.ToString().Replace(',','.'));
					
					// VIDEO KEY FRAME INTERVAL
					if (newProfile.VideoKeyFrameInterval != oldProfile.VideoKeyFrameInterval)
						resultRequestSb.Append("&Image.I0.Appearance.H264" + param_H264_ + "VideoKeyFrameInterval=" + newProfile.VideoKeyFrameInterval);
					
					iH264++;
				}
			}
			// The prefix is added here only when no resolution update already supplied it.
			if (resultRequestSb.Length > 0 & isWrittenResolution)
			{
				resultRequestSb.Insert(0,"/cgi-bin/admin/param.cgi?action=update");
			}
			return resultRequestSb;

		}

# region CalculateResolutionForSaving 

		/// <summary>
		/// Models whose saved resolution name takes a 15 fps suffix, including when 13 fps is
		/// selected.
		/// </summary>
		private static bool use15FpsForSaving(string model)
		{
			return model.In(BD4690RV, BD4690RVZ, BD3590Z30, BD46C, BD4640DS, BD4640DM, BD4640DR, BD4640RC, BD4640RCV, BD4640RCV2, BD9154640RC, BD3990FL2, BD3990FLM, BD9184640DS, BD4780, BD4780RCV);
		}

		/// <summary>
		/// The X-resolution flag is consulted only when checkXResolution is set and the plain flag
		/// is false.
		/// </summary>
		private bool IsNoFpsInProfileName(bool checkXResolution = false)
		{
			bool result = XmlParser.Instance.GetBoolean(FirmwareVersion, CamModel, XmlRequests.NoFpsInProfileName);
			if (checkXResolution && !result)
			{
				result = XmlParser.Instance.GetBoolean(FirmwareVersion, CamModel, XmlRequests.NoFpsInXProfileName);
			}
			return result;
		}
		
		/// <summary>
		/// Rules apply in order: X-format names with "(" come first, then cameras with no fps in
		/// names, then names already carrying fps. Empty, "undefined" or "null" names become
		/// "disable". Otherwise an fps suffix may be appended: a name N at 20 fps on BD3670FL
		/// becomes N20, and N at 13 fps on a model that only uses 15 fps saving becomes N15.
		/// </summary>
		private string CalculateResolutionForSaving(BDSeriesVideoResolutionFps resolution, int fps)
		{
			if (BDSeriesVideoResolutionFps.IsXFormatResolution(resolution.Name) && resolution.Name.Contains('('))
			{
				if (profiles.SettingsRange is CarriedToXmlResolutionCombinations)
				{
					return BDSeriesVideoResolutionFps.GetName(resolution);
				}
				return BDSeriesVideoResolutionFps.RemoveFromXname(resolution.Name, IsNoFpsInProfileName(!resolution.IsFpsLimitedResolution));
			}
			if (IsNoFpsInProfileName())
			{
				return BDSeriesVideoResolutionFps.RemoveFpsFromName(resolution.Name);
			}
			if (BDSeriesVideoResolutionFps.IsFpsExist(resolution.Name))
			{
				return resolution.Name;
			}

			string resolutionStr = resolution.Name;
			if (resolutionStr.In(string.Empty, "undefined", "null"))
				resolutionStr = "disable";
			
			if (resolutionStr != "disable")
			{
				// Above 30 fps, NSZ, NSP and NSQ cameras always get "60" while NSX cameras get the
				// actual value, and other cameras get no suffix.
				if (fps > 30)
				{
					if (IsNSZ || IsNSP || IsNSQ)
					{
						resolutionStr += "60";
					}
					else if (IsNSX)
					{
						resolutionStr += fps;
					}
				}
				else if (fps == 20 && CamModel.In(BD3670FL, BD3670FL2, BD3990FL2, BD3990FLM) ||
					(fps == 15 && ( use15FpsForSaving(CamModel) || CamModel.In(B89x32xx) || IsNSX ) ||
					 fps == 13 && (CamModel.In(B89x32xx) || IsNSX)))
				{
					resolutionStr += fps;
				}
				else if (fps == 13 && use15FpsForSaving(CamModel)) {
					resolutionStr += "15";
				}	
			}		
			return resolutionStr;
		}
#endregion
		
		public int MinActiveProfileCount
		{
			get
			{
				// BD75_5 and BD65_5 need two active profiles; every other model needs one.
				return CamModel.In(BD75_5, BD65_5) ? 2 : 1;
			}
		}
		
		public int MaxActiveProfileCount
		{
			get
			{
				// The limit is looked up per firmware, model and TV system. It is 4 when the table
				// has no entry, and Convert.ToInt32 throws on a non-numeric entry.
				var maxActiveProf = XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.MaxActiveProfilesCount, currentSettings.TVSystemStr);
                if (maxActiveProf != string.Empty)
                    return Convert.ToInt32(maxActiveProf);
                else
					return 4;
			}
		}

        public override void StartWasherAndBrush()
        {
            // These four models start the washer through their own CGI call; every other model
            // uses the base behaviour.
            switch (CamModel)
            {
                case B89X_3218:
                case B89R_3270Z18:
                case B89R_5260Z18:
                case B89R_3595Z33:
					HttpSource.GetCameraResponse("/cgi-bin/admin/startwasher.cgi", conString, NetworkTimeouts, 0, null, default(CancellationToken), null, true);
                    break;

                default:
                    base.StartWasherAndBrush();
                    break;
            }
        }
    }
}
