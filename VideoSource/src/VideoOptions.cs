/*
 * Encoder and display settings for one video stream: resolution, bitrate, frame rate, key
 * interval, quality, OSD flags, picture adjustments, encoding and protocol. AltVideoStreamOpt can
 * chain a second stream's settings of the same type. Width, height and representation are not
 * stored here but forwarded to a VideoResolution object. Clone produces a deep copy of the
 * resolution and of the whole alternative-stream chain.
 */
using Peldatro.AudioVideoFormats;
using System;
using System.Security.Policy;

namespace VideoSource
{
	public class VideoOptions : IAMVideoOptions, ICloneable
	{
		#region Properties

		/// <seealso cref="VideoOptions.ResolutionRepresentation"/>
		public int ResolutionWidth { get => resolution.Width; set => resolution.Width = value; }
		/// <seealso cref="VideoOptions.ResolutionRepresentation"/>
		public int ResolutionHeight { get => resolution.Height; set => resolution.Height = value; }
		/// <summary>
		/// Используется для установки/получения разрешения средствами видео источника.
		/// По сути используется для получения разрешения так как часть источников работают
		/// с хешем разрешение => имя разрешения. Если по внутреннему хешу имя не найдено,
		/// то при установке разрешения источник будет использовать представление напрямую как структуру.
		/// </summary>
		/// <seealso cref="VideoOptions.ResolutionWidth"/>
		/// <seealso cref="VideoOptions.ResolutionHeight"/>
		public string ResolutionRepresentation { get => resolution.Representation; set => resolution.Representation = value; }
		/// <summary>
		/// Always reads as an empty string and ignores any value assigned.
		/// </summary>
		public string PossibleResolution { get => ""; set { } }
		public uint KeyInterval { get => _KeyInterval; set => _KeyInterval = value; }
		public uint Bitrate { get => _Bitrate; set => _Bitrate = value; }
		public byte Quality { get => _Quality; set => _Quality = value; }
		public float FrameRate { get => _Framerate; set => _Framerate = value; }
		public byte BitflowType { get => _BitflowType; set => _BitflowType = value; }
		public byte DateOSD { get => _DateOSD; set => _DateOSD = value; }
		public byte TimeOSD { get => _TimeOSD; set => _TimeOSD = value; }
		public byte WeekOSD { get => _WeekOSD; set => _WeekOSD = value; }
		public byte TitleOSD { get => _TitleOSD; set => _TitleOSD = value; }
		public byte BitrateOSD { get => _BitrateOSD; set => _BitrateOSD = value; }
		public string Title { get => _Title; set => _Title = value; }
		public byte Brightness { get => _Brightness; set => _Brightness = value; }
		public byte Hue { get => _Hue; set => _Hue = value; }
		public byte Saturation { get => _Saturation; set => _Saturation = value; }
		public byte Contrast { get => _Contrast; set => _Contrast = value; }
		public VideoFormat EncType { get => encType; set => encType = value; }
		public byte Protocol { get => _Protocol; set => _Protocol = value; }
		public byte YTAddr { get => _YTAddr; set => _YTAddr = value; }

		/// <summary>
		/// Null when there is no alternative stream; a non-null value may itself hold a further
		/// alternative.
		/// </summary>
		public VideoOptions AltVideoStreamOpt { get => altVideoStreamOpt; set => altVideoStreamOpt = value; }

		#endregion

		#region Class fields for properties

		/// <summary>
		/// Created up front so the resolution accessors work on a new instance without any setup.
		/// </summary>
		private Peldatro.AudioVideoFormats.VideoResolution resolution = new Peldatro.AudioVideoFormats.VideoResolution();

		/// <summary>
		/// New instances default to H264 encoding.
		/// </summary>
		private VideoFormat encType = VideoFormat.H264;

		private uint _KeyInterval;
		private uint _Bitrate;
		private byte _Quality;
		private float _Framerate;
		private byte _BitflowType;
		private byte _DateOSD;
		private byte _TimeOSD;
		private byte _WeekOSD;
		private byte _TitleOSD;
		private byte _BitrateOSD;
		private string _Title;
		private byte _Brightness;
		private byte _Hue;
		private byte _Saturation;
		private byte _Contrast;
		private byte _Protocol;
		private byte _YTAddr;
		private VideoOptions altVideoStreamOpt;

		#endregion

		public virtual object Clone()
		{
			// Copies every value field and clones the resolution, so changing the copy's width or
			// height leaves the original unchanged. The alternative stream is cloned recursively
			// through ?., so a null stays null and a chain of streams is copied link by link.
			return new VideoOptions()
			{
				_KeyInterval = _KeyInterval,
				_Bitrate = _Bitrate,
				_Quality = _Quality,
				_Framerate = _Framerate,
				_BitflowType = _BitflowType,
				_DateOSD = _DateOSD,
				_TimeOSD = _TimeOSD,
				_WeekOSD = _WeekOSD,
				_TitleOSD = _TitleOSD,
				_BitrateOSD = _BitrateOSD,
				_Title = _Title,
				_Brightness = _Brightness,
				_Hue = _Hue,
				_Saturation = _Saturation,
				_Contrast = _Contrast,
				_Protocol = _Protocol,
				_YTAddr = _YTAddr,

				resolution = (VideoResolution)resolution.Clone(),
				encType = encType,
				altVideoStreamOpt = (VideoOptions)altVideoStreamOpt?.Clone()
			};
		}
	}
}
