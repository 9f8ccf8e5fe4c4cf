/*
 * Builds the audio option ranges for one model and firmware. Sample-rate and bitrate lists are
 * keyed by the codec code string. Bitrates are also keyed by "codec,sample-rate" pairs for AAC.
 * Available audio modes depend on whether the model supports audio output.
 */
using System.Collections.Generic;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Settings;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Аудио возможности устройства. Коды кодеков (audio_setting_codec): 1 - AAC, 2 - ADPCM, 3 - G.711;
    /// коды частот (sample_rate): 0 - 8000, 1 - 16000, 2 - 32000, 3 - 44100, 4 - 48000 Гц; битрейт в кбит/с.
    /// </summary>
    public class AudioOptionsStandard
    {
        public List<AudioModes> AudioModesAvailable { get; private set; }
        /// <summary>
        /// Input is the default mode; output modes are added only when SupportFunctions reports
        /// output audio.
        /// </summary>
        public AudioModes AudioModeDefault { get; private set; } = AudioModes.INPUT;
        public List<StreamFormat> AudioFormatAvailable { get; private set; } = new List<StreamFormat> { StreamFormat.AAC, StreamFormat.ADPCM, StreamFormat.PCMA };
        /// <summary>
        /// Default codec code "1" and default sample-rate code "0" refer to the code tables in the
        /// summary above.
        /// </summary>
        public string AudioFormatDefault { get; private set; } = "1";
        public string SampleFreqDefault { get; private set; } = "0";
        public Dictionary<string, List<OptionRangeItem<string>>> SampleratesAvailable { get; private set; }
        public Dictionary<string, List<OptionRangeItem<string>>> BitratesAvailable { get; private set; }

        /// <summary>
        /// Index i holds the display name for sample-rate code i, so Items can pair codes with
        /// names by position.
        /// </summary>
        private static readonly string[] sampleRates = { "8000", "16000", "32000", "44100", "48000" };

        /// <summary>
        /// Pairs values[i] with names[i]; names must have at least as many entries as values.
        /// Example: Items({"0"}, sampleRates) gives one item, "0" named "8000".
        /// </summary>
        private static List<OptionRangeItem<string>> Items(string[] values, string[] names)
        {
            return values.Select((v, i) => new OptionRangeItem<string>(v, names[i])).ToList();
        }

        public static AudioOptionsStandard Distribute(string model, SVFirmwareVersion firmware)
        {
            // AAC offers all five rate codes and five bitrates; codecs 2 and 3 each get only rate
            // code "0" and a single fixed bitrate.
            var aacRates = Items(new[] { "0", "1", "2", "3", "4" }, sampleRates);
            var aacBitrates = Items(new[] { "16", "32", "48", "64", "96" }, new[] { "16 kbps", "32 kbps", "48 kbps", "64 kbps", "96 kbps" });
            var options = new AudioOptionsStandard
            {
                AudioModesAvailable = SupportFunctions.Distribute(model, firmware).IsOutAudioSupported
                    ? new List<AudioModes> { AudioModes.INPUT, AudioModes.OUTPUT, AudioModes.INPUT_OUTPUT }
                    : new List<AudioModes> { AudioModes.INPUT },
                SampleratesAvailable = new Dictionary<string, List<OptionRangeItem<string>>>
                {
                    { "1", aacRates },
                    { "2", Items(new[] { "0" }, sampleRates) },
                    { "3", Items(new[] { "0" }, sampleRates) },
                },
                BitratesAvailable = new Dictionary<string, List<OptionRangeItem<string>>>
                {
                    { "1", aacBitrates },
                    { "2", Items(new[] { "32" }, new[] { "32 kbps" }) },
                    { "3", Items(new[] { "64" }, new[] { "64 kbps" }) },
                },
            };
            // Adds keys "1,0" through "1,4", all pointing to the same AAC bitrate list object, so
            // a lookup such as "1,3" gets the same five bitrates as "1".
            foreach (var rate in aacRates)
                options.BitratesAvailable["1," + rate.Option] = aacBitrates;
            return options;
        }
    }
}
