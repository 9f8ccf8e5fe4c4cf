/*
 * Groups one camera stream's video, audio and image settings into a serializable, cloneable
 * object. Ports, formats, resolution, frame rate, audio bitrate and transport type are forwarded
 * to a StreamInfo instance. Brightness, hue, saturation, contrast, sharpness and color level are
 * forwarded to a BSImageOptions instance, and the remaining settings live in fields here. Clone
 * builds a fresh instance and CopyAllToStorage overwrites it field by field, cloning both nested
 * objects so the copy shares neither of them with the source.
 */
using System;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Core;
using VideoSource;
using StreamInfo = Peldatro.CameraStream.StreamInfo;

namespace Peldatro.BSSeries
{
	[Serializable()]
    public class BSSeriesVideoOptions : IAMVideoOptions, ICloneable
	{
        /// <summary>
        /// Backing object for the forwarding properties below; assigning a new one through
        /// StreamInfo changes all of them at once.
        /// </summary>
        private StreamInfo streamInfo = new StreamInfo();

        /// <summary>
        /// Тип для получения Битфлоу
        /// </summary>
		public byte BitflowType { get; set; }

        public byte Quality { get; set; }

        public string FwVersion { get; set; }

        public StreamInfo StreamInfo
        {
            get { return streamInfo; }
            set { streamInfo = value; }
        }

		public VideoSource.ConString ConString
		{
			get { return streamInfo.ConString; }
			set { streamInfo.ConString = value; }
		}

		public StreamFormat VideoFormat
		{
			get { return streamInfo.VideoFormat; }
			set { streamInfo.VideoFormat = value; }
		}

		public StreamFormat AudioFormat 
		{
			get { return streamInfo.AudioFormat; }
			set { streamInfo.AudioFormat = value; }
		}

		public int Port
		{
			get { return streamInfo.Port; }
			set { streamInfo.Port = value; }
		}

		public int RtspPort
		{
			get { return streamInfo.RtspPort; }
			set { streamInfo.RtspPort = value; }
		}

        public VideoResolution Resolution
        {
            get { return streamInfo.Resolution; }
			set { streamInfo.Resolution = value; }
        }

        /// <summary>
        /// These write into the Resolution object held by streamInfo, so Resolution must be
        /// non-null before they are used.
        /// </summary>
        public int ResolutionWidth
        {
            get { return streamInfo.Resolution.Width; }
			set {  streamInfo.Resolution.Width = value; }
        }

        public int ResolutionHeight
        {
            get { return streamInfo.Resolution.Height; }
			set { streamInfo.Resolution.Height = value; }
        }

        public string ResolutionRepresentation
        {
            get { return streamInfo.Resolution.Representation; }
			set { streamInfo.Resolution.Representation = value; }
        }   

		public uint KeyInterval
		{
			get { return keyInterval; }
			set { keyInterval = value; }
		}

		private uint keyInterval;

		/// <summary>
		/// Bitrate and VideoBitrate are two names for the same videoBitrate field, so setting
		/// either one changes both.
		/// </summary>
		public uint Bitrate
		{
			get { return videoBitrate; }
			set { videoBitrate = value; }
		}

		public uint VideoBitrate
		{
			get { return videoBitrate; }
			set { videoBitrate = value; }
		}

		public uint AudioBitrate
		{
			get { return streamInfo.AudioBitrate; }
			set { streamInfo.AudioBitrate = value; }
		}

		private uint videoBitrate;

		public string AudioMode { get; set; }

		private string possibleResolution = "";

		public string PossibleResolution
		{
			get { return possibleResolution; }
			set { possibleResolution = value; }
		}

		public float FrameRate
		{
			get { return streamInfo.Fps; }
			set {  streamInfo.Fps = value; }
		}

		public int MaxFrameRate
		{
            // The result depends only on TVSystem: 30 for NTSC and 25 for any other value,
            // including the PAL default. The getter also overwrites maxFramerate with that value.
            get {
                    if (TVSystem == TVSystem.NTSC)
                    {
                        maxFramerate = 30;
                    } else {
                        maxFramerate = 25;
                    }
            		return maxFramerate;
			    }
            private set { maxFramerate = value;}
		}

        private int maxFramerate = default;

		
		
		/// <summary>
		/// Assigning a new object here re-targets Brightness, Hue, Saturation, Contrast, Sharpness
		/// and ColorLevel, because all of them read and write through it.
		/// </summary>
		public BSImageOptions ImageOptions
		{
			get { return imageOptions; }
			set { imageOptions = value; }
		}

		private BSImageOptions imageOptions = new BSImageOptions();

		public byte Brightness
		{
			get 
			{ 
				return imageOptions.Brightness; 
			}
			set 
			{
				imageOptions.Brightness = value; 
			}
		}

		public byte Hue
		{
			get 
			{
				return imageOptions.Hue; 
			}
			set 
			{
				imageOptions.Hue = value; 
			}
		}

		public byte Saturation
		{
			get 
			{ 
				return imageOptions.Saturation; 
			}
			set 
			{ 
				imageOptions.Saturation = value; 
			}
		}

