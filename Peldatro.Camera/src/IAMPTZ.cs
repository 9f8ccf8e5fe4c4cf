/*
 * Interface for driving a pan-tilt camera mount: directional moves take a speed, and moves, zoom
 * and focus each have a matching Stop method. It also covers presets by integer id, brush and lamp
 * switches, and disposal.
 */
using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Управление поворотным устройством
    /// </summary>
    public interface IAMPTZ : IDisposable
    {
        void Up(int speed);
        void Down(int speed);
        void Left(int speed);
        void Right(int speed);
        void StopUp();
        void StopDown();
        void StopLeft();
        void StopRight();

        void ZoomPlus();
        void ZoomMinus();
        void StopZoomPlus();
        void StopZoomMinus();
        void FocusPlus();
        void FocusMinus();
        void StopFocusPlus();
        void StopFocusMinus();
        void AutoFocus();

        void FixedPreset(int id);
        void RemovePreset(int id);
        void GoToPreset(int id);

        void BrushOn();
        void BrushOff();
        void LampOn();
        void LampOff();
    }
}
