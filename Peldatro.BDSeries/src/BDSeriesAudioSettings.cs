/*
 * Holds the audio settings for one camera model and firmware: audio on/off, duplex mode, codec,
 * bitrate, sample rate, and microphone and speaker gain. Allowed values and defaults come from
 * XmlParser lookups keyed by firmware and model. The constructor collects per-codec bitrate and
 * sample-rate lists, and each option object is created lazily the first time its property is read.
 * The bitrate and sample-rate ranges are refilled from the current codec's lists and kept paired
 * by index, so choosing one selects the other. ParseDeviceResponse loads values from a device key
 * table, GetRequestString turns changed values into a query fragment, and codec and bitrate
 * changes are pushed into the shared StreamInfo.
 */
namespace Peldatro.BDSeries;

using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.CameraStream;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

[Serializable]
public sealed class BDSeriesAudioSettings : BaseAudioSettings, ICloneable
{
    #region fields
    /// <summary>
    /// stream
    /// </summary>
    private StreamInfo streamInfo;

    /// <summary>
    /// версия прошивки
    /// </summary>
    private BDFirmwareVersion firmWare;

    /// <summary>
    /// параметры по умолчанию
    /// </summary>
    private System.Xml.XmlNode defNode;

    /// <summary>
    /// Все доступные битрейты для разных кодеков
    /// </summary>
    private Dictionary<string, List<OptionRangeItem<string>>> availableCodecBitrates
        = new Dictionary<string, List<OptionRangeItem<string>>>();

    /// <summary>
    /// Все доступные частоты дискретизации для разных кодеков
    /// </summary>
    private Dictionary<string, List<OptionRangeItem<string>>> availableCodecSampleRates
        = new Dictionary<string, List<OptionRangeItem<string>>>();

    /// <summary>
    /// Разрешенные кодеки
    /// </summary>
    private List<OptionRangeItem<string>> audioCodecRange = new List<OptionRangeItem<string>>();
    #endregion fields

    /// <summary>
    /// конструктор класса
    /// </summary>
    public BDSeriesAudioSettings(StreamInfo streamInfo, BDFirmwareVersion firmWare, string model)
        : base(model)
    {
        // The StreamInfo is kept by reference and written to by the codec and bitrate handlers and
        // by AccepChanges, so the caller sees those updates.
        this.streamInfo = streamInfo ?? throw new ArgumentNullException("streamInfo");
        this.firmWare = firmWare;

        // кодеки и возможные дискретизации
        var codecsString = XmlParser.Instance.GetCamInfo(firmWare, model, XmlRequests.AudioCodecs);
        // With no codec list, all three collections stay empty. The codec, bitrate and sample-rate
        // options are then built with empty ranges.
        if (codecsString == string.Empty)
        {
            return;
        }

        // The codec list is comma-separated "codec=text" entries. For example, "aac_=X" gives the
        // codec key "aac_", and "X" is passed as the second argument of the range item.
        var codecsFromTo = codecsString.Split(',');
        int equalPos = 0;
        string codec;
        List<OptionRangeItem<string>> bitrates = null;
        List<OptionRangeItem<string>> sampleRates = null;
        foreach (var codecFromTo in codecsFromTo)
        {
            equalPos = codecFromTo.IndexOf('=');
            codec = codecFromTo.Substring(0, equalPos);
            this.audioCodecRange.Add(new OptionRangeItem<string>(codec, codecFromTo.Substring(equalPos + 1)));
            //битрейты для кодека
            bitrates = XmlParser.Instance.RetriveOptionFromFirmwareInfo(firmWare, model, XmlRequests.AudioBitrates, codec);
            // The model-level list is used only when the firmware lookup returns a non-null empty
            // list. A null result stays null and is skipped by the next check.
            bitrates = bitrates?.Count <= 0 ? XmlParser.Instance.RetriveOptionFromModelInfo(model, XmlRequests.AudioBitrates, codec) : bitrates;
            // Only non-empty lists are stored. Later code therefore relies on any list found in
            // these dictionaries having at least one item.
            if (bitrates?.Count > 0)
            {
                this.availableCodecBitrates.Add(codec, bitrates);
            }

            //Дискретизации
            sampleRates = XmlParser.Instance.RetriveOptionFromModelInfo(model, XmlRequests.AudioSampleRates, codec);
            if (sampleRates?.Count > 0)
            {
                this.availableCodecSampleRates.Add(codec, sampleRates);
            }
        }
    }

