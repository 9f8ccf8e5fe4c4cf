/*
 * While the camera is rebooting, blocks the caller until the reconnect event is set and turns a
 * two-minute timeout into a template-loading exception.
 */
using System;
using VideoSource;

namespace Peldatro.BSeries.SDK
{
    public partial class CameraSDK :  BSeriesBaseCamera, ITransmittedParameters
    {

        private void rebootDelay(bool isAwaitReconnectSet, string nameParam)
        {
            if(status == ConStatus.Rebooting)
            {
                // Reset first, so only a signal that arrives after this point can end the wait.
                awaitReconnectEvent.Reset();

                // 120 * 1000 ms is two minutes.
                if (awaitReconnectEvent.Wait(120 * 1000) == false)
                {

                    if (isAwaitReconnectSet)
                        awaitReconnectEvent.Set();

                    throw new Peldatro.Camera.CameraTemplateLoadingException(_conString, new Exception(nameParam));
                }
            }           
        }
    }
}
