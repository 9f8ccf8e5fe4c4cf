/*
 * Kinds of PTZ command: start and stop movement, zoom/focus, speed, lamp, brush and parameter
 * changes, plus None.
 */
namespace Peldatro.BSeries.API
{
    internal enum PTZCommandType
    {
        StartMoveCommand,
        StopMoveCommand,
        ZoomFocusCommand,
        SpeedChangeCommand,
        LampCommand,
        BrushCommand,
        SetParamsCommand,
        None
    }
}