    public BDSeriesAudioSettings(BDSeriesAudioSettings original)
        : base(original)
    {
        // StreamInfo and firmware are cloned. The codec maps and range list are new containers,
        // but the Dictionary and List copy constructors copy references, so the per-codec lists
        // are shared with the original.
        this.streamInfo = (StreamInfo)original.streamInfo.Clone();
        this.firmWare = (BDFirmwareVersion)original.firmWare.Clone();
        this.availableCodecBitrates = new Dictionary<string, List<OptionRangeItem<string>>>(original.availableCodecBitrates);
        this.availableCodecSampleRates = new Dictionary<string, List<OptionRangeItem<string>>>(original.availableCodecSampleRates);
        this.audioCodecRange = new List<OptionRangeItem<string>>(original.audioCodecRange);

        // The fields above must be set first because these getters lazily build each option from
        // firmWare, audioCodecRange and the codec maps. defNode is not copied and is reloaded on
        // first use.
        this.AudioOn.Value = original.AudioOn.Value;
        this.AudioMode.Value = original.AudioMode.Value;
        this.AudioCodec.Value = original.AudioCodec.Value;
        this.Bitrate.Value = original.Bitrate.Value;
        this.SampleRate.Value = original.SampleRate.Value;
        this.AudioInputGain.Value = original.AudioInputGain.Value;
        this.AudioOutputGain.Value = original.AudioOutputGain.Value;
    }

    #region public propry

    /// <summary>
    /// есть изменения
    /// </summary>
    public override bool HasChanges
    {
        get
        {
            // Any one option differing from its accepted value is enough to report pending
            // changes.
            return AudioOn.IsValueChanged
                || AudioMode.IsValueChanged
                || AudioCodec.IsValueChanged
                || Bitrate.IsValueChanged
                || AudioInputGain.IsValueChanged
                || AudioOutputGain.IsValueChanged;
        }
    }

    public bool IsNeedSpecialRequestForEnableAudio
    {
        get
        {
            // The special request is needed only when the current firmware is comparable with this
            // fixed version and equal to it.
            BDFirmwareVersion tempFirmwareVersion = new BDFirmwareVersion("bw20130605NSA");
            return firmWare.IsComparable(tempFirmwareVersion) && tempFirmwareVersion == firmWare;
        }
    }

    #endregion public

    #region Настраиваемые параметры
    /// <summary>
    /// вкл/вык передачу звука
    /// </summary>
    public override BooleanOption AudioOn
    {
        get
        {
            if (this.audioOn == null)
            {
                var audioModeString = AudioModes.Mute.ToString();

                bool audioOnDef;

                // The default comes from the firmware/model default settings. It falls back to
                // true when the entry is missing or is not "true"/"false".
                this.audioOn = new BooleanOption(
                    condition: null,
                    defaultValue: bool.TryParse(this.GetDefaultValue("audioOn"), out audioOnDef)
                        ? audioOnDef
                        : true);
            }

            return this.audioOn;
        }
    }

