/*
 * Chooses and builds the concrete B-series camera object for a connection string. Both entry
 * points return null for any requested CamType other than Unknown or BSeries. They then resolve a
 * DeviceType either from the model name alone or by querying the device's system options, and hand
 * both to Create. Without a login only the model is used. With a login, an unrecognised model is
 * always decided by a request, while a known model is queried only if it is ZenroRel-compatible,
 * and otherwise falls back to the model mapping. Fetched options travel with the type so Create
 * can fill in the camera's parameters without another request.
 */
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.BSeries.DeviceFactory
{
    public class BSeriesDeviceCreator : BaseDeviceCreator
    {
        public override int Priority { get; set; } = 40;

        protected override IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default,
            string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            // Any other requested camera type yields null rather than an exception.
            if (type.In(CamType.Unknown, CamType.BSeries) == false)
                return null;
            DeviceType deviceType = GetDeviceType(conString, model, out var sysOpts);
            // CameraAPI and DeviceDKS results taken from the model name alone arrive without
            // options. They are fetched here because Create reads ZenroRelEnabled to pick the DKS
            // class and uses the options to fill in the camera.
            if (deviceType.In(DeviceType.CameraAPI, DeviceType.DeviceDKS) && sysOpts == null)
                sysOpts = B900Cam.GetSystemInfo(conString, true, token);

            // With createGeneralizedDevice the concrete camera is wrapped in a B900Cam; otherwise
            // it is returned as is.
            return createGeneralizedDevice
                ? new B900Cam(Create(conString, model ?? string.Empty, deviceType, sysOpts))
                : Create(conString, model ?? string.Empty, deviceType, sysOpts);
        }

        protected override async Task<IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default,
            string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            if (type.In(CamType.Unknown, CamType.BSeries) == false)
                return null;
            var (deviceType, sysOpts) = await GetDeviceTypeAsync(conString, model, token).ConfigureAwait(false);
            if (deviceType.In(DeviceType.CameraAPI, DeviceType.DeviceDKS) && sysOpts == null)
                sysOpts = await B900Cam.GetSystemInfoAsync(conString, true, token).ConfigureAwait(false);

            // Create treats a null model like an empty one, so passing model unchanged in the
            // second branch has the same effect as the first.
            return createGeneralizedDevice 
                ? new B900Cam(Create(conString, model ?? string.Empty, deviceType, sysOpts))
                : Create(conString, model, deviceType, sysOpts);
        }

        /// <summary>
        /// Maps the resolved DeviceType to its concrete class; any type without a case, such as
        /// Unknown, leaves camera null and null is returned.
        /// </summary>
        private BSeriesBaseCamera Create(ConString connectionString, string camModel, DeviceType typeCam, BSeriesSystemOptions sysOpts)
        {
            BSeriesBaseCamera camera = null;
            // ZenroRelEnabled can only be read when options were fetched; without them a DKS
            // device always gets the plain API class.
            var isZenroRelResponsible = sysOpts != null && sysOpts.ZenroRelEnabled;
            switch (typeCam)
            {
                case DeviceType.CameraSDK: camera = new SDK.CameraSDK(connectionString); break;
                case DeviceType.CameraAPI: camera = new API.CameraAPI(connectionString); break;
                case DeviceType.CameraZenroRel: camera = new ZenroRel.CameraZenroRel(connectionString); break;
                case DeviceType.DeviceDK103M: camera = new API.DeviceDK103M(connectionString); break;
                case DeviceType.DeviceDKS:
                    {
                        if (isZenroRelResponsible)
                            camera = new ZenroRel.DeviceDKSZenroRelSlim(connectionString);
                        else camera = new API.DeviceDKS(connectionString);
                    }
                    break;
                case DeviceType.DeviceTFR: camera = new TFR.DeviceTFR(connectionString); break;
            }
            if (camera != null)
            {
                // Options take precedence: when present, UpdateParams fills the camera from them
                // and camModel is ignored. Only without options is the caller's model copied into
                // both CamModel and NetworkSettings.CameraModel.
                if (sysOpts != null)
                    camera.UpdateParams(sysOpts);
                else if (!string.IsNullOrEmpty(camModel))
                {
                    camera.CamModel = camModel;
                    camera.NetworkSettings.CameraModel = camModel;
                }
            }
            return camera;
        }

        private DeviceType GetDeviceType(ConString conString, string camModel, out BSeriesSystemOptions sysOpts)
        {
            DeviceType deviceType;
            var machineModel = BSeriesBaseCamera.CalculateDeviceType(camModel);

            sysOpts = null;
            // Without a login no request is attempted and sysOpts stays null.
            if (string.IsNullOrEmpty(conString.login))
                return GetDeviceTypeByMachineType(machineModel);
            if (machineModel != DVS_MACHINE_TYPE.unknown)
            {
                // For a ZenroRel-compatible model a request is tried first. Its result is kept
                // only if both a known type and options came back; otherwise the model mapping
                // below is used.
                if (BCamModels.IsDeviceZenroRelCompatible(machineModel))
                {
                    try
                    {
                        deviceType = GetDeviceTypeByRequest(conString, out sysOpts);
                        if (deviceType != DeviceType.Unknown && sysOpts != null)
                            return deviceType;
                    }
                    catch (ThreadAbortException ex)
                    {
                        throw ex;
                    }
                    catch (HostUnreachableException ex)
                    {
                        // An unreachable host is published and swallowed here, so the model
                        // mapping still produces a device.
                        ExceptionManager.Publish(ex);
                    }
                }
                // sysOpts may still hold options from a request that returned Unknown; the caller
                // passes them on to Create.
                return GetDeviceTypeByMachineType(machineModel);
            }
            // The model gave no machine type, so the request alone decides. Here an unreachable
            // host propagates to the caller instead of being swallowed.
            return GetDeviceTypeByRequest(conString, out sysOpts);
        }

        private DeviceType GetDeviceTypeByRequest(ConString conString, out BSeriesSystemOptions sysOpts)
        {
            sysOpts = null;
            // CameraSDK is the result when the options cannot be read: a
            // CameraParamsReceptionException is ignored, leaving this default and null options.
            DeviceType devType = DeviceType.CameraSDK;
            // A null connection string or an empty IP throws before any request is made.
            if (conString == null || string.IsNullOrEmpty(conString.ip))
                throw new ArgumentNullException("connectionString");
            try
            {
                sysOpts = B900Cam.GetSystemInfo(conString, true);
                devType = B900Cam.GetDeviceTypeBySystemOptions(sysOpts);
            }
            catch (ThreadAbortException ex)
            {
                throw ex;
            }
            catch (HostUnreachableException ex)
            {
                throw ex;
            }
            catch (CameraParamsReceptionException) { }

            // When HttpPort equals port, only SM-series systems are accepted. This check also runs
            // after an options failure, in which case IsSMSeries receives a null model.
            if (conString.HttpPort == conString.port)
            {
                if (BCamModels.IsSMSeries(sysOpts?.SysModel) == false)
                    throw new ArgumentException(ErrorMessages.EqualPortException);
            }
            return devType;
        }

        /// <summary>
        /// Mirrors GetDeviceType but returns the options inside the tuple instead of through an out
        /// parameter, and passes the token on to the request.
        /// </summary>
        private async static Task<Tuple<DeviceType, BSeriesSystemOptions>> GetDeviceTypeAsync(ConString conString,
            string camModel, CancellationToken token = default)
        {
            var machineModel = BSeriesBaseCamera.CalculateDeviceType(camModel);
            BSeriesSystemOptions sysOptions = null;
            if (string.IsNullOrEmpty(conString.login))
                return Tuple.Create<DeviceType, BSeriesSystemOptions>(
                    GetDeviceTypeByMachineType(machineModel), sysOptions);
            if (machineModel != DVS_MACHINE_TYPE.unknown)
            {
                if (BCamModels.IsDeviceZenroRelCompatible(machineModel))
                {
                    try
                    {
                        var res = await GetDeviceTypeByRequestAsync(conString, token).ConfigureAwait(false);
                        if (res.Item1 != DeviceType.Unknown && res.Item2 != null)
                            return res;
                    }
                    catch (ThreadAbortException ex)
                    {
                        throw ex;
                    }
                    catch (HostUnreachableException ex)
                    {
                        ExceptionManager.Publish(ex);
                    }
                }
                // sysOptions is still null here, so this fallback carries no options and the
                // caller fetches them for CameraAPI and DKS.
                return Tuple.Create<DeviceType, BSeriesSystemOptions>(
                    GetDeviceTypeByMachineType(machineModel), sysOptions);
            }
            return await GetDeviceTypeByRequestAsync(conString, token).ConfigureAwait(false);
        }

        private async static Task<Tuple<DeviceType, BSeriesSystemOptions>> GetDeviceTypeByRequestAsync(ConString conString,
            CancellationToken token = default)
        {
            BSeriesSystemOptions sysOpts = null;
            DeviceType devType = DeviceType.CameraSDK;
            if (conString == null || string.IsNullOrEmpty(conString.ip))
                throw new ArgumentNullException("connectionString");
            try
            {
                sysOpts = await B900Cam.GetSystemInfoAsync(conString, true, token).ConfigureAwait(false);
                devType = B900Cam.GetDeviceTypeBySystemOptions(sysOpts);
            }
            catch (ThreadAbortException ex)
            {
                throw ex;
            }
            catch (HostUnreachableException ex)
            {
                throw ex;
            }
            catch (CameraParamsReceptionException) { }

            if (conString.HttpPort == conString.port)
            {
                if (BCamModels.IsSMSeries(sysOpts?.SysModel) == false)
                    throw new ArgumentException(ErrorMessages.EqualPortException);
            }
            return Tuple.Create(devType, sysOpts);
        }

        /// <summary>
        /// Checks run in order and the first match wins. For example, a ZenroRel-compatible machine
        /// maps to CameraAPI before the IsDeviceZenroRel check, so CameraZenroRel is returned only
        /// for machines that match none of the earlier checks. Anything unmatched becomes
        /// CameraSDK.
        /// </summary>
        internal static DeviceType GetDeviceTypeByMachineType(DVS_MACHINE_TYPE deviceType)
        {
            if (deviceType == DVS_MACHINE_TYPE.DK103M_MachineType)
                return DeviceType.DeviceDK103M;
            if (BCamModels.IsTFRSeries(deviceType))
                return DeviceType.DeviceTFR;
            if (BCamModels.IsDKSSeries(deviceType))
                return DeviceType.DeviceDKS;
            if (BCamModels.IsDeviceAPI(deviceType) || BCamModels.IsDeviceZenroRelCompatible(deviceType))
                return DeviceType.CameraAPI;
            if (BCamModels.IsDeviceZenroRel(deviceType))
                return DeviceType.CameraZenroRel;
            return DeviceType.CameraSDK;
        }
    }
}
