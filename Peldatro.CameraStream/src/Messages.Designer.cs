namespace Peldatro.CameraStream {
    using System.Resources;

    /// <summary>
    ///   Класс ресурса со строгой типизацией для сообщений журнала и состояний потока.
    /// </summary>
    internal class Messages {

        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("Peldatro.CameraStream.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string DetectorStreamLostTimeoutExceed => ResourceManager.GetString("DetectorStreamLostTimeoutExceed");
        internal static string Log_DetectorStreamDispose => ResourceManager.GetString("Log_DetectorStreamDispose");
        internal static string Log_DetectorStreamOpen => ResourceManager.GetString("Log_DetectorStreamOpen");
        internal static string Log_DetectorStreamRequested => ResourceManager.GetString("Log_DetectorStreamRequested");
        internal static string Log_DetectorStreamSourceConnectionControl => ResourceManager.GetString("Log_DetectorStreamSourceConnectionControl");
        internal static string Log_DetectorStreamStopRequested => ResourceManager.GetString("Log_DetectorStreamStopRequested");
        internal static string Log_DetectorStreamUsedSuccessfully => ResourceManager.GetString("Log_DetectorStreamUsedSuccessfully");
        internal static string Log_FrameSend => ResourceManager.GetString("Log_FrameSend");
        internal static string Log_LowFrameRateStreamBufferLimitGrowth => ResourceManager.GetString("Log_LowFrameRateStreamBufferLimitGrowth");
        internal static string Log_NoStreamDefinition => ResourceManager.GetString("Log_NoStreamDefinition");
        internal static string Log_NotEnoughStreamBufferSpace => ResourceManager.GetString("Log_NotEnoughStreamBufferSpace");
        internal static string Log_PirPacketSent => ResourceManager.GetString("Log_PirPacketSent");
        internal static string Log_SourceConnectionControl => ResourceManager.GetString("Log_SourceConnectionControl");
        internal static string Log_SreamRequested => ResourceManager.GetString("Log_SreamRequested");
        internal static string Log_StreamBufferGrowth => ResourceManager.GetString("Log_StreamBufferGrowth");
        internal static string Log_StreamBufferOverflow => ResourceManager.GetString("Log_StreamBufferOverflow");
        internal static string Log_StreamDefinitionReceived => ResourceManager.GetString("Log_StreamDefinitionReceived");
        internal static string Log_StreamDispose => ResourceManager.GetString("Log_StreamDispose");
        internal static string VideoLostTimeoutExceed => ResourceManager.GetString("VideoLostTimeoutExceed");
    }
}