    /// <summary>
    /// режим передачи звука
    /// </summary>
    public override EnumOption<AudioModes> AudioMode
    {
        get
        {
            if (this.audioMode == null)
            {
                var tempRange = new List<OptionRangeItem<AudioModes>>();
                // The mode list is comma-separated enum names. Entries that do not parse
                // case-sensitively as AudioModes are dropped.
                var audioMode = XmlParser.Instance.GetCamInfo(firmWare, model, XmlRequests.AudioModes);
                foreach (var item in audioMode.Split(','))
                {
                    if (Enum.TryParse(item, out AudioModes audioModeItem))
                    {
                        tempRange.Add(
                            new OptionRangeItem<AudioModes>(
                                audioModeItem,
                                new Func<OptionRangeItem<AudioModes>, string>(x => x.Option.GetName())));
                    }
                }

                // The lambda reads the field lazily, so by the time it runs the field has already
                // been assigned below. The mode selector counts as visible only with two or more
                // choices.
                Func<bool> isVisibleFunc = () => this.audioMode.Range.Count > 1;
                AudioModes duplexModeDefault;
                // The configured default is parsed case-insensitively. If it is missing or
                // unknown, INPUT_OUTPUT is used.
                if (Enum.TryParse(this.GetDefaultValue("audioMode"), true, out duplexModeDefault))
                {
                    this.audioMode = new EnumOption<AudioModes>(tempRange, duplexModeDefault, isVisibleFunc);
                }
                else
                {
                    this.audioMode = new EnumOption<AudioModes>(tempRange, AudioModes.INPUT_OUTPUT, isVisibleFunc);
                }
            }

            return this.audioMode;
        }
    }

    public override StringOption AudioCodec
    {
        get
        {
            if (this.audioCodec == null)
            {
                // The shared codec range is sorted in place by display name once, before it
                // becomes the option's range.
                audioCodecRange.Sort((x, y) => x.LocalizedName.CompareTo(y.LocalizedName));
                this.audioCodec = new StringOption(
                    this.audioCodecRange,
                    this.GetDefaultValue("audioCodec"),
                    () => this.audioCodec.Range.Count > 1);

                // Every codec change re-derives AudioFormat and writes it into StreamInfo only
                // when it differs.
                this.audioCodec.PropertyChanged += (obj, e) =>
                {
                    if (e.PropertyName == "Value" && streamInfo.AudioFormat != AudioFormat)
                    {
                        streamInfo.AudioFormat = AudioFormat;
                    }
                };
            }

            return this.audioCodec;
        }
    }

    public override UpdatedRangeStringOption SampleRate
    {
        get
        {
            if (this.sampleRate == null)
            {
                //Устанавливаем для кодека возможные дискретизации
                var tempRange = new ObservableCollection<OptionRangeItem<string>>();

                // The option starts with an empty range and "8000" as its default. The action
                // passed here rebuilds the range from the selected codec's sample-rate list.
                this.sampleRate = new UpdatedRangeStringOption(
                    tempRange,
                    "8000",
                    new Action(() =>
                {
                    // The previous value is saved because clearing the range may drop it. It is
                    // restored if the new codec still offers it.
                    var tempVal = this.sampleRate.Value;
                    if (this.sampleRate.Range.Count > 0)
                    {
                        this.sampleRate.Range.Clear();
                    }

                    if (availableCodecSampleRates?.Count > 0 && this.AudioCodec?.Value != null)
                    {
                        if (availableCodecSampleRates?.ContainsKey(this.AudioCodec.Value) == true)
                        {
                            foreach (var item in availableCodecSampleRates[this.AudioCodec.Value])
                            {
                                this.sampleRate.Range.Add(item);
                            }

                            if (this.sampleRate.Range.Any(item => item.Option == tempVal))
                            {
                                this.sampleRate.Value = tempVal;
                            }
                            else
                            {
                                (this.sampleRate.Range.Count > 1 ?
                                    new Action(BitrateValueChanged)
                                    : new Action(delegate { this.sampleRate.Value = this.sampleRate.Range[0].Option; }))();
                            }
                        }
                    }

                    this.sampleRate.CheckVisibility();
                }),
                    () => this.sampleRate.Range.Count > 1);
                // Unlike Bitrate, Update is called before the change handler below is attached.
                // Any change raised during this first fill does not reach the sync logic.
                this.sampleRate.Update();
                // Bitrate and sample-rate ranges are treated as parallel lists: picking the rate
                // at index i sets the bitrate at index i. sampleRateBitrateSync marks a change
                // made by the sync itself, so the echo from the other side clears the flag instead
                // of syncing back.
                this.sampleRate.PropertyChanged += (sender, e) =>
                {
                    //Если обновляется не диапазон, то синхронизируем битрейт и дискретизацию
                    if (!this.sampleRate.IsRangeUpdating && this.bitrate.Range.Count > 1)
                    {
                        if (!this.sampleRateBitrateSync)
                        {
                            var tempOpt = this.sampleRate.Range.FirstOrDefault(i => i.Option == this.sampleRate.Value);
                            if (tempOpt != null)
                            {
                                var index = this.sampleRate.Range.IndexOf(tempOpt);
                                // For example, the user picks the rate at index 2 and the bitrate
                                // differs: the flag becomes true and the bitrate is set.
                                // BitrateValueChanged then sees the flag set and resets it to
                                // false, ending the loop.
                                this.sampleRateBitrateSync = this.bitrate.Value != this.bitrate.Range[index].Option;
                                if (this.sampleRateBitrateSync)
                                {
                                    this.bitrate.Value = this.bitrate.Range[index].Option;
                                }
                            }
                        }
                        else
                        {
                            this.sampleRateBitrateSync = false;
                        }
                    }
                    else
                    {
                        // Changes made during a range refill, or with one or no bitrate to pair
                        // with, only clear the flag.
                        this.sampleRateBitrateSync = false;
                    }
                };
            }

            return this.sampleRate;
        }
    }

