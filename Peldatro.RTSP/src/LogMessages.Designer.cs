namespace Peldatro.RTSP {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.RTSP.LogMessages", typeof(LogMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;AudioFrame {0} dequeue. DataSize: {1}&quot;.
        /// </summary>
        internal static string Log_AudioFrameDequeue {
            get {
                return ResourceManager.GetString("Log_AudioFrameDequeue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;AudioPacket enqueue. SequenceNumber: {0}, Timestamp: {1}&quot;.
        /// </summary>
        internal static string Log_AudioPacketEnqueue {
            get {
                return ResourceManager.GetString("Log_AudioPacketEnqueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Frame queues has been cleared&quot;.
        /// </summary>
        internal static string Log_ClearFrameQueues {
            get {
                return ResourceManager.GetString("Log_ClearFrameQueues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Device video frames queue timestamp violation, Frame Timestamp: {0}, ts: {1}, ratio: {2}&quot;.
        /// </summary>
        internal static string Log_DeviceVideoframesQueueTimestampViolation {
            get {
                return ResourceManager.GetString("Log_DeviceVideoframesQueueTimestampViolation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Invalid JPEG resolution Detected. Previous value: {0}, new value: {1}&quot;.
        /// </summary>
        internal static string Log_JPEG_InvalidResolutionDetected {
            get {
                return ResourceManager.GetString("Log_JPEG_InvalidResolutionDetected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Invalid JPEG resolution fixed. Source: {0}, value: {1}&quot;.
        /// </summary>
        internal static string Log_JPEG_InvalidResolutionFixed {
            get {
                return ResourceManager.GetString("Log_JPEG_InvalidResolutionFixed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Invalid JPEG resolution fix failed. Source: {0}&quot;.
        /// </summary>
        internal static string Log_JPEG_InvalidResolutionFixFailed {
            get {
                return ResourceManager.GetString("Log_JPEG_InvalidResolutionFixFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Invalid JPEG resolution fix failed. Using external resolution - 1920x1080.
        /// </summary>
        internal static string Log_JPEG_InvalidResolutionUsingExternal {
            get {
                return ResourceManager.GetString("Log_JPEG_InvalidResolutionUsingExternal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;New RTP Packet:{3}Mode: {0}, Seq="{2}", RTP-Timestamp: {1}&quot;.
        /// </summary>
        internal static string Log_NewRtpPacket {
            get {
                return ResourceManager.GetString("Log_NewRtpPacket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Packet pool capacity exceeding (un-released packet count: {0})&quot;.
        /// </summary>
        internal static string Log_PoolCapacityExceeding {
            get {
                return ResourceManager.GetString("Log_PoolCapacityExceeding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Recognized RTCP Packet with type {0}, pos = {1}, remains {2} bytes&quot;.
        /// </summary>
        internal static string Log_RecognizedRTCPPacket {
            get {
                return ResourceManager.GetString("Log_RecognizedRTCPPacket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Parsing RTCPCompound Packet begin. Requested: {0}, Received: {1}&quot;.
        /// </summary>
        internal static string Log_RTCPCompoundPacketParsingBegin {
            get {
                return ResourceManager.GetString("Log_RTCPCompoundPacketParsingBegin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Rtp TCP receive completed&quot;.
        /// </summary>
        internal static string Log_RtpTcpReceiveCompleted {
            get {
                return ResourceManager.GetString("Log_RtpTcpReceiveCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;RTSP Session was created. Id = {0}&quot;.
        /// </summary>
        internal static string Log_RtspSessionCreate {
            get {
                return ResourceManager.GetString("Log_RtspSessionCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;RTSP Session was destroyed. Id = {0}&quot;.
        /// </summary>
        internal static string Log_RtspSessionDispose {
            get {
                return ResourceManager.GetString("Log_RtspSessionDispose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Missing packet {0} SequenceNumber!&quot;.
        /// </summary>
        internal static string Log_SequenceNumberMissing {
            get {
                return ResourceManager.GetString("Log_SequenceNumberMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Unrecognized RTCP Packet with type {0}, pos = {1}, remains {2} bytes&quot;.
        /// </summary>
        internal static string Log_UnrecognizedRTCPPacket {
            get {
                return ResourceManager.GetString("Log_UnrecognizedRTCPPacket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;VideoFrame {0} dequeue. DataSize: {1}, Timestamp: {2}&quot;.
        /// </summary>
        internal static string Log_VideoFrameDequeue {
            get {
                return ResourceManager.GetString("Log_VideoFrameDequeue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;VideoFrame enqueue. Timestamp: {0}&quot;.
        /// </summary>
        internal static string Log_VideoFrameEnqueue {
            get {
                return ResourceManager.GetString("Log_VideoFrameEnqueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Video frame supplemented: {0}&quot;.
        /// </summary>
        internal static string Log_VideoFrameSupplemented {
            get {
                return ResourceManager.GetString("Log_VideoFrameSupplemented", resourceCulture);
            }
        }
    }
}
