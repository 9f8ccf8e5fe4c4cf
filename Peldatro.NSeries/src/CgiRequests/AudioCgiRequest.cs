/*
 * Reads and writes the camera's audio on/off switch through the parameter CGI. The Get methods
 * list the Audio.AudioSource.A0 and StreamProfile groups. ParseGetResponse turns the flat,
 * lowercase key table into an NSeriesAudioSettings and caches the stream profile count and the
 * first listed codec in info. The Set methods depend on that cache: if it is empty they run a Get
 * first, then FillRequestString builds an update query. Any failure is wrapped in a reception or
 * set exception that carries conString.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.NSeries.Settings;

namespace Peldatro.NSeries.CgiRequests {
    internal class AudioCgiRequest : NSeriesCgiRequest {
        /// <summary>
        /// Filled only by ParseGetResponse and null until the first successful read. The sync and
        /// async paths share it. Later sets reuse the profile count and codec from the most recent
        /// read rather than asking the device again.
        /// </summary>
        private CachedInfo info;
        
        public AudioCgiRequest(Camera nCamera) : base(nCamera) {}

        public BaseAudioSettings GetAudioSettings() {
            try {
                var response = Send($"param?action=list&group=Audio.AudioSource.A0&group=StreamProfile");
                return ParseGetResponse(response.BodyLines);
            } catch (Exception e) {
                throw new CameraParamsReceptionException(conString, nameof(BaseAudioSettings), e);
            }
        }

        public async Task<BaseAudioSettings> GetAudioSettingsAsync(CancellationToken cancellationToken = default)
        {
            try {
                var response = await SendAsync($"param?action=list&group=Audio.AudioSource.A0&group=StreamProfile",cancellationToken).ConfigureAwait(false);
                return ParseGetResponse(response.BodyLines);
            } catch (Exception e) {
                throw new CameraParamsReceptionException(conString, nameof(BaseAudioSettings), e);
            }
        }

        public void SetAudioSettings(BaseAudioSettings settings, bool forced) 
        {
            try {
                // The returned settings are discarded; this Get runs only to fill info. Without it
                // FillRequestString throws InvalidOperationException, which then arrives wrapped
                // in CameraParamsSetException.
                if (info == null) {
                    GetAudioSettings();
                }
                Send(FillRequestString(settings,forced,$"param?action=update"));
            } catch (Exception e) {
                throw new CameraParamsSetException(conString, nameof(BaseAudioSettings), e);
            }
        }

        public async Task SetAudioSettingsAsync(BaseAudioSettings settings, bool forced, CancellationToken cancellationToken = default)
        {
            try {
                if (info == null) {
                    await GetAudioSettingsAsync(cancellationToken).ConfigureAwait(false);
                }
                await SendAsync(FillRequestString(settings,forced,$"param?action=update"),cancellationToken).ConfigureAwait(false);
            } catch (Exception e) {
                throw new CameraParamsSetException(conString, nameof(BaseAudioSettings), e);
            }
        }

        /// <summary>
        /// Profiles are probed as i0, i1, … and the walk stops at the first missing index. Any
        /// profile reading "off" clears enabled, so audio reads as on only when every profile is
        /// on. For example, i0 on, i1 off and no i2 gives profileNumber 2 and enabled false.
        /// </summary>
        private BaseAudioSettings ParseGetResponse(Hashtable bodyLines) {
            var result = new NSeriesAudioSettings();
            var profileNumber = 0;
            bool enabled = true;
            string codedc;
            string key = $"root.streamprofile.i{profileNumber}.audio.enabled";
            while (bodyLines.ContainsKey(key)) {
                if (bodyLines[key].ToString() == "off") {
                    enabled = false;
                }
                
                ++profileNumber;
                key = $"root.streamprofile.i{profileNumber}.audio.enabled";
            }
            
            // If the device reported no stream profiles, the audio encoding value decides instead.
            // Any value other than "Off" (case-sensitive) counts as on. If that key is absent too,
            // enabled stays true.
            if (profileNumber == 0) {
                key = "root.audio.audiosource.a0.audioencoding";
                if (bodyLines.ContainsKey(key)) {
                    enabled = bodyLines[key].ToString() != "Off";
                }
            }

            // The codec kept here becomes DefaultStreamFormat, which is written back as the
            // encoding when audio is switched on without stream profiles. For example, "aac,g711"
            // yields "aac". A missing list falls back to "g711".
            key = "root.audio.audiosource.a0.audiocodeclist";
            if (bodyLines.ContainsKey(key)) {
                codedc = bodyLines[key].ToString().Split(',')[0];//берем первый поддерживаемы формат
            }
            else {
                codedc = "g711";
            }
            
            info = new CachedInfo(profileNumber, codedc);
            
            result.AudioOn.Value = enabled;
            result.AccepChanges();
            return result;
        }

        /// <summary>
        /// If AudioOn is unchanged and forced is false, nothing is appended and the bare
        /// "param?action=update" is sent. With 2 cached profiles and AudioOn true, the result is
        /// "&amp;StreamProfile.I0.Audio.Enabled=on&amp;StreamProfile.I1.Audio.Enabled=on".
        /// </summary>
        private string FillRequestString(BaseAudioSettings settings, bool forced, string requestString) {
            if (info == null) {
                throw new InvalidOperationException(nameof(FillRequestString));
            }
            
            var stringBuilder = new StringBuilder(requestString);
            
            if (settings.AudioOn.IsValueChanged || forced) {
                if (info.HasStreamProfileSettings) {
                    for (int i = 0; i < info.ProfilesCount; i++) {
                        stringBuilder.Append($"&StreamProfile.I{i}.Audio.Enabled=");
                        stringBuilder.Append(settings.AudioOn.Value ? "on" : "off");    
                    }
                }
                else {
                    stringBuilder.Append($"&Audio.AudioSource.A0.AudioEncoding=");
                    // Disabling writes "Off", the same value the parser treats as off. Enabling
                    // writes the cached first codec rather than a fixed value.
                    stringBuilder.Append(settings.AudioOn.Value ? info.DefaultStreamFormat  : "Off");
                }
            }
            
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Immutable snapshot of one read. ProfilesCount 0 means the device reported no stream
        /// profiles, which selects the AudioEncoding path in FillRequestString.
        /// </summary>
        private class CachedInfo {
            public int ProfilesCount { get; }
            public bool HasStreamProfileSettings => ProfilesCount > 0;
            public string DefaultStreamFormat { get; }

            public CachedInfo(int profilesCount, string defaultStreamFormat) {
                ProfilesCount = profilesCount;
                DefaultStreamFormat = defaultStreamFormat;
            }
        }
    }
}