    public override UpdatedRangeStringOption Bitrate
    {
        get
        {
            if (this.bitrate == null)
            {
                ObservableCollection<OptionRangeItem<string>> bitrateRange = new ObservableCollection<OptionRangeItem<string>>();

                // The bitrate starts at "64000" with an empty range. The action refills it from
                // the selected codec's bitrate list.
                this.bitrate = new UpdatedRangeStringOption(bitrateRange, "64000", new Action(() =>
                {
                    var tempVal = this.bitrate.Value;
                    if (this.bitrate.Range.Count > 0)
                    {
                        this.bitrate.Range.Clear();
                    }

                    if (availableCodecBitrates?.Count > 0 && this.AudioCodec?.Value != null)
                    {
                        if (availableCodecBitrates?.ContainsKey(this.AudioCodec.Value) == true)
                        {
                            foreach (var item in availableCodecBitrates[this.AudioCodec.Value])
                            {
                                this.bitrate.Range.Add(item);
                            }

                            if (tempVal != null && this.bitrate.Range.Any(item => item.Option == tempVal))
                            {
                                this.bitrate.Value = tempVal;
                            }
                            else
                            {
                                // When the old value is missing from the new list, the first
                                // bitrate is chosen. The list is non-empty because only lists with
                                // items are stored.
                                this.bitrate.Value = this.bitrate.Range[0]?.Option;
                            }
                        }
                    }

                    this.bitrate.CheckVisibility();
                }), () => this.bitrate.Range.Count > 1);
                // The handler is attached before Update, so the first fill also updates
                // StreamInfo.AudioBitrate and runs the pairing with the sample rate.
                this.bitrate.PropertyChanged += (sender, e) =>
                {
                    if (streamInfo.AudioBitrate != this.BitrateValue)
                    {
                        streamInfo.AudioBitrate = (uint)this.BitrateValue;
                    }

                    this.BitrateValueChanged();
                };
                this.bitrate.Update();
            }

            return this.bitrate;
        }
    }

