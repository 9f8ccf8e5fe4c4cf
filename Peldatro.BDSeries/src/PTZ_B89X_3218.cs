using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Net;
using Peldatro.WebSourceView;
using System;
using System.Threading;

namespace Peldatro.BDSeries
{
    class PTZ_B89X_3218 : PTZ
    {
        private const int PresetForBrushOn = 63;


        public PTZ_B89X_3218(Peldatro.Camera.IAMCamera device, CameraResponse ptzParams, bool isBrushSupported = true, bool isLampSupported = false)
            : base(device, ptzParams, isBrushSupported, isLampSupported)
        {
        }

        public PTZ_B89X_3218(Peldatro.Camera.IAMCamera device, bool isPanSupported, bool isTiltSupported, bool isZoomSupported, bool isFocusSupported, bool isBrushSupported = false, bool isLampSupported = false)
            : base(device, isPanSupported, isTiltSupported, isZoomSupported, isFocusSupported, isBrushSupported, isLampSupported)
        {
        }

        public override void FixedPreset(int id)
        {
            try
            {
                HttpSource.SendCameraWebRequest("/cgi-bin/preset.cgi?function=set&num=" + id, device.conString, device.NetworkTimeouts);
            }
            catch (ThreadAbortException) { }
            catch (Exception exception)
            {
                ExceptionManager.Publish(new SendRequestException("/cgi-bin/preset.cgi?function=set&num=" + id, device.conString.ip, exception));
            }
        }


        public override void BrushOn()
        {
            // BD3225 - at least B5_BD3225 v8.80.21
            // Include the Brush and Lamp in on/off preset6x (Preset of 6x is a preset for a Custome function, cannot use for windscreen wiper. ). 
            // In the setting, 6x - Enable (On Condition) + Disable (Rollback Condition)
            this.GoToPreset(PresetForBrushOn);
        }
    }
}
