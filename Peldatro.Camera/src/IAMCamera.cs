using System.Security.Permissions;
using Peldatro.Core;
using System.Windows.Forms;
using VideoSource;
using Peldatro.Net;
using Peldatro.ApplicationEnviroment;
using System.Net.Sockets;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.Camera
{
    /// <summary>
    /// Плохонький интерфейс камеры
    /// </summary>
    public interface IAMCamera : IAMCameraBase
    {
    }
}