    /// <summary>
    /// Усиление микрофона
    /// </summary>
    public override IntOption AudioInputGain
    {
        get
        {
            if (this.audioInputGain == null)
            {
                // The maximum gain comes from firmware/model info. If it is missing, the option
                // becomes 0 with a maximum of 0 and a visibility predicate that returns false. A
                // non-numeric maximum makes Convert.ToInt32 throw FormatException.
                string audioInGainMax = XmlParser.Instance.GetCamInfo(firmWare, model, XmlRequests.MaxAudioInpuGain);
                if (string.IsNullOrEmpty(audioInGainMax))
                {
                    this.audioInputGain = new IntOption(0, 0, () => false);
                }
                else
                {
                    int audioInputGainDef;
                    // When the configured default is missing or not an integer, the
                    // single-argument constructor is used with only the maximum.
                    if (Int32.TryParse(this.GetDefaultValue("audioInputGain"), out audioInputGainDef))
                    {
                        this.audioInputGain = new IntOption(audioInputGainDef, Convert.ToInt32(audioInGainMax));
                    }
                    else
                    {
                        this.audioInputGain = new IntOption(Convert.ToInt32(audioInGainMax));
                    }
                }
            }

            return this.audioInputGain;
        }
    }

    /// <summary>
    /// Усиление динамика
    /// </summary>
    public override IntOption AudioOutputGain
    {
        get
        {
            if (this.audioOutputGain == null)
            {
                // Built the same way as AudioInputGain, using the speaker gain maximum and the
                // "audioOutputGain" default.
                string audioOutGainMax = XmlParser.Instance.GetCamInfo(firmWare, model, XmlRequests.MaxAudioOutputGain);
                if (string.IsNullOrEmpty(audioOutGainMax))
                {
                    this.audioOutputGain = new IntOption(0, 0, () => false);
                }
                else
                {
                    int audioOutputGainDef;
                    if (int.TryParse(this.GetDefaultValue("audioOutputGain"), out audioOutputGainDef))
                    {
                        this.audioOutputGain = new IntOption(audioOutputGainDef, Convert.ToInt32(audioOutGainMax));
                    }
                    else
                    {
                        this.audioOutputGain = new IntOption(Convert.ToInt32(audioOutGainMax));
                    }
                }
            }

            return this.audioOutputGain;
        }
    }
    #endregion Настраиваемые параметры

    #region public methods

    /// <summary>
    /// All seven options are accepted, and then StreamInfo's audio format is brought in line with
    /// the accepted codec.
    /// </summary>
    public override void AccepChanges()
    {
        AudioOn.AcceptChanges();
        AudioMode.AcceptChanges();
        AudioCodec.AcceptChanges();
        Bitrate.AcceptChanges();
        SampleRate.AcceptChanges();
        AudioInputGain.AcceptChanges();
        AudioOutputGain.AcceptChanges();

        if (streamInfo.AudioFormat != AudioFormat)
        {
            streamInfo.AudioFormat = AudioFormat;
        }
    }

    public override void Reset()
    {
        // SampleRate is not reset here. Its value follows from the codec and bitrate through the
        // refill and pairing logic.
        this.AudioOn.Reset();
        this.AudioMode.Reset();
        this.AudioCodec.Reset();
        this.Bitrate.Reset();
        this.AudioInputGain.Reset();
        this.AudioOutputGain.Reset();
    }

    public override void RejectChanges()
    {
        AudioOn.RejectChanges(false);
        AudioMode.RejectChanges(false);
        AudioCodec.RejectChanges(false);
        Bitrate.RejectChanges(false);
        AudioInputGain.RejectChanges(false);
        AudioOutputGain.RejectChanges(false);
    }

