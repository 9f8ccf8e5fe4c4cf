/*
 * Hands out one shared factory instance whose GetSource always builds an RTSP source from the
 * given address, connection string and stream info.
 */
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSSeries
{
    /// <summary>
    /// Создаёт источник потока камеры: поток av{канал}_{профиль} идёт по RTSP
    /// </summary>
    public class StreamSourceFactory
    {
        private static readonly StreamSourceFactory instance = new StreamSourceFactory();

        public static StreamSourceFactory GetInstance()
        {
            return instance;
        }

        public WebSource GetSource(string endAddress, ConString conString, StreamInfo streamInfo)
        {
            // Each call creates a new source; nothing is cached or reused.
            return new RTSPSource(endAddress, conString, streamInfo);
        }
    }
}
