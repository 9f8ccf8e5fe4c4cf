/*
 * Reads and writes the RTSP server switch and port of a B-series device through the SDK's extended
 * data config. Blocking and async forms share the same conversion helpers. Writes fetch the
 * current config first and change only the RTSP fields before sending it back. Any failure on read
 * or write is rethrown as CameraParamsReceptionException, with the original exception as the inner
 * one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSeries.SDK;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;

namespace Peldatro.BSeries
    {
    public class RtspSettingsManagerSdk : RtspSettingsManagerBSeries
        {
        public RtspSettingsManagerSdk(IAMCamera camera)
            : base(camera)
            {
            }

        protected override RtspSettings DoGetRtspSettings()
            {
            RtspSettings settings = null;

            try
                {
                EXTINFO_CONFIG_NEW config;
                DirectSDK.GetServerConfig(camera.conString, HHCMD_NET.HHCMD_GET_EXT_DATA_CONFIG, camera.conString.channel, out config);

                settings = CreateRtspSettings(config);
                }
            catch (Exception ex)
                {
                // The wrap covers failures from both the SDK call and the conversion, reported
                // under the parameter name "RtspSettings".
                throw new CameraParamsReceptionException(camera.conString, "RtspSettings", ex);
                }

            return settings;
            }

        protected override async Task<RtspSettings> DoGetRtspSettingsAsync(CancellationToken cancelToken = default(CancellationToken))
            {
            RtspSettings settings = null;

            try
                {
                // Because of ConfigureAwait(false), the rest of the method runs without returning
                // to the caller's synchronization context.
                EXTINFO_CONFIG_NEW config = await DirectSDK.GetServerConfigAsync<EXTINFO_CONFIG_NEW>(camera.conString, HHCMD_NET.HHCMD_GET_EXT_DATA_CONFIG, camera.conString.channel)
                    .ConfigureAwait(continueOnCapturedContext: false);

                settings = CreateRtspSettings(config);
                }
            catch (Exception ex)
                {
                throw new CameraParamsReceptionException(camera.conString, "RtspSettings", ex);
                }

            return settings;
            }

        protected override void DoSetRtspSettings(RtspSettings settings)
            {
            try
                {
                EXTINFO_CONFIG_NEW config;
                // Fetching the full config first means SetServerConfig sends back every field
                // other than the RTSP ones exactly as the device reported them.
                DirectSDK.GetServerConfig(camera.conString, HHCMD_NET.HHCMD_GET_EXT_DATA_CONFIG, camera.conString.channel, out config);

                FillConfig(settings, ref config);

                DirectSDK.SetServerConfig(camera.conString, HHCMD_NET.HHCMD_SET_EXT_DATA_CONFIG, config, camera.conString.channel);
                }
            catch (Exception ex)
                {
                throw new CameraParamsReceptionException(camera.conString, "RtspSettings", ex);
                }
            }

        protected override async Task DoSetRtspSettingsAsync(RtspSettings settings, CancellationToken cancelToken = default(CancellationToken))
            {
            try
                {
                EXTINFO_CONFIG_NEW config = await DirectSDK.GetServerConfigAsync<EXTINFO_CONFIG_NEW>(camera.conString, HHCMD_NET.HHCMD_GET_EXT_DATA_CONFIG, camera.conString.channel)
                    .ConfigureAwait(continueOnCapturedContext: false);

                FillConfig(settings, ref config);

                await DirectSDK.SetServerConfigAsync(camera.conString, HHCMD_NET.HHCMD_SET_EXT_DATA_CONFIG, config, camera.conString.channel)
                    .ConfigureAwait(continueOnCapturedContext: false);
                }
            catch (Exception ex)
                {
                throw new CameraParamsReceptionException(camera.conString, "RtspSettings", ex);
                }
            }

        private RtspSettings CreateRtspSettings(EXTINFO_CONFIG_NEW config)
            {
            // Any non-zero bRtspOpen byte counts as enabled, so 1 and 255 both give true. The port
            // is copied without range checks.
            RtspSettings settings = new RtspSettings
                {
                Enabled = config.mediaServer.bRtspOpen != 0,
                Port = config.mediaServer.rtspPort
                };

            return settings;
            }

        private void FillConfig(RtspSettings rtspSettings, ref EXTINFO_CONFIG_NEW config)
            {
            // Convert.ToByte turns true into 1 and false into 0.
            config.mediaServer.bRtspOpen = Convert.ToByte(rtspSettings.Enabled);

            // A null Port leaves the device's current port in place, so RTSP can be switched on or
            // off without knowing the port.
            if (rtspSettings.Port.HasValue)
                {
                config.mediaServer.rtspPort = rtspSettings.Port.Value;
                }
            }
        }
    }
