/*
 * Declares the command kinds used for electronic and object-based PTZ control, and the state
 * passed when registering or unregistering a camera on a TCP server.
 */
using System;
using System;
using Peldatro.AVIWrapper;

namespace Peldatro.BDSeries
{
    #region Class EPTZCommandType. Типы команд EPTZ
    /// <summary>
    /// Типы команд EPTZ
    /// </summary>
    [Flags]
    internal enum EPTZCommandType
    {
        /// <summary>
        /// These are powers of two under [Flags], so values combine: StartUpCommand |
        /// StartLeftCommand is 0x05, and None (0) is the empty set.
        /// </summary>
        None = 0x00,
        StartUpCommand = 0x01,
        StartDownCommand = 0x02,
        StartLeftCommand = 0x04,
        StartRightCommand = 0x08,
        StopMoveCommand = 0x10,
        StartPlusZoomCommand = 0x20,
        StartMinusZoomCommand = 0x40,
    }
    #endregion

    #region Class PTZCommandType. Типы команд Object-based PTZ
    /// <summary>
    /// Типы команд Object-based PTZ
    /// </summary>
    internal enum PTZCommandType
    {
        StartMoveCommand,
        StopMoveCommand ,
        ZoomStartCommand,
        ZoomStopCommand,
        FocusStartCommand,
        FocusStopCommand,
        SpeedChangeCommand,
        /// <summary>
        /// These values are sequential, not flags, and None comes last, so it equals 7 rather than
        /// 0.
        /// </summary>
        None
    }
    #endregion

    #region Class RegistrationState. Для ф-ции, регистрирующей/дерегистрирующей камеру на tcp-сервере
    /// <summary>
    /// Происходит регистрация камеры на tcp-сервере (RtspServer) или дерегистрация
    /// </summary>
    public enum RegistrationState
    {
        Registration,
        Unregistration
    }
    #endregion
}
