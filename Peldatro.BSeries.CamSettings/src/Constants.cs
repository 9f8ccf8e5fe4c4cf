namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// dll, которые используются.
    /// </summary>
    public abstract class dllused
    {
        /// <summary>
        /// Имя библиотеки клиента.
        /// </summary>
        public const string NetClient = "HHNetClient.dll";
        /// <summary>
        /// Имя библиотеки реплеера.
        /// </summary>
        public const string NetReplayClient = "occnt.dll";
        /// <summary>
        /// Имя библиотеки декодера.
        /// </summary>
        public const string Decoder = "HH5KDecoder.dll";
        /// <summary>
        /// Имя библиотеки плеера.
        /// </summary>
        public const string Player = "HH5PlayerSDK.dll";
        /// <summary>
        /// Имя библиотеки звукового декодера .
        /// </summary>
        public const string MagicAudioDecoder = "HHMagicAudioDecoder.dll";
    }

    /// <summary>
    /// Numeric limits and protocol markers shared by the camera code.
    /// </summary>
    public abstract class b900Constant
    {
        public const int SensorDelayMin = 5;
        public const int MotionDelayMin = 5;
        /// <summary>
        /// Number of attempts for a method call.
        /// </summary>
        public const int MethodCallTry = 3;

        /// <summary>
        /// Magic flag strings compared against packet headers.
        /// </summary>
        public const string MagicFlag_HHDV = "HHDV";
        /// <summary>
        /// Значение не используется. Флаг пакета с аудиоданными.
        /// </summary>
        public const string MagicFlag_MYAV = "MYAV";
        /// <summary>
        /// Numeric magic flag value used by the protocol.
        /// </summary>
        public const int HH_MAGIC_FLAG = 0x4567;
        /// <summary>
        /// Размер стандартной сетевой структуры версии 5.3, в байтах.
        /// </summary>
        public const int COMM_BUFFER_SIZE = 12270;
    }
}