    /// <summary>
    /// Each setting is read only when its key is present. Absent keys leave the current values
    /// untouched.
    /// </summary>
    public override void ParseDeviceResponse(Hashtable response)
    {
        string audioDuplexModeKey = "root.audio.duplexmode";
        AudioModes duplexMode;
        if (response.ContainsKey(audioDuplexModeKey) &&
            Enum.TryParse((string)response[audioDuplexModeKey], true, out duplexMode))
        {
            // A Mute duplex mode turns audio off and resets the mode to its default. Any other
            // mode turns audio on and selects that mode.
            this.AudioOn.Value = duplexMode != AudioModes.Mute;
            if (this.AudioOn.Value)
            {
                this.AudioMode.Value = duplexMode;
            }
            else
            {
                this.AudioMode.Reset();
            }
        }

        string bitrateKey = "root.audiosource.a0.bitrate";
        if (response.ContainsKey(bitrateKey))
        {
            var bitrate = response[bitrateKey].ToString();
            // ulaw and alaw have no separate bitrate part, so the value is the codec itself and
            // the bitrate takes the first item of the bitrate range.
            if (bitrate.In("ulaw", "alaw"))
            {
                this.AudioCodec.Value = bitrate;
                this.Bitrate.Value = this.Bitrate.Range.FirstOrDefault()?.Option;
            }
            else if (bitrate.Contains('_'))
            {
                // A value with an underscore is a four-character codec prefix followed by the
                // bitrate. For example, "aac_64000" gives codec "aac_" and bitrate "64000".
                this.AudioCodec.Value = bitrate.Substring(0, 4);
                this.Bitrate.Value = bitrate.Substring(4);
            }
            else
            {
                // A value without an underscore is treated as a bare bitrate with an empty codec.
                // GetRequestString writes such a value back as the bitrate alone.
                this.AudioCodec.Value = string.Empty;
                this.Bitrate.Value = bitrate;
            }
        }

        string audioOutputGainKey = "root.audiosource.a0.outputgain";
        // Gains are parsed only when the value is a non-empty string.
        if (response.ContainsKey(audioOutputGainKey) && (string)response[audioOutputGainKey] != string.Empty)
        {
            this.AudioOutputGain.Value = Convert.ToInt32(response[audioOutputGainKey] as string);
        }

        string audioInputGainKey = "root.audiosource.a0.inputgain";
        if (response.ContainsKey(audioInputGainKey) && (string)response[audioInputGainKey] != string.Empty)
        {
            this.AudioInputGain.Value = Convert.ToInt32(response[audioInputGainKey] as string);
        }
    }

    /// <summary>
    /// Only changed settings are written, each as "&amp;Name=value". The result is an empty string
    /// when nothing changed.
    /// </summary>
    public override string GetRequestString()
    {
        var request = new StringBuilder();
        if (AudioMode.IsValueChanged || AudioOn.IsValueChanged)
        {
            // For the firmware matched by IsNeedSpecialRequestForEnableAudio, the duplex mode is
            // left out of this request.
            if (!this.IsNeedSpecialRequestForEnableAudio)
            {
                request.Append("&Audio.DuplexMode=");
                if (this.AudioOn.Value)
                {
                    // With audio on, the selected mode is sent. With audio off, AudioOn's own
                    // request value is sent instead.
                    request.Append(AudioMode.RequestValue);
                }
                else
                {
                    request.Append(AudioOn.RequestValue);
                }
            }
        }

        if (AudioCodec.IsValueChanged || Bitrate.IsValueChanged)
        {
            request.Append("&AudioSource.A0.BitRate=");
            request.Append(this.AudioCodec.Value);
            // Codec and bitrate share one parameter. ulaw gives "ulaw", while "aac_" with "64000"
            // gives "aac_64000", and an empty codec gives the bitrate alone. This mirrors
            // ParseDeviceResponse.
            if (string.IsNullOrEmpty(this.AudioCodec.Value) || this.AudioCodec.Value.Contains('_'))
            {
                request.Append(this.Bitrate.Value);
            }
        }

        if (AudioInputGain.IsValueChanged)
        {
            request.Append("&AudioSource.A0.InputGain=");
            request.Append(AudioInputGain.Value);
        }

        if (AudioOutputGain.IsValueChanged)
        {
            request.Append("&AudioSource.A0.OutputGain=");
            request.Append(AudioOutputGain.Value);
        }

        return request.ToString();
    }

