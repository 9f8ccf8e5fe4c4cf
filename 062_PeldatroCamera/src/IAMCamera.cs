using System.Security.Permissions;
using Peldatro.Core;
using System.Windows.Forms;
using VideoSource;
using Peldatro.Net;
using Peldatro.ApplicationEnviroment;
using System.Net.Sockets;
using Peldatro.RecordFileStreamBase;
using Peldatro.Intercom.Common;
using Peldatro.Threading;
using PELDATRO.Camera;
using VideoSource.Statistic;
using Peldatro.Net.Primitives;

namespace Peldatro.Camera
{
    /// <summary>
    /// Плохонький интерфейс камеры
    /// </summary>
    public interface IAMCamera : IAMCameraBase
    {
        /// <summary>
        /// Задаёт доп. статусы для камеры
        /// </summary>
        void OnPollReceived(string paramName, string paramValue, VideoSource.Statistic.StatisticBlockType AM_Stream);
    }
}
