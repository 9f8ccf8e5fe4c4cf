/*
 * Describes one video stream profile, identified by a numeric string key, and builds the dotted
 * configuration keys used to read it from a dictionary of values. Format, resolution and frame
 * rate are not stored here. They are delegated to per-profile slots in the attached VideoOptions,
 * indexed by the key parsed as an int. When VideoOptions is null the getters fall back to H264,
 * null and 0, and the setters do nothing.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using System;
using System.Collections;

namespace Peldatro.NSeries
{
	[Serializable]
	public class NProfileInfo : VideoProfileInfo
	{
		/// <summary>
		/// Each template takes the profile key: key "1" gives root.streamprofile.i1.video.name,
		/// while the URI template uses the r prefix, giving root.general.network.rtsp.r1.umedia.
		/// </summary>
		const string SelectProfileName = "root.streamprofile.i{0}.video.name";
		const string SelectProfileSource = "root.streamprofile.i{0}.video.source";
		const string SelectUri = "root.general.network.rtsp.r{0}.umedia";
		const string SelectCodec = "root.streamprofile.i{0}.video.codec";

		public NSeriesVideoOptions VideoOptions { get; set; }

		public override StreamFormat VideoFormat
		{
			get => VideoOptions != null 
				? VideoOptions.VideoFormat_Profiles[Convert.ToInt32(ProfileKey)] 
				: StreamFormat.H264;
			set
			{
				if (VideoOptions != null)
					VideoOptions.VideoFormat_Profiles[Convert.ToInt32(ProfileKey)] = value;
			}
		}

		public override VideoResolution Resolution
		{
			get => VideoOptions?.Resolution_Profiles[Convert.ToInt32(ProfileKey)];
			set
			{
				if (VideoOptions != null)
					VideoOptions.Resolution_Profiles[Convert.ToInt32(ProfileKey)] = value;
			}
		}

		public override float FrameRate
		{
			get
			{
				if (VideoOptions == null)
					return 0;

				float frameRate = 0;
				int profileIndex = Convert.ToInt32(ProfileKey);
				// The frame-rate array is chosen by the current VideoFormat. H264 and any format
				// not listed share the default branch.
				switch (VideoFormat)
				{
					case StreamFormat.MPEG4:
						frameRate = VideoOptions.FrameRate_MPEG4_Profiles[profileIndex];
						break;
					case StreamFormat.MJPEG:
						frameRate = VideoOptions.FrameRate_MJPEG_Profiles[profileIndex];
						break;
					case StreamFormat.G3PP:
						frameRate = VideoOptions.FrameRate_G3PP_Profiles[profileIndex];
						break;
					default:
						frameRate = VideoOptions.FrameRate_H264_Profiles[profileIndex];
						break;
				}
				return frameRate;
			}
			// Writes into the array picked by the current VideoFormat. When changing both, set
			// VideoFormat first, or the rate lands in the previous format's slot.
			set
			{
				if (VideoOptions != null)
				{
					int profileIndex = Convert.ToInt32(ProfileKey);
					switch (VideoFormat)
					{
						case StreamFormat.MPEG4:
							VideoOptions.FrameRate_MPEG4_Profiles[profileIndex] = value;
							break;
						case StreamFormat.MJPEG:
							VideoOptions.FrameRate_MJPEG_Profiles[profileIndex] = value;
							break;
						case StreamFormat.G3PP:
							VideoOptions.FrameRate_G3PP_Profiles[profileIndex] = value;
							break;
						default:
							VideoOptions.FrameRate_H264_Profiles[profileIndex] = value;
							break;
					}
				}
			}
		}

		protected NProfileInfo(NProfileInfo other)
			: base(other)
		{
            // Copies the options through their own Clone so that the copy's setters do not change
            // the original's slots; a null VideoOptions stays null.
            VideoOptions = (NSeriesVideoOptions)other.VideoOptions?.Clone();
		}

		public NProfileInfo(string index) 
			: base(index)
		{
		}

		/// <summary>
		/// Throws if a looked-up value is not a string, if Enum.Parse cannot read the codec as a
		/// StreamFormat, or if ProfileKey is not numeric. With VideoOptions null, the VideoFormat
		/// assignment has no effect.
		/// </summary>
		public override void CreateProfile(IDictionary values)
		{
			Name = (string)values[GetName(ProfileKey)];
			Uri = (string)values[GetUri(ProfileKey)];
			// Convert.ToInt32 returns 0 for a null value rather than throwing.
			ViewAreaIndex = Convert.ToInt32(values[GetViewAreaIndex(ProfileKey)]);
			string codec = (string)values[GetVideoFormat(ProfileKey)];
			VideoFormat = (StreamFormat)Enum.Parse(typeof(StreamFormat), codec);
		}

		public static string GetName(string profileKey)
		{
            return string.Format(SelectProfileName, profileKey);
		}

		public static string GetUri(string profileKey)
		{
			return string.Format(SelectUri, profileKey);
		}

		public static string GetViewAreaIndex(string profileKey)
		{
			return string.Format(SelectProfileSource, profileKey);
		}

		public static string GetVideoFormat(string profileKey)
		{
			return string.Format(SelectCodec, profileKey);
		}

        public override object Clone()
		{
			return new NProfileInfo(this);
		}
	}
}
