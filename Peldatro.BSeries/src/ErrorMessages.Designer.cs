namespace Peldatro.BSeries {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строковыми константами и ссылками
    /// </summary>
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.BSeries.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на {0} - Failed to supplementary denotation of audio formats. Probably it supports only {1}{2}.
        /// </summary>
        internal static string AudioFormatsDenotationException {
            get {
                return ResourceManager.GetString("AudioFormatsDenotationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - An error occurred while trying to select audio codec.
        /// </summary>
        internal static string AutoSelectAudioCodecException {
            get {
                return ResourceManager.GetString("AutoSelectAudioCodecException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Out of range value for some image setting.
        /// </summary>
        internal static string BedValueException {
            get {
                return ResourceManager.GetString("BedValueException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to create broadcaster for {1}:{2}.
        /// </summary>
        internal static string BroadcasterCreateException {
            get {
                return ResourceManager.GetString("BroadcasterCreateException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Camera ID invalid or another user is connected.
        /// </summary>
        internal static string CameraConnectCamIDInvalidException {
            get {
                return ResourceManager.GetString("CameraConnectCamIDInvalidException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error response from camera for action {1}.
        /// </summary>
        internal static string CameraErrorResponseException {
            get {
                return ResourceManager.GetString("CameraErrorResponseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to get the camera MAC address.
        /// </summary>
        internal static string FillCamMACException {
            get {
                return ResourceManager.GetString("FillCamMACException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to close channel.
        /// </summary>
        internal static string CloseChannelException {
            get {
                return ResourceManager.GetString("CloseChannelException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Camera responses Data attribute has invalid format.
        /// </summary>
        internal static string DataParseException {
            get {
                return ResourceManager.GetString("DataParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed search the device.
        /// </summary>
        internal static string DeviceFindException {
            get {
                return ResourceManager.GetString("DeviceFindException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Camera is currently busy and cannot respond to our request at the moment.
        /// </summary>
        internal static string DeviceIsBusyException {
            get {
                return ResourceManager.GetString("DeviceIsBusyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Camera does not list on the device    that the parameter values are not supported. You need to try to         define the set of supported parameter values at the next load.
        /// </summary>
        internal static string DontSupportParamValueException {
            get {
                return ResourceManager.GetString("DontSupportParamValueException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Port values are the same.
        /// </summary>
        internal static string EqualPortException {
            get {
                return ResourceManager.GetString("EqualPortException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - An error occurred while creating a message for     sending to the camera: {1}.
        /// </summary>
        internal static string ErrorOfRequestCreationException {
            get {
                return ResourceManager.GetString("ErrorOfRequestCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Filed of message: {1}   is filled  with error. Attribute: empty   App error.
        /// </summary>
        internal static string FiledFillMasegeException {
            get {
                return ResourceManager.GetString("FiledFillMasegeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to parse file effective time.
        /// </summary>
        internal static string FileTimeParsingException {
            get {
                return ResourceManager.GetString("FileTimeParsingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error response from camera when updating firmware: {1}.
        /// </summary>
        internal static string FirmwareUpdateResponseException {
            get {
                return ResourceManager.GetString("FirmwareUpdateResponseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error copying frame to memory (memcpy) size = {1}.
        /// </summary>
        internal static string FrameMemCpyException {
            get {
                return ResourceManager.GetString("FrameMemCpyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error frame callback.
        /// </summary>
        internal static string FrameReceivingCallbackException {
            get {
                return ResourceManager.GetString("FrameReceivingCallbackException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error frame receiving.
        /// </summary>
        internal static string FrameReceivingException {
            get {
                return ResourceManager.GetString("FrameReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to save frame to file.
        /// </summary>
        internal static string FrameStreamToFileException {
            get {
                return ResourceManager.GetString("FrameStreamToFileException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to perform HTTP request to ActiveX module on device: {1}.
        /// </summary>
        internal static string GetActivexHttpException {
            get {
                return ResourceManager.GetString("GetActivexHttpException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Unable to get alarm delay for cameras and recorders.
        /// </summary>
        internal static string GetAlarmDelayForCameraException {
            get {
                return ResourceManager.GetString("GetAlarmDelayForCameraException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to get camera model.
        /// </summary>
        internal static string GetCamModelException {
            get {
                return ResourceManager.GetString("GetCamModelException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to perform HTTP request to firmware module on device: {1}.
        /// </summary>
        internal static string GetFirmwareHttpException {
            get {
                return ResourceManager.GetString("GetFirmwareHttpException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to get user security level.
        /// </summary>
        internal static string GetUserSecurityLevelException {
            get {
                return ResourceManager.GetString("GetUserSecurityLevelException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Exceeded the setting for the parameter {1}.
        /// </summary>
        internal static string ImageSettingsOutOfRangeException {
            get {
                return ResourceManager.GetString("ImageSettingsOutOfRangeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Invalid firmware file, this file is not firmware.
        /// </summary>
        internal static string InvalidFirmwareFileException {
            get {
                return ResourceManager.GetString("InvalidFirmwareFileException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to create listener for {1}:{2}.
        /// </summary>
        internal static string ListenerCreateException {
            get {
                return ResourceManager.GetString("ListenerCreateException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error reading local file.
        /// </summary>
        internal static string LocalFileReadException {
            get {
                return ResourceManager.GetString("LocalFileReadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - File seek error.
        /// </summary>
        internal static string LocalFileSeekException {
            get {
                return ResourceManager.GetString("LocalFileSeekException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - An error occurred while exiting the user {1}, from the side of the camera.
        /// </summary>
        internal static string LogoffException {
            get {
                return ResourceManager.GetString("LogoffException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed recreate motion detector with size {1}.
        /// </summary>
        internal static string MotionDetectorRecreationError {
            get {
                return ResourceManager.GetString("MotionDetectorRecreationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - No space on the drive.
        /// </summary>
        internal static string NotEnoughSpaceOnDriveException {
            get {
                return ResourceManager.GetString("NotEnoughSpaceOnDriveException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - The required controller not found on channel.
        /// </summary>
        internal static string NotFoundControllerException {
            get {
                return ResourceManager.GetString("NotFoundControllerException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to open session file search.
        /// </summary>
        internal static string OpenSearchFileSessionException {
            get {
                return ResourceManager.GetString("OpenSearchFileSessionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error outaud decode.
        /// </summary>
        internal static string OutAudioDecodeException {
            get {
                return ResourceManager.GetString("OutAudioDecodeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to create output audio decoder.
        /// </summary>
        internal static string OutAudioDecoderCreateException {
            get {
                return ResourceManager.GetString("OutAudioDecoderCreateException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error during file search call.
        /// </summary>
        internal static string PerformFileSearchException {
            get {
                return ResourceManager.GetString("PerformFileSearchException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Ping equipment error (no connection).
        /// </summary>
        internal static string PingException {
            get {
                return ResourceManager.GetString("PingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to change equipment ping timer state to location {1}.
        /// </summary>
        internal static string PingTimerChangeException {
            get {
                return ResourceManager.GetString("PingTimerChangeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Unable to obtain a value of shutdown delay from device.
        /// </summary>
        internal static string RebootDelayException {
            get {
                return ResourceManager.GetString("RebootDelayException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error when recalculating camera motion detection settings.
        /// </summary>
        internal static string RecalculateMotionDetectionSettingsException {
            get {
                return ResourceManager.GetString("RecalculateMotionDetectionSettingsException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to reconnect channel.
        /// </summary>
        internal static string ReconnectException {
            get {
                return ResourceManager.GetString("ReconnectException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to change channel reconnect timer state to location {1}.
        /// </summary>
        internal static string ReconnectTimerAccessException {
            get {
                return ResourceManager.GetString("ReconnectTimerAccessException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Critical exception occured while saving remote snapshot. ID = {1}, Path = {2}, Code = {3}.
        /// </summary>
        internal static string RemoteSnapshotSaveCriticalException {
            get {
                return ResourceManager.GetString("RemoteSnapshotSaveCriticalException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error occurred while saving remote snapshot. ID = {1}, Path = {2}, Code = {3}.
        /// </summary>
        internal static string RemoteSnapshotSaveException {
            get {
                return ResourceManager.GetString("RemoteSnapshotSaveException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error occurred while saving remote snapshot. ID = {1}, Path = {2}, No Response!.
        /// </summary>
        internal static string RemoteSnapshotSaveExceptionNoCode {
            get {
                return ResourceManager.GetString("RemoteSnapshotSaveExceptionNoCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - {1} - {{{2} : {3}}}.
        /// </summary>
        internal static string RequestFailedException {
            get {
                return ResourceManager.GetString("RequestFailedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - {1} - {{{2} : {3} - {4}}}.
        /// </summary>
        internal static string RequestFailedWithResponseException {
            get {
                return ResourceManager.GetString("RequestFailedWithResponseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error in response to the wait for informational message parameters of motion detection.
        /// </summary>
        internal static string ResponseOfMotionDetectionParametresException {
            get {
                return ResourceManager.GetString("ResponseOfMotionDetectionParametresException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error during frame filling.
        /// </summary>
        internal static string SDKFrameFillingException {
            get {
                return ResourceManager.GetString("SDKFrameFillingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Packets lost.
        /// </summary>
        internal static string SDKFramePacketsMissingException {
            get {
                return ResourceManager.GetString("SDKFramePacketsMissingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - {1} - Failed to call SDK function.
        /// </summary>
        internal static string SDKFunctionCallException {
            get {
                return ResourceManager.GetString("SDKFunctionCallException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error in parsing data received from G.726 encoder.
        /// </summary>
        internal static string SDKG726DataParseException {
            get {
                return ResourceManager.GetString("SDKG726DataParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error in parsing SDK media data packet.
        /// </summary>
        internal static string SDKMediaPacketParseException {
            get {
                return ResourceManager.GetString("SDKMediaPacketParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error processing the SDK response message (response / request / event).
        /// </summary>
        internal static string SDKMessageProcessingException {
            get {
                return ResourceManager.GetString("SDKMessageProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - SDK packet received with length {1} less than minimum {2}.
        /// </summary>
        internal static string SDKPacketDataTooShortException {
            get {
                return ResourceManager.GetString("SDKPacketDataTooShortException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - SDK packet sending error.
        /// </summary>
        internal static string SDKPacketSendException {
            get {
                return ResourceManager.GetString("SDKPacketSendException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Packet order error. Generation: {1}, expected: {2}.
        /// </summary>
        internal static string SDKPacketWrongOrderException {
            get {
                return ResourceManager.GetString("SDKPacketWrongOrderException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Exceptions during SDK request processing.
        /// </summary>
        internal static string SDKRequestExecutionException {
            get {
                return ResourceManager.GetString("SDKRequestExecutionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Wrong request to receive media data.
        /// </summary>
        internal static string SDKRequestInvalidException {
            get {
                return ResourceManager.GetString("SDKRequestInvalidException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Received SDK response to the session initiation is incorrect.
        /// </summary>
        internal static string SDKResponseInvalidException {
            get {
                return ResourceManager.GetString("SDKResponseInvalidException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - An exception occurred while receiving responses to a search request.
        /// </summary>
        internal static string SearchRequestAnswerReceivingException {
            get {
                return ResourceManager.GetString("SearchRequestAnswerReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - An exception occurred while sending a device search request.
        /// </summary>
        internal static string SearchRequestSendingException {
            get {
                return ResourceManager.GetString("SearchRequestSendingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to load form header.
        /// </summary>
        internal static string SensorFormLoadException {
            get {
                return ResourceManager.GetString("SensorFormLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Failed to create stream recording file header.
        /// </summary>
        internal static string StreamRecordingFileHeaderCreationException {
            get {
                return ResourceManager.GetString("StreamRecordingFileHeaderCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - An error occurred while sending a request for a two-way audio link.
        /// </summary>
        internal static string TalkHandlerSendException {
            get {
                return ResourceManager.GetString("TalkHandlerSendException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Requested encode audio codec unknown.
        /// </summary>
        internal static string UnknownEncodeAudioFormatException {
            get {
                return ResourceManager.GetString("UnknownEncodeAudioFormatException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Unknown model name: {1}.
        /// </summary>
        internal static string UnknownModelZenroRelCompatibility {
            get {
                return ResourceManager.GetString("UnknownModelZenroRelCompatibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Update parameters error.
        /// </summary>
        internal static string UpdateParamsException {
            get {
                return ResourceManager.GetString("UpdateParamsException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} - Error in the subscription of the recorded files.
        /// </summary>
        internal static string WritedFileRegistrationException {
            get {
                return ResourceManager.GetString("WritedFileRegistrationException", resourceCulture);
            }
        }
    }
}
