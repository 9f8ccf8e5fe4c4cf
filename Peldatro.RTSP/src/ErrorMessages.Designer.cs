namespace Peldatro.RTSP {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.RTSP.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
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
        ///   Ищет локализованную строку, похожую на Parsing data AAC RTP packet error..
        /// </summary>
        internal static string AACRTPPacketParsingException {
            get {
                return ResourceManager.GetString("AACRTPPacketParsingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на BeginReceive: Ожидание входящего RTCP пакета на порту={0} было остановлено из-за ошибки на сетевом уровне с кодом={1}..
        /// </summary>
        internal static string BeginReceiveRTCPPacketException {
            get {
                return ResourceManager.GetString("BeginReceiveRTCPPacketException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на BeginReceive: Ожидание входящего RTP пакета на порту={0} было остановлено из-за ошибки на сетевом уровне с кодом={1}..
        /// </summary>
        internal static string BeginReceiveRTPPacketException {
            get {
                return ResourceManager.GetString("BeginReceiveRTPPacketException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка распознавания составного RTCP пакета..
        /// </summary>
        internal static string CompoundRTCPPacketParseException {
            get {
                return ResourceManager.GetString("CompoundRTCPPacketParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка преобразования составного RTCP пакета - CompoundRTCPPacket - в упакованный массив байтов..
        /// </summary>
        internal static string CompoundRTCPPacketToByteArrayCastException {
            get {
                return ResourceManager.GetString("CompoundRTCPPacketToByteArrayCastException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Depacketization error: {0}..
        /// </summary>
        internal static string DepacketizationException {
            get {
                return ResourceManager.GetString("DepacketizationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на EndReceive: Ожидание входящего RTCP пакета на порту={0} было остановлено из-за ошибки на сетевом уровне с кодом={1}..
        /// </summary>
        internal static string EndReceiveRTCPPacketException {
            get {
                return ResourceManager.GetString("EndReceiveRTCPPacketException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на EndReceive: Ожидание входящего RTP пакета на порту={0} было остановлено из-за ошибки на сетевом уровне с кодом={1}..
        /// </summary>
        internal static string EndReceiveRTPPacketException {
            get {
                return ResourceManager.GetString("EndReceiveRTPPacketException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка распознавания FM пакета..
        /// </summary>
        internal static string FMPacketParseException {
            get {
                return ResourceManager.GetString("FMPacketParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Depacketization error: FormatSpecificParameters missing..
        /// </summary>
        internal static string FormatSpecificParametersMissingException {
            get {
                return ResourceManager.GetString("FormatSpecificParametersMissingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка сборки кадра: {0}..
        /// </summary>
        internal static string FrameDepacketizationException {
            get {
                return ResourceManager.GetString("FrameDepacketizationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка проверки очереди кадров..
        /// </summary>
        internal static string FrameQueueLimitException {
            get {
                return ResourceManager.GetString("FrameQueueLimitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка удаления буффера объекта RTPVideoFrame..
        /// </summary>
        internal static string FreeRTPVideoFrameException {
            get {
                return ResourceManager.GetString("FreeRTPVideoFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка чтения нового буффера из пула..
        /// </summary>
        internal static string GetVideoFrameFromPoolException {
            get {
                return ResourceManager.GetString("GetVideoFrameFromPoolException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка разбора RTP H264 пакета..
        /// </summary>
        internal static string H264RTPPacketParsingException {
            get {
                return ResourceManager.GetString("H264RTPPacketParsingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid multicast settings in the {0} reply of {1}: {2}.
        /// </summary>
        internal static string InvalidMulticastSettingsException {
            get {
                return ResourceManager.GetString("InvalidMulticastSettingsException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Marker bit missing in RTP packet received. Marker is required to process frames..
        /// </summary>
        internal static string MarkerMissingException {
            get {
                return ResourceManager.GetString("MarkerMissingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка проверки нового буфера кадра на null..
        /// </summary>
        internal static string NewFrameBlankException {
            get {
                return ResourceManager.GetString("NewFrameBlankException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки входящего RTCP пакета..
        /// </summary>
        internal static string NewRTCPPacketProcessException {
            get {
                return ResourceManager.GetString("NewRTCPPacketProcessException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка вызова NewRTCPPacket в подписчике..
        /// </summary>
        internal static string NewRTCPPacketSubscriberProcessException {
            get {
                return ResourceManager.GetString("NewRTCPPacketSubscriberProcessException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки входящего RTP пакета..
        /// </summary>
        internal static string NewRTPPacketProcessException {
            get {
                return ResourceManager.GetString("NewRTPPacketProcessException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка вызова NewRTPPacket в подписчике..
        /// </summary>
        internal static string NewRTPPacketSubscriberProcessingException {
            get {
                return ResourceManager.GetString("NewRTPPacketSubscriberProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки события OnRtpFrameReceive..
        /// </summary>
        internal static string OnRtpFrameReceiveEventException {
            get {
                return ResourceManager.GetString("OnRtpFrameReceiveEventException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки входящего RTSP ответа..
        /// </summary>
        internal static string OnRtspMessageReceiveException {
            get {
                return ResourceManager.GetString("OnRtspMessageReceiveException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер буффера потока слишком мал для хранения фрагментированного пакета данных..
        /// </summary>
        internal static string ReceiveBufferSizeException {
            get {
                return ResourceManager.GetString("ReceiveBufferSizeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка копирования содержимого пояса TCP RTP разделенного пакета в буфер обработки полезной нагрузки RTP..
        /// </summary>
        internal static string ReceivingBufferCopyException {
            get {
                return ResourceManager.GetString("ReceivingBufferCopyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка формирования пакета квитирования..
        /// </summary>
        internal static string RRPacketFormingException {
            get {
                return ResourceManager.GetString("RRPacketFormingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка формирования RTCP пакета..
        /// </summary>
        internal static string RTCPPacketFormingException {
            get {
                return ResourceManager.GetString("RTCPPacketFormingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RTCP пакет не отправлен - ошибка на сетевом уровне - {0}.
        /// </summary>
        internal static string RTCPPacketSendException {
            get {
                return ResourceManager.GetString("RTCPPacketSendException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Content missing in RTP frame..
        /// </summary>
        internal static string RTPFrameContentMissingException {
            get {
                return ResourceManager.GetString("RTPFrameContentMissingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина длинного HeadExtension RTP пакета не совпадает с обычным для H264 формата..
        /// </summary>
        internal static string RTPPacketHeaderExtensionIncorrectLengthException {
            get {
                return ResourceManager.GetString("RTPPacketHeaderExtensionIncorrectLengthException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка разбора RTP пакета..
        /// </summary>
        internal static string RTPPacketParseException {
            get {
                return ResourceManager.GetString("RTPPacketParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RTP пакет не отправлен - ошибка на сетевом уровне - {0} для хоста {1}..
        /// </summary>
        internal static string RTPPacketSendException {
            get {
                return ResourceManager.GetString("RTPPacketSendException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка отправки RTSP комманды или на сетевом уровне {0}.
        /// </summary>
        internal static string RTSPCommandSendException {
            get {
                return ResourceManager.GetString("RTSPCommandSendException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rtsp server respond with code={0}, operation={1}, message={2}..
        /// </summary>
        internal static string RtspServerResponseCodeNotOKException {
            get {
                return ResourceManager.GetString("RtspServerResponseCodeNotOKException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка опроса SessionId в описании устройства RTSP..
        /// </summary>
        internal static string RTSPSessionIdReceivingException {
            get {
                return ResourceManager.GetString("RTSPSessionIdReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка открытия RTSP сессии..
        /// </summary>
        internal static string RTSPSessionOpeningException {
            get {
                return ResourceManager.GetString("RTSPSessionOpeningException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка формирования SDES пакета..
        /// </summary>
        internal static string SDESPacketFormingException {
            get {
                return ResourceManager.GetString("SDESPacketFormingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка распознавания SDES пакета..
        /// </summary>
        internal static string SDESPacketParseException {
            get {
                return ResourceManager.GetString("SDESPacketParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RTP packets with sequence numbers {0} are missing.
        /// </summary>
        internal static string SequenceNumberMissingException {
            get {
                return ResourceManager.GetString("SequenceNumberMissingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server answer doesn&apos;t contain required data..
        /// </summary>
        internal static string ServerAnswerNotContainRequiredDataException {
            get {
                return ResourceManager.GetString("ServerAnswerNotContainRequiredDataException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка установки нового полностью сформированного аудио кадра в пул провайдера RTSP..
        /// </summary>
        internal static string SetCompleteAudioFrame2PoolException {
            get {
                return ResourceManager.GetString("SetCompleteAudioFrame2PoolException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка установки кадра в пул с очисткой очереди кадров..
        /// </summary>
        internal static string SetFrame2PoolByQueueClearException {
            get {
                return ResourceManager.GetString("SetFrame2PoolByQueueClearException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка установки кадра в пул провайдера RTSP..
        /// </summary>
        internal static string SetFrame2PoolException {
            get {
                return ResourceManager.GetString("SetFrame2PoolException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start bit not found..
        /// </summary>
        internal static string StartBitNotFoundException {
            get {
                return ResourceManager.GetString("StartBitNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start bits not corresponding stop bits - so encapsulation type is unknown..
        /// </summary>
        internal static string StartStopBitsNotCorrespondingException {
            get {
                return ResourceManager.GetString("StartStopBitsNotCorrespondingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Stop bit not found..
        /// </summary>
        internal static string StopBitNotFoundException {
            get {
                return ResourceManager.GetString("StopBitNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error have been occurred while process TCP RTP packet header. Most possible the packet header of next portion of received data isn&apos;t received fully and was cutted. Current receiving buffer should be joined with next receiving portion. Temporary disabled..
        /// </summary>
        internal static string TcpRtpPacketHeaderException {
            get {
                return ResourceManager.GetString("TcpRtpPacketHeaderException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unknown or not supported audio mode at /{0}/..
        /// </summary>
        internal static string UnknownAudioModeException {
            get {
                return ResourceManager.GetString("UnknownAudioModeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The RTSP server {0} answered with an unknown transport.
        /// </summary>
        internal static string UnknownTransportException {
            get {
                return ResourceManager.GetString("UnknownTransportException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unrecognized RTP packet received..
        /// </summary>
        internal static string UnrecognizedPacketException {
            get {
                return ResourceManager.GetString("UnrecognizedPacketException", resourceCulture);
            }
        }
    }
}
