/*
 * Implements pan, tilt, zoom, focus, preset and lamp control for an SV camera. Each call becomes
 * one synchronous HTTP request through Send, and the response is not read. Every move, zoom and
 * focus action has its own stop method, but all of them send the same Stop code, so the device is
 * not told which motion to stop. The brush methods throw NotSupportedException, and Dispose holds
 * nothing to release.
 */
using System;
using Peldatro.Camera;
using Peldatro.WebSourceView;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Управление поворотным устройством: код команды <see cref="PTZDeviceCommandCode"/> и параметр data
    /// (скорость или номер маяка) передаются запросом operator.cgi?action=set.ptz.control.
    /// </summary>
    public class PTZ : IAMPTZ
    {
        /// <summary>
        /// Supplies the connection string and network timeouts for every request.
        /// </summary>
        private readonly Camera camera;

        public PTZ(Camera camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// The command enum is cast to its integer code, and data defaults to 0 for commands
        /// without a parameter; for example, Up(5) sends the Up code with ptz_data=5.
        /// </summary>
        private void Send(PTZDeviceCommandCode command, int data = 0)
        {
            HttpSource.GetCameraResponse(string.Format("/cgi-bin/operator/operator.cgi?action=set.ptz.control&ptz_command={0}&ptz_data={1}", (int)command, data),
                camera.conString, camera.NetworkTimeouts);
        }

        public void Up(int speed) => Send(PTZDeviceCommandCode.Up, speed);
        public void Down(int speed) => Send(PTZDeviceCommandCode.Down, speed);
        public void Left(int speed) => Send(PTZDeviceCommandCode.Left, speed);
        public void Right(int speed) => Send(PTZDeviceCommandCode.Right, speed);
        public void StopUp() => Send(PTZDeviceCommandCode.Stop);
        public void StopDown() => Send(PTZDeviceCommandCode.Stop);
        public void StopLeft() => Send(PTZDeviceCommandCode.Stop);
        public void StopRight() => Send(PTZDeviceCommandCode.Stop);

        public void ZoomPlus() => Send(PTZDeviceCommandCode.ZoomIn);
        public void ZoomMinus() => Send(PTZDeviceCommandCode.ZoomOut);
        public void StopZoomPlus() => Send(PTZDeviceCommandCode.Stop);
        public void StopZoomMinus() => Send(PTZDeviceCommandCode.Stop);
        public void FocusPlus() => Send(PTZDeviceCommandCode.FocusFar);
        public void FocusMinus() => Send(PTZDeviceCommandCode.FocusNear);
        public void StopFocusPlus() => Send(PTZDeviceCommandCode.Stop);
        public void StopFocusMinus() => Send(PTZDeviceCommandCode.Stop);
        public void AutoFocus() => Send(PTZDeviceCommandCode.FocusAuto);

        /// <summary>
        /// The preset id travels in ptz_data, so one command code per action (set, clear, go to)
        /// serves every preset number.
        /// </summary>
        public void FixedPreset(int id) => Send(PTZDeviceCommandCode.PresetPointSet, id);
        public void RemovePreset(int id) => Send(PTZDeviceCommandCode.PresetPointClear, id);
        public void GoToPreset(int id) => Send(PTZDeviceCommandCode.PresetPointGoto, id);

        // у устройств SV нет дворника (SupportFunctions.IsBrushSupported всегда false)
        public void BrushOn() => throw new NotSupportedException();
        public void BrushOff() => throw new NotSupportedException();
        /// <summary>
        /// The lamp commands take no parameter, so ptz_data is sent as 0.
        /// </summary>
        public void LampOn() => Send(PTZDeviceCommandCode.LightOn);
        public void LampOff() => Send(PTZDeviceCommandCode.LightOff);

        public void Dispose()
        {
        }
    }
}
