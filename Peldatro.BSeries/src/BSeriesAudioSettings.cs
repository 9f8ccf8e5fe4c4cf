/*
 * Builds the audio options for a device from an AudioOptionsStandart, which is chosen by model,
 * firmware version and cloud type. Initialize turns each capability flag of that standard into an
 * option object. Unsupported capabilities get empty or zero options. Supported ones get ranges
 * parsed from semicolon-separated strings or enum lists, with defaults picked by index or by
 * value. The sample-rate option carries UpdateSampleRate as its update callback and is handed to
 * the codec option as a dependent, so the codec choice can narrow the sample rates. Clone builds
 * fresh options from the same standard and then copies the current values across.
 */
namespace Peldatro.BSeries
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Peldatro.AudioVideoFormats;
    using Peldatro.BSeries.Support;
    using Peldatro.Camera;
    using Peldatro.Camera.Settings;

    using VideoSource;

    #endregion

    [Serializable]
    public sealed class BSeriesAudioSettings : BaseAudioSettings
    {
        #region Fields (1) 

        /// <summary>
        /// Kept after construction because UpdateSampleRate reads the available frequencies and the
        /// G726 flag from it again each time it runs.
        /// </summary>
        private AudioOptionsStandart audioOptionsStandart;

        #endregion Fields 

        #region Constructors (2) 

        /// <summary>
        /// The base constructor receives model before the null check below runs.
        /// </summary>
        public BSeriesAudioSettings(string model, BSeriesFirmwareVersion firmwareVersion, CloudType cloudType = default(CloudType))
            : base(model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            this.Initialize(AudioOptionsStandart.Distribute(model, firmwareVersion, cloudType));
        }

        /// <summary>
        /// Rebuilds every option from the original's standard, so the copy gets new option objects
        /// set to their defaults; Clone then overwrites their values.
        /// </summary>
        private BSeriesAudioSettings(BSeriesAudioSettings original)
            : base(original)
        {
            this.Initialize(original.audioOptionsStandart);
        }

        #endregion Constructors 

        #region Public Methods (3) 

        public override string GetRequestString()
        {
            throw new NotImplementedException("GetRequestString");
        }

        public override void ParseDeviceResponse(Hashtable response)
        {
            throw new NotImplementedException("ParseDeviceResponse");
        }

        public override object Clone()
        {
            // AudioCodec gets its value in the initializer, before SampleRate and Bitrate are
            // assigned below. SampleRate and Bitrate are cast to StringOption to reach Value;
            // Initialize creates them as UpdatedRangeStringOption.
            BSeriesAudioSettings result = new BSeriesAudioSettings(this)
                                              {
                                                  AudioOn = { Value = this.AudioOn.Value },
                                                  AudioMode = { Value = this.AudioMode.Value },
                                                  AudioCodec = { Value = this.AudioCodec.Value }
                                              };

            ((StringOption)result.SampleRate).Value = ((StringOption)this.SampleRate).Value;
            ((StringOption)result.Bitrate).Value = ((StringOption)this.Bitrate).Value;
            result.AudioInputGain.Value = this.AudioInputGain.Value;
            result.AudioOutputGain.Value = this.AudioOutputGain.Value;
            result.TalkInputGain.Value = this.talkInputGain.Value;
            result.TalkOutputGain.Value = this.talkOutputGain.Value;
            result.AudioSource.Value = this.audioSource.Value;

            return result;
        }

        #endregion Public Methods 

        #region Private Methods (2) 

        /// <summary>
        /// Order matters here: sampleRate must exist before audioCodec is built, because the codec
        /// receives it in its dependents array.
        /// </summary>
        private void Initialize(AudioOptionsStandart audioOptionsStandart)
        {
            this.audioOptionsStandart = audioOptionsStandart;

            // The audio mode option is not taken from the standard; it always starts as a default
            // EnumOption.
            this.audioMode = new EnumOption<AudioModes>();

            if (!audioOptionsStandart.AudioOnSupported)
            {
                this.audioOn = new BooleanOption(unsupported, false);
            }
            else
            {
                this.audioOn = new BooleanOption(supported, audioOptionsStandart.AudioOnDefault);
            }

            if (!audioOptionsStandart.AudioBitrateSupported)
            {
                // An unsupported bitrate gets an empty range and a null default, so it offers
                // nothing to choose from.
                this.bitrate = new UpdatedRangeStringOption(new ObservableCollection<OptionRangeItem<string>>(), null, null, unsupported);
            }
            else
            {
                var values = new ObservableCollection<OptionRangeItem<string>>();

                // Each entry becomes both value and label; for example, "64;128" yields two items,
                // "64" and "128".
                foreach (string value in audioOptionsStandart.AudioBitrateAvailable.Split(';'))
                {
                    values.Add(new OptionRangeItem<string>(value, value));
                }

                // The bitrate default is converted to a string as a value, whereas the sample-rate
                // and codec defaults below are indexes into their lists.
                var defaultValue = audioOptionsStandart.AudioBitrateDefault.ToString();
                this.bitrate = new UpdatedRangeStringOption(values, defaultValue, null);
            }

            if (!audioOptionsStandart.SamplingFreqSupported)
            {
                this.sampleRate = new UpdatedRangeStringOption(new ObservableCollection<OptionRangeItem<string>>(), null, null, unsupported);
            }
            else
            {
                var values = new ObservableCollection<OptionRangeItem<string>>();
                var samplingFreqs = audioOptionsStandart.SamplingFreqAvailable.Split(';');

                foreach (string value in samplingFreqs)
                {
                    values.Add(new OptionRangeItem<string>(value, value));
                }

                // SamplingFreqDefault is an index: with "8000;16000" and a default of 1, the
                // default is "16000". An index past the list throws.
                var defaultValue = samplingFreqs[audioOptionsStandart.SamplingFreqDefault];
                // Unlike bitrate, sample rate gets UpdateSampleRate as its callback, so its range
                // can be rebuilt later.
                this.sampleRate = new UpdatedRangeStringOption(values, defaultValue, this.UpdateSampleRate);
            }

            if (!audioOptionsStandart.AudioFormatSupported)
            {
                this.audioCodec = new StringOption(unsupported);
            }
            else
            {
                var audioFormats = audioOptionsStandart.AudioFormatAvailable;
                var values = new List<OptionRangeItem<string>>();

                foreach (var audioFormat in audioFormats)
                {
                    // The stored value is the enum's ToString text, and the label comes from
                    // GetName.
                    values.Add(new OptionRangeItem<string>(audioFormat.ToString(), audioFormat.GetName()));
                }

                // AudioFormatDefault also indexes the built list, and the default is the item's
                // Option, which is the ToString text.
                var defaultValue = values[audioOptionsStandart.AudioFormatDefault].Option;
                this.audioCodec = new StringOption(values, defaultValue, supported, new[] { this.sampleRate });
            }

            if (!audioOptionsStandart.AudioInVolumeSupported)
            {
                this.audioInputGain = new IntOption(0, 0, unsupported);
            }
            else
            {
                // The arguments are passed in the order default, max, min.
                this.audioInputGain = new IntOption(audioOptionsStandart.AudioInVolumeDefault,
                                                    audioOptionsStandart.AudioInVolumeMax,
                                                    audioOptionsStandart.AudioInVolumeMin,
                                                    supported);
            }

            if (!audioOptionsStandart.AudioOutVolumeSupported)
            {
                this.audioOutputGain = new IntOption(0, 0, unsupported);
            }
            else
            {
                this.audioOutputGain = new IntOption(audioOptionsStandart.AudioOutVolumeDefault,
                                                     audioOptionsStandart.AudioOutVolumeMax,
                                                     audioOptionsStandart.AudioOutVolumeMin,
                                                     supported);
            }

            // The talk gains reuse the audio in and out volume default and limits. When a talk
            // flag is false, that field is not assigned here.
            if (audioOptionsStandart.TalkInVolumeSupported)
            {
                this.talkInputGain = new IntOption(audioOptionsStandart.AudioInVolumeDefault,
                                                   audioOptionsStandart.AudioInVolumeMax,
                                                   audioOptionsStandart.AudioInVolumeMin,
                                                   supported);
            }

            if (audioOptionsStandart.TalkOutVolumeSupported)
            {
                this.talkOutputGain = new IntOption(audioOptionsStandart.AudioOutVolumeDefault,
                                                    audioOptionsStandart.AudioOutVolumeMax,
                                                    audioOptionsStandart.AudioOutVolumeMin,
                                                    supported);
            }

            if (audioOptionsStandart.SourceSupported)
            {
                var range = new List<OptionRangeItem<string>>();

                var sources = audioOptionsStandart.SourceAvailable;

                foreach (var source in sources)
                {
                    range.Add(new OptionRangeItem<string>(source.ToString(), source.GetName()));
                }

                // SourceDefault indexes the source list, and the default is stored as the source's
                // ToString text to match the range values.
                var defaultValue = sources[audioOptionsStandart.SourceDefault].ToString();
                this.audioSource = new StringOption(range, defaultValue);
            }

            // Called last, so it covers every option assigned above.
            this.AccepChanges();
        }

        /// <summary>
        /// Rebuilds the sample-rate range to match the current audio format and then rechecks the
        /// option's visibility. The current value is read first because the range is cleared before
        /// it is used again.
        /// </summary>
        private void UpdateSampleRate()
        {
            var value = ((StringOption)this.SampleRate).Value;
            var size8000 = new OptionRangeItem<string>("8000", "8000");
            var size32000 = new OptionRangeItem<string>("32000", "32000");

            this.SampleRate.Range.Clear();

            // A G726 codec on a standard with a fixed rate is limited to 8000, and the value is
            // forced to 8000.
            if (this.AudioFormat == StreamFormat.G726 && this.audioOptionsStandart.G726HasFixedSampleRate)
            {
                this.SampleRate.Range.Add(size8000);
                ((StringOption)this.SampleRate).Value = size8000.Option;
            }
            else if (this.AudioFormat == StreamFormat.AAC && this.audioOptionsStandart.SamplingFreqAvailable.Split(';').Contains(size32000.Option))
            {
                // AAC is reduced to 32000 only when the list offers it. With "8000;16000;32000"
                // the range becomes just 32000, while with "8000;16000" AAC falls through to the
                // full list.
                this.SampleRate.Range.Add(size32000);
                ((StringOption)this.SampleRate).Value = size32000.Option;
            }
            else
            {
                // Every other case restores the full list and puts the earlier value back; this
                // method does not check that value against the list.
                foreach (string freq in this.audioOptionsStandart.SamplingFreqAvailable.Split(';'))
                {
                    this.SampleRate.Range.Add(new OptionRangeItem<string>(freq, freq));
                }

                ((StringOption)this.SampleRate).Value = value;
            }

            ((OptionClass)this.SampleRate).CheckVisibility();
        }

        #endregion Private Methods 
    }
}
