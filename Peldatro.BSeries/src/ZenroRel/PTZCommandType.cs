/*
 * The same PTZ command kinds as the API enum, kept separately in the ZenroRel namespace.
 */
namespace Peldatro.BSeries.ZenroRel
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