    public override object Clone()
    {
        // The copy constructor clones StreamInfo and firmware and copies every option value.
        return new BDSeriesAudioSettings(this);
    }

    #endregion public methods

    #region private methods

    /// <summary>
    /// Получить значение по умолчанию
    /// </summary>
    private string GetDefaultValue(string optionName)
    {
        // The default-settings node is fetched once and cached. A null lookup result is retried on
        // every call.
        if (defNode == null)
        {
            defNode = XmlParser.Instance.GetXmlNode(firmWare, this.model, XmlRequests.AudioDefaultSettings);
        }

        if (defNode != null)
        {
            // The first child whose element name equals optionName supplies the text. Otherwise
            // null is returned, which makes callers fall back to their built-in defaults.
            foreach (System.Xml.XmlNode node in defNode.ChildNodes)
            {
                if (node.Name == optionName)
                {
                    return node.InnerText;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// This is the mirror of the sample-rate handler: the bitrate at index i selects the sample
    /// rate at index i. It is skipped while the bitrate range is being refilled, and it clears the
    /// flag when the change was itself a sync echo.
    /// </summary>
    private void BitrateValueChanged()
    {
        if (!this.bitrate.IsRangeUpdating)
        {
            // Pairing needs at least two sample rates. Otherwise, or when the flag is already set,
            // only the flag is cleared.
            if (!this.sampleRateBitrateSync && this.SampleRate.Range.Count > 1)
            {
                var tempOpt = this.bitrate.Range.FirstOrDefault(i => i.Option == this.bitrate.Value);
                if (tempOpt != null)
                {
                    var index = this.bitrate.Range.IndexOf(tempOpt);
                    this.sampleRateBitrateSync = this.sampleRate.Value != this.sampleRate.Range[index].Option;
                    if (this.sampleRateBitrateSync)
                    {
                        this.sampleRate.Value = this.sampleRate.Range[index].Option;
                    }
                }
            }
            else
            {
                this.sampleRateBitrateSync = false;
            }
        }
    }

    protected override string StreamFormatToValue(Peldatro.AudioVideoFormats.StreamFormat streamFormat)
    {
        // Maps a stream format to the device codec string. L16 and AAC get a four-character prefix
        // ending in "_" that a bitrate follows. NONE maps to the empty string, and any other
        // format maps to null.
        switch (streamFormat)
        {
            case Peldatro.AudioVideoFormats.StreamFormat.PCMU:
                return "ulaw";
            case Peldatro.AudioVideoFormats.StreamFormat.PCMA:
                return "alaw";
            case Peldatro.AudioVideoFormats.StreamFormat.PCM_S16BE:
                return "L16_";
            case Peldatro.AudioVideoFormats.StreamFormat.MPEG4:
                return "aac_";
            case Peldatro.AudioVideoFormats.StreamFormat.NONE:
                return string.Empty;
            default:
                return null;
        }
    }

    protected override Peldatro.AudioVideoFormats.StreamFormat ValueToStreamFormat(string value)
    {
        // A null value yields the enum's default member.
        if (value == null)
        {
            return default(Peldatro.AudioVideoFormats.StreamFormat);
        }

        // Substring checks come first so that combined values such as "aac_64000" or "L16_…" still
        // match. L16 is tested before aac, and anything else unknown maps to NONE.
        if (value.Contains("L16"))
        {
            return Peldatro.AudioVideoFormats.StreamFormat.PCM_S16BE;
        }

        if (value.Contains("aac"))
        {
            return Peldatro.AudioVideoFormats.StreamFormat.MPEG4;
        }

        switch (value)
        {
            case "ulaw":
                return Peldatro.AudioVideoFormats.StreamFormat.PCMU;
            case "alaw":
                return Peldatro.AudioVideoFormats.StreamFormat.PCMA;
            default:
                return Peldatro.AudioVideoFormats.StreamFormat.NONE;
        }
    }
    #endregion private methods
}
