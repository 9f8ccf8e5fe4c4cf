/*
 * Keeps a camera stream profile's format, resolution, frame rate and encoder settings in one
 * BSeriesVideoOptions object, and the base class's VideoFormat, Resolution and FrameRate
 * properties read and write straight through to it. CreateProfile fills those options from a
 * dictionary of device parameters whose keys end in a one-based stream number derived from the
 * zero-based ProfileKey. Clone copies the options through their own Clone, and ToString and
 * GetDetailedInformation render text from the same options. ProfileKey must hold "0" or "1" before
 * CreateProfile runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.AudioVideoFormats;

namespace Peldatro.BSeries
{
    
	[Serializable()]
	public class BSeriesProfile : Camera.VideoProfileInfo
	{
        /// <summary>
        /// Created at declaration so the pass-through properties have a target before CreateProfile
        /// runs, and the setter's null check keeps it that way.
        /// </summary>
        private BSeriesVideoOptions profileOptions = new BSeriesVideoOptions();
        /// <summary>
        /// Доп. параметры видео профиля
        /// </summary>
        public BSeriesVideoOptions ProfileOptions
        {
            get
            {
                return this.profileOptions;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("ProfileOptions");

                this.profileOptions = value;
            }
        }

        public override StreamFormat VideoFormat
        {
            get
            {
                return profileOptions.VideoFormat;
            }
            set
            {
                profileOptions.VideoFormat = value;
            }
        }

        public override VideoResolution Resolution
        {
            get
            {
                return profileOptions.Resolution;
            }
            set
            {
                profileOptions.Resolution = value;
            }
        }

        public override float FrameRate
        {
            get
            {
                return profileOptions.FrameRate;
            }
            set
            {
                profileOptions.FrameRate = value;
            }
        }

        /// <summary>
        /// Заполняет свойства профиля параметрами
        /// </summary>
        /// <param name="values">Объект, содержащий свойства</param>
        public override void CreateProfile(IDictionary values)
        {
            // ProfileKey is zero-based while device keys are one-based: "0" gives "1", so the
            // first key is "enctype1", and "1" gives "2". Any other number throws
            // BedValueException just below, and text that is not a number makes Convert.ToInt32
            // throw FormatException.
            string keyProfile = (Convert.ToInt32(this.ProfileKey) + 1).ToString();
            string encTypeKey = "enctype" + keyProfile;
            if (keyProfile == "1")
                this.Name = Messages.MainStream;
            else if (keyProfile == "2")
                this.Name = Messages.AlternativeStream;
            else
                throw new BedValueException();

            // Format text other than the three listed leaves VideoFormat as it was.
            if (values.Contains(encTypeKey))
            {
                string format = values[encTypeKey].ToString();
                if (format == "MJPEG")
                    profileOptions.VideoFormat = StreamFormat.MJPEG;
                else if (format == "H.264")
                    profileOptions.VideoFormat = StreamFormat.H264;
                else if (format == "H.265")
                    profileOptions.VideoFormat = StreamFormat.H265;
            }

            encTypeKey = "resolutionlist" + keyProfile;
            if (values.Contains(encTypeKey))
            {
                // The device separates width and height with '*', so "1920*1080" is stored as
                // "1920x1080".
                profileOptions.PossibleResolution = values[encTypeKey].ToString().Replace('*', 'x');
            }

            encTypeKey = "resolution" + keyProfile;
            if (values.Contains(encTypeKey))
            {                
                profileOptions.ResolutionRepresentation = values[encTypeKey].ToString().Replace('*', 'x');
            }

            // Only the alternative stream reads the numbered lists resolutionlistalt1,
            // resolutionlistalt2 and so on, stopping at the first missing index, so a gap hides
            // every later list.
            if (keyProfile == "2")
            {
                List<IEnumerable<VideoResolution>> resolutionsList = new List<IEnumerable<VideoResolution>>();

                int i = 1;
				encTypeKey = string.Format("resolutionlistalt{0}", i);
				while (values.Contains(encTypeKey))
				{
					// Select is lazy, so VideoResolution.Parse runs on each comma-separated item
					// only when the sequence is enumerated later, and a malformed item fails at
					// that point rather than here.
					IEnumerable<VideoResolution> resolutions = values[encTypeKey].ToString().Split(',').Select(x => { return VideoResolution.Parse(x, '*'); });
					resolutionsList.Add(resolutions);

					i += 1;
					encTypeKey = string.Format("resolutionlistalt{0}", i);
				}

				this.profileOptions.AlternativePossibleResolutions = resolutionsList;
            }

            encTypeKey = "framerate" + keyProfile;
            if (values.Contains(encTypeKey))
            {
                // Parsed as an integer, so fractional text such as "12.5" throws FormatException.
                profileOptions.FrameRate =Convert.ToInt32(values[encTypeKey].ToString());
            }

            encTypeKey = "bitflowtype" + (Convert.ToInt32(this.ProfileKey) + 1).ToString();
            if (values.Contains(encTypeKey))
            {
                // Enum.Parse needs a RateControl member name or number and throws
                // ArgumentException for any other text.
                profileOptions.RateControl = (VideoSource.RateControl)Enum.Parse(typeof(VideoSource.RateControl), values[encTypeKey].ToString());
            }

            encTypeKey = "priority" + (Convert.ToInt32(this.ProfileKey) + 1).ToString();
            if (values.Contains(encTypeKey))
            {
                profileOptions.BitflowType = Convert.ToByte(values[encTypeKey].ToString());
            }

            encTypeKey = "keyinterval" + (Convert.ToInt32(this.ProfileKey) + 1).ToString();
            if (values.Contains(encTypeKey))
            {
                profileOptions.KeyInterval = Convert.ToUInt32(values[encTypeKey].ToString());
            }

            encTypeKey = "normalbitrate" + (Convert.ToInt32(this.ProfileKey) + 1).ToString();
            if (values.Contains(encTypeKey))
            {
                profileOptions.Bitrate = Convert.ToUInt32(values[encTypeKey].ToString());
            }
            
            encTypeKey = "imagequality" + (Convert.ToInt32(this.ProfileKey) + 1).ToString();

			if (values.Contains(encTypeKey))
			{
				byte quality = Convert.ToByte(values[encTypeKey]);
				// The device's quality is one-based and is stored zero-based, so 3 becomes 2; a
				// device value of 0 becomes 255 because the byte cast is unchecked.
				profileOptions.Quality = (byte)(quality - 1);
			}
            
            this.VideoFormat = profileOptions.VideoFormat;
        }

        protected BSeriesProfile(BSeriesProfile value)
            :base(value)
        {
            // The options are copied through their own Clone instead of sharing the reference.
            this.profileOptions = (BSeriesVideoOptions)(value.profileOptions.Clone());
        }

		public BSeriesProfile(string profileKey) : base(profileKey)
		{
            
		}


		public override object Clone()
        {
			return new BSeriesProfile(this);
        }

        public override string ToString()
        {
            // For example "H264 (1920x1080) " followed by the profile name; a format that was
            // never set prints its enum name as it stands.
            string str = String.Format("{0} ({1}) {2}", profileOptions.VideoFormat, profileOptions.ResolutionRepresentation,
                this.Name);

            return str;
        }

        public override string GetDetailedInformation()
        {
            // Each field is indented two spaces and ends with a newline; the block opens with a
            // newline and "{", closes with "}" and no trailing newline, and skips an empty key or
            // name, a NONE format and a null resolution.
            string itemPattern = "  {0}: {1}" + Environment.NewLine;

            StringBuilder str = new StringBuilder(50);

            str.AppendLine(Environment.NewLine + "{");
            if (!String.IsNullOrEmpty(this.ProfileKey))
            {
                str.AppendFormat(itemPattern, Camera.Messages.ProfileKey, this.ProfileKey);
            }

            if (!String.IsNullOrEmpty(this.Name))
            {
                str.AppendFormat(itemPattern, Camera.Messages.ProfileName, this.Name);
            }

            if (profileOptions.VideoFormat != StreamFormat.NONE)
            {
                str.AppendFormat(itemPattern, Camera.Messages.VideoFormat, profileOptions.VideoFormat.ToString());
            }

            if (profileOptions.Resolution != null)
            {
                str.AppendFormat(itemPattern, Camera.Messages.Resolution, profileOptions.Resolution.Representation);
            }

            str.Append("}");
            return str.ToString();
        }

        public static String GetLocalizedNameForKey(String profileKey)
        {
			// Takes the zero-based key, unlike the one-based device keys in CreateProfile; any
			// other value, including null, returns "Undefined".
			string localizedName = "Undefined";
		    switch (profileKey)
		    {
		        case "0":
					localizedName = Messages.MainStream;
		            break;
		        case "1":
					localizedName = Messages.AlternativeStream;
		            break;
		    }

			return localizedName;
        }
	}
}
