/*
 * Reads and writes camera audio settings through audio_cgi. The get methods create
 * BSeriesAudioSettings from the model, firmware and cloud type, fill it from the reply's key/value
 * lines, then call AccepChanges. The set methods send only fields that are visible and changed, or
 * all visible ones when forced, and report whether the reply mentions the device rebooting. The
 * synchronous variants pass a relative path to HttpSource.GetCameraResponse. The async variants
 * build an absolute http URL and add credentials through AppendAuthIfNeeded. Every failure goes
 * through HandleCommonException and is wrapped in CameraParamsReceptionException, in the set
 * methods too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections;

using Peldatro.Camera;
using Peldatro.WebSourceView;
using VideoSource;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSeries.API
{
    class AudioCgiRequest : UrlAuthCgiRequest
    {
        public AudioCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts,
            Support.HttpAuthenticationProtocol? authProtocol = null)
            : base(conString, networkTimeouts, authProtocol) { }

        /// <summary>
        /// Sends the relative path together with conString. Any failure, including a reply rejected
        /// by ThrowExceptionIfErrorRespose or a parse error, is passed through
        /// HandleCommonException and wrapped.
        /// </summary>
        public Peldatro.Camera.Settings.BaseAudioSettings GetAudioSettings(
            string model, BSeriesFirmwareVersion firmwareVersion, CloudType cloudType, CancellationToken cancelToken = default)
        {
            BSeriesAudioSettings settings = new BSeriesAudioSettings(model, firmwareVersion, cloudType);

            string requestString = "/cgi-bin/audio_cgi?action=get";

            try
            {
                CameraResponse response = HttpSource.GetCameraResponse(requestString, conString, timeoutNet: networkTimeouts,
                    cancelToken: cancelToken);

                ThrowExceptionIfErrorRespose(this.conString, requestString, response.BodyLinesStr, response.ResponseCode);

                ParseGetResponse(settings, response.BodyLines);
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, $"{nameof(Camera.Settings.BaseAudioSettings)}",
                    HandleCommonException(e, requestString));
            }

            // Reached only when the request and parsing succeed, after ParseGetResponse has
            // assigned every field it found.
            settings.AccepChanges();
            return settings;
        }
        public async Task<Peldatro.Camera.Settings.BaseAudioSettings> GetAudioSettingsAsync(
            string model, BSeriesFirmwareVersion firmwareVersion, CloudType cloudType, CancellationToken cancelToken = default)
        {
            BSeriesAudioSettings settings = new BSeriesAudioSettings(model, firmwareVersion, cloudType);

            string requestString = "http://" + conString.HttpHost + "/cgi-bin/audio_cgi?action=get";

            // AppendAuthIfNeeded may add credentials to the query here; the synchronous variant
            // does not call it.
            requestString = AppendAuthIfNeeded(requestString);

            try
            {
                CameraResponse response = await HttpSource.GetResponseAsync(new Uri(requestString), conString, timeout: networkTimeouts,
                    cancelToken: cancelToken).ConfigureAwait(false);

                ThrowExceptionIfErrorRespose(this.conString, requestString, response.BodyLinesStr, response.ResponseCode);

                ParseGetResponse(settings, response.BodyLines);
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, $"{nameof(Camera.Settings.BaseAudioSettings)}",
                    HandleCommonException(e, requestString));
            }

            settings.AccepChanges();
            return settings;
        }
        /// <summary>
        /// Returns true when the reply contains "device is rebooting", and false otherwise. With
        /// forced false, only visible fields whose IsValueChanged is set are sent, so an unchanged
        /// object produces a bare action=set query.
        /// </summary>
        public bool SetAudioSettings(Peldatro.Camera.Settings.BaseAudioSettings settings, bool forced = false, CancellationToken cancelToken = default)
        {
            string requestString = "/cgi-bin/audio_cgi?action=set";
            FillRequestString(settings, forced, ref requestString);
            try
            {
                CameraResponse response = HttpSource.GetCameraResponse(requestString, conString, timeoutNet: networkTimeouts,
                    cancelToken: cancelToken);

                ThrowExceptionIfErrorRespose(this.conString, requestString, response.BodyLinesStr, response.ResponseCode);

                // ToLower makes the match ignore case, so "Device is Rebooting" also returns true.
                return response.BodyLinesStr.ToLower().Contains("device is rebooting");
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, $"{nameof(Camera.Settings.BaseAudioSettings)}",
                    HandleCommonException(e, requestString));
            }
        }
        public async Task<bool> SetAudioSettingsAsync(Peldatro.Camera.Settings.BaseAudioSettings settings, bool forced = false, CancellationToken cancelToken = default)
        {
            string requestString = "http://" + conString.HttpHost + "/cgi-bin/audio_cgi?action=set";
            // Auth parameters sit between action=set and the settings pairs that FillRequestString
            // appends afterwards.
            requestString = AppendAuthIfNeeded(requestString);
            FillRequestString(settings, forced, ref requestString);
            try
            {
                CameraResponse response = await HttpSource.GetResponseAsync(new Uri(requestString), conString,
                    timeout: networkTimeouts, cancelToken: cancelToken).ConfigureAwait(false);

                ThrowExceptionIfErrorRespose(this.conString, requestString, response.BodyLinesStr, response.ResponseCode);

                return response.BodyLinesStr.ToLower().Contains("device is rebooting");
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(conString, $"{nameof(Camera.Settings.BaseAudioSettings)}",
                    HandleCommonException(e, requestString));
            }
        }
        /// <summary>
        /// Each field is read only when its key is present; otherwise the settings object keeps
        /// what it held, and only "open" turns AudioOn on. The order matters for bitrate, which is
        /// converted using the AudioFormat and SampleRateValue set just before it. Gains use
        /// int.Parse, so a non-numeric value throws FormatException, which the callers wrap.
        /// </summary>
        void ParseGetResponse(Camera.Settings.BaseAudioSettings settings, Hashtable bodyLines)
        {
            // 1. AudioOn
            string fieldName = "audioswitch";
            if (bodyLines.Contains(fieldName))
            {
                settings.AudioOn.Value = bodyLines[fieldName].ToString() == "open";
            }
            // 2. AudioCodec
            fieldName = "audiotype";
            if (bodyLines.Contains(fieldName))
            {
                settings.AudioFormat = AudioCgiConvert.StringToStreamFormat(bodyLines[fieldName].ToString());
            }
            // 3. AudioSource
            fieldName = "audioinput";
            if (bodyLines.Contains(fieldName))
            {
                settings.AudioSourceValue = AudioCgiConvert.StringToAudioSource(bodyLines[fieldName].ToString());
            }
            // 4. AudioSampleRate
            fieldName = "audiosamplingrate";
            if (bodyLines.Contains(fieldName))
            {
                settings.SampleRateValue = AudioCgiConvert.StringToSampleRate(bodyLines[fieldName].ToString());
            }
            // 5. AudioBitrate
            fieldName = "audiobitrate";
            // Assigned even when audiobitrate is absent; StringToBitrate then receives the
            // GetValueOrDefault default together with the format and sample rate.
            settings.BitrateValue =
                      AudioCgiConvert.StringToBitrate(settings.AudioFormat, settings.SampleRateValue,
                          bodyLines.GetValueOrDefault<string>(fieldName));
            // 6. AudioInputGain
            fieldName = "audioinvol";
            if (bodyLines.Contains(fieldName))
            {
                settings.AudioInputGain.Value = int.Parse(bodyLines[fieldName].ToString());
            }
            // 7. AudioOutputGain
            fieldName = "audiooutvol";
            if (bodyLines.Contains(fieldName))
            {
                settings.AudioOutputGain.Value = int.Parse(bodyLines[fieldName].ToString());
            }
            // 8. TalkInputGain
            fieldName = "audioinvoltalk";
            if (bodyLines.Contains(fieldName))
            {
                settings.TalkInputGain.Value = int.Parse(bodyLines[fieldName].ToString());
            }
            // 9. TalkOutputGain
            fieldName = "audiooutvoltalk";
            if (bodyLines.Contains(fieldName))
            {
                settings.TalkOutputGain.Value = int.Parse(bodyLines[fieldName].ToString());
            }
        }
        /// <summary>
        /// A field is appended only when it is Visible and either changed or forced, so forced
        /// never sends hidden fields. Example: with only AudioInputGain changed to 5,
        /// /cgi-bin/audio_cgi?action=set becomes /cgi-bin/audio_cgi?action=set&amp;AudioInVol=5.
        /// </summary>
        void FillRequestString(Peldatro.Camera.Settings.BaseAudioSettings settings, bool forced, ref string requestString)
        {
            StringBuilder sb = new StringBuilder(requestString);

            // 1. AudioOn
            if (settings.AudioOn.Visible && (settings.AudioOn.IsValueChanged || forced))
            {
                sb.Append($"&{"AudioSwitch"}=");
                sb.Append(settings.AudioOn.Value ? "open" : "close");
            }
            // 2. AudioCodec
            if (settings.AudioCodec.Visible && (settings.AudioCodec.IsValueChanged || forced))
            {
                // The visibility and change flags come from AudioCodec, while the value sent comes
                // from AudioFormat, the property ParseGetResponse fills.
                sb.Append($"&{"AudioType"}=" + AudioCgiConvert.StreamFormatToString(settings.AudioFormat));
            }
            // 3. AudioSource
            if (settings.AudioSource.Visible && (settings.AudioSource.IsValueChanged || forced))
            {
                // Same split: the flags come from AudioSource and the value from AudioSourceValue.
                sb.Append($"&{"AudioInput"}=" + AudioCgiConvert.AudioSourceToString(settings.AudioSourceValue));
            }
            // 4. AudioBitrate
            if (settings.Bitrate.Visible && (settings.Bitrate.IsValueChanged || forced))
            {
                // The flags come from Bitrate; the value is BitrateValue written in its plain
                // string form.
                sb.Append($"&{"AudioBitrate"}={settings.BitrateValue}");
            }
            // 5. AudioSampleRate
            if (settings.SampleRate.Visible && (settings.SampleRate.IsValueChanged || forced))
            {
                // The flags come from SampleRate; the value is SampleRateValue converted back to
                // its CGI text.
                sb.Append($"&{"AudioSamplingRate"}=" + AudioCgiConvert.SampleRateToString(settings.SampleRateValue));
            }
            // 6. AudioInputGain
            if (settings.AudioInputGain.Visible && (settings.AudioInputGain.IsValueChanged || forced))
            {
                sb.Append($"&{"AudioInVol"}={settings.AudioInputGain.Value}");
            }
            // 7. AudioOutputGain
            if (settings.AudioOutputGain.Visible && (settings.AudioOutputGain.IsValueChanged || forced))
            {
                sb.Append($"&{"AudioOutVol"}={settings.AudioOutputGain.Value}");
            }
            // 8. TalkInputGain
            if (settings.TalkInputGain.Visible && (settings.TalkInputGain.IsValueChanged || forced))
            {
                sb.Append($"&{"AudioInVolTalk"}={settings.TalkInputGain.Value}");
            }
            // 9. TalkOutputGain
            if (settings.TalkOutputGain.Visible && (settings.TalkOutputGain.IsValueChanged || forced))
            {
                sb.Append($"&{"AudioOutVolTalk"}={settings.TalkOutputGain.Value}");
            }

            requestString = sb.ToString();
        }
    }
}
