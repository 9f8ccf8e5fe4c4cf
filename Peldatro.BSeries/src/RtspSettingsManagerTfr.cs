/*
 * Reads RTSP settings for TFR-type B-series cameras by building a TFR RTSP request from the
 * camera's connection string and network timeouts. The sync and async read paths use the same
 * request type and differ only in how they wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;

namespace Peldatro.BSeries
    {
    public class RtspSettingsManagerTfr : RtspSettingsManagerBSeries
        {
        public RtspSettingsManagerTfr(BSeriesBaseCamera camera)
            : base(camera)
            {
            }

        protected override RtspSettings DoGetRtspSettings()
            {
            // A new request is built on every call, so each read reflects the camera's current
            // settings and nothing is cached here.
            var request = new TFR.Requests.RtspParamTFRRequest(camera.conString, camera.NetworkTimeouts);

            RtspSettings settings = request.GetRtspSettings();

            return settings;
            }

        protected override async Task<RtspSettings> DoGetRtspSettingsAsync(CancellationToken cancelToken = default(CancellationToken))
            {
            var request = new TFR.Requests.RtspParamTFRRequest(camera.conString, camera.NetworkTimeouts);

            // ConfigureAwait(false) lets the continuation run on a pool thread instead of the
            // caller's captured context.
            RtspSettings settings = await request.GetRtspSettingsAsync()
                .ConfigureAwait(continueOnCapturedContext: false);

            return settings;
            }

        protected override void DoSetRtspSettings(RtspSettings settings)
            {
            throw new NotImplementedException();
            }

        protected override Task DoSetRtspSettingsAsync(RtspSettings settings, CancellationToken cancelToken = default(CancellationToken))
            {
            throw new NotImplementedException();
            }
        }
    }
