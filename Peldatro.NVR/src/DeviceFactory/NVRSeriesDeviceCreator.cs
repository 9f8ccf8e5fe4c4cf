/*
 * Adapts NVRProvider to the camera device factory so that NVR recorders can be created from
 * connection parameters. When no model is given, it first probes the device for its model and then
 * instantiates the matching NVR type. It stores the connection and model on the new instance. The
 * async variant runs the same synchronous creation on the thread pool.
 */
using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using System;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.NVR.DeviceFactory
{
    public class NVRSeriesDeviceCreator : BaseDeviceCreator
    {
        public override int Priority { get; set; } = 80;

        public NVRSeriesDeviceCreator()
        {
        }

        protected override IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default(CancellationToken), string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            // An empty model from probing makes CreateNvr throw ModelAssemblyNotFoundException
            // instead of returning null.
            if (string.IsNullOrEmpty(model))
            {
                model = NVRProvider.GetDeviceModel(conString);
            }

            var newDevice = NVRProvider.CreateNvr(model);
            if (newDevice != null)
            {
                newDevice.conString = conString;
                newDevice.CamModel = model;
            }

            return newDevice;
        }

        protected override async Task<IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default(CancellationToken), string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            // The token passed to Task.Run only stops the work from starting if it is already
            // cancelled.
            return await Task.Run(() => { return DoCreateDevice(conString, token, model, type, createGeneralizedDevice); }, token).ConfigureAwait(false);
        }
    }
}
