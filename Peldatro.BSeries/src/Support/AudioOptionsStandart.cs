/*
 * Builds a description of a camera's audio settings from its model string, plus an optional
 * firmware version and cloud type. It records which settings can be changed, which values and
 * ranges are allowed, and the default for each. Distribute creates an empty instance and lets the
 * first switch fill flags, lists, strings, ranges and defaults for each group of models. A second
 * switch then sets g726HasFixedSampleRate for a listed subset. A model string that matches no
 * case, or one in the final empty group, keeps every field at its initial value: false flags, zero
 * numbers, null strings and empty lists.
 */
using System.Collections.Generic;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries.Support
{
    /// <summary>
    /// Read-only from outside. Only Distribute fills the fields, so an instance from the public
    /// constructor describes a camera with no audio support.
    /// </summary>
    public sealed class AudioOptionsStandart
    {
	    /// <summary>
	    /// Defaults are set by SetDefaultValue or, in two branches, directly. Any default a branch
	    /// does not set stays 0 or false.
	    /// </summary>
	    bool audioOnDefault;
	    int sourceDefault;
	    int audioFormatDefault;
	    int audioBitrateDefault;
	    int samplingFreqDefault;
	    int audioInVolumeDefault;
	    int audioOutVolumeDefault;
	    /// <summary>
	    /// These strings stay null in branches that do not assign them and are "" in one group. The
	    /// sampling list separates values with semicolons, as in "8000;16000;32000".
	    /// </summary>
	    string audioBitrateAvailable;
	    string samplingFreqAvailable;
	    /// <summary>
	    /// Only the second switch in Distribute sets this, so it does not depend on firmware
	    /// version or cloud type.
	    /// </summary>
	    bool g726HasFixedSampleRate;
	    int audioInVolumeMin;
	    int audioInVolumeMax;
	    int audioOutVolumeMin;
	    int audioOutVolumeMax;
	    bool audioOnSupported;
	    bool sourceSupported;
	    bool audioFormatSupported;
	    bool audioBitrateSupported;
	    bool samplingFreqSupported;
	    bool audioInVolumeSupported;
	    bool audioOutVolumeSupported;
	    /// <summary>
	    /// Both lists start empty rather than null, so branches that never assign them still return
	    /// an empty list.
	    /// </summary>
	    List<AudioSource> sourceAvailable = new List<AudioSource>();
	    List<StreamFormat> audioFormatAvailable = new List<StreamFormat>();

	    public AudioOptionsStandart() {}

        public bool AudioOnDefault { get { return audioOnDefault; } }
        /// <summary>
	    /// Индекс в sourceAvailable
	    /// </summary>
        public int SourceDefault { get { return sourceDefault; } }
	    public int AudioFormatDefault { get { return audioFormatDefault; } }
	    public int AudioBitrateDefault { get { return audioBitrateDefault; } }
	    public int SamplingFreqDefault { get { return samplingFreqDefault; } }
	    public int AudioInVolumeDefault { get { return audioInVolumeDefault; } }
	    public int AudioOutVolumeDefault { get { return audioOutVolumeDefault; } }

        /// <summary>
        /// The getters return the field lists themselves, not copies, so a caller that modifies
        /// them changes this instance.
        /// </summary>
        public List<AudioSource> SourceAvailable { get { return sourceAvailable; } }
        public List<StreamFormat> AudioFormatAvailable { get { return audioFormatAvailable; } }
        public string AudioBitrateAvailable { get { return audioBitrateAvailable; } }
        public string SamplingFreqAvailable { get { return samplingFreqAvailable; } }

        public bool G726HasFixedSampleRate { get { return g726HasFixedSampleRate; } }

        public int AudioInVolumeMin { get { return audioInVolumeMin; } }
        public int AudioInVolumeMax { get { return audioInVolumeMax; } }
        public int AudioOutVolumeMin { get { return audioOutVolumeMin; } }
        public int AudioOutVolumeMax { get { return audioOutVolumeMax; } }

	    public bool AudioOnSupported { get { return audioOnSupported; } }
	    public bool SourceSupported { get { return sourceSupported; } }
	    public bool AudioFormatSupported { get { return audioFormatSupported; } }
	    public bool AudioBitrateSupported { get { return audioBitrateSupported; } }
	    public bool SamplingFreqSupported { get { return samplingFreqSupported; } }
	    public bool AudioInVolumeSupported { get { return audioInVolumeSupported; } }
	    public bool AudioOutVolumeSupported { get { return audioOutVolumeSupported; } }
	    /// <summary>
	    /// Set only through the optional last two parameters of SetSupportedValue, which default to
	    /// false. Every branch that calls it without them therefore leaves talk volume unsupported.
	    /// </summary>
	    public bool TalkInVolumeSupported { get; private set; }
        public bool TalkOutVolumeSupported { get; private set; }

	    /// <summary>
	    /// Overwrites all seven defaults together. A later call replaces every default set by an
	    /// earlier one.
	    /// </summary>
	    void SetDefaultValue(bool audioOn, int source, int audioFormat, int audioBitrate, int samplingFreq,
			int audioInVolume, int audioOutVolume)
	    {
		    this.audioOnDefault = audioOn;
		    this.sourceDefault = source;
		    this.audioFormatDefault = audioFormat;
		    this.audioBitrateDefault = audioBitrate;
		    this.samplingFreqDefault = samplingFreq;
		    this.audioInVolumeDefault = audioInVolume;
		    this.audioOutVolumeDefault = audioOutVolume;
	    }

	    /// <summary>
	    /// ToList copies the sequences, so later changes to the caller's collections do not reach
	    /// this instance. A null sequence makes ToList throw ArgumentNullException.
	    /// </summary>
	    void SetAvailableValue(IEnumerable<AudioSource> source, IEnumerable<StreamFormat> audioFormat,
			string audioBitrate, string samplingFreq, int audioInVolumeMin, int audioInVolumeMax,
			int audioOutVolumeMin, int audioOutVolumeMax)
	    {
		    this.sourceAvailable = source.ToList();
		    this.audioFormatAvailable = audioFormat.ToList();
		    this.audioBitrateAvailable = audioBitrate;
		    this.samplingFreqAvailable = samplingFreq;
		    this.audioInVolumeMin = audioInVolumeMin;
		    this.audioInVolumeMax = audioInVolumeMax;
            this.audioOutVolumeMin = audioOutVolumeMin;
		    this.audioOutVolumeMax = audioOutVolumeMax;
	    }

	    /// <summary>
	    /// Overwrites every Supported flag. A flag changed before this call is lost, so later
	    /// adjustments must come after it.
	    /// </summary>
	    void SetSupportedValue(bool audioOn, bool source, bool audioFormat, bool audioBitrate, bool samplingFreq,
			bool audioInVolume, bool audioOutVolume, bool talkInVolume = false, bool talkOutVolume = false)
	    {
		    this.audioOnSupported = audioOn;
		    this.sourceSupported = source;
		    this.audioFormatSupported = audioFormat;
		    this.audioBitrateSupported = audioBitrate;
		    this.samplingFreqSupported = samplingFreq;
		    this.audioInVolumeSupported = audioInVolume;
		    this.audioOutVolumeSupported = audioOutVolume;
		    this.TalkInVolumeSupported = talkInVolume;
            this.TalkOutVolumeSupported = talkOutVolume;
	    }

        /// <summary>
        /// A null firmwareVersion is not treated the same way everywhere. Where a check reads "null
        /// ||", null takes the branch for the newest firmware. Where it reads "!= null &amp;&amp;",
        /// null takes the older branch. Cloud type affects only whether PCMA is offered in two
        /// groups.
        /// </summary>
        public static AudioOptionsStandart Distribute(string camModel, BSeriesFirmwareVersion firmwareVersion = null,
                                                      CloudType cloudType = default(CloudType))
	    {
		    var o = new AudioOptionsStandart();

		    // Matching is exact and case-sensitive on the full string, so each revision suffix in
		    // the later groups is its own case.
		    switch(camModel)
		    {
		    case "B-1011":
		    case "B-1012":
		    case "B-1014":
			    // A setting can be marked unsupported and still be given an available value, as
			    // with bitrate "16000" here. Callers should check the Supported flag before using
			    // the value.
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    // Volume defaults of 10 fall inside the 0..15 ranges set above. Audio is off by
			    // default even though switching it is supported.
			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B101S(P)":
			    // Sampling frequency is supported with "8000;32000". No bitrate string is
			    // assigned, so AudioBitrateAvailable stays null.
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource> { AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B102S":
		    case "B850102S":
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    // When the In call on cloudType with the default CloudType and CloudBward returns
			    // false, PCMA is removed and ADPCM and PCMU remain. Otherwise all three formats
			    // are kept.
			    if(!cloudType.In(default(CloudType), CloudType.CloudBward))
			    {
				    o.audioFormatAvailable.Remove(StreamFormat.PCMA);
			    }
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    // This group's default volumes are 8 rather than the 10 used by the first group.
			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "B-1018":
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    // Matches the first group except that audio is on by default.
			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B1114":
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    // Same lists and ranges as the B-1018 group, but both default volumes are 7.
			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 7, audioOutVolume: 7);
			    break;

		    case "B89L2-5230Z40":
			    // Output volume is marked unsupported, yet its range and a default of 10 are still
			    // filled in. Only the flag reports the limitation.
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: false);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B12C":
		    case "B1731C":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);
			
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    // Null or newer firmware gives a single Microphone source with audio off. Older
			    // firmware gives Microphone and LineIn, audio on, format default 1 and volumes 8.
			    if(firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18)
			    {
				    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone};
				    // Must run after SetSupportedValue above, because that call would set
				    // audioOutVolumeSupported back to true.
				    o.audioOutVolumeSupported = false;
				    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 10, audioOutVolume: 10);
			    }
			    else
			    {
				    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone
                                                                , AudioSource.LineIn };
				    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 8, audioOutVolume: 8);
			    }
			    break;

		    // The output volume range is never assigned and stays 0..0, which matches the output
		    // default of 0 and the unsupported flag.
		    case "B12CW":
		    case "B1731CW":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: false);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA
				    };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 0);
			    break;

		    case "B12CR":
		    case "B12CRW":
		    case "B1731CR":
		    case "B1731CRW":
			    // Unlike the B12C group above, these models always get both sources and audio on
			    // by default, with no firmware check.
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    // Identical to the next group, B2230 and its variants.
		    case "B1710":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B2230":
		    case "B2230-LP":
		    case "B2250":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    // Same lists as B1710, but audio is off by default and the volumes are 8.
		    case "B2530B":
		    case "B2530DMR":
		    case "LTV-5CNM20-F28-RU":
		    case "LTV-5CNS20-RU":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "B2710DR":
		    case "B2710DMR":
		    case "BV2204DR":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    // Because of "!= null &&", a null version takes the else branch. So an unknown
			    // firmware version is treated like older firmware and defaults to audio on.
			    if(firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_17)
			    {
				    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 10, audioOutVolume: 10);
			    }
			    else
			    {
				    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 10, audioOutVolume: 10);
			    }
			    break;

		    case "B1710DMR":
			    // Audio on/off is reported as unsupported here, while the default still says off.
			    o.SetSupportedValue(audioOn: false, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B1510":
		    case "B1510-4G":
		    case "B1510DR":
            case "B1510DMR":
            case "B1710DR":
		    case "B2710":
		    case "B2710-4G":
		    case "B2720":
		    case "B5650":
			    // Shares the full list set of the neighbouring groups, with audio off and volumes
			    // 10 by default.
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "DS03M(P)":
		    case "S03M":
			    // Needs a known version at or above FirmwareVersion3_1_0_0_1_18. Otherwise the
			    // else branch reports the format as unsupported and offers only PCMU.
			    if(firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_1_18)
			    {
				    // Talk volumes are supported only for exact equality with
				    // FirmwareVersion3_1_0_0_6_18. Any other version in this branch, higher or
				    // lower, leaves them false.
				    bool v = firmwareVersion == BCamModels.FirmwareVersion3_1_0_0_6_18;
				    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
					    , samplingFreq: false, audioInVolume: true, audioOutVolume: true
					    , talkInVolume: v, talkOutVolume: v);

				    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone };
				    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU
				    , StreamFormat.PCMA };
				    o.audioBitrateAvailable = "16000";
				    o.samplingFreqAvailable = "8000";
				    o.audioInVolumeMin = 0;
				    o.audioInVolumeMax = 15;
				    o.audioOutVolumeMin = 0;
				    o.audioOutVolumeMax = 15;

				    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 8, audioOutVolume: 8);
			    }
			    else
			    {
				    o.SetSupportedValue(audioOn: true, source: false, audioFormat: false, audioBitrate: false
					    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);
			
				    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone };
				    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.PCMU };
				    o.audioBitrateAvailable = "16000";
				    o.samplingFreqAvailable = "8000";
				    o.audioInVolumeMin = 0;
				    o.audioInVolumeMax = 15;
				    o.audioOutVolumeMin = 0;
				    o.audioOutVolumeMax = 15;

				    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 8, audioOutVolume: 8);
			    }
			    break;

		    case "AD103IPP":
		    case "ADDI06P-3L":
		    case "DKS15100":
		    case "DKS15120":
		    case "DKS15121":
		    case "DS05M(P)":
		    case "DS06":
		    case "DS06M":
		    case "DSN23215P":
		    case "DSN23215PS":
		    case "S06A":
		    case "S06P":
		    case "S06M":
		    {
			    // The braces give this v its own scope. Every section of a switch shares one
			    // declaration space, so without them this v would clash with the v declared for
			    // DS06A(P) below.
			    bool v = (firmwareVersion == BCamModels.FirmwareVersion3_1_0_0_6_18);
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true
				    , talkInVolume: v, talkOutVolume: v);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
		    }
			    break;

		    case "S06N":
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);
			
			    // Same as the previous group except that Microphone is the only source and talk
			    // volume is never supported.
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "DSN06PS":
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone };
			    // PCMA comes first in this format list, unlike most groups, while the default
			    // format stays 1.
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.PCMA, StreamFormat.ADPCM, StreamFormat.PCMU };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "DP303M":
			    // Talk in and talk out volumes are supported unconditionally for this model, not
			    // by firmware as in the groups above.
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true, talkInVolume: true
				    , talkOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.PCMA, StreamFormat.ADPCM, StreamFormat.PCMU };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    // The only branch whose format default is 2, which here is the last entry of a
			    // three-item list.
			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 2, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "DS06A(P)":
		    {
			    // When a firmware version is given and its Platform equals 25u, v is false
			    // whatever the version number. Otherwise v follows the same exact-version test
			    // used by the groups above.
			    bool v = firmwareVersion != null && firmwareVersion.Platform == 25u
				    ? false
				    : (firmwareVersion == BCamModels.FirmwareVersion3_1_0_0_6_18);
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true
				    , talkInVolume: v, talkOutVolume: v);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
		    }
			    break;

		    case "DS07P-LP":
			    // Microphone only, with the PCMA-first order used for DSN06PS.
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.PCMA, StreamFormat.ADPCM, StreamFormat.PCMU };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "DS85006MP":
			    // Same settings as the AD103IPP group, without the talk volume check.
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "BVA1306MPA":
			    // Audio on/off is unsupported, and only PCMU and PCMA are offered. Audio still
			    // defaults to on with format 1.
			    o.SetSupportedValue(audioOn: false, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "DKS15374":
		    case "DKS85012x_rev1.1":
		    case "DKS85010x_rev1.2":
		    case "DKS85010x_rev2.2":
		    case "DKS85012x_rev2.2":
		    case "DKS85010x_rev2.2.1":
		    case "DKS85012x_rev2.2.1":
		    case "DKS850330_rev4.2.0":
			    // These revisions never assign sourceAvailable, bitrate or sampling frequency. The
			    // source list stays empty and both strings stay null, while sourceDefault is 0.
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);

			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "DKS1510x_rev2.2":
		    case "DKS1512x_rev2.2":
		    case "DKS1510x_rev2.2.1":
		    case "DKS1512x_rev2.2.1":
		    case "DKS1510x_rev3.2.1":
		    case "DKS1512x_rev3.2.1":
		    case "DKS15374_rev4.3.0":
		    case "DKS15104_rev5.2.6.8.1":
		    case "DKS15124_rev5.2.6.8.1":
		    case "DKS15124_rev5.2.6.8.3":
		    case "DKS15134_rev5.2.6.8.1":
		    case "DKS15134_rev5.2.6.8.3":
		    case "DKS15103_rev5.2.7.0.1":
		    case "DKS15123_rev5.2.7.0.1":
		    case "DKS15123_rev5.2.7.0.3":
		    case "DKS15133_rev5.2.7.0.1":
		    case "DKS15133_rev5.2.7.0.3":
		    case "DKS15103E_rev5.2.9.0.1":
		    case "DKS15123E_rev5.2.9.0.1":
		    case "DKS15123E_rev5.2.9.0.3":
		    case "DKS15133E_rev5.2.9.0.1":
		    case "DKS15133E_rev5.2.9.0.3":
		    case "DKS15103_rev5.3.1.0.1":
		    case "DKS15123_rev5.3.1.0.1":
		    case "DKS15123_rev5.3.1.0.2":
		    case "DKS15133_rev5.3.1.0.1":
		    case "DKS15133_rev5.3.1.0.2":
		    case "DKS15103E_rev5.3.3.0.1":
		    case "DKS15123E_rev5.3.3.0.1":
		    case "DKS15123E_rev5.3.3.0.2":
		    case "DKS15133E_rev5.3.3.0.1":
		    case "DKS15133E_rev5.3.3.0.2":
		    case "DKS15103_rev5.3.7.0.1":
		    case "DKS15123_rev5.3.7.0.1":
		    case "DKS15123_rev5.3.7.0.2":
		    case "DKS15133_rev5.3.7.0.1":
		    case "DKS15133_rev5.3.7.0.2":
		    case "DKS15103E_rev5.3.9.0.1":
		    case "DKS15123E_rev5.3.9.0.1":
		    case "DKS15123E_rev5.3.9.0.2":
		    case "DKS15133E_rev5.3.9.0.1":
		    case "DKS15133E_rev5.3.9.0.2":
		    case "DKS15105_rev5.5.6.8.5":
		    case "DKS15125_rev5.5.6.8.5":
		    case "DKS15125_rev5.5.6.8.2":
		    case "DKS15135_rev5.5.6.8.5":
		    case "DKS15135_rev5.5.6.8.2":
		    case "DKS20210_rev5.4.1":
		    case "DKS20210_rev5.4.1.0.4":
		    case "DKS20210E_rev5.4.3.0.4":
		    case "DKS20210_rev5.4.7.0.4":
		    case "DKS20210E_rev5.4.9.0.4":
		    case "DKS20210-WIG_rev5.4.11.0.4":
		    case "DKS20211_rev5.4.3.8.4":
		    case "DKS20211_rev5.4.6.8.4":
		    case "DKS20211_rev5.6.6.8.4":
		    case "DKS850130_rev3.2.1":
		    case "DKS850230_rev3.2.1":
		    case "DKS850330_rev4.3.0":
		    case "DKS850430_rev4.2.0":
		    case "DKS850430_rev4.3.0":
		    case "DKS910990_rev5.3.2":
		    case "DKS15198_rev5.3.3.1.2":
		    case "DKS961981_rev5.3.7.0.2":
		    case "DKS977957_rev5.2.3.9.3":
		    case "DKS977957_rev5.5.3.9.2":
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);

			    // The same two cloud types as the B102S group, listed in the opposite order. Any
			    // other cloud type leaves only ADPCM and PCMU.
			    if(cloudType.In(CloudType.CloudBward, default(CloudType)))
			    {
				    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA
				    };
			    }
			    else
			    {
				    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU };
			    }
			    // This group counts volume from 1 to 16, not 0 to 15, and both defaults are 9.
			    o.audioInVolumeMin = 1;
			    o.audioInVolumeMax = 16;
			    o.audioOutVolumeMin = 1;
			    o.audioOutVolumeMax = 16;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 9, audioOutVolume: 9);
			    break;

		    case "DKS978968_rev5.2.8.2.1":
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);
			
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    // Same 1..16 range, but the output default of 11 differs from the input default of
			    // 10.
			    o.audioInVolumeMin = 1;
			    o.audioInVolumeMax = 16;
			    o.audioOutVolumeMin = 1;
			    o.audioOutVolumeMax = 16;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 11);
			    break;

		    case "AD209IP":
		    case "DK103(P)":
		    case "DK103M":
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource>{ AudioSource.Microphone };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    // Only the sampling string is set, so AudioBitrateAvailable stays null for these
			    // models.
			    o.samplingFreqAvailable = "8000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    case "B-9xx":
			    // Only audio on/off and source are supported. The two defaults are assigned
			    // directly instead of through SetDefaultValue, so every other default stays 0 and
			    // the format list stays empty.
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: false, audioBitrate: false
				    , samplingFreq: false, audioInVolume: false, audioOutVolume: false);
			
			    o.sourceAvailable = new List<AudioSource>{ AudioSource.Microphone, AudioSource.LineIn };
			    o.audioOnDefault = false;
			    o.sourceDefault = 0;
			    break;

		    case "B55-3":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);
			
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    // One of the groups offering three sampling rates, "8000;16000;32000".
			    o.samplingFreqAvailable = "8000;16000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B85-20":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    // AAC is added as a fourth format, after the three common ones.
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA,
				    StreamFormat.AAC };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;16000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B23510Z20":
		    case "B85-20H":
		    case "B85-20H2":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    // Same lists, ranges and defaults as the B4230 group that follows.
			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B4230":
		    case "B55-3H":
		    case "B55-5H":
		    case "B96-30":
		    case "B96-30H":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B56-20R":
		    case "B56-30R":
		    case "B57-30RW":
		    case "LTV-5CNSD20-Z20-RU":
		    case "LTV-5CNSD20-Z33-RU":
			    // Source is unsupported and LineIn is the only entry, unlike the neighbouring
			    // groups that offer Microphone first.
			    o.SetSupportedValue(audioOn: true, source: false, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource>{ AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 10, audioOutVolume: 10);
			    break;

		    case "B1720":
		    case "B2.970":
		    case "B2.970F":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA,
				    StreamFormat.AAC };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    // The volume range starts at 1, and both defaults sit at the minimum of 1.
			    o.audioInVolumeMin = 1;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 1;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 1, audioOutVolume: 1);
			    break;

		    case "B-10xx":
			    if(firmwareVersion != null && firmwareVersion == new BSeriesFirmwareVersion("2.2.1.8"))
			    {
				    // Format, bitrate and volumes are unsupported here. The format list stays
				    // empty and the volume ranges stay 0..0.
				    o.SetSupportedValue(audioOn: true, source: true, audioFormat: false, audioBitrate: false
					    , samplingFreq: true, audioInVolume: false, audioOutVolume: false);

				    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
				    o.samplingFreqAvailable = "8000;32000";

				    o.audioOnDefault = false;
				    o.sourceDefault = 0;
				    o.samplingFreqDefault = 0;
			    }
			    else
			    {
				    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
					    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

				    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
				    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA,
					    StreamFormat.AAC };
				    o.audioBitrateAvailable = "16000";
				    o.samplingFreqAvailable = "8000;32000";
				    o.audioInVolumeMin = 1;
				    o.audioInVolumeMax = 15;
				    o.audioOutVolumeMin = 1;
				    o.audioOutVolumeMax = 15;

				    // Both default volumes are 15, which equals the range maximum.
				    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 15, audioOutVolume: 15);
			    }
			    break;

		    case "B2.920":
		    case "B2.980F":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA,
				    StreamFormat.AAC };
			    o.audioBitrateAvailable = "16000";
			    // The AAC format list combined with all three sampling rates.
			    o.samplingFreqAvailable = "8000;16000;32000";
			    o.audioInVolumeMin = 1;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 1;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 15, audioOutVolume: 15);
			    break;

		    case "B85(54)-x-IP2":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: true, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    o.audioBitrateAvailable = "16000";
			    o.samplingFreqAvailable = "8000;32000";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    // Same firmware rule as the B12C group: null or newer gives audio off with volumes
			    // 10, and older gives audio on, format default 1 and volumes 8.
			    if(firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18)
			    {
				    o.SetDefaultValue(audioOn: false, source: 0, audioFormat: 0, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 10, audioOutVolume: 10);
			    }
			    else
			    {
				    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
					    , audioInVolume: 8, audioOutVolume: 8);
			    }
			    break;

		    case "CD300":
		    case "CD310":
		    case "CD320":
		    case "CD330":
			    o.SetSupportedValue(audioOn: true, source: true, audioFormat: true, audioBitrate: false
				    , samplingFreq: false, audioInVolume: true, audioOutVolume: true);

			    o.sourceAvailable = new List<AudioSource> { AudioSource.Microphone, AudioSource.LineIn };
			    o.audioFormatAvailable = new List<StreamFormat>{ StreamFormat.ADPCM, StreamFormat.PCMU, StreamFormat.PCMA };
			    // These two strings are set to "", not left null, which callers that compare
			    // against null will see as a different value.
			    o.audioBitrateAvailable = "";
			    o.samplingFreqAvailable = "";
			    o.audioInVolumeMin = 0;
			    o.audioInVolumeMax = 15;
			    o.audioOutVolumeMin = 0;
			    o.audioOutVolumeMax = 15;

			    o.SetDefaultValue(audioOn: true, source: 0, audioFormat: 1, audioBitrate: 0, samplingFreq: 0
				    , audioInVolume: 8, audioOutVolume: 8);
			    break;

		    // A bare break. These models get nothing from the first switch and leave Distribute in
		    // the same empty state as an unmatched model string, unless the second switch marks
		    // them below.
		    case "B1210R":
		    case "B1210DM":
		    case "B1510DV":
		    case "B1510RCVZ":
		    case "B1510RV":
		    case "B1710DM":
		    case "B1710DV":
		    case "B1710RV":
		    case "B1731DM":
		    case "B2230RVZ":
		    case "B236518RV":
		    case "B236518RVZ":
		    case "B2520DVZ":
		    case "B2520RV":
		    case "B2520RVZ":
		    case "B2520RZK":
		    case "B2520RZQ":
		    case "B2530DVZ":
		    case "B2530RVZ":
		    case "B2530RVZ(2)":
		    case "B2530RZK":
		    case "B2530RZQ":
		    case "B2530RZQ-LP":
		    case "B2710DM":
		    case "B2710DV":
		    case "B2710DVZ":
		    case "B2710R":
		    case "B2710RCVZ":
		    case "B2710RV":
		    case "B2710RVZ":
		    case "B2710RZx":
		    case "B2710RZK":
		    case "B2710RZQ":
		    case "B2720DV":
		    case "B2720DVZ":
		    case "B2720RV":
		    case "B2720RVZ":
		    case "B2720RZx":
		    case "B28325DV":
		    case "B28325R2":
		    case "B4230RVZ":
		    case "B4230RCVZ":
		    case "B5350RVZ(2)":
		    case "BV2720RZKE":
		    case "CD400":
		    case "CD630":
		    case "CD630-4G":
		    case "LTV-5CNB20-M2812-F-RU":
		    case "LTV-5CNB50-M2812-RU":
		    case "LTV-5CND20-M2812-RU":
		    case "NK54140R2":
		    case "SM700":
		    case "SM700-PS":
		    case "SM700W":
		    case "NK55123B2":
		    case "SM710":
		    case "TFR50-202":
		    case "TFR50-202RB":
		    case "TFR70-202":
		    case "TFR70-202RB":
		    case "TFR70-210":
		    case "TFR70-210-W":
		    case "TFR80-210T1":
		    case "TFR80-210T1Q":
		    case "TFR80-210":
		    case "TFR80-210-W":
			    break;
		    }
		    
		    // Runs for every model after the first switch. Models listed here get
		    // g726HasFixedSampleRate true. Any model not listed, including most of the groups
		    // filled above, keeps false.
		    switch(camModel)
		    {
		    case "B12C":
		    case "B12CR":
		    case "B12CW":
		    case "B2230":
		    case "B4230":
		    case "B1510":
		    case "B2710":
		    case "B12CRW":
		    case "B1731C":
		    case "B2530B":
		    case "B55-3H":
		    case "B55-5H":
		    case "B1510-4G":
		    case "B1510DMR":
		    case "B2530DMR":
		    case "B2710DMR":
		    case "B1731CRW":
		    case "B57-30RW":
		    case "B2230-LP":
		    case "B85-20H2":
		    case "BV2204DR":
		    case "B1510DR":
		    case "B1731CR":
		    case "B1731CW":
		    case "B2710DR":
		    case "B56-20R":
		    case "B56-30R":
		    case "B85-20H":
		    case "B23510Z20":
		    case "B89L2-5230Z40":
		    case "LTV-5CNS20-RU":
		    case "LTV-5CNM20-F28-RU":
		    case "LTV-5CNSD20-Z20-RU":
		    case "LTV-5CNSD20-Z33-RU":
			    o.g726HasFixedSampleRate = true;
			    break;
		    }

		    // Every path returns a new instance, and an unknown model yields an empty one rather
		    // than null.
		    return o;
	    }
    }
}
