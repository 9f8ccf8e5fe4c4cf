/*
 * Holds the audio settings of an SV device as option objects that are built on first use, with the
 * allowed values taken from AudioOptionsStandard for the device model and firmware.
 * ParseDeviceResponse loads the device's key/value pairs into these options and then accepts them.
 * Each option tracks its own edits, and GetRequestString turns only the changed ones into a query
 * fragment. The sample rate and bitrate lists are rebuilt from the selected codec. Two change
 * handlers pair the two lists by position, and a shared flag stops each handler from echoing the
 * other's change. On firmware 7.75.0 or later with codec "1", bitrates come from a list per codec
 * and sample rate, and AAC pairing is turned off.
 */
namespace Peldatro.SVSeries
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;

    using Peldatro.AudioVideoFormats;
    using Peldatro.Camera;
    using Peldatro.Camera.Settings;

    using VideoSource;

    /// <summary>
    /// Аудио настройки для семейства SV.
    /// </summary>
    [Serializable]
    public sealed class SVSeriesAudioSettings : BaseAudioSettings, ICloneable
    {
        #region SVSeriesAudioSettings

        #region Fields

        /// <summary>
        /// Not serialized, so it is null after deserialization; the AudioOptionsStandart getter
        /// rebuilds it from the model and the serialized firmware.
        /// </summary>
        [NonSerialized]
        private AudioOptionsStandard options;

        /// <summary>
        /// Serialized, and needed both to rebuild the options after deserialization and for the
        /// 7.75.0 checks in Bitrate and GetRequestString.
        /// </summary>
        private SVFirmwareVersion firmWare;

        /// <summary>
        /// Set to true once a bitrate list has been built per codec and sample rate; it then makes
        /// both change handlers skip index pairing while the format is AAC.
        /// </summary>
        private bool doNotSyncBitrateForAAC;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SVSeriesAudioSettings"/>.
        /// </summary>
        /// <param name="firmWare">Версия прошивки устройства.</param>
        /// <param name="model">Модель устройства.</param>
        public SVSeriesAudioSettings(SVFirmwareVersion firmWare, string model)
            : base(model)
        {
            this.firmWare = firmWare;
        }

        /// <summary>
        /// Used only by Clone. Codec is copied before sample rate and bitrate because those getters
        /// build their ranges from the codec value when they are first created.
        /// </summary>
        private SVSeriesAudioSettings(SVSeriesAudioSettings original)
            : base(original)
        {
            this.firmWare = original.firmWare;

            this.AudioOn.Value = original.AudioOn.Value;
            this.AudioMode.Value = original.AudioMode.Value;
            this.AudioCodec.Value = original.AudioCodec.Value;
            this.SampleRate.Value = original.SampleRate.Value;
            this.Bitrate.Value = original.Bitrate.Value;
            this.AudioInputGain.Value = original.AudioInputGain.Value;
            this.AudioOutputGain.Value = original.AudioOutputGain.Value;
        }

        #endregion Constructor

        #region Properties

        #region HasChanges

        /// <summary>
        /// Получает значение, определяющее был ли изменен хотя бы один из параметров.
        /// </summary>
        public override bool HasChanges
        {
            // Reading each property creates any option not built yet, so this getter can build the
            // whole option set on its first call.
            get
            {
                return this.AudioOn.IsValueChanged
                       || this.AudioMode.IsValueChanged
                       || this.AudioCodec.IsValueChanged
                       || this.SampleRate.IsValueChanged
                       || this.Bitrate.IsValueChanged
                       || this.AudioInputGain.IsValueChanged
                       || this.AudioOutputGain.IsValueChanged;
            }
        }

        #endregion HasChanges

        #region AudioOptionsStandart

        /// <summary>
        /// Получает информацию об аудио в стандартном представлении.
        /// </summary>
        public AudioOptionsStandard AudioOptionsStandart
        {
            get
            {
                // Built once and cached; it stays null while firmWare is null. AudioMode,
                // AudioCodec, SampleRate and Bitrate read through it, so the firmware must be
                // known before they are first read.
                if (this.options == null && this.firmWare != null)
                {
                    this.options = AudioOptionsStandard.Distribute(this.model, this.firmWare);
                }

                return this.options;
            }
        }

        #endregion AudioOptionsStandart

        #endregion Properties

        #region AudioSettings

        #region AudioOn

        /// <summary>
        /// Получает настройку включены ли аудио каналы устройства.
        /// </summary>
        public override BooleanOption AudioOn
        {
            get
            {
                if (this.audioOn == null)
                {
                    // The strings "1" and "0" are the device's request values; ParseDeviceResponse
                    // writes the raw response text through RequestValue.
                    this.audioOn = new BooleanOption("1", "0");
                }

                return this.audioOn;
            }
        }

        #endregion AudioOn

        #region AudioMode

        /// <summary>
        /// Получает настройку режима работы аудио каналов устройства.
        /// </summary>
        public override EnumOption<AudioModes> AudioMode
        {
            get
            {
                if (this.audioMode == null)
                {
                    List<OptionRangeItem<AudioModes>> range = new List<OptionRangeItem<AudioModes>>();
                    foreach (AudioModes audioMode in this.AudioOptionsStandart.AudioModesAvailable)
                    {
                        // The label is computed from the mode when displayed, not stored.
                        range.Add(new OptionRangeItem<AudioModes>(audioMode, value => { return value.Option.GetName(); }));
                    }

                    // The visibility test reads the field through a closure, so the option is
                    // shown only when more than one mode is offered.
                    this.audioMode = new EnumOption<AudioModes>(range, this.AudioOptionsStandart.AudioModeDefault, () => { return this.audioMode.Range.Count > 1; });
                }

                return this.audioMode;
            }
        }

        #endregion AudioMode

        #region AudioCodec

        /// <summary>
        /// Получает настройку кодека.
        /// </summary>
        public override StringOption AudioCodec
        {
            get
            {
                if (this.audioCodec == null)
                {
                    List<OptionRangeItem<string>> range = new List<OptionRangeItem<string>>();

                    // Codes are the 1-based positions in AudioFormatAvailable, taken before the
                    // sort. Other code compares them with fixed device codes, such as "1" for AAC
                    // in the bitrate update, so the order of that list decides which codec each
                    // code names.
                    int index = 1;
                    foreach (StreamFormat audioFormat in this.AudioOptionsStandart.AudioFormatAvailable)
                    {
                        range.Add(new OptionRangeItem<string>(index.ToString(), audioFormat.GetName()));
                        ++index;
                    }

                    // Sorting changes only the display order; every item keeps the code it was
                    // given in the loop.
                    range.Sort((x, y) => x.LocalizedName.CompareTo(y.LocalizedName));

                    this.audioCodec = new StringOption(range, this.AudioOptionsStandart.AudioFormatDefault);
                }

                return this.audioCodec;
            }
        }

        #region StreamFormatToInt

        /// <summary>
        /// Конвертирует <see cref="AudioVideoFormats.StreamFormat"/> в тип кодека используемый на устройстве.
        /// </summary>
        /// <param name="audioCodec">Кодек, который необходимо конвертировать.</param>
        /// <returns>Идентификатор кодек использованый на устройстве.</returns>
        public static int AudioCodecToDeviceFormat(StreamFormat audioCodec)
        {
            // Gives the same numbers as StreamFormatToValue, but as int; any format not listed
            // gives 0.
            switch (audioCodec)
            {
                case StreamFormat.AAC:
                    return 1;
                case StreamFormat.ADPCM:
                    return 2;
                case StreamFormat.PCMA:
                    return 3;
                case StreamFormat.MP3:
                    return 4;
                case StreamFormat.G7221:
                    return 5;
                default:
                    return 0;
            }
        }

        #endregion StreamFormatToInt

        #endregion AudioCodec

        #region SampleRate

        /// <summary>
        /// Получает настройку частоты сэмплирования.
        /// </summary>
        public override UpdatedRangeStringOption SampleRate
        {
            get
            {
                if (this.sampleRate == null)
                {
                    // Starts empty and is filled by the update delegate from the list available
                    // for the current codec.
                    ObservableCollection<OptionRangeItem<string>> range = new ObservableCollection<OptionRangeItem<string>>();

                    this.sampleRate = new UpdatedRangeStringOption(
                        range,
                        this.AudioOptionsStandart.SampleFreqDefault,
                        () =>
                        {
                            // Until a codec is chosen there is nothing to look up, and the range
                            // is left unchanged.
                            if (this.AudioCodec.Value == null)
                            {
                                return;
                            }

                            // The selection is saved before the range is cleared so that it can be
                            // kept if the new codec still offers it.
                            string tempVal = this.sampleRate.Value;
                            if (this.sampleRate.Range.Count > 0)
                            {
                                this.sampleRate.Range.Clear();
                            }

                            // The lookup is keyed by the codec code string. A code with no entry
                            // in the table makes the indexer fail.
                            foreach (OptionRangeItem<string> item in options.SampleratesAvailable[this.AudioCodec.Value])
                            {
                                this.sampleRate.Range.Add(item);
                            }

                            // Keeps the previous rate if it is still offered. Otherwise, with
                            // several rates and an existing bitrate option, BitrateValueChanged
                            // picks the rate at the same index as the current bitrate. Otherwise
                            // the first rate is used.
                            if (this.sampleRate.Range.Any(item => { return item.Option == tempVal; }))
                            {
                                this.sampleRate.Value = tempVal;
                            }
                            else if (sampleRate.Range.Count > 1 && bitrate != null)
                            {
                                this.BitrateValueChanged(null, null);
                            }
                            else
                            {
                                this.sampleRate.Value = this.sampleRate.Range[0].Option;
                            }

                            this.sampleRate.CheckVisibility();
                        },
                        () => { return this.sampleRate.Range.Count > 1; });

                    // The first fill runs only when a codec value exists.
                    if (this.AudioCodec.Value != null)
                    {
                        this.sampleRate.Update();
                    }

                    // The handler is attached after the first fill, so building the range does not
                    // start a sample rate/bitrate sync.
                    this.sampleRate.PropertyChanged += this.SampleRateValueChanged;
                }

                return this.sampleRate;
            }
        }

        #endregion SampleRate

        #region Bitrate

        /// <summary>
        /// Получает настройку битрейта.
        /// </summary>
        public override UpdatedRangeStringOption Bitrate
        {
            get
            {
                if (this.bitrate == null)
                {
                    ObservableCollection<OptionRangeItem<string>> range = new ObservableCollection<OptionRangeItem<string>>();

                    this.bitrate = new UpdatedRangeStringOption(
                        range,
                        "0",
                        () =>
                        {
                            if (this.AudioCodec.Value == null)
                            {
                                return;
                            }

                            string tempVal = this.bitrate.Value;
                            if (this.bitrate.Range.Count > 0)
                            {
                                this.bitrate.Range.Clear();
                            }

                            // Example: firmware 7.80.0 with codec "1" and sample rate value "3"
                            // reads the list stored under "1,3"; older firmware or another codec
                            // reads the list stored under the codec code alone.
                            if (firmWare?.Software >= new SVSoftwareVersion(7, 75, 0) && AudioCodec.Value == "1")
                            {
                                // Once set, the flag is not cleared anywhere in this class, so AAC
                                // pairing stays off for the life of this instance.
                                doNotSyncBitrateForAAC = true;
                                foreach (OptionRangeItem<string> item in options.BitratesAvailable[this.AudioCodec.Value + "," + this.SampleRate.Value])
                                {
                                    this.bitrate.Range.Add(item);
                                }
                            }
                            else
                            {
                                foreach (OptionRangeItem<string> item in options.BitratesAvailable[this.audioCodec.Value])
                                {
                                    this.bitrate.Range.Add(item);
                                }
                            }

                            // A previous value survives a rebuild only for AAC. Any other codec
                            // always gets a paired or first bitrate.
                            if (this.AudioFormat == StreamFormat.AAC && this.bitrate.Range.Any(i => i.Option == tempVal))
                            {
                                this.bitrate.Value = tempVal;
                            }
                            else
                            {
                                // With several bitrates and pairing active (not in per-rate mode,
                                // or not AAC), SampleRateValueChanged sets the bitrate at the
                                // current sample rate's index. Otherwise the first bitrate is
                                // used.
                                if (this.bitrate.Range.Count > 1 &&
                                    (doNotSyncBitrateForAAC && this.AudioFormat != StreamFormat.AAC || !doNotSyncBitrateForAAC))
                                {
                                    this.SampleRateValueChanged(null, null);
                                }
                                else
                                {
                                    this.bitrate.Value = this.bitrate.Range[0].Option;
                                }
                            }

                            this.bitrate.CheckVisibility();
                        },
                        () => { return this.bitrate.Range.Count > 1; });

                    // As with SampleRate, the first fill runs only when a codec is set, and the
                    // change handler is attached after that fill.
                    if (this.AudioCodec.Value != null)
                    {
                        this.bitrate.Update();
                    }

                    this.bitrate.PropertyChanged += this.BitrateValueChanged;
                }

                return this.bitrate;
            }
        }

        #endregion Bitrate

        #region AudioInputVolume

        /// <summary>
        /// Получает настройку громкости входного аудио.
        /// </summary>
        public override IntOption AudioInputGain
        {
            get
            {
                if (this.audioInputGain == null)
                {
                    this.audioInputGain = new IntOption(50, 100, 0, () =>
                    {
                        // Visibility depends on which modes the device offers, not on the mode
                        // currently selected.
                        return AudioMode.Range.Any(
                            x =>
                            {
                                return x.Option == AudioModes.INPUT || x.Option == AudioModes.INPUT_OUTPUT;
                            });
                    });
                }

                return this.audioInputGain;
            }
        }

        #endregion AudioInputVolume

        #region AudioOutputVolume

        /// <summary>
        /// Получает настройку громкости выходного аудио.
        /// </summary>
        public override IntOption AudioOutputGain
        {
            get
            {
                if (this.audioOutputGain == null)
                {
                    this.audioOutputGain = new IntOption(50, 100, 0, () =>
                    {
                        // Shown when any offered mode includes output, whatever mode is selected.
                        return AudioMode.Range.Any(x =>
                        {
                            return x.Option == AudioModes.INPUT_OUTPUT || x.Option == AudioModes.OUTPUT;
                        });
                    });
                }

                return this.audioOutputGain;
            }
        }

        #endregion AudioOutputVolume

        #endregion AudioSettings

        #region Methods

        #region AccepChanges

        /// <summary>
        /// Осуществляет прием всех изменений.
        /// </summary>
        public override void AccepChanges()
        {
            // Each getter creates its option on demand, so these calls also build any option not
            // yet read; codec comes before sample rate and bitrate, whose ranges depend on it.
            this.AudioOn?.AcceptChanges();
            this.AudioMode?.AcceptChanges();
            this.AudioCodec?.AcceptChanges();
            this.SampleRate?.AcceptChanges();
            this.Bitrate?.AcceptChanges();
            this.AudioInputGain?.AcceptChanges();
            this.AudioOutputGain?.AcceptChanges();
        }

        #endregion AccepChanges

        #region Reset

        /// <summary>
        /// Осуществляет сброс всех изменений.
        /// </summary>
        public override void Reset()
        {
            // Same order and on-demand creation as AccepChanges.
            this.AudioOn?.Reset();
            this.AudioMode?.Reset();
            this.AudioCodec?.Reset();
            this.SampleRate?.Reset();
            this.Bitrate?.Reset();
            this.AudioInputGain?.Reset();
            this.AudioOutputGain?.Reset();
        }

        #endregion Reset

        #region RejectChanges

        /// <summary>
        /// Осуществляет отмену всех измения.
        /// </summary>
        public override void RejectChanges()
        {
            // Same order and on-demand creation as AccepChanges.
            this.AudioOn?.RejectChanges();
            this.AudioMode?.RejectChanges();
            this.AudioCodec?.RejectChanges();
            this.SampleRate?.RejectChanges();
            this.Bitrate?.RejectChanges();
            this.AudioInputGain?.RejectChanges();
            this.AudioOutputGain?.RejectChanges();
        }

        #endregion RejectChanges

        #region ParseDeviceResponse

        /// <summary>
        /// Парсит ответ устройства и обновляет содержимое настроек.
        /// </summary>
        /// <param name="response">Ответ устройства.</param>
        public override void ParseDeviceResponse(Hashtable response)
        {
            // Keys that are missing from the response leave the matching option untouched.
            string key = "audio_setting_enabled";
            if (response.Contains(key))
            {
                this.AudioOn.RequestValue = response[key].ToString();
            }

            key = "audio_setting_mode";
            if (response.Contains(key))
            {
                // With a single offered mode, that mode is used whatever the device reports.
                // Otherwise "0", "1" and "2" map to input, output and both, and any other value
                // maps to Mute.
                if (this.AudioMode.Range.Count > 1)
                {
                    switch (response[key].ToString())
                    {
                        case "0":
                            this.AudioMode.Value = AudioModes.INPUT;
                            break;
                        case "1":
                            this.AudioMode.Value = AudioModes.OUTPUT;
                            break;
                        case "2":
                            this.AudioMode.Value = AudioModes.INPUT_OUTPUT;
                            break;
                        default:
                            this.AudioMode.Value = AudioModes.Mute;
                            break;
                    }
                }
                else
                {
                    this.AudioMode.Value = AudioMode.Range[0].Option;
                }
            }

            key = "audio_setting_codec";
            if (response.Contains(key))
            {
                // The codec code is stored as it is; it must match the position codes built by the
                // AudioCodec getter.
                this.AudioCodec.Value = response[key].ToString();
            }

            key = "sample_rate";
            if (response.Contains(key))
            {
                // Fills the range first if it is still empty, so that Range[0] below can be read.
                if (this.SampleRate.Range.Count == 0)
                {
                    this.SampleRate.Update();
                }

                // With only one rate offered, the reported value is ignored and the single rate is
                // kept.
                this.SampleRate.Value = this.SampleRate.Range.Count > 1
                                            ? response[key].ToString()
                                            : sampleRate.Range[0].Option;
            }


            key = "audio_bit_rate";
            // The bitrate is read only when the current format is AAC; for other codecs the
            // bitrate comes from pairing.
            if (response.Contains(key) && this.AudioFormat == StreamFormat.AAC)
            {
                this.Bitrate.Value = response[key].ToString();
            }

            key = "audio_setting_input_gain";
            if (response.Contains(key))
            {
                // Convert.ToInt32 throws FormatException if the reported gain is not a whole
                // number.
                this.AudioInputGain.Value = Convert.ToInt32(response[key].ToString());
            }

            key = "audio_setting_output_volume";
            if (response.Contains(key))
            {
                this.AudioOutputGain.Value = Convert.ToInt32(response[key].ToString());
            }

            // Accepts the parsed values so that they count as the device's state and not as user
            // edits for GetRequestString.
            this.AccepChanges();
        }

        #endregion ParseDeviceResponse

        #region GetRequestString

        /// <summary>
        /// Получает строку запроса на изменение.
        /// </summary>
        /// <returns>Строка запроса на изменение.</returns>
        public override string GetRequestString()
        {
            // Each changed option adds one "&name=value" pair, in the fixed order below.
            StringBuilder changeString = new StringBuilder();

            if (this.AudioOn.IsValueChanged)
            {
                changeString.Append("&audio_setting_enabled=");
                changeString.Append(this.AudioOn.RequestValue);
            }

            if (this.AudioMode.IsValueChanged)
            {
                changeString.Append("&audio_setting_mode=");
                changeString.Append(AudioModeToRequestStringValue(this.AudioMode.Value));
            }

            if (this.AudioCodec.IsValueChanged)
            {
                changeString.Append("&audio_setting_codec=");
                changeString.Append(this.AudioCodec.Value);
            }

            // Sample rate and bitrate are sent only to firmware 7.75.0 or later. Example: changing
            // the codec to "1" there gives
            // "&audio_setting_codec=1&sample_rate=<rate>&audio_bit_rate=<bitrate>".
            if (firmWare?.Software >= new SVSoftwareVersion(7, 75, 0))
            {

                // The sample rate is sent again whenever the codec changes, or when an AAC bitrate
                // changes, because the device gets both values together.
                if (this.SampleRate.IsValueChanged || this.AudioCodec.IsValueChanged
                                                   || this.AudioFormat == StreamFormat.AAC && this.Bitrate.IsValueChanged)
                {
                    changeString.Append("&sample_rate=");
                    changeString.Append(this.SampleRate.Value);

                    if (this.AudioFormat == StreamFormat.AAC)
                    {
                        changeString.Append("&audio_bit_rate=");
                        changeString.Append(this.Bitrate.Value);
                    }
                }
            }

            if (this.AudioInputGain.IsValueChanged)
            {
                changeString.Append("&audio_setting_input_gain=");
                changeString.Append(this.AudioInputGain.Value);
            }

            if (this.AudioOutputGain.IsValueChanged)
            {
                changeString.Append("&audio_setting_output_volume=");
                changeString.Append(this.AudioOutputGain.Value);
            }

            // Returns null, not an empty string, when nothing has changed.
            return changeString.Length > 0 ? changeString.ToString() : null;
        }

        #endregion GetRequestString

        #region Clone

        /// <summary>
        /// Создает копию текущего экземпляра класса <see cref="SVSeriesAudioSettings"/>.
        /// </summary>
        /// <returns>Копия текущего класса.</returns>
        public override object Clone()
        {
            // The private copy constructor copies the firmware and every option value onto fresh
            // options.
            return new SVSeriesAudioSettings(this);
        }

        #endregion Clone

        #region BitrateValueChanged

        private void BitrateValueChanged(object sender, EventArgs e)
        {
            // Pairing runs only when the bitrate range is not being rebuilt and there is more than
            // one sample rate to choose from. In any other case the sync flag is cleared.
            if (!this.Bitrate.IsRangeUpdating && this.SampleRate.Range.Count > 1)
            {
                // If the flag is set, this change was made by SampleRateValueChanged, so the flag
                // is cleared and nothing is sent back.
                if (!sampleRateBitrateSync)
                {
                    if (doNotSyncBitrateForAAC && this.AudioFormat == StreamFormat.AAC)
                    {
                        return;
                    }

                    // Example: with bitrates [a, b, c] and b selected, index 1 is found and the
                    // sample rate becomes sampleRate.Range[1]; the flag is set first, so the
                    // resulting sample rate change is swallowed.
                    OptionRangeItem<string> targetBitrate = bitrate.Range.FirstOrDefault(i => i.Option == this.Bitrate.Value);
                    if (targetBitrate != null)
                    {
                        int bitrateIndex = bitrate.Range.IndexOf(targetBitrate);
                        sampleRateBitrateSync = this.SampleRate.Value != sampleRate.Range[bitrateIndex].Option;
                        if (sampleRateBitrateSync)
                        {
                            this.SampleRate.Value = sampleRate.Range[bitrateIndex].Option;
                            return;
                        }
                    }
                }
                else
                {
                    sampleRateBitrateSync = false;
                    return;
                }
            }
            else
            {
                sampleRateBitrateSync = false;
            }
        }

        #endregion BitrateValueChanged

        #region SampleRateValueChanged

        private void SampleRateValueChanged(object sender, EventArgs e)
        {
            // Mirror of BitrateValueChanged. One difference: when the guard fails, the sync flag
            // is left as it is.
            if (!this.SampleRate.IsRangeUpdating && this.Bitrate.Range.Count > 1)
            {
                if (!sampleRateBitrateSync)
                {
                    // In per-rate AAC mode, a new sample rate means a different bitrate list, so
                    // the bitrate range is rebuilt for it and nothing is paired.
                    if (doNotSyncBitrateForAAC && this.AudioFormat == StreamFormat.AAC)
                    {
                        this.bitrate.Update();
                        return;
                    }

                    OptionRangeItem<string> targetSampleRate = sampleRate.Range.FirstOrDefault(i => i.Option == this.SampleRate.Value);
                    if (targetSampleRate != null)
                    {
                        int sampleRateIndex = sampleRate.Range.IndexOf(targetSampleRate);
                        // Pairs by position: the selected rate's index in its range picks the
                        // bitrate at the same index, and the flag stops BitrateValueChanged from
                        // answering.
                        sampleRateBitrateSync = this.Bitrate.Value != bitrate.Range[sampleRateIndex].Option;
                        if (sampleRateBitrateSync)
                        {
                            this.Bitrate.Value = bitrate.Range[sampleRateIndex].Option;
                            return;
                        }
                    }
                }
                else
                {
                    sampleRateBitrateSync = false;
                }
            }
        }

        #endregion SampleRateValueChanged

        #region AudioModeToRequestStringValue

        /// <summary>
        /// Inverse of the mode mapping in ParseDeviceResponse; Mute or any other mode gives an
        /// empty value.
        /// </summary>
        private string AudioModeToRequestStringValue(AudioModes audioMode)
        {
            switch (audioMode)
            {
                case AudioModes.INPUT:
                    return "0";
                case AudioModes.OUTPUT:
                    return "1";
                case AudioModes.INPUT_OUTPUT:
                    return "2";
                default:
                    return string.Empty;
            }
        }

        #endregion AudioModeToRequestStringValue

        #endregion Methods

        #region Private methods

        #region Convert value

        #region StreamFormatToValue

        /// <summary>
        /// Конвертирует <see cref="StreamFormat"/> в представление используемое в запросах.
        /// </summary>
        /// <param name="streamFormat">Потоковый формат.</param>
        /// <returns>Конвертированное значения используемое в запросе.</returns>
        protected override string StreamFormatToValue(StreamFormat streamFormat)
        {
            // Same codes as AudioCodecToDeviceFormat, as strings; an unlisted format gives an
            // empty string.
            switch (streamFormat)
            {
                case StreamFormat.AAC:
                    return "1";
                case StreamFormat.ADPCM:
                    return "2";
                case StreamFormat.PCMA:
                    return "3";
                case StreamFormat.MP3:
                    return "4";
                case StreamFormat.G7221:
                    return "5";
                default:
                    return string.Empty;
            }
        }

        #endregion StreamFormatToValue

        #region ValueToStreamFormat

        /// <summary>
        /// Конвертирует представление в запросах в представление используемое в библиотеке.
        /// </summary>
        /// <param name="value">Значения в представлении используемом в запросе.</param>
        /// <returns>Конвертированное значения используемое в библиотеке.</returns>
        protected override StreamFormat ValueToStreamFormat(string value)
        {
            // Switches on the stored codec option value; codes "1" to "5" map to formats, and any
            // other code gives NONE.
            switch (audioCodec.Value)
            {
                case "1":
                    return StreamFormat.AAC;
                case "2":
                    return StreamFormat.ADPCM;
                case "3":
                    return StreamFormat.PCMA;
                case "4":
                    return StreamFormat.MP3;
                case "5":
                    return StreamFormat.G7221;
                default:
                    return StreamFormat.NONE;
            }
        }

        #endregion ValueToStreamFormat

        #region SampleRateToValue

        /// <summary>
        /// Конвертирует частоту сэмплирования в представление используемое в запросах.
        /// </summary>
        /// <param name="sampleRate">Значение частоты сэмплирования.</param>
        /// <returns>Конвертированное значения используемое в запросе.</returns>
        protected override string SampleRateToValue(int sampleRate)
        {
            // Example: 44100 gives "3"; any rate not listed, such as 22050, gives "0".
            switch (sampleRate)
            {
                case 16000:
                    return "1";
                case 32000:
                    return "2";
                case 44100:
                    return "3";
                case 48000:
                    return "4";
                default:
                    return "0";
            }
        }

        #endregion SampleRateToValue

        #region ValueToSampleRate

        /// <summary>
        /// Конвертирует частоту сэмплирования в представление используемое в библиотеке.
        /// </summary>
        /// <param name="value">Значения в представлении используемом в запросе.</param>
        /// <returns>Конвертированное значения используемое в библиотеке.</returns>
        protected override int ValueToSampleRate(string value)
        {
            // "0" and any unknown code both give 8000, so a rate outside the table does not
            // round-trip: 22050 gives "0", which gives 8000.
            switch (value)
            {
                case "1":
                    return 16000;
                case "2":
                    return 32000;
                case "3":
                    return 44100;
                case "4":
                    return 48000;
                case "0":
                default:
                    return 8000;
            }
        }

        #endregion ValueToSampleRate

        #region BitrateToValue

        /// <summary>
        /// Конвертирует битрейт в представление используемое в запросах.
        /// </summary>
        /// <param name="bitrate">Значение битрейта.</param>
        /// <returns>Конвертированное значения используемое в запросе.</returns>
        protected override string BitrateToValue(int bitrate)
        {
            // Integer division drops the remainder: 64000 and 64500 both give "64".
            return (bitrate / 1000).ToString();
        }

        #endregion BitrateToValue

        #region ValueToBitrate

        /// <summary>
        /// Конвертирует битрейт в представление используемое в библиотеке.
        /// </summary>
        /// <param name="value">Значения в представлении используемом в запросе.</param>
        /// <returns>Конвертированное значения используемое в библиотеке.</returns>
        protected override int ValueToBitrate(string value)
        {
            // If parsing fails, TryParse leaves result at 0, so the method returns 0.
            int.TryParse(value, out int result);

            // Example: "64" gives 64000, the inverse of BitrateToValue.
            return result * 1000;
        }

        #endregion ValueToBitrate

        #endregion Convert value

        #endregion Private methods

        #endregion SVSeriesAudioSettings
    }
}
