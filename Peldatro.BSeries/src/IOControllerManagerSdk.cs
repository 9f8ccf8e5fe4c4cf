/*
 * Switches a camera output through the vendor SDK by sending an output-control command to the
 * connection's channel. Both the sync and async methods first require an administrator security
 * level and query the camera when the cached level is unknown. Any SDK failure is wrapped in a
 * parameter-set exception naming the method.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.Camera;

namespace Peldatro.BSeries
{
    internal class IOControllerManagerSdk : IOControllerManagerBSeries
    {
        public IOControllerManagerSdk(BSeriesBaseCamera device) : base(device)
        {
            
        }

        protected override async Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default(CancellationToken))
        {
            var securityLevel = camera.SecurityLevel;
            if (securityLevel == UserSecurityLevelType.Unknown)
            {
                securityLevel = camera.GetUserSecurityLevel();
            }
            if (securityLevel != UserSecurityLevelType.Administrator)
            {
                // Any level other than Administrator stops the call before a command is sent,
                // including a level that is still unknown after the query.
                throw new PermissionRestrictionException(camera.conString, securityLevel);
            }

            try
            {
                // The channel comes from the connection string and is narrowed to a byte by the
                // cast. Convert.ToByte maps true to 1 and false to 0.
                var paramObj = new SDK.Definitions.OUTPUT_CTRL() { ChannelNo = (Byte)camera.conString.channel, Status = Convert.ToByte(status) };
                await DirectSDK.SetServerConfigAsync(camera.conString, SDK.Definitions.HHCMD_NET.HHCMD_SET_OUTPUT_CTRL, paramObj, camera.ChannelNum).ConfigureAwait(false);
            }
            catch (ThreadAbortException) { }
            catch (Exception err)
            {
                // A ThreadAbortException is kept out of this wrapping by the empty catch above.
                throw new CameraParamsSetException(camera.conString, nameof(ChangeTriggerStateAsync), err);
            }
        }

        protected override void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default(CancellationToken))
        {
            var securityLevel = camera.SecurityLevel;
            if (securityLevel == UserSecurityLevelType.Unknown)
            {
                securityLevel = camera.GetUserSecurityLevel();
            }
            if (securityLevel != UserSecurityLevelType.Administrator)
            {
                throw new PermissionRestrictionException(camera.conString, securityLevel);
            }

            try
            {
                var paramObj = new SDK.Definitions.OUTPUT_CTRL() { ChannelNo = (Byte)camera.conString.channel, Status = Convert.ToByte(status) };
                DirectSDK.SetServerConfig(camera.conString, SDK.Definitions.HHCMD_NET.HHCMD_SET_OUTPUT_CTRL, paramObj, camera.ChannelNum);
            }
            catch (ThreadAbortException){}
            catch (Exception err)
            {
                // The name is read by reflection at run time, giving "ChangeTriggerState", while
                // the async version passes "ChangeTriggerStateAsync" through nameof.
                throw new CameraParamsSetException(camera.conString, MethodBase.GetCurrentMethod().Name, err);
            }
        }
    }
}