		public byte Contrast
		{
			get 
			{ 
				return imageOptions.Contrast; 
			}
			set 
			{
				imageOptions.Contrast = value; 
			}
		}

		public byte Sharpness
		{
			get 
			{
				return imageOptions.Sharpness; 
			}
			set 
			{ 
				imageOptions.Sharpness = value; 
			}
		}

		public byte ColorLevel
		{
			get 
			{
				return imageOptions.ColorLevel; 
			}
			set 
			{ 
				imageOptions.ColorLevel = value; 
			}
		}

		private byte protocol;
		public byte Protocol
		{
			get { return protocol; }
			set { protocol = value; }
		}

		private byte yTAddr;
		public byte YTAddr
		{
			get { return yTAddr; }
			set { yTAddr = value; }
		}

		private string whiteBalance = "";
		public string WhiteBalance
		{
			get { return whiteBalance; }
			set { whiteBalance = value; }
		}

		private byte digizoom;
		public byte DigiZoom
		{
			get { return digizoom; }
			set { digizoom = value; }
		}

		private string flip;
		public string Flip
		{
			get { return flip; }
			set { flip = value; }
		}

		private bool freeze;
		public bool Freeze
		{
			get { return freeze; }
			set { freeze = value; }
		}

		private bool inverse;
		public bool Inverse
		{
			get { return inverse; }
			set { inverse = value; }
		}

        public bool RtspEnabled { get; set; }

        private bool backLight;

		public bool BLC
		{
			get { return backLight; }
			set { backLight = value; }
		}

		/// <summary>
		/// PAL by default, which makes MaxFrameRate report 25.
		/// </summary>
		private TVSystem tvSystem = TVSystem.PAL;

        public TVSystem TVSystem
		{
			get { return tvSystem; }
			set { tvSystem = value; }
		}

        public NET_PROTOCOL_TYPE TransportProtocolType
        {
            get { return streamInfo.TransportProtocolType; }
            set { streamInfo.TransportProtocolType = value; }
        }

        /// <summary>
        /// Fixed at UDP and independent of TransportProtocolType.
        /// </summary>
        public NET_PROTOCOL_TYPE DefaultTransportProtocolType
        {
            get
            {
                return NET_PROTOCOL_TYPE.UDP;
            }
        }

        public BSSeriesVideoOptions()
            : base()
		{
			// Defaults for every new instance, including the one Clone creates before
			// CopyAllToStorage overwrites them from the source.
			RtspPort = 554;
			RtspEnabled = true;
		}

		public object Clone()
		{
			BSSeriesVideoOptions cloned = new BSSeriesVideoOptions();
			CopyTo(ref cloned);
			return cloned;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="storage"></param>
		public void CopyTo(ref BSSeriesVideoOptions storage)
		{
			// A null storage is ignored without error; otherwise every field listed in
			// CopyAllToStorage is overwritten.
			if (storage != null)
				CopyAllToStorage(ref storage);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="storage"></param>
		internal void CopyAllToStorage(ref BSSeriesVideoOptions storage)
		{
			// Nested objects are cloned rather than shared, so later edits on either copy do not
			// reach the other. A field added to this class must also be added here, or the copy
			// keeps its default.
			storage.imageOptions = (BSImageOptions)this.imageOptions.Clone();
			storage.keyInterval = this.keyInterval;
			storage.protocol = this.protocol;
			storage.yTAddr = this.yTAddr;
			storage.whiteBalance = this.whiteBalance;
			storage.digizoom = this.digizoom;
			storage.flip = this.flip;
			storage.freeze = this.freeze;
			storage.inverse = this.inverse;
			storage.RtspEnabled = this.RtspEnabled;
			storage.videoBitrate = this.videoBitrate;
			storage.backLight = this.backLight;
			storage.tvSystem = this.tvSystem;
            // Port, RtspPort, the formats, resolution, frame rate, audio bitrate and transport
            // type are not copied one by one because they are stored in streamInfo; they reach the
            // copy only through this Clone call.
            storage.streamInfo = (StreamInfo)streamInfo.Clone();
			storage.AudioMode = this.AudioMode;
			storage.RateControl = this.RateControl;
			storage.ImageQuality = this.ImageQuality;
			storage.maxVideoBitrate = this.maxVideoBitrate;
			storage.BitflowType = this.BitflowType;
			storage.Quality = this.Quality;
			storage.FwVersion = this.FwVersion;

			storage.PossibleResolution = this.PossibleResolution;
		}

        private string rateControl;

        public string RateControl
        {
            get { return rateControl; }
            set { rateControl = value; }
        }

        public string[] PossibleResolutionList
        {
            get
            {
                // Splits the comma-separated PossibleResolution, so "1280x720,640x480" gives two
                // entries; an empty string gives one empty entry, not an empty array.
                return this.PossibleResolution.Split(new[] { ',' });
            }
        }

        private uint maxVideoBitrate;

        public uint MaxVideoBitrate
        {
            get { return maxVideoBitrate; }
            set { maxVideoBitrate = value; }
        }

        public ImageQuality ImageQuality { get; set; }
    }
}
