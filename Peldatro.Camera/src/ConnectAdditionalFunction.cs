using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Что дополнительно выполнить после подключения к устройству
    /// </summary>
    [Flags]
    public enum ConnectAdditionalFunction
    {
        None = 0,
        VideoStream = 1,
        PullPoint = 2,
        WaitForAvialability = 4
    }
}
