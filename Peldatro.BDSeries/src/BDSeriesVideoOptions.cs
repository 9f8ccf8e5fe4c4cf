/*
 * Holds the video, audio, image and stream settings for one camera and works out, from its model
 * name, firmware string and TV system, which resolutions each stream may use and which frame rates
 * can be chosen. Many properties pass straight through to a StreamInfo or BDSeriesImageOptions
 * instance, and the rest read and write private fields. Setting CamModel, FwVersion or TVSystem
 * rebuilds the cached resolution and frame-rate lists once all three are set, and clears both
 * lists otherwise. CalcMaxFPS writes maxFramerate, which the frame-rate tables and the skip-frame
 * conversions read, so it has to run before them; reading MaxFrameRate does that. Clone and CopyTo
 * produce an independent copy and rebuild its resolution table.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using VideoSource;
using System.Text.RegularExpressions;

using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Image = System.Drawing.Image;
using Camera = Peldatro.Camera;
using System.Linq;

namespace Peldatro.BDSeries
{
	#region VideoOptions
	
	/// <summary>
	/// Marked serializable, so every field without NonSerialized is written out, including the
	/// cached resolution dictionary and frame-rate array; resolutionParam is not, and is null after
	/// deserialization.
	/// </summary>
	[Serializable]
	public class BDSeriesVideoOptions : IAMVideoOptions, ICloneable
	{
        /// <summary>
        /// The StreamInfo instance behind ConString, the formats, ports, resolution, audio bitrate
        /// and transport protocol; replacing it redirects all of those properties, and it must not
        /// be null while they are used.
        /// </summary>
        public StreamInfo StreamInfo { get { return streamInfo; } set { streamInfo = value; } }
	    public VideoSource.ConString ConString
	    {
	        get { return streamInfo.ConString; }
	        set { streamInfo.ConString = value; }
	    }

        private string camModel;
        /// <summary>
        /// Each assignment re-runs the same readiness test as FwVersion and TVSystem: a TV system
        /// other than NONE plus a non-empty model and firmware string. When it passes, both caches
        /// are rebuilt for the new model; when it fails, both are set to null so a list built for
        /// an earlier model is never returned.
        /// </summary>
        public string CamModel { get { return camModel; } set 
            { camModel = value;
                if (tvSystem != TVSystem.NONE && CamModel != null && CamModel != "" && fwVersion != null && fwVersion != "")
                {
                    // Resolutions are filled before frame rates; the frame-rate fill reads
                    // MaxFrameRate, which recomputes the maximum from the current Resolution.
                    FillAvailibleResolutions(); FillAvailibleFPS();
                }
                else { availibleResolutions = null; availibleFPS = null; }
            } 
        }

        private string fwVersion;
        public string FwVersion
        {
            get { return fwVersion; }
            // Like the CamModel setter, a firmware change rebuilds both caches, because the
            // resolution and frame-rate tables branch on the number that GetFirmwareDate extracts
            // from this string.
            set
            {
                fwVersion = value;
                if (tvSystem != TVSystem.NONE && CamModel != null && CamModel != "" && fwVersion != null && fwVersion != "")
                {
                    FillAvailibleResolutions();
                    FillAvailibleFPS();
                }
                else { availibleResolutions = null; availibleFPS = null; }
            }
        }

        /// <summary>
        /// Returns the six characters after the first lower-case "w" in the firmware string, parsed
        /// as an integer, or 0 when there is no "w" or those characters are not digits. For
        /// "2.1w201012b" it reads "201012" and returns 201012, which the tables compare against
        /// thresholds such as 201011 and 201012. At least six characters must follow the "w", or
        /// Substring throws.
        /// </summary>
        public int GetFirmwareDate()
        {
            int fw_date = 0;
            // The check is case-sensitive, so an upper-case "W" counts as no marker and the result
            // stays 0.
            if (fwVersion != null && fwVersion.Contains("w"))
            {
                int w = fwVersion.IndexOf("w");
                string str = fwVersion.Substring(w+1, 6);
                // On a parse failure TryParse sets fw_date to 0, so a non-numeric block behaves
                // like a missing marker and fails every "at least" firmware test.
                int.TryParse(str, out fw_date);
            }
            return fw_date;
        }

	    /// <summary>
	    /// Besides forwarding to StreamInfo, the video format picks which resolution list
	    /// MaxAvailableResolution reads, and MJPEG is one of the conditions for the reduced BD43CW
	    /// rate in CalcMaxFPS.
	    /// </summary>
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

		/// <summary>
		/// A comma-separated list that SupportedResolutions splits into VideoResolution objects; it
		/// is separate from the model tables built by FillAvailibleResolutions.
		/// </summary>
		public string PossibleResolution { get { return possibleResolution; } set { possibleResolution = value; } }

        public uint CompressionLevel { get { return compressionLevel; } set { compressionLevel = value; } }
        public string RateControl { get { return rateControl; } set { rateControl = value; } }
		/// <summary>
		/// Width, height and representation all read and write the one resolution object inside
		/// StreamInfo, the same one that Resolution returns and that CalcMaxFPS checks through
		/// MaxFrameRate.
		/// </summary>
		public int ResolutionWidth
		{
            get { return streamInfo.Resolution.Width; }
            set { streamInfo.Resolution.Width = value; }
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
        /// <summary>
        /// The current stream resolution; reading MaxFrameRate evaluates it, and
        /// GetAvailibleFPS(VideoResolution) swaps it out briefly and then restores it.
        /// </summary>
        public VideoResolution Resolution 
        {
          get { return streamInfo.Resolution; }
          set { streamInfo.Resolution = value; }
        }

        /// <summary>
        /// Per-codec resolutions are kept apart from the stream resolution; CalcMaxFPS reads the
        /// H264 and MJPEG ones for the BD43CW rule, and CopyTo clones all four so copies do not
        /// share them.
        /// </summary>
        private VideoResolution resolution_H264 = new VideoResolution();
        public string ResolutionRepresentation_H264
        {
            get { return resolution_H264.Representation; }
            set { resolution_H264.Representation = value; }
        }

        private VideoResolution resolution_H264_2 = new VideoResolution();
        public string ResolutionRepresentation_H264_2
        {
            get { return resolution_H264_2.Representation; }
            set { resolution_H264_2.Representation = value; }
        }

        private VideoResolution resolution_MPEG4 = new VideoResolution();
        public string ResolutionRepresentation_MPEG4
        {
            get { return resolution_MPEG4.Representation; }
            set { resolution_MPEG4.Representation = value; }
        }

        private VideoResolution resolution_MJPEG = new VideoResolution();
        public string ResolutionRepresentation_MJPEG
        {
            get { return resolution_MJPEG.Representation; }
            set { resolution_MJPEG.Representation = value; }
        }

        public uint KeyInterval { get { return keyInterval; } set { keyInterval = value; } }
        /// <summary>
        /// Bitrate and VideoBitrate are two names for the same videoBitrate field, so writing
        /// either changes both.
        /// </summary>
        public uint Bitrate { get { return videoBitrate; } set { videoBitrate = value; } }
        public uint VideoBitrate { get { return videoBitrate; } set { videoBitrate = value; } }
        public uint Bitrate_H264 { get { return bitrate_H264; } set { bitrate_H264 = value; } }
        public uint Bitrate_MPEG4 { get { return bitrate_MPEG4; } set { bitrate_MPEG4 = value; } }
        public uint Bitrate_MJPEG { get { return bitrate_MJPEG; } set { bitrate_MJPEG = value; } }

        /// <summary>
        /// Picks the bitrate choices by exact match on the argument, not on the stored model: only
        /// "BD4330RH" gets the eight-value list that runs down to 64, and any other string, null
        /// included, gets the four-value list. Both lists run from high to low, and each call
        /// returns a new array.
        /// </summary>
        public int[] GetAvailibleBitrate(string camModel)
        {
            switch (camModel){
                case "BD4330RH": return new int[] { 8192, 4096, 2048, 1024, 512, 256, 128, 64 };
                default: return new int[] { 4096, 2048, 1024, 512 };
            }
        }

        public uint AudioBitrate { get { return streamInfo.AudioBitrate; } set { streamInfo.AudioBitrate = value; } }
        public string AudioMode { get { return audioMode; } set { audioMode = value; } }
		public byte AudioInputGain { get { return audioInputGain; } set { audioInputGain = value; } }
		public byte AudioOutputGain { get { return audioOutputGain; } set { audioOutputGain = value; } }
        public byte Quality { get { return quality; } set { quality = value; } }
        public float FrameRate { get { return framerate; } set { framerate = value; } }
        /// <summary>
        /// Each read recomputes the maximum from the current Resolution before returning it. If the
        /// readiness test fails, CalcMaxFPS changes nothing and the getter returns whatever
        /// maxFramerate already holds: 0 on a new instance, or a value copied in by CopyTo.
        /// </summary>
        public int MaxFrameRate { 
            get
            {
                CalcMaxFPS(Resolution);
                return maxFramerate;
            }
            private set
            {
                maxFramerate = value;
            }
        }
        /// <summary>
        /// Skip-frame codes, turned into rates by GetFrameRateBySkipFrame and back again by
        /// GetSkipFrameByFrameRate.
        /// </summary>
        public int FrameSkip_H264 { get { return frameskip_H264; } set { frameskip_H264 = value; } }
        public int FrameSkip_MPEG4 { get { return frameskip_MPEG4; } set { frameskip_MPEG4 = value; } }
        public int FrameSkip_MJPEG { get { return frameskip_MJPEG; } set { frameskip_MJPEG = value; } }
        public float FrameRate_h264_1 { get { return frameRate_h264_1; } set { frameRate_h264_1 = value; } }
        public float FrameRate_h264_2 { get { return frameRate_h264_2; } set { frameRate_h264_2 = value; } }
        public float FrameRate_mjpeg { get { return frameRate_mjpeg; } set { frameRate_mjpeg = value; } }

        public byte BitflowType { get { return bitflowType; } set { bitflowType = value; } }
        public byte DateOSD { get { return dateOSD; } set { dateOSD = value; } }
        public byte TimeOSD { get { return timeOSD; } set { timeOSD = value; } }
        public byte WeekOSD { get { return weekOSD; } set { weekOSD = value; } }
        public byte TitleOSD { get { return titleOSD; } set { titleOSD = value; } }
        public byte BitrateOSD { get { return videoBitrateOSD; } set { videoBitrateOSD = value; } }
        public string Title { get { return title; } set { title = value; } }

        /// <summary>
        /// Image adjustments live in a separate options object, which the Brightness through
        /// ColorLevel properties forward to; CopyTo clones it, so a copy can be adjusted on its
        /// own.
        /// </summary>
        private BDSeriesImageOptions imageOptions = new BDSeriesImageOptions();

		public BDSeriesImageOptions ImageOptions { get { return imageOptions; } set { imageOptions = value; } }
		public byte Brightness { get { return imageOptions.Brightness; } set { imageOptions.Brightness = value; } }
		public byte Hue { get { return imageOptions.Hue; } set { imageOptions.Hue = value; } }
		public byte Saturation { get { return imageOptions.Saturation; } set { imageOptions.Saturation = value; } }
		public byte Contrast { get { return imageOptions.Contrast; } set { imageOptions.Contrast = value; } }
		public byte Sharpness { get { return imageOptions.Sharpness; } set { imageOptions.Sharpness = value; } }
		public byte ColorLevel { get { return imageOptions.ColorLevel; } set { imageOptions.ColorLevel = value; } }

        public byte Protocol { get { return protocol; } set { protocol = value; } }
        public byte YTAddr { get { return yTAddr; } set { yTAddr = value; } }

        private string whiteBalance = "";
        public string WhiteBalance { get { return whiteBalance; } set { whiteBalance = value; } }

        public byte WBBlueGain { get { return wbBlueGain; } set { wbBlueGain = value; } }
        public byte WBRedGain { get { return wbRedGain; } set { wbRedGain = value; } }

        public byte DigiZoom { get { return digizoom; } set { digizoom = value; } }
        public string Flip { get { return flip; } set { flip = value; } }
        public bool Freeze { get { return freeze; } set { freeze = value; } }
        public bool Inverse { get { return inverse; } set { inverse = value; } }
        public bool AutoCalibration { get { return autoCalibration; } set { autoCalibration = value; } }
        public byte Deinterlace { get { return deinterlace; } set { deinterlace = value; } }
        public byte Mpeg4Compression { get { return mpeg4compression; } set { mpeg4compression = value; } }
        public byte H264Compression { get { return h264Compression; } set { h264Compression = value; } }
        public byte MjpegQFactor { get { return mjpegQfactor; } set { mjpegQfactor = value; } }
        public bool RtspEnabled { get { return rtspEnabled; } set { rtspEnabled = value; } }
        public ushort MjpegHttpPort { get { return mjpeghttpPort; } set { mjpeghttpPort = value; } }

        private string rotation = "";
        public string Rotation { get { return rotation; } set { rotation = value; } }

        private string functionWDR = "";
        public string FunctionWDR { get { return functionWDR; } set { functionWDR = value; } }

        private string threeDNR = "";
        private string noiseReduction = "";
        public string ThreeDNR { get { return threeDNR; } set { threeDNR = value; } }
        public string NoiseReduction { get { return noiseReduction; } set { noiseReduction = value; } }


        public bool TwoDNR
        {
            get { return twoDNR; }
            set { twoDNR = value; }
        }
        
        /// <summary>
        /// Routes reads and writes to threeDNR when that string is non-empty and to noiseReduction
        /// otherwise. Both default to "", so writes land in noiseReduction until ThreeDNR is given
        /// a non-empty value. Writing "" here while threeDNR is in use empties it, which moves
        /// every later read and write to noiseReduction. threeDNR must not be null, because its
        /// Length is read.
        /// </summary>
        public string Function3DNR
        {
            get 
            {
                return threeDNR.Length > 0 ? threeDNR : noiseReduction;
            }
            set 
            {
                if (threeDNR.Length > 0)
                {
                    threeDNR = value;
                }
                else
                {
                    noiseReduction = value;
                }
            }
        }
        /// <summary>
        /// Uses the same non-empty test as Function3DNR: 2 when threeDNR holds a value, 3 when the
        /// noiseReduction field is the one in use.
        /// </summary>
        public int Function3DNRItemsCount
        {
            get
            {
                return threeDNR.Length > 0 ? 2 : 3;
            }
        }

        private string functionIR = "";
        public string FunctionIR { get { return functionIR; } set { functionIR = value; } }
        public string FunctionICR{ get; set; }
        /// <summary>
        /// Excluded from serialization, so it is null after a round trip; BD4330RH then gets an
        /// empty resolution table, and the channel-count rules in CalcMaxFPS take their
        /// single-channel branches.
        /// </summary>
        [NonSerialized]
        private CameraSettingParam resolutionParam;
        public CameraSettingParam ResolutionParam { get { return resolutionParam; } set { resolutionParam = value; } }


        private string exposure = "";
        public string Exposure { get { return exposure; } set { exposure = value; } }

        /// <summary>
        /// The shutter and preset values all start at -1; the constructor sets the four
        /// auto-properties to match.
        /// </summary>
        private int minShutterSpeed = -1;
        public int MinShutterSpeed { get { return minShutterSpeed; } set { minShutterSpeed = value; } }
        public int MaxShutterGain { get; set; }
        public int ManualPresetShutter { get; set; } 
        public int ManualPresetAGCGain { get; set; } 
        public int ManualPresetIris { get; set; } 

		private bool backLight = false;
		public bool BLC { get { return backLight; } set { backLight = value; } }

        /// <summary>
        /// Starts as NONE, which fails the readiness test, so both caches stay null until a real TV
        /// system is assigned.
        /// </summary>
        private TVSystem tvSystem = TVSystem.NONE;
        public TVSystem TVSystem
        {
            get { return tvSystem; }
            // The test reads the property rather than the field, but both hold the value just
            // stored; passing rebuilds both caches, failing clears them.
            set
            {
                tvSystem = value;
                if (TVSystem != TVSystem.NONE && CamModel != null && CamModel != "" && fwVersion != null && fwVersion != "")
                {
                    FillAvailibleResolutions(); FillAvailibleFPS();
                }
                else { availibleResolutions = null; availibleFPS = null; }
            }
        }

        /// <summary>
        /// This public field and the property below hold the same value; writing the field directly
        /// skips the TVSystem update and the cache rebuild that the property setter performs.
        /// </summary>
        public TVSystem_NSX tvSystem_NSX = TVSystem_NSX.None;
        public TVSystem_NSX TVSystem_NSX
        {
            get { return tvSystem_NSX; }
            set
            {
                tvSystem_NSX = value;
                // The NSX value is stored before TVSystem is assigned because that setter rebuilds
                // the caches at once, and both the BD3170/BD3270 tables and CalcMaxFPS read
                // TVSystem_NSX during that rebuild.
                TVSystem = value.GetSystem();
            }
        }

        public NET_PROTOCOL_TYPE TransportProtocolType
        {
            get { return streamInfo.TransportProtocolType; }
            set { streamInfo.TransportProtocolType = value; }
        }

        public NET_PROTOCOL_TYPE DefaultTransportProtocolType
        {
            // Returns the enum's default value, the member whose numeric value is zero, whatever
            // the current TransportProtocolType is.
            get { return default(NET_PROTOCOL_TYPE); }
        }

        /// <summary>
        /// Created with the instance, so the forwarding properties work before anything is
        /// assigned; CopyTo replaces the target's instance with a clone of this one.
        /// </summary>
        StreamInfo streamInfo = new StreamInfo();
        public List<string> AvailibleAudioCodecs = new List<string>();

        private string possibleResolution = "";
        private uint compressionLevel;
        private string rateControl;
        private uint keyInterval;
        private uint videoBitrate;
        private uint bitrate_H264;
        private uint bitrate_MPEG4;
        private uint bitrate_MJPEG;
        private string audioMode;
        private byte audioInputGain;
        private byte audioOutputGain;
        private byte quality;
        private float framerate;
        private int maxFramerate;
        private int frameskip_H264;
        private int frameskip_MPEG4;
        private int frameskip_MJPEG;
        private float frameRate_h264_1;
        private float frameRate_h264_2;
        private float frameRate_mjpeg;
        private byte bitflowType;
        private byte dateOSD;
        private byte timeOSD;
        private byte weekOSD;
        private byte titleOSD;
        private byte videoBitrateOSD;
        private string title;
        private byte protocol;
        private byte yTAddr;
        private byte wbBlueGain;
        private byte wbRedGain;
        private byte digizoom;
        private string flip;
        private byte deinterlace;
        private byte mpeg4compression;
        private byte h264Compression;
        private byte mjpegQfactor;
        private bool rtspEnabled;
        private ushort mjpeghttpPort;

        /// <summary>
        /// Adds 2048x1536 at the head of the BD137P h264.1 list and switches that model between its
        /// two frame-rate pairs; setting it does not rebuild the caches, which pick up the new
        /// value only on their next rebuild.
        /// </summary>
        public bool IsBD137Support3m;

        private bool freeze;
        private bool inverse;
        private bool autoCalibration;
        private bool twoDNR;

        /// <summary>
        /// The shutter gain and the three manual presets start at -1, like minShutterSpeed; the
        /// other fields keep their defaults.
        /// </summary>
        public BDSeriesVideoOptions()
        {
            MaxShutterGain = -1; ManualPresetShutter = -1; ManualPresetAGCGain = -1; ManualPresetIris = -1;
        }

        /// <summary>
        /// Builds a fresh instance and fills it through CopyTo, so the clone gets cloned nested
        /// objects, a rebuilt resolution table and a copied frame-rate array.
        /// </summary>
        public object Clone()
		{
			BDSeriesVideoOptions newVideoOptions = new BDSeriesVideoOptions();
			CopyTo(ref newVideoOptions);
			return newVideoOptions;			
		}

        /// <summary>
        /// Copies fields one by one into an existing instance and does nothing when it is null.
        /// Writing fields rather than properties skips the setters, so no rebuild happens until the
        /// end, once the model, firmware, TV system, NSX value, resolutionParam and the BD137 flag
        /// are all in place, since the table reads them. Reference members (image options, the four
        /// codec resolutions, resolutionParam, StreamInfo) are cloned rather than shared.
        /// </summary>
        public void CopyTo(ref BDSeriesVideoOptions storage)
        {
            if (storage != null)
            {
                storage.bitflowType = bitflowType;
                storage.videoBitrateOSD = videoBitrateOSD;
                storage.compressionLevel = compressionLevel;
                storage.dateOSD = dateOSD;
                // A clone, so image changes on the copy do not reach this instance.
                storage.imageOptions = (BDSeriesImageOptions)imageOptions.Clone();
                storage.keyInterval = keyInterval;
                storage.possibleResolution = possibleResolution;
                storage.protocol = protocol;
                storage.quality = quality;
                storage.rateControl = rateControl;
                storage.timeOSD = timeOSD;
                storage.title = title;
                storage.titleOSD = titleOSD;
                storage.weekOSD = weekOSD;
                storage.yTAddr = yTAddr;
                storage.whiteBalance = whiteBalance;
                storage.wbBlueGain = wbBlueGain;
                storage.wbRedGain = wbRedGain;
                storage.rotation = rotation;
                storage.digizoom = digizoom;
                storage.flip = flip;
                storage.freeze = freeze;
                storage.inverse = inverse;
                storage.autoCalibration = autoCalibration;
                storage.mjpegQfactor = mjpegQfactor;
                storage.h264Compression = h264Compression;
                storage.mpeg4compression = mpeg4compression;
                storage.deinterlace = deinterlace;
                storage.mjpeghttpPort = mjpeghttpPort;
                storage.rtspEnabled = rtspEnabled;
                storage.videoBitrate = videoBitrate;
                storage.bitrate_H264 = bitrate_H264;
                storage.bitrate_MPEG4 = bitrate_MPEG4;
                storage.bitrate_MJPEG = bitrate_MJPEG;

                storage.audioInputGain = audioInputGain;
                storage.audioOutputGain = audioOutputGain;
                storage.audioMode = audioMode;

                // Each codec resolution is cloned so that, for example, changing the copy's H264
                // representation cannot change this instance's values that CalcMaxFPS reads.
                storage.resolution_H264_2 = (VideoResolution)resolution_H264_2.Clone();
                storage.resolution_H264 = (VideoResolution)resolution_H264.Clone();
                storage.resolution_MPEG4 = (VideoResolution)resolution_MPEG4.Clone();
                storage.resolution_MJPEG = (VideoResolution)resolution_MJPEG.Clone();

                storage.exposure = exposure;
                storage.minShutterSpeed = minShutterSpeed;
                storage.functionWDR = functionWDR;
                storage.threeDNR = threeDNR;
                storage.twoDNR = twoDNR;
                storage.noiseReduction = noiseReduction;
                storage.functionIR = functionIR;
                storage.framerate = framerate;

                // The cached maximum is copied as is, so the copy's MaxFrameRate getter can return
                // it even if the readiness test fails there.
                storage.maxFramerate = maxFramerate;
                storage.frameskip_H264 = frameskip_H264;
                storage.frameskip_MPEG4 = frameskip_MPEG4;
                storage.frameskip_MJPEG = frameskip_MJPEG;
                storage.frameRate_h264_1 = frameRate_h264_1;
                storage.frameRate_h264_2 = frameRate_h264_2;
                storage.frameRate_mjpeg = frameRate_mjpeg;
                // When this instance has no parameter, the target keeps its own, which on a fresh
                // Clone is null.
                if (resolutionParam != null) storage.resolutionParam = (CameraSettingParam)resolutionParam.Clone();
                storage.backLight = backLight;
                storage.tvSystem = tvSystem;
                storage.tvSystem_NSX = tvSystem_NSX;
                // StreamInfo is cloned so the copy has its own resolution, formats, ports and
                // connection string.
                storage.streamInfo = (StreamInfo)streamInfo.Clone();
                storage.camModel = camModel;
                storage.fwVersion = fwVersion;
                storage.IsBD137Support3m = IsBD137Support3m;

                // This test checks for null but not for empty strings, unlike the setters: an
                // empty model reaches no case and leaves an empty dictionary, and an empty
                // firmware string gives firmware number 0. When the test fails, the target's
                // existing dictionary is left as it was.
                if (storage.camModel != null && storage.fwVersion != null && storage.tvSystem != TVSystem.NONE)
                {
                    storage.FillAvailibleResolutions();
                }
                // The frame-rate cache is copied element by element instead of being recomputed;
                // when this instance has none, the target's existing array is kept.
                if (availibleFPS != null)
                {
                    storage.availibleFPS = new float[availibleFPS.Length];
                    Array.Copy(availibleFPS, storage.availibleFPS, availibleFPS.Length);
                }
                storage.MaxShutterGain = MaxShutterGain;
                storage.ManualPresetShutter = ManualPresetShutter;
                storage.ManualPresetAGCGain = ManualPresetAGCGain;
                storage.ManualPresetIris = ManualPresetIris;

                storage.FunctionICR = FunctionICR;

                storage.PortraitMode = PortraitMode;
                // The audio codec list is copied, so a change to either list is not visible in
                // the other.
                storage.AvailibleAudioCodecs = AvailibleAudioCodecs != null ? new List<string>(AvailibleAudioCodecs) : null;
                storage.FisheyeCorrection = FisheyeCorrection;
			}
		}

        /// <summary>
        /// Turns a skip code into a rate by dividing the cached maximum: 0 means 1, 1 means 5, 2
        /// means 10, 3 means 15, 4 means 2, 5 means 3 and 6 means 4, and any other code gives the
        /// full rate. With a maximum of 25, code 1 gives 5.0 and code 5 gives 8.33. It reads
        /// maxFramerate without recomputing it, so the caller must read MaxFrameRate or run
        /// CalcMaxFPS first; the model argument does not affect the result.
        /// </summary>
        internal float GetFrameRateBySkipFrame(int skipFrameValue, string camModel)
        {
            switch (skipFrameValue)
            {
                case 0: 
                    return maxFramerate;
                case 1: 
                    return maxFramerate / 5f;
                case 2:
                    return maxFramerate / 10f;
                case 3:
                    return maxFramerate / 15f;
                case 4:
                    return maxFramerate / 2f;
                case 5:
                    return maxFramerate / 3f;
                case 6:
                    return maxFramerate / 4f;

                default:
                    return maxFramerate;
            }
        }

        /// <summary>
        /// The reverse mapping: it refreshes the maximum, rounds maximum/framerate to a whole ratio
        /// and maps the ratio to a code. With a maximum of 25 and 12.5 requested, the ratio is 2,
        /// which gives code 4, or code 1 for models containing "BD3070". The model argument must
        /// not be null, because Contains is called on it for ratios 2 and 5.
        /// </summary>
        public int GetSkipFrameByFrameRate(float framerate, string camModel)
        {
            CalcMaxFPS(Resolution);
            // Math.Round with a digit count rounds halves to even, so a ratio of 2.5 becomes 2 and
            // a ratio of 3.5 becomes 4.
            int result = (int)Math.Round(maxFramerate / framerate, 0);
            switch (result)
            {
                case 1: return 0;
                // Models containing "BD3070" use their own codes: 1 for a ratio of 2 and 2 for a
                // ratio of 5; all other models use 4 and 1.
                case 2: return camModel.Contains("BD3070") ? 1 : 4;
                case 3: return 5;
                case 4: return 6;
                case 5: return camModel.Contains("BD3070") ? 2 : 1;
                case 10: return 2;
                case 15: return 3;
                // A ratio with no case of its own gives 3 when it equals the maximum, which is
                // when about 1 fps was asked for, and 0 otherwise. A maximum of 30 with 1 fps
                // requested gives a ratio of 30 and so code 3.
                default:
                    if(result == maxFramerate)
                        return 3;
                    else
                        return 0;
            }
        }

        /// <summary>
        /// Maps a stream key ("mjpeg", "mpeg4", "h264.1", "h264.2") to a comma-separated list of
        /// WxH sizes, mostly written largest first. Null means not built yet, or the readiness test
        /// failed at the last setter call.
        /// </summary>
        Dictionary<string, string> availibleResolutions;
        /// <summary>
        /// Always starts from a new empty dictionary, so a model without a matching case, or a
        /// branch whose conditions are not met, leaves an empty table rather than null. camModel
        /// must not be null, because its Length is read.
        /// </summary>
        private void FillAvailibleResolutions()
        {
            availibleResolutions = new Dictionary<string, string>();
            int fw_date = GetFirmwareDate();
            // The lookup key is the model's first six characters: "BD4070DV" becomes "BD4070" and
            // "BD3570RC" becomes "BD3570", while names of six characters or fewer, such as
            // "BD133", stay whole.
            string model = (camModel.Length >= 6) ? camModel.Substring(0, 6) : camModel;
            // Exact names in this array keep their full name as the key, so "BD4330RVZ" reaches
            // its own case instead of being cut to "BD4330".
            if (new string[] { "BD4330", "BD4330D", "BD4370D", "BD4330R", "BD4330RV", "BD2570DVZ", "BD2570RVZ", "BD3570RV", "BD35C", "BD3570RCV", "BD3570DV", "BD4330RVZ", "BD4330RVZH", "BD4330RVH", "BD4330DVH", "BD4330DH", "BD3570RVZX", "BD3170", "BD3270", "BD4330RH", "BD4330DM", "BD3670M", "BD3670FL", "BD43C" }.Contains(camModel))
            {
                model = camModel;
            }
            switch (model)
            {
                ///////////////////////
                ///BD4330RH
                ///////////////////////
                case "BD4330RH":
                    {
                        // This model's lists depend on the channel count in ResolutionParam;
                        // without that parameter the table stays empty. In both TV systems the
                        // more channels are enabled, the shorter the mjpeg list, while h264.1
                        // stays the same: one channel allows up to 1920x1080, two up to 1280x1024,
                        // three up to 800x600, and four or any other count only the smallest size.
                        if (ResolutionParam != null)
                        {
                            if (tvSystem == TVSystem.NTSC)
                            {
                                switch (ResolutionParam.EnabledChanels)
                                {
                                    case 1:
                                        availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                                        availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                                        break;
                                    case 2:
                                        availibleResolutions.Add("mjpeg", "1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                                        availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                                        break;
                                    case 3:
                                        availibleResolutions.Add("mjpeg", "800x600,720x576,640x480,352x288");
                                        availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                                        break;
                                    case 4:
                                    default:
                                        availibleResolutions.Add("mjpeg", "352x288");
                                        availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                                        break;
                                }
                            }
                            else if (tvSystem == TVSystem.PAL)
                            {
                                switch (ResolutionParam.EnabledChanels)
                                {
                                    case 1:
                                        availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                                        availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                                        break;
                                    case 2:
                                        availibleResolutions.Add("mjpeg", "1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                                        availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                                        break;
                                    case 3:
                                        availibleResolutions.Add("mjpeg", "800x600,720x480,640x480,352x240");
                                        availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                                        break;
                                    case 4:
                                    default:
                                        availibleResolutions.Add("mjpeg", "352x240");
                                        availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                                        break;
                                }
                            }
                        }
                    }
                    break;

                ///////////////////////
                ///BD2070
                ///////////////////////
                case "BD2070":
                    {
                        // Firmware numbers below 201011, including 0 from a version without a
                        // marker, leave this model with an empty table.
                        if (fw_date < 201011)
                        {
                            break;
                        }

                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x720,720x576,352x288");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x720");
                            availibleResolutions.Add("h264.2", "720x576,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x720,720x480,352x240");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x720");
                            availibleResolutions.Add("h264.2", "720x480,352x240");
                        }
                    }
                    break;

                ///////////////////////
                ///BD3070
                ///////////////////////
                case "BD3070":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1280x960,1280x720,720x576,640x480,352x288,320x240,176x144");
                            availibleResolutions.Add("mpeg4", "1280x960,1280x720,720x576,640x480,352x288,320x240,176x144");
                            availibleResolutions.Add("h264.1", "1280x960,1280x720,720x576,640x480,352x288,320x240,176x144");
                            availibleResolutions.Add("h264.2", "1280x960,1280x720,720x576,640x480,352x288,320x240,176x144");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1280x960,1280x720,720x480,640x480,352x240,320x240,176x144");
                            availibleResolutions.Add("mpeg4", "1280x960,1280x720,720x480,640x480,352x240,320x240,176x144");
                            availibleResolutions.Add("h264.1", "1280x960,1280x720,720x480,640x480,352x240,320x240,176x144");
                            availibleResolutions.Add("h264.2", "1280x960,1280x720,720x480,640x480,352x240,320x240,176x144");
                        }
                    }
                    break;

                //BD3170
                ///////////////////////
                case "BD3170":
                    {
                        // Branches on the NSX mode, not on tvSystem; a mode with no case here,
                        // None included, leaves the table empty. The modes named 30 or 25 add
                        // 1280x1024 to the mjpeg and h264.1 lists and let h264.2 go up to
                        // 1280x720, while the modes named 60 or 50 cap h264.2 at 800x600.
                        switch (TVSystem_NSX)
                        {
                            case TVSystem_NSX.ntsc_wdr_60_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_wdr_50_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                            case TVSystem_NSX.ntsc_wdr_30_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "1280x720,800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_wdr_25_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "1280x720,800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                            case TVSystem_NSX.ntsc_wdr_60:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_wdr_50:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                            case TVSystem_NSX.ntsc_wdr_30:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_wdr_25:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                            case TVSystem_NSX.ntsc_60_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_50_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                            case TVSystem_NSX.ntsc_60:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_50:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                        }
                    }
                    break;
		        ///////////////////////
                ///BD3270
                ///////////////////////
                case "BD3270":
                    {
                        // Only eight NSX modes have lists, and any other leaves the table empty.
                        // Modes named 30 or 25 allow 1920x1080 on all three streams; modes named
                        // 60 or 50 keep 1920x1080 on h264.1 but cap mjpeg at 1280x720 and h264.2
                        // at 800x600.
                        switch (TVSystem_NSX)
                        {
                            case TVSystem_NSX.ntsc_wdr_30_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_wdr_25_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                            case TVSystem_NSX.ntsc_wdr_30:
                                {
                                    availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_wdr_25:
                                {
                                    availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                            case TVSystem_NSX.ntsc_60_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_50_autoiris:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                            case TVSystem_NSX.ntsc_60:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,176x120");
                                    availibleResolutions.Add("h264.2", "800x600,720x480,640x480,352x240,176x120");
                                }
                                break;
                            case TVSystem_NSX.pal_50:
                                {
                                    availibleResolutions.Add("mjpeg", "1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,176x144");
                                    availibleResolutions.Add("h264.2", "800x600,720x576,640x480,352x288,176x144");
                                }
                                break;
                        }
                    }
                    break;

                ///////////////////////
                ///BD133 (edited FW from 12.11.10)
                ///////////////////////
                case "BD133":
                // Firmware numbers 201110 and 201109 exactly drop the smallest size from h264.1;
                // any other firmware, earlier or later, keeps the full list. For example,
                // "w201110" gives an h264.1 list ending at 640x480.
                case "BD135P":
                case "BD135":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            if (fw_date == 201110 || fw_date == 201109)
                                availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480");
                            else
                                availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            if (fw_date == 201110 || fw_date == 201109)
                                availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480");
                            else
                                availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;
                ///////////////////////
                ///BD137P (edited FW from 12.10.10)
                ///////////////////////
                case "BD137P":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,320x240");
                            string h264_1 = "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,320x240";
                            if (IsBD137Support3m)
                            {
                                h264_1 = "2048x1536," + h264_1;
                            }
                            availibleResolutions.Add("h264.1", h264_1);
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,320x240");
                            string h264_1 = "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,320x240";
                            if (IsBD137Support3m)
                            {
                                h264_1 = "2048x1536," + h264_1;
                            }
                            availibleResolutions.Add("h264.1", h264_1);
                        }
                    }
                    break;
                ///////////////////////
                ///BD43CW, BD4330
                ///////////////////////
                case "BD43CW":
                // The plain "BD4330" reaches this case because it is in the exact-name list; all
                // three streams get the same eight sizes.
                case "BD4330":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;
                ///////////////////////
                ///BD4330D(BD4330DM), BD4370D
                ///////////////////////
                case "BD4330DM":
                // Same three identical lists as the group above, but without 1280x720.
                case "BD4330D":
                case "BD4370D":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;
                ///////////////////////
                ///BD4330DH,BD4330DVH,BD4330RVZ,BD4330RVH,BD4330RVZH,BD4330RV
                ///////////////////////
                case "BD4330DH":
                case "BD4330DVH":
                case "BD4330RVZ":
                case "BD4330RVH":
                case "BD4330RVZH":
                case "BD4330RV":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;

                ///////////////////////
                ///BD43CW(BD43C), BD4330R
                ///////////////////////
                case "BD43C":
                // Same three identical lists, but without 1280x1024.
                case "BD4330R":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;

                ///////////////////////
                ///BD3370, BD4370
                ///////////////////////
                case "BD3370":
                case "BD4370":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;

                ///////////////////////
                ///BD3570RVZX, BD3570, BD3570RC
                ///////////////////////
                case "BD3570RVZX":
                // Names such as "BD3570RC" arrive here after being cut to "BD3570"; only h264.1
                // adds 2048x1536 as its first size.
                case "BD3570":
                case "BD3570RC":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;
                ///////////////////////
                ///BD3570RCV, BD3570RV, BD35C, BD3570DV
                ///////////////////////
                case "BD3570RCV":
                // Unlike the BD3570 group, both H264 streams start at 2048x1536, while mjpeg stops
                // at 1920x1080.
                case "BD3570RV":
                case "BD35C":
                case "BD3570DV":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;
                ///////////////////////
                ///BD65-5,BD65-1,BD75-5,BD75-1
                ///////////////////////
                case "BD65-5":
                // Standard-definition sizes only, and h264.1 offers a single size.
                case "BD75-5":
                case "BD65-1":
                case "BD75-1":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "720x576,352x288");
                            availibleResolutions.Add("h264.1", "720x576");
                            availibleResolutions.Add("h264.2", "720x576,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "720x480,352x240");
                            availibleResolutions.Add("h264.1", "720x480");
                            availibleResolutions.Add("h264.2", "720x480,352x240");
                        }
                    }
                    break;
                ///////////////////////
                ///BD4070DV,BD4070R
                ///////////////////////
                case "BD4070":
                    {
                        // The characters after the sixth decide the list: "DV" or "R" (as in
                        // "BD4070DV") get the full lists whatever the firmware. Any other suffix,
                        // including none, uses the firmware number: 201012 or higher adds
                        // 1280x1024 and the extra mjpeg sizes, and lower numbers get the short
                        // lists.
                        if (tvSystem == TVSystem.NTSC)
                        {
                            if (camModel.Substring(6) == "DV" || camModel.Substring(6) == "R")
                            {
                                availibleResolutions = new Dictionary<string, string>();
                                availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,720x576,640x480,352x288,320x240");
                                availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720");
                                availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,720x576,640x480,352x288,320x240");
                            }
                            else
                            {
                                if(fw_date >= 201012)
                                {
                                    availibleResolutions = new Dictionary<string, string>();
                                    availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,720x576,640x480,352x288,320x240");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720");
                                    availibleResolutions.Add("h264.2", "720x576,352x288");
                                }
                                else
                                {
                                    availibleResolutions = new Dictionary<string, string>();
                                    availibleResolutions.Add("mjpeg", "1920x1080,1280x720,720x576,352x288");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x720");
                                    availibleResolutions.Add("h264.2", "720x576,352x288");
                                }
                            }
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            if (camModel.Substring(6) == "DV" || camModel.Substring(6) == "R")
                            {
                                availibleResolutions = new Dictionary<string, string>();
                                availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,720x480,640x480,352x240,320x240");
                                availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720");
                                availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,720x480,640x480,352x240,320x240");
                            }
                            else
                            {
                                if(fw_date >= 201012)
                                {
                                    availibleResolutions = new Dictionary<string, string>();
                                    availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,720x480,640x480,352x240,320x240");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x1024,1280x720");
                                    availibleResolutions.Add("h264.2", "720x480,352x240");
                                }
                                else
                                {
                                    availibleResolutions = new Dictionary<string, string>();
                                    availibleResolutions.Add("mjpeg", "1920x1080,1280x720,720x480,352x240");
                                    availibleResolutions.Add("h264.1", "1920x1080,1280x720");
                                    availibleResolutions.Add("h264.2", "720x480,352x240");
                                }
                            }
                        }
                    }
                    break;

                ///////////////////////
                ///BD2570RVZ,BD2570DVZ
                ///////////////////////
                case "BD2570RVZ":
                case "BD2570DVZ":
                    {
                        // The dictionary is created once before the TV-system test. h264.1 goes up
                        // to 2592x1944, for which CalcMaxFPS sets 12 fps, while h264.2 stops at
                        // 1280x1024.
                        availibleResolutions = new Dictionary<string, string>();
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "2592x1944,2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "2592x1944,2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;
                ///////////////////////
                ///BD2570,BD4570
                ///////////////////////
                case "BD2570":
                // Same h264.1 list as the RVZ/DVZ variants, but h264.2 goes up to 1920x1080.
                case "BD4570":
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.1", "2592x1944,2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions = new Dictionary<string, string>();
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.1", "2592x1944,2048x1536,1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240");
                        }
                    }
                    break;
                ///////////////////////
                ///BD3670M, BD3670FL
                ///////////////////////
                case "BD3670M":
                case "BD3670FL":
                    {
                        // h264.1 starts at 3072x2048, the size CalcMaxFPS treats separately for
                        // these models; in PAL the h264.2 list starts at 1280x1024 instead of
                        // 1920x1080.
                        if (tvSystem == TVSystem.NTSC)
                        {
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,320x240");
                            availibleResolutions.Add("h264.1", "3072x2048,1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,320x240");
                            availibleResolutions.Add("h264.2", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x576,640x480,352x288,320x240");
                        }
                        else if (tvSystem == TVSystem.PAL)
                        {
                            availibleResolutions.Add("mjpeg", "1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,320x240");
                            availibleResolutions.Add("h264.1", "3072x2048,1920x1080,1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,320x240");
                            availibleResolutions.Add("h264.2", "1280x1024,1280x720,1024x768,800x600,720x480,640x480,352x240,320x240");
                        }
                    }
                    break;

            }
        }
		

        /// <summary>
        /// Returns the cached dictionary itself, not a copy, so a caller that changes it changes
        /// the cache. When there is no cache, it builds one only if the readiness test passes, and
        /// otherwise returns null, which callers must handle.
        /// </summary>
        public Dictionary<string, string> GetAvailibleResolution()
        {
            if (availibleResolutions != null)
            {
                return availibleResolutions;
            }

            if (tvSystem != TVSystem.NONE && CamModel != null && CamModel != "" && fwVersion != null && fwVersion != "")
            {
                FillAvailibleResolutions();
            }
            return availibleResolutions;
        }

        /// <summary>
        /// The frame-rate choices for the current resolution, or null until built; some branches of
        /// FillAvailibleFPS leave the previous array in place.
        /// </summary>
        float[] availibleFPS;
        /// <summary>
        /// Reads MaxFrameRate, which recomputes the maximum for the current Resolution, and builds
        /// the list for the model. It does not clear availibleFPS first, so a branch that assigns
        /// nothing keeps the old array. camModel must not be null past the first test.
        /// </summary>
        private void FillAvailibleFPS()
        {
            // The maximum is held once as a double for the equality tests and the floor formulas
            // below; the other branches read the property again, which recomputes the same value.
            double maxFrameRate = MaxFrameRate;
            int fw_date = GetFirmwareDate();
            if (camModel == "BD3170" || camModel == "BD3270")
            {
                // These two exact names offer only their maximum, which for them normally comes
                // from the digits in the NSX mode name.
                availibleFPS = new float[] { this.MaxFrameRate };
                return;
            }

            // The key is the first six characters, except that "BD3270Z" stays whole so it reaches
            // its own case; "BD4070DV", for example, becomes "BD4070" and falls to the default
            // branch.
            string model = ((camModel.Length >= 6) && camModel != "BD3270Z") ? camModel.Substring(0, 6) : camModel;
            // Any name containing one of these four strings keeps its full name, so "BD4330RVH" or
            // "BD4370DV" can reach the cases below.
            model = (camModel.Contains("BD4330") || camModel.Contains("BD4370") || camModel.Contains("BD2570DVZ") || camModel.Contains("BD2570RVZ")) ? camModel : model;
            switch (model)
            {
                ///////////////////////
                ///BD3070
                ///////////////////////
                case "BD3070":
                    // For a maximum of 25 this gives {25, 12.5, 5, 1}; the last entry is a fixed
                    // 1, not a fraction of the maximum.
                    availibleFPS = new float[] { MaxFrameRate, MaxFrameRate / 2f, MaxFrameRate / 5f, 1};
                    break;
                ///////////////////////
                ///BD65-5
                ///////////////////////
                case "BD65-5":
                    // For a maximum of 30 this gives {30, 15, 6, 3, 2}.
                    availibleFPS = new float[] { MaxFrameRate, MaxFrameRate / 2f, MaxFrameRate / 5f, MaxFrameRate / 10f, MaxFrameRate / 15f };
                    break;
                case "BD43CW":
                case "BD133":
                case "BD137P":
                case "BD135":
                case "BD135P":
                case "BD2570":
                case "BD3370":
                case "BD3570RC":
                case "BD3570":
                case "BD4330":
                case "BD4330D":
                case "BD4330DH":
                case "BD4330DM":
                case "BD4330DVH":
                case "BD4330R":
                case "BD43C":
                case "BD4330RVZ":
                case "BD4330RVZH":
                case "BD3570RVZX":
                case "BD4330H":
                case "BD4370":
                case "BD4570":
                    // Offers every whole rate from the maximum down to 1: a maximum of 25 gives 25
                    // entries, 25 through 1. A maximum of 0 gives an empty array.
                    availibleFPS = new float[MaxFrameRate];
                    for (int i = 0; i < MaxFrameRate; i++)
                    {
                        availibleFPS[i] = MaxFrameRate - i;
                    }
                    break;
                case "BD2570RVZ":
                case "BD2570DVZ":
                    // Only maxima of exactly 25 or 30 produce a list; any other value leaves
                    // availibleFPS as it was, null if it was never built.
                    if(maxFrameRate == 25)
                        availibleFPS = new float[] { 25, 15, 13, 12 };
                    else if(maxFrameRate == 30)
                        availibleFPS = new float[] { 30, 15, 12 };
                    break;
                case "BD4330RVH":
                case "BD4330DV":
                case "BD4330RV":
                case "BD4370D":
                case "BD4370DV":
                case "BD4370RV":
                case "BD4330DS":
                case "BD4330RVZX":
                case "BD4330RH":
                    // Fixed lists for maxima of 13, 15, 25 and 30; other maxima use the computed
                    // list.
                    switch (MaxFrameRate)
                    {
                        case 13:
                            availibleFPS = new float[] { 13, 8, 4, 2, 1 };
                            break;
                        case 15:
                            availibleFPS = new float[] { 15, 8, 4, 2, 1 };
                            break;
                        case 25:
                            availibleFPS = new float[] { 25, 13, 8, 4, 2, 1 };
                            break;
                        case 30:
                            availibleFPS = new float[] { 30, 15, 8, 4, 2, 1 };
                            break;
                        default:
                            // Divides the maximum by 1, 2, 3, 4, 5 and 10 and rounds each down,
                            // working in double and then converting to float; a maximum of 12
                            // gives {12, 6, 4, 3, 2, 1}.
                            availibleFPS = new double[] { Math.Floor(maxFrameRate), Math.Floor(maxFrameRate / 2), Math.Floor(maxFrameRate / 3), Math.Floor(maxFrameRate / 4),
                                                         Math.Floor(maxFrameRate / 5), Math.Floor(maxFrameRate / 10) }
                                                .Select(num => (float)num).ToArray();
                            break;
                    }
                    break;

                case "BD3270Z":
                    // A maximum of 25 gets four fixed steps; any other maximum gives a one-entry
                    // list.
                    switch (MaxFrameRate)
                    {
                        case 25:
                            availibleFPS = new float[] { 25, 13, 5, 1 };
                            break;
                        default:
                            availibleFPS = new float[] { MaxFrameRate };
                            break;
                     }
                     break;
                default:
                    {
                        // Firmware 201012 or higher offers seven divisions of the maximum and
                        // older firmware four. With a maximum of 25 and old firmware the list is
                        // {25, 5, 2.5, 1.67}, and the fractions are kept as float.
                        if (fw_date >= 201012)
                        {
                            availibleFPS = new float[] { MaxFrameRate, MaxFrameRate / 2f, MaxFrameRate / 3f, MaxFrameRate / 4f, MaxFrameRate / 5f, MaxFrameRate / 10f, MaxFrameRate / 15f };
                        }
                        else
                        {
                            availibleFPS = new float[] { MaxFrameRate, MaxFrameRate / 5f, MaxFrameRate / 10f, MaxFrameRate / 15f };
                        }
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Returns the cached array itself when there is one. Otherwise it builds one only when the
        /// readiness test passes, and returns null if it fails.
        /// </summary>
        public float[] GetAvailibleFPS()
        {
            if (availibleFPS != null)
            {
                return availibleFPS;
            }

            if (tvSystem != TVSystem.NONE && CamModel != null && CamModel != "" && fwVersion != null && fwVersion != "")
            {
                FillAvailibleFPS();
            }
            return availibleFPS;
        }

        /// <summary>
        /// Lists frame rates for a resolution other than the current one by putting it into
        /// Resolution, so every MaxFrameRate read inside FillAvailibleFPS uses it, and then putting
        /// the old resolution back in finally, even if the fill throws. The cache and maxFramerate
        /// keep the values for the given resolution, so a later parameterless GetAvailibleFPS
        /// returns this list. There is no readiness test, so camModel must already be set.
        /// </summary>
        public float[] GetAvailibleFPS(VideoResolution resolution)
        {
            VideoResolution current = Resolution;
            Resolution = resolution;
            try
            {
                CalcMaxFPS(resolution);
                FillAvailibleFPS();
            }
            finally
            {
                Resolution = current;
            }
            return availibleFPS;
        }
        /// <summary>
        /// Sets maxFramerate by trying rules in order and stopping at the first match: digits in
        /// the NSX mode name, then specific large resolutions, then model-specific NTSC/PAL pairs.
        /// Nothing changes when the readiness test fails, or when a branch has no case for the TV
        /// system; the previous maximum stays.
        /// </summary>
        private void CalcMaxFPS(VideoResolution resolution)
        {
            if (tvSystem != TVSystem.NONE && CamModel != null && CamModel != "" && fwVersion != null && fwVersion != "")
            {
                if (TVSystem_NSX != TVSystem_NSX.None)
                {
                    // The first run of digits in the mode's enum name becomes the maximum and
                    // overrides every later rule, so a name ending in 60 gives 60 at any
                    // resolution. If parsing fails, maxFramerate is left at 0 and the later rules
                    // apply.
                    Match m = Regex.Match(TVSystem_NSX.ToString(),@"\d{1,}");
                    if (m.Success)
                        if (int.TryParse(m.Value, out maxFramerate))
                            return;
                }
                // 2592x1944 gives 12 fps on any model; only some of the tables above list that
                // size.
                if (resolution.Representation == "2592x1944")
                {
                    maxFramerate = 12; return;
                } 
                // 2048x1536 gives 20 fps on BD4570 and 15 fps on the models in the next test;
                // other models fall through to their own rules.
                if (resolution.Representation == "2048x1536" && camModel == "BD4570")
                {
                    maxFramerate = 20; return;
                } 
                if (resolution.Representation == "2048x1536" && (camModel == "BD3570" || camModel == "BD2570" || camModel == "BD2570DVZ" || camModel == "BD2570RVZ"
                    || camModel == "BD3570RC" || camModel == "BD3570RVZX"))
                {
                    maxFramerate = 15; return;
                } 
                // Only the full 3072x2048 size gets the lower pair (NTSC 25, PAL 30); every other
                // size gets 50 and 60.
                if (CamModel == "BD3670FL" || CamModel == "BD3670M")
                {
                    if (resolution.Width == 3072 && resolution.Height == 2048)
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            maxFramerate = 25;
                            return;
                        }
                        if (tvSystem == TVSystem.PAL)
                        {
                            maxFramerate = 30;
                            return;
                        }
                    }
                    else
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            maxFramerate = 50;
                            return;
                        }
                        if (tvSystem == TVSystem.PAL)
                        {
                            maxFramerate = 60;
                            return;
                        }
                    }
                }
                else if ( CamModel == "BD3570RCV" || CamModel == "BD3570RV" || CamModel == "BD35C" || CamModel == "BD3570DV")
                {
                    // 2048x1536 gives 15 fps for this group; other sizes follow the TV system.
                    if (resolution.Representation == "2048x1536")
                    {
                        maxFramerate = 15; return;
                    }
                    if (tvSystem == TVSystem.NTSC)
                    {
                        maxFramerate = 25;
                        return;
                    }
                    if (tvSystem == TVSystem.PAL)
                    {
                        maxFramerate = 30;
                        return;
                    }
                }
                else 
                {
                    if (CamModel == "BD43CW")
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            // In NTSC the reduced rate of 13 needs all of: more than one channel,
                            // MJPEG as the main format, the H264 codec resolution at 1280x1024,
                            // and the MJPEG codec resolution at one of three sizes. It checks the
                            // per-codec resolutions, not the argument, and any other combination
                            // gives 25.
                            if (ResolutionParam != null
                                && ResolutionParam.EnabledChanels > 1
                                && VideoFormat == StreamFormat.MJPEG
                                && resolution_H264.Representation == "1280x1024"
                                && (resolution_MJPEG.Representation == "1280x1024" || resolution_MJPEG.Representation == "1280x720" || resolution_MJPEG.Representation == "1024x768"))
                                maxFramerate = 13;
                            else
                                maxFramerate = 25;
                            return;
                        }
                        // In PAL the reduced rate of 15 depends on the channel count and on the
                        // resolution being checked being 1920x1080; otherwise 30.
                        if (tvSystem == TVSystem.PAL)
                            if (ResolutionParam != null && ResolutionParam.EnabledChanels > 1 && resolution.Representation == "1920x1080")
                                maxFramerate = 15;
                            else
                                maxFramerate = 30;
                    }
                    else if (CamModel == "BD4330RH")
                    {
                        // NTSC sets 25 without returning, but this branch is the last statement
                        // that runs, so the effect is the same as a return.
                        if (tvSystem == TVSystem.NTSC) 
                            maxFramerate = 25;
                        if (tvSystem == TVSystem.PAL)
                        {
                            maxFramerate = 30;
                            return;
                        }
                    }
                    else if (Camera.Is25fpsOn1920x1080(camModel))
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            maxFramerate = 25;
                            return;
                        }
                        else if (ResolutionParam != null && ResolutionParam.EnabledChanels > 1)
                        {
                            maxFramerate = 15;
                            return;
                        }
                        else
                        {
                            maxFramerate = 30; return;
                        }
                    }
                    else if (camModel.EndsWith("h", StringComparison.OrdinalIgnoreCase) || camModel == "BD3370" || camModel == "BD3570" || camModel == "BD4570" ||
                        camModel.Contains("BD4370") || CamModel == "BD3570RC" || CamModel == "BD43C" || camModel.Contains("BD133") || camModel.Contains("BD135"))
                    {
                        if (tvSystem == TVSystem.NTSC)
                        {
                            maxFramerate = 25; return;
                        }
                        maxFramerate = 30; return;
                    }
                    else if (camModel.Contains("BD137P"))
                    {
                        // The BD137 flag halves the maximum: 25/30 with it and 50/60 without it.
                        // TV systems other than NTSC and PAL leave the value unchanged.
                        if (tvSystem == TVSystem.NTSC)
                        {
                            if (IsBD137Support3m) maxFramerate = 25;
                            else maxFramerate = 50;
                        }
                        if (tvSystem == TVSystem.PAL)
                            if (IsBD137Support3m) maxFramerate = 30;
                            else maxFramerate = 60;
                    }
                    else
                    {
                        // The fallback makes 1920x1080 the slow case: 12 fps for most models and
                        // 15 for BD4070R/BD4070DV in PAL. Any other size gets 25 in NTSC and 30
                        // otherwise.
                        if (resolution.Representation == "1920x1080")
                        {
                            switch (camModel)
                            {
                                case "BD4070R":
                                case "BD4070DV":
                                    switch (tvSystem)
                                    {
                                        // A TV system other than PAL or NTSC matches neither case
                                        // and leaves the previous maximum.
                                        case TVSystem.PAL: maxFramerate = 15; break;
                                        case TVSystem.NTSC: maxFramerate = 12; break;
                                    }
                                    break;
                                default:
                                    if (camModel.Contains("BD4330")) //OTP указывает максимальное разрешение для BD4330 - 15 fps
                                    {
                                        maxFramerate = tvSystem == TVSystem.NTSC ? 13 : 15;
                                        break;
                                    }

                                    maxFramerate = 12;
                                    break;
                            }
                            return;
                        } 
                        if (tvSystem == TVSystem.NTSC)
                        {
                            maxFramerate = 25; return;
                        }
                        maxFramerate = 30;
                    }  
                }
            }
        }

        /// <summary>
        /// Takes the first entry of the resolution list for the current video format, which is the
        /// largest size, since the tables list sizes largest first. H264 always reads "h264.1". The
        /// table must exist and contain the key, so MPEG4 works only where an "mpeg4" list is
        /// defined, such as BD3070. Any other format passes an empty representation to the
        /// constructor.
        /// </summary>
        public VideoResolution MaxAvailableResolution
        {
            get
            {
                string resolutionRepresentation = "";
                if (StreamInfo.VideoFormat == StreamFormat.H264)
                    resolutionRepresentation = GetAvailibleResolution()["h264.1"].Split(',').First();

                if (StreamInfo.VideoFormat == StreamFormat.MJPEG)
                    resolutionRepresentation = GetAvailibleResolution()["mjpeg"].Split(',').First();

                if (StreamInfo.VideoFormat == StreamFormat.MPEG4)
                    resolutionRepresentation = GetAvailibleResolution()["mpeg4"].Split(',').First();

                return new VideoResolution(resolutionRepresentation);
            }
        }

        /// <summary>
        /// Takes the last entry of PossibleResolution, which depends on the order that list was
        /// written in. Split always returns at least one element, so an empty PossibleResolution
        /// gives whatever GetResolutionByName returns for "".
        /// </summary>
        public VideoResolution MaxPossibleResolution
        {
            get
            {
                return SupportedResolutions.Count() > 0 ? SupportedResolutions.Last() : new VideoResolution();
            }
        }

        /// <summary>
        /// Splits on commas without trimming, so spaces stay part of each name passed to
        /// GetResolutionByName. A new list is built on every read, and PossibleResolution must not
        /// be null.
        /// </summary>
        public IEnumerable<VideoResolution> SupportedResolutions
        {
            get
            {
                string[] resolutions = this.PossibleResolution.Split(',');
                List<VideoResolution> result = new List<VideoResolution>();
                foreach (var resolution in resolutions)
                    result.Add(VideoResolution.GetResolutionByName(resolution));
                return result;
            }
        }

       
        /// <summary>
        /// Starts as NotSupport; CopyTo carries it over through the property.
        /// </summary>
        private Peldatro.Camera.PortraitModeState portraitMode = Peldatro.Camera.PortraitModeState.NotSupport;
        public Peldatro.Camera.PortraitModeState PortraitMode
        {
            get { return portraitMode; }
            set { portraitMode = value; }
        }
        /// <summary>
        /// "1" only for On; NotSupport and every other state give "0".
        /// </summary>
        public string PortraitModeStr
        {
            get { return portraitMode == Peldatro.Camera.PortraitModeState.On ? "1" : "0"; }
        }
        public bool ResolutionRotation
        {
            // True when portrait mode is On or Rotation is exactly "clockwise" or
            // "counterclockwise"; the comparison is case-sensitive, and the empty default gives
            // false.
            get { return PortraitMode == Peldatro.Camera.PortraitModeState.On || Rotation == "clockwise" || Rotation == "counterclockwise"; }
        }

        #region OTP 2014

        /// <summary>
        /// Defaults to None and is copied by CopyTo through its property.
        /// </summary>
        private Peldatro.Camera.FisheyeCorrection fisheyeCorrection = Peldatro.Camera.FisheyeCorrection.None;
        /// <summary>
        /// Параметр устанавливает коррекцию на дисторцию при использовании сферической камеры с объективом рыбий глаз
        /// </summary>
        public Peldatro.Camera.FisheyeCorrection FisheyeCorrection {
            get { return fisheyeCorrection; } 
            set { fisheyeCorrection = value; }
        }
        #endregion OTP 2014
    }
    #endregion
}
