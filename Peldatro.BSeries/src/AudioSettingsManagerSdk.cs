/*
 * Reads and writes a camera's audio settings through the direct SDK's AUDIO_CONFIG structure, with
 * a synchronous and an asynchronous version of each operation. A read fills a new
 * BSeriesAudioSettings from the structure. A write first fetches the current structure, overlays
 * only the visible settings and sends it back, so fields hidden from the user keep their device
 * values. Codec numbers are translated in both directions by a pair of switches. Sample rate,
 * bitrate and gains are exchanged only for SDK cameras at or above the megapixel threshold.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera.Settings;
using Peldatro.Camera;
using Peldatro.BSeries.SDK.Definitions;
using VideoSource;
using Peldatro.AudioVideoFormats;

namespace Peldatro.BSeries
{
    public class AudioSettingsManagerSdk : AudioSettingsManagerBSeries
    {
        /// <summary>
        /// This is a threshold in DVS_MACHINE_TYPE enum order; device types that compare at or
        /// above it get the extended fields.
        /// </summary>
        const DVS_MACHINE_TYPE FirstMegaPixelCamera = DVS_MACHINE_TYPE.HH5700;

        /// <summary>
        /// False for any camera that is not an SDK.CameraSDK, so other cameras exchange only
        /// on/off, source and codec.
        /// </summary>
        private bool ExtendedSettingsSupported
        {
            get
            {
                SDK.CameraSDK techCam = camera as SDK.CameraSDK;
                return techCam != null && techCam.ChineseDeviceType >= FirstMegaPixelCamera;
            }
        }

        public AudioSettingsManagerSdk(BSeriesBaseCamera camera) : base(camera)
        {
        }

        protected override BaseAudioSettings DoGet(CancellationToken cancellationToken)
        {
            AUDIO_CONFIG bwCfg;
            DirectSDK.GetServerConfig(camera.conString, HHCMD_NET.HHCMD_GET_AUDIO_CONFIG, camera.conString.channel, out bwCfg);

            var settings = new BSeriesAudioSettings(camera.CamModel, camera.FirmwareVersion as BSeriesFirmwareVersion, CloudType.v1);
            FillAudioSettingsFromConfig(settings, bwCfg);
            return settings;
        }

        protected override async Task<BaseAudioSettings> DoGetAsync(CancellationToken cancellationToken)
        {
            AUDIO_CONFIG bwCfg = await DirectSDK.GetServerConfigAsync<AUDIO_CONFIG>(
                camera.conString,
                HHCMD_NET.HHCMD_GET_AUDIO_CONFIG,
                camera.conString.channel).ConfigureAwait(false);

            var settings = new BSeriesAudioSettings(camera.CamModel, camera.FirmwareVersion as BSeriesFirmwareVersion, CloudType.v1);
            FillAudioSettingsFromConfig(settings, bwCfg);
            return settings;
        }

        protected override bool DoSet(BaseAudioSettings settings, bool forced, CancellationToken cancellationToken)
        {
            AUDIO_CONFIG config;
            DirectSDK.GetServerConfig(camera.conString, HHCMD_NET.HHCMD_GET_AUDIO_CONFIG, camera.conString.channel, out config);

            // Must be computed before FillConfigFromAudioSettings, because that call overwrites
            // config.Type with the requested codec and the device's current codec would be lost.
            bool audioFormatChanged = StreamFormatToSdkRequestValue(settings.AudioFormat) != config.Type;

            FillConfigFromAudioSettings(settings, ref config);

            // Example: the device is on PCMA (3) and AAC (8) is requested, so a failure here is
            // swallowed and true is returned. If AAC is requested while the device already reports
            // 8, or any other codec is requested, the error propagates.
            try
            {
                DirectSDK.SetServerConfig(camera.conString, HHCMD_NET.HHCMD_SET_AUDIO_CONFIG, config, camera.conString.channel);
            }
            catch (Exception ex)
            {
                // есть модели, которые не поддерживают AAC
                // такие модели, при отправке им неподдерживаемого формата (AAC), сначала меняют формат напрямую через
                // HHCMD_SET_AUDIO_CONFIG (при этом возвращая Internal Server Error), а потому выставляют PCMA (или уже было выбрано)
                // и хотя параметр вернулся как неуспешный, по факту он успешен
                if (settings.AudioFormat != StreamFormat.AAC || !audioFormatChanged)
                {
                    throw ex;
                }
            }

            // True is returned whenever no exception escapes, including the swallowed AAC case.
            return true;
        }

        protected override async Task<bool> DoSetAsync(BaseAudioSettings settings, bool forced, CancellationToken cancellationToken)
        {
            AUDIO_CONFIG config = await DirectSDK.GetServerConfigAsync<AUDIO_CONFIG>(
                camera.conString,
                HHCMD_NET.HHCMD_GET_AUDIO_CONFIG,
                camera.conString.channel).ConfigureAwait(false);

            // Follows the same ordering rule and the same AAC exception as the synchronous DoSet.
            bool audioFormatChanged = StreamFormatToSdkRequestValue(settings.AudioFormat) != config.Type;

            FillConfigFromAudioSettings(settings, ref config);

            try
            {
                await DirectSDK.SetServerConfigAsync(
                    camera.conString,
                    HHCMD_NET.HHCMD_SET_AUDIO_CONFIG,
                    config,
                    camera.conString.channel).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // есть модели, которые не поддерживают AAC
                // такие модели, при отправке им неподдерживаемого формата (AAC), сначала меняют формат напрямую через
                // HHCMD_SET_AUDIO_CONFIG (при этом возвращая Internal Server Error), а потому выставляют PCMA (или уже было выбрано)
                // и хотя параметр вернулся как неуспешный, по факту он успешен
                if (settings.AudioFormat != StreamFormat.AAC || !audioFormatChanged)
                {
                    throw ex;
                }
            }

            return true;
        }

        /// <summary>
        /// Any code other than 1, 3, 7 or 8, including 0, reads as PCMU. MicOrLine 0 means
        /// microphone and any other value means line-in. On cameras below the threshold the
        /// extended values are left untouched.
        /// </summary>
        void FillAudioSettingsFromConfig(BaseAudioSettings audioSettings, AUDIO_CONFIG config)
        {
            audioSettings.AudioOn.Value = config.AudioOn;
            audioSettings.AudioSourceValue = config.MicOrLine == 0 ? AudioSource.Microphone : AudioSource.LineIn;

            switch (config.Type)
            {
                case 1:
                    audioSettings.AudioFormat = StreamFormat.MP3;
                    break;
                case 3:
                    audioSettings.AudioFormat = StreamFormat.PCMA;
                    break;
                case 7:
                    audioSettings.AudioFormat = StreamFormat.G726;
                    break;
                case 8:
                    audioSettings.AudioFormat = StreamFormat.AAC;
                    break;
                default:
                    audioSettings.AudioFormat = StreamFormat.PCMU;
                    break;
            }

            if (ExtendedSettingsSupported)
            {
                audioSettings.SampleRateValue = config.SampleBitrate;
                audioSettings.BitrateValue = config.Bitrate;
                audioSettings.AudioInputGain.Value = config.InVolume;
                audioSettings.AudioOutputGain.Value = config.OutVolume;
            }
        }

        /// <summary>
        /// Writes each field only when its setting is visible, so the caller must pass the config
        /// read from the device for untouched fields to keep their values. Gains are narrowed to
        /// byte by a cast.
        /// </summary>
        void FillConfigFromAudioSettings(BaseAudioSettings audioSettings, ref AUDIO_CONFIG config)
        {
            if (audioSettings.AudioOn.Visible)
                config.AudioOn = audioSettings.AudioOn.Value;

            if (audioSettings.AudioSource.Visible)
                config.MicOrLine = AudioSourceToSdkRequestValue(audioSettings.AudioSourceValue);

            if (audioSettings.AudioCodec.Visible)
                config.Type = StreamFormatToSdkRequestValue(audioSettings.AudioFormat);

            if (ExtendedSettingsSupported)
            {
                if (audioSettings.SampleRate.Visible)
                    config.SampleBitrate = audioSettings.SampleRateValue;
                if (audioSettings.Bitrate.Visible)
                    config.Bitrate = audioSettings.BitrateValue;
                if (audioSettings.AudioInputGain.Visible)
                    config.InVolume = (byte)audioSettings.AudioInputGain.Value;
                if (audioSettings.AudioOutputGain.Visible)
                    config.OutVolume = (byte)audioSettings.AudioOutputGain.Value;
            }
        }

        /// <summary>
        /// This is the inverse of the reading switch. PCMU and any unlisted format map to 0, which
        /// reads back as PCMU, so PCMU round-trips.
        /// </summary>
        private static byte StreamFormatToSdkRequestValue(StreamFormat streamFormat)
        {
            switch (streamFormat)
            {
                case StreamFormat.MP3:
                    return 0x01;
                case StreamFormat.PCMA:
                    return 0x03;
                case StreamFormat.G726:
                    return 0x07;
                case StreamFormat.AAC:
                    return 0x08;
                default:
                    return 0x00;
            }
        }

        /// <summary>
        /// LineIn becomes 1 and every other source becomes 0, matching the read side, where 0 means
        /// microphone.
        /// </summary>
        private static byte AudioSourceToSdkRequestValue(AudioSource audioSource)
        {
            return Convert.ToByte(audioSource == AudioSource.LineIn);
        }
    }
}
