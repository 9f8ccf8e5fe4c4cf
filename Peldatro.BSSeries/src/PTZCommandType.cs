
/*
 * Names the kinds of PTZ command, ending with a None value.
 */
namespace Peldatro.BSSeries
{
    enum PTZCommandType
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
