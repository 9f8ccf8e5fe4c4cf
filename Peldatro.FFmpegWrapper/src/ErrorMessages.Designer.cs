namespace Peldatro.FFmpegWrapper {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.FFmpegWrapper.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Add Streams To OutputFormat Exception.
        /// </summary>
        internal static string AddStreamsToOutputFormatException {
            get {
                return ResourceManager.GetString("AddStreamsToOutputFormatException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio decoder creation exception..
        /// </summary>
        internal static string AudioDecoderCreationException {
            get {
                return ResourceManager.GetString("AudioDecoderCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio decoder dispose exception than {0}.
        /// </summary>
        internal static string AudioDecoderDisposeException {
            get {
                return ResourceManager.GetString("AudioDecoderDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio encoder creation exception..
        /// </summary>
        internal static string AudioEncoderCreationException {
            get {
                return ResourceManager.GetString("AudioEncoderCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio encoder dispose exception than {0}.
        /// </summary>
        internal static string AudioEncoderDisposeException {
            get {
                return ResourceManager.GetString("AudioEncoderDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio encoding exception..
        /// </summary>
        internal static string AudioEncodingException {
            get {
                return ResourceManager.GetString("AudioEncodingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio resampler dispose exception..
        /// </summary>
        internal static string AudioResamplerDisposeException {
            get {
                return ResourceManager.GetString("AudioResamplerDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio resampling exception..
        /// </summary>
        internal static string AudioResamplingException {
            get {
                return ResourceManager.GetString("AudioResamplingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Close codec {0} exception, error code {1}..
        /// </summary>
        internal static string CloseCodecException {
            get {
                return ResourceManager.GetString("CloseCodecException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Close {0} codec timeout exception..
        /// </summary>
        internal static string CloseCodecTimeoutException {
            get {
                return ResourceManager.GetString("CloseCodecTimeoutException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Codec {0} not found exception than.
        /// </summary>
        internal static string CodecNotFoundException {
            get {
                return ResourceManager.GetString("CodecNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Codec {0} opening exception, error code {1}.
        /// </summary>
        internal static string CodecOpeningException {
            get {
                return ResourceManager.GetString("CodecOpeningException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при обработке видеопотока от устройства {0}.
        /// </summary>
        internal static string DeviceVideoFrameDecodingException {
            get {
                return ResourceManager.GetString("DeviceVideoFrameDecodingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Empty file name exception.
        /// </summary>
        internal static string EmptyFileNameException {
            get {
                return ResourceManager.GetString("EmptyFileNameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FFmpeg functon call exception.
        /// </summary>
        internal static string FFmpegFunctionCallException {
            get {
                return ResourceManager.GetString("FFmpegFunctionCallException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FFmpeg internal exception: {0}; ffmpeg exception message: {1}.
        /// </summary>
        internal static string FFmpegInternalException {
            get {
                return ResourceManager.GetString("FFmpegInternalException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FFmpeg rtp muxer creating exception. Client IP: {0}.
        /// </summary>
        internal static string FFmpegRtpMuxerCreatingException {
            get {
                return ResourceManager.GetString("FFmpegRtpMuxerCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File {0} extension get exception..
        /// </summary>
        internal static string FileExtensionGetException {
            get {
                return ResourceManager.GetString("FileExtensionGetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File {0} output format exception..
        /// </summary>
        internal static string FileOutputFormatException {
            get {
                return ResourceManager.GetString("FileOutputFormatException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File writer {0} dispose exception than {1}.
        /// </summary>
        internal static string FileWriterDisposeException {
            get {
                return ResourceManager.GetString("FileWriterDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Format context {0} close exception..
        /// </summary>
        internal static string FormatContextCloseException {
            get {
                return ResourceManager.GetString("FormatContextCloseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid decoder parameters exception. Codec {0}, resolution {1}..
        /// </summary>
        internal static string InvalidDecoderParametersException {
            get {
                return ResourceManager.GetString("InvalidDecoderParametersException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Media format not supported exception..
        /// </summary>
        internal static string MediaFormatNotSupportedException {
            get {
                return ResourceManager.GetString("MediaFormatNotSupportedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Open {0} codec timeout exception..
        /// </summary>
        internal static string OpenCodecTimeoutException {
            get {
                return ResourceManager.GetString("OpenCodecTimeoutException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Open video codec {0}  error {1}.
        /// </summary>
        internal static string OpenVideoCodecException {
            get {
                return ResourceManager.GetString("OpenVideoCodecException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Prepare audio pipe dispose exception..
        /// </summary>
        internal static string PrepareAudioPipeDisposeException {
            get {
                return ResourceManager.GetString("PrepareAudioPipeDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Prepare audio pipe exception..
        /// </summary>
        internal static string PrepareAudioPipeException {
            get {
                return ResourceManager.GetString("PrepareAudioPipeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Prepare audio pipe init exception..
        /// </summary>
        internal static string PrepareAudioPipeInitException {
            get {
                return ResourceManager.GetString("PrepareAudioPipeInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Processing prepared rtp packet subscriber exception: {0}, stack trace: {1}.
        /// </summary>
        internal static string PreparedRtpPacketSubscriberProcessException {
            get {
                return ResourceManager.GetString("PreparedRtpPacketSubscriberProcessException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Prepare video pipe {0} dispose exception; error code {1}..
        /// </summary>
        internal static string PrepareVideoPipeDisposeException {
            get {
                return ResourceManager.GetString("PrepareVideoPipeDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Prepare video pipe {0} exception; error code {1}..
        /// </summary>
        internal static string PrepareVideoPipeException {
            get {
                return ResourceManager.GetString("PrepareVideoPipeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Prepare video pipe {0} init exception; error code {1}..
        /// </summary>
        internal static string PrepareVideoPipeInitException {
            get {
                return ResourceManager.GetString("PrepareVideoPipeInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rtp packetizer creation exception..
        /// </summary>
        internal static string RtpPacketizerCreationException {
            get {
                return ResourceManager.GetString("RtpPacketizerCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на AudioRtpPacketizer dispose exception; error code - {0}.
        /// </summary>
        internal static string RtpPacketizerDisposeException {
            get {
                return ResourceManager.GetString("RtpPacketizerDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RtpPacketizer frame preparing exception..
        /// </summary>
        internal static string RtpPacketizerFramePreparingException {
            get {
                return ResourceManager.GetString("RtpPacketizerFramePreparingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RtpPacketizer read packet queue exception..
        /// </summary>
        internal static string RtpPacketizerReadPacketQueueException {
            get {
                return ResourceManager.GetString("RtpPacketizerReadPacketQueueException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RtpPacketizer send rtpPacket exception..
        /// </summary>
        internal static string RtpPacketizerSendPacketException {
            get {
                return ResourceManager.GetString("RtpPacketizerSendPacketException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Simulate audio resampling exception..
        /// </summary>
        internal static string SimulateAudioResamplingException {
            get {
                return ResourceManager.GetString("SimulateAudioResamplingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Stream creating exception..
        /// </summary>
        internal static string StreamCreatingException {
            get {
                return ResourceManager.GetString("StreamCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sws scale init exception..
        /// </summary>
        internal static string SwsScaleInitException {
            get {
                return ResourceManager.GetString("SwsScaleInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Target file {0} close exception, error code {1}..
        /// </summary>
        internal static string TargetFileCloseException {
            get {
                return ResourceManager.GetString("TargetFileCloseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Target file {0} open exception, error code {1}..
        /// </summary>
        internal static string TargetFileOpenException {
            get {
                return ResourceManager.GetString("TargetFileOpenException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unrecognized pixel format exception.
        /// </summary>
        internal static string UnrecognizedPixelFormatException {
            get {
                return ResourceManager.GetString("UnrecognizedPixelFormatException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video decoder creation exception..
        /// </summary>
        internal static string VideoDecoderCreationException {
            get {
                return ResourceManager.GetString("VideoDecoderCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video decoder dispose exception than {0}.
        /// </summary>
        internal static string VideoDecoderDisposeException {
            get {
                return ResourceManager.GetString("VideoDecoderDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video encoder creation exception..
        /// </summary>
        internal static string VideoEncoderCreationException {
            get {
                return ResourceManager.GetString("VideoEncoderCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video encoder dispose exception than {0}.
        /// </summary>
        internal static string VideoEncoderDisposeException {
            get {
                return ResourceManager.GetString("VideoEncoderDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video frame decoding exception..
        /// </summary>
        internal static string VideoFrameDecodingException {
            get {
                return ResourceManager.GetString("VideoFrameDecodingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video frame decoding exception... Ошибка при декодировании видеопотока от устройства {0}. Возникло исключение {1}, задержка {2}.
        /// </summary>
        internal static string VideoFrameDecodingExceptionEx {
            get {
                return ResourceManager.GetString("VideoFrameDecodingExceptionEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error decoding audio {0}: {1} bytes of input..
        /// </summary>
        internal static string AudioDecodingException {
            get {
                return ResourceManager.GetString("AudioDecodingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error releasing the color space converter..
        /// </summary>
        internal static string ColorSpaceConverterDisposeException {
            get {
                return ResourceManager.GetString("ColorSpaceConverterDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error converting a picture from {0} to {1}..
        /// </summary>
        internal static string ColorSpaceConvertingException {
            get {
                return ResourceManager.GetString("ColorSpaceConvertingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error converting a picture from {0} {2}x{3} (area {4}, {5}) to {1} {6}x{7} (line sizes {8} to {9})..
        /// </summary>
        internal static string ColorSpaceConvertingExceptionEx {
            get {
                return ResourceManager.GetString("ColorSpaceConvertingExceptionEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data size {0} exceeds the buffer size {1}..
        /// </summary>
        internal static string DataSizeExceedsBufferSizeException {
            get {
                return ResourceManager.GetString("DataSizeExceedsBufferSizeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error setting a parameter of the format context..
        /// </summary>
        internal static string FormatContextParameterSetException {
            get {
                return ResourceManager.GetString("FormatContextParameterSetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeout while guessing the output format for {0}..
        /// </summary>
        internal static string GuessFormatTimeoutException {
            get {
                return ResourceManager.GetString("GuessFormatTimeoutException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error loading the logo from {0}..
        /// </summary>
        internal static string LogoLoadException {
            get {
                return ResourceManager.GetString("LogoLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Buffer of prepared RTP packets for {0}:{1} is full..
        /// </summary>
        internal static string PreparedRtpBufferOverflowException {
            get {
                return ResourceManager.GetString("PreparedRtpBufferOverflowException", resourceCulture);
            }
        }
    }
}
