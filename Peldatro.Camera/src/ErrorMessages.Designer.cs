namespace Peldatro.Camera {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Camera.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddCameraToFinderListException {
            get {
                return ResourceManager.GetString("AddCameraToFinderListException", resourceCulture);
            }
        }
        
        internal static string AlarmListenerCreateException {
            get {
                return ResourceManager.GetString("AlarmListenerCreateException", resourceCulture);
            }
        }
        
        internal static string AlarmListenerStartException {
            get {
                return ResourceManager.GetString("AlarmListenerStartException", resourceCulture);
            }
        }
        
        internal static string AlarmOffException {
            get {
                return ResourceManager.GetString("AlarmOffException", resourceCulture);
            }
        }
        
        internal static string AlarmOnException {
            get {
                return ResourceManager.GetString("AlarmOnException", resourceCulture);
            }
        }
        
        internal static string AlarmProgramDelayResetException {
            get {
                return ResourceManager.GetString("AlarmProgramDelayResetException", resourceCulture);
            }
        }
        
        internal static string AlarmPTZExecutingException {
            get {
                return ResourceManager.GetString("AlarmPTZExecutingException", resourceCulture);
            }
        }
        
        internal static string AlarmReconnectException {
            get {
                return ResourceManager.GetString("AlarmReconnectException", resourceCulture);
            }
        }
        
        internal static string AlarmResetException {
            get {
                return ResourceManager.GetString("AlarmResetException", resourceCulture);
            }
        }
        
        internal static string AlarmTOnException {
            get {
                return ResourceManager.GetString("AlarmTOnException", resourceCulture);
            }
        }
        
        internal static string AllDevicesSeriesFindException {
            get {
                return ResourceManager.GetString("AllDevicesSeriesFindException", resourceCulture);
            }
        }
        
        internal static string AsyncCallProcessingException {
            get {
                return ResourceManager.GetString("AsyncCallProcessingException", resourceCulture);
            }
        }
        
        internal static string AudioDetectorFrameProcessingException {
            get {
                return ResourceManager.GetString("AudioDetectorFrameProcessingException", resourceCulture);
            }
        }
        
        internal static string AudioDetectorPacketReceivedException {
            get {
                return ResourceManager.GetString("AudioDetectorPacketReceivedException", resourceCulture);
            }
        }
        
        internal static string AudioDetectorStartException {
            get {
                return ResourceManager.GetString("AudioDetectorStartException", resourceCulture);
            }
        }
        
        internal static string AudioDetectorStopException {
            get {
                return ResourceManager.GetString("AudioDetectorStopException", resourceCulture);
            }
        }
        
        internal static string AudioInitException {
            get {
                return ResourceManager.GetString("AudioInitException", resourceCulture);
            }
        }
        
        internal static string AudioStopException {
            get {
                return ResourceManager.GetString("AudioStopException", resourceCulture);
            }
        }
        
        internal static string AutorunTourStartException {
            get {
                return ResourceManager.GetString("AutorunTourStartException", resourceCulture);
            }
        }
        
        internal static string AvaliblePresetButtonControllerGetDataException {
            get {
                return ResourceManager.GetString("AvaliblePresetButtonControllerGetDataException", resourceCulture);
            }
        }
        
        internal static string BeingCurrentlyUpgradedException {
            get {
                return ResourceManager.GetString("BeingCurrentlyUpgradedException", resourceCulture);
            }
        }
        
        internal static string CamConnectException {
            get {
                return ResourceManager.GetString("CamConnectException", resourceCulture);
            }
        }
        
        internal static string CameraStreamFatalException {
            get {
                return ResourceManager.GetString("CameraStreamFatalException", resourceCulture);
            }
        }
        
        internal static string UnknownStreamParamException {
            get {
                return ResourceManager.GetString("UnknownStreamParamException", resourceCulture);
            }
        }
        
        internal static string CameraMotionDetectionSignalReceivingException {
            get {
                return ResourceManager.GetString("CameraMotionDetectionSignalReceivingException", resourceCulture);
            }
        }
        
        internal static string CamDisconnectException {
            get {
                return ResourceManager.GetString("CamDisconnectException", resourceCulture);
            }
        }
        
        internal static string CameraAuthException {
            get {
                return ResourceManager.GetString("CameraAuthException", resourceCulture);
            }
        }
        
        internal static string CameraConnectionException {
            get {
                return ResourceManager.GetString("CameraConnectionException", resourceCulture);
            }
        }
        
        internal static string CameraConnectParamsInvalidException {
            get {
                return ResourceManager.GetString("CameraConnectParamsInvalidException", resourceCulture);
            }
        }
        
        internal static string CameraConnectWithTimeoutException {
            get {
                return ResourceManager.GetString("CameraConnectWithTimeoutException", resourceCulture);
            }
        }
        
        internal static string CameraErrorResponseException {
            get {
                return ResourceManager.GetString("CameraErrorResponseException", resourceCulture);
            }
        }
        
        internal static string CameraForbiddenResponseException {
            get {
                return ResourceManager.GetString("CameraForbiddenResponseException", resourceCulture);
            }
        }
        
        internal static string CameraHelper_ChangePasswordForCamera_ErrorSetUserConfig {
            get {
                return ResourceManager.GetString("CameraHelper_ChangePasswordForCamera_ErrorSetUserConfig", resourceCulture);
            }
        }
        
        internal static string CameraParamsDisplayException {
            get {
                return ResourceManager.GetString("CameraParamsDisplayException", resourceCulture);
            }
        }
        
        internal static string CameraParamsReceptionException {
            get {
                return ResourceManager.GetString("CameraParamsReceptionException", resourceCulture);
            }
        }
        
        internal static string CameraParamsSetException {
            get {
                return ResourceManager.GetString("CameraParamsSetException", resourceCulture);
            }
        }
        
        internal static string CameraRebootException {
            get {
                return ResourceManager.GetString("CameraRebootException", resourceCulture);
            }
        }
        
        internal static string CameraResponseException {
            get {
                return ResourceManager.GetString("CameraResponseException", resourceCulture);
            }
        }
        
        internal static string CameraSettingsChangedException {
            get {
                return ResourceManager.GetString("CameraSettingsChangedException", resourceCulture);
            }
        }
        
        internal static string CameraStatusChangedProcessingException {
            get {
                return ResourceManager.GetString("CameraStatusChangedProcessingException", resourceCulture);
            }
        }
        
        internal static string CameraStreamDisconnectionException {
            get {
                return ResourceManager.GetString("CameraStreamDisconnectionException", resourceCulture);
            }
        }
        
        internal static string CameraStreamReceivingException {
            get {
                return ResourceManager.GetString("CameraStreamReceivingException", resourceCulture);
            }
        }
        
        internal static string CameraTemplateGettingException {
            get {
                return ResourceManager.GetString("CameraTemplateGettingException", resourceCulture);
            }
        }
        
        internal static string CameraTemplateLoadingException {
            get {
                return ResourceManager.GetString("CameraTemplateLoadingException", resourceCulture);
            }
        }
        
        internal static string CameraUnauthorizedResponseException {
            get {
                return ResourceManager.GetString("CameraUnauthorizedResponseException", resourceCulture);
            }
        }
        
        internal static string CameraUploadFileException {
            get {
                return ResourceManager.GetString("CameraUploadFileException", resourceCulture);
            }
        }
        
        internal static string CapituredAudioFrameProcessingException {
            get {
                return ResourceManager.GetString("CapituredAudioFrameProcessingException", resourceCulture);
            }
        }
        
        internal static string ChangePasswordFailed {
            get {
                return ResourceManager.GetString("ChangePasswordFailed", resourceCulture);
            }
        }
        
        internal static string CheckAlarmTimerStartException {
            get {
                return ResourceManager.GetString("CheckAlarmTimerStartException", resourceCulture);
            }
        }
        
        internal static string CloseOutputContactException {
            get {
                return ResourceManager.GetString("CloseOutputContactException", resourceCulture);
            }
        }
        
        internal static string ConfigureDateTimeException {
            get {
                return ResourceManager.GetString("ConfigureDateTimeException", resourceCulture);
            }
        }
        
        internal static string ConfigureImageException {
            get {
                return ResourceManager.GetString("ConfigureImageException", resourceCulture);
            }
        }
        
        internal static string ConfigureSensorException {
            get {
                return ResourceManager.GetString("ConfigureSensorException", resourceCulture);
            }
        }
        
        internal static string ConfigureVideoException {
            get {
                return ResourceManager.GetString("ConfigureVideoException", resourceCulture);
            }
        }
        
        internal static string CreateScheduleElementException {
            get {
                return ResourceManager.GetString("CreateScheduleElementException", resourceCulture);
            }
        }
        
        internal static string DeviceHttpWebResponseTimeout {
            get {
                return ResourceManager.GetString("DeviceHttpWebResponseTimeout", resourceCulture);
            }
        }
        
        internal static string DeviceModelIdentificationException {
            get {
                return ResourceManager.GetString("DeviceModelIdentificationException", resourceCulture);
            }
        }
        
        internal static string DeviceSearchProcessResponseException {
            get {
                return ResourceManager.GetString("DeviceSearchProcessResponseException", resourceCulture);
            }
        }
        
        internal static string DeviceSearchReadResponseException {
            get {
                return ResourceManager.GetString("DeviceSearchReadResponseException", resourceCulture);
            }
        }
        
        internal static string DevicesSeriesOnNetworkInterfacesFindException {
            get {
                return ResourceManager.GetString("DevicesSeriesOnNetworkInterfacesFindException", resourceCulture);
            }
        }
        
        internal static string DisableKeepDoorsOpenException {
            get {
                return ResourceManager.GetString("DisableKeepDoorsOpenException", resourceCulture);
            }
        }
        
        internal static string EventProcessingException {
            get {
                return ResourceManager.GetString("EventProcessingException", resourceCulture);
            }
        }
        
        internal static string EventProcessingSlimException {
            get {
                return ResourceManager.GetString("EventProcessingSlimException", resourceCulture);
            }
        }
        
        internal static string ExternalEventProcessingException {
            get {
                return ResourceManager.GetString("ExternalEventProcessingException", resourceCulture);
            }
        }
        
        internal static string FillCamMACException {
            get {
                return ResourceManager.GetString("FillCamMACException", resourceCulture);
            }
        }
        
        internal static string FirmwareDowngradeNotAllowedException {
            get {
                return ResourceManager.GetString("FirmwareDowngradeNotAllowedException", resourceCulture);
            }
        }
        
        internal static string FirmwareVersionIsNotComparableException {
            get {
                return ResourceManager.GetString("FirmwareVersionIsNotComparableException", resourceCulture);
            }
        }
        
        internal static string FirmwareVersionParseException {
            get {
                return ResourceManager.GetString("FirmwareVersionParseException", resourceCulture);
            }
        }
        
        internal static string FirwareUpdateException {
            get {
                return ResourceManager.GetString("FirwareUpdateException", resourceCulture);
            }
        }
        
        internal static string FlushPreBufferException {
            get {
                return ResourceManager.GetString("FlushPreBufferException", resourceCulture);
            }
        }
        
        internal static string FPSLimitException {
            get {
                return ResourceManager.GetString("FPSLimitException", resourceCulture);
            }
        }
        
        internal static string FrameBufferCleaningException {
            get {
                return ResourceManager.GetString("FrameBufferCleaningException", resourceCulture);
            }
        }
        
        internal static string FrameBufferClearException {
            get {
                return ResourceManager.GetString("FrameBufferClearException", resourceCulture);
            }
        }
        
        internal static string FrameBufferDequeueException {
            get {
                return ResourceManager.GetString("FrameBufferDequeueException", resourceCulture);
            }
        }
        
        internal static string FrameProcessingException {
            get {
                return ResourceManager.GetString("FrameProcessingException", resourceCulture);
            }
        }
        
        internal static string FrameQueueLimitException {
            get {
                return ResourceManager.GetString("FrameQueueLimitException", resourceCulture);
            }
        }
        
        internal static string FrameReceivingException {
            get {
                return ResourceManager.GetString("FrameReceivingException", resourceCulture);
            }
        }
        
        internal static string GetDeviceImageException {
            get {
                return ResourceManager.GetString("GetDeviceImageException", resourceCulture);
            }
        }
        
        internal static string GetFormException {
            get {
                return ResourceManager.GetString("GetFormException", resourceCulture);
            }
        }
        
        internal static string GetPictureException {
            get {
                return ResourceManager.GetString("GetPictureException", resourceCulture);
            }
        }
        
        internal static string GetProfileConfigException {
            get {
                return ResourceManager.GetString("GetProfileConfigException", resourceCulture);
            }
        }
        
        internal static string GetUserSecurityLevelException {
            get {
                return ResourceManager.GetString("GetUserSecurityLevelException", resourceCulture);
            }
        }
        
        internal static string GetVideoConfigConnectException {
            get {
                return ResourceManager.GetString("GetVideoConfigConnectException", resourceCulture);
            }
        }
        
        internal static string GetVideoStreamFromUnconnectedDeviceException {
            get {
                return ResourceManager.GetString("GetVideoStreamFromUnconnectedDeviceException", resourceCulture);
            }
        }
        
        internal static string HttpResponseException {
            get {
                return ResourceManager.GetString("HttpResponseException", resourceCulture);
            }
        }
        
        internal static string IncorrectAuthorizationParams {
            get {
                return ResourceManager.GetString("IncorrectAuthorizationParams", resourceCulture);
            }
        }
        
        internal static string IncorrectOptionalAudioStreamException {
            get {
                return ResourceManager.GetString("IncorrectOptionalAudioStreamException", resourceCulture);
            }
        }
        
        internal static string IncorrectRecordFileDefinitionException {
            get {
                return ResourceManager.GetString("IncorrectRecordFileDefinitionException", resourceCulture);
            }
        }
        
        internal static string InvalidAuthorizationParametersException {
            get {
                return ResourceManager.GetString("InvalidAuthorizationParametersException", resourceCulture);
            }
        }
        
        internal static string InvalidDtmfCharException {
            get {
                return ResourceManager.GetString("InvalidDtmfCharException", resourceCulture);
            }
        }
        
        internal static string LoadIPSpanException {
            get {
                return ResourceManager.GetString("LoadIPSpanException", resourceCulture);
            }
        }
        
        internal static string MethodNotImplementationException {
            get {
                return ResourceManager.GetString("MethodNotImplementationException", resourceCulture);
            }
        }
        
        internal static string MotionDetectorConfigException {
            get {
                return ResourceManager.GetString("MotionDetectorConfigException", resourceCulture);
            }
        }
        
        internal static string MotionDetectorOnException {
            get {
                return ResourceManager.GetString("MotionDetectorOnException", resourceCulture);
            }
        }
        
        internal static string MotionDetectorSettingsSaveException {
            get {
                return ResourceManager.GetString("MotionDetectorSettingsSaveException", resourceCulture);
            }
        }
        
        internal static string MotionDetectorStartException {
            get {
                return ResourceManager.GetString("MotionDetectorStartException", resourceCulture);
            }
        }
        
        internal static string NewFrameProcessingException {
            get {
                return ResourceManager.GetString("NewFrameProcessingException", resourceCulture);
            }
        }
        
        internal static string NoFreeIPAdressesException {
            get {
                return ResourceManager.GetString("NoFreeIPAdressesException", resourceCulture);
            }
        }
        
        internal static string OffAlarmProcessingException {
            get {
                return ResourceManager.GetString("OffAlarmProcessingException", resourceCulture);
            }
        }
        
        internal static string OnAlarmProcessingException {
            get {
                return ResourceManager.GetString("OnAlarmProcessingException", resourceCulture);
            }
        }
        
        internal static string OnGetFrameStreamsInProgressException {
            get {
                return ResourceManager.GetString("OnGetFrameStreamsInProgressException", resourceCulture);
            }
        }
        
        internal static string OptionalAudioStreamCreatingException {
            get {
                return ResourceManager.GetString("OptionalAudioStreamCreatingException", resourceCulture);
            }
        }
        
        internal static string OutOfRangeFileLengthException {
            get {
                return ResourceManager.GetString("OutOfRangeFileLengthException", resourceCulture);
            }
        }
        
        internal static string OutputContactAlreadyProcessingException {
            get {
                return ResourceManager.GetString("OutputContactAlreadyProcessingException", resourceCulture);
            }
        }
        
        internal static string PermissionRestrictionException {
            get {
                return ResourceManager.GetString("PermissionRestrictionException", resourceCulture);
            }
        }
        
        internal static string PirDetectorOnException {
            get {
                return ResourceManager.GetString("PirDetectorOnException", resourceCulture);
            }
        }
        
        internal static string PresetCallException {
            get {
                return ResourceManager.GetString("PresetCallException", resourceCulture);
            }
        }
        
        internal static string PresetConfigException {
            get {
                return ResourceManager.GetString("PresetConfigException", resourceCulture);
            }
        }
        
        internal static string ProcessingVideoFrameException {
            get {
                return ResourceManager.GetString("ProcessingVideoFrameException", resourceCulture);
            }
        }
        
        internal static string PTZControllerGetDataException {
            get {
                return ResourceManager.GetString("PTZControllerGetDataException", resourceCulture);
            }
        }
        
        internal static string PTZControllerInitException {
            get {
                return ResourceManager.GetString("PTZControllerInitException", resourceCulture);
            }
        }
        
        internal static string PTZControllerSetDataException {
            get {
                return ResourceManager.GetString("PTZControllerSetDataException", resourceCulture);
            }
        }
        
        internal static string RecordStreamLockException {
            get {
                return ResourceManager.GetString("RecordStreamLockException", resourceCulture);
            }
        }
        
        internal static string RefreshVpnIpException {
            get {
                return ResourceManager.GetString("RefreshVpnIpException", resourceCulture);
            }
        }
        
        internal static string RemoteFileCloseException {
            get {
                return ResourceManager.GetString("RemoteFileCloseException", resourceCulture);
            }
        }
        
        internal static string RemoteFileEnumerationException {
            get {
                return ResourceManager.GetString("RemoteFileEnumerationException", resourceCulture);
            }
        }
        
        internal static string RemoteFileFrameReadException {
            get {
                return ResourceManager.GetString("RemoteFileFrameReadException", resourceCulture);
            }
        }
        
        internal static string RemoteFileFrameReadExceptionNoCode {
            get {
                return ResourceManager.GetString("RemoteFileFrameReadExceptionNoCode", resourceCulture);
            }
        }
        
        internal static string RemoteFileOpeningException {
            get {
                return ResourceManager.GetString("RemoteFileOpeningException", resourceCulture);
            }
        }
        
        internal static string RemoteFileOpeningExceptionNoCode {
            get {
                return ResourceManager.GetString("RemoteFileOpeningExceptionNoCode", resourceCulture);
            }
        }
        
        internal static string RemoteFileOpeningTimeoutException {
            get {
                return ResourceManager.GetString("RemoteFileOpeningTimeoutException", resourceCulture);
            }
        }
        
        internal static string RemoteFileReadException {
            get {
                return ResourceManager.GetString("RemoteFileReadException", resourceCulture);
            }
        }
        
        internal static string RemoteFileReadExceptionNoCode {
            get {
                return ResourceManager.GetString("RemoteFileReadExceptionNoCode", resourceCulture);
            }
        }
        
        internal static string RemoteFileSearchException {
            get {
                return ResourceManager.GetString("RemoteFileSearchException", resourceCulture);
            }
        }
        
        internal static string RemoteFileSearchExceptionNoSpan {
            get {
                return ResourceManager.GetString("RemoteFileSearchExceptionNoSpan", resourceCulture);
            }
        }
        
        internal static string RemoteFileSeekException {
            get {
                return ResourceManager.GetString("RemoteFileSeekException", resourceCulture);
            }
        }
        
        internal static string RemoteFileSeekExceptionNoCode {
            get {
                return ResourceManager.GetString("RemoteFileSeekExceptionNoCode", resourceCulture);
            }
        }
        
        internal static string RequestFrameException {
            get {
                return ResourceManager.GetString("RequestFrameException", resourceCulture);
            }
        }
        
        internal static string RestoringFromRepositoryException {
            get {
                return ResourceManager.GetString("RestoringFromRepositoryException", resourceCulture);
            }
        }
        
        internal static string RTSPCannotChangedException {
            get {
                return ResourceManager.GetString("RTSPCannotChangedException", resourceCulture);
            }
        }
        
        internal static string SensorOnException {
            get {
                return ResourceManager.GetString("SensorOnException", resourceCulture);
            }
        }
        
        internal static string ServerUnreachableException {
            get {
                return ResourceManager.GetString("ServerUnreachableException", resourceCulture);
            }
        }
        
        internal static string SetDefaultCameraParameterException {
            get {
                return ResourceManager.GetString("SetDefaultCameraParameterException", resourceCulture);
            }
        }
        
        internal static string SetTestParametersException {
            get {
                return ResourceManager.GetString("SetTestParametersException", resourceCulture);
            }
        }
        
        internal static string SettingNotEnabledException {
            get {
                return ResourceManager.GetString("SettingNotEnabledException", resourceCulture);
            }
        }
        
        internal static string SettingsBackupFirmwareMismatch {
            get {
                return ResourceManager.GetString("SettingsBackupFirmwareMismatch", resourceCulture);
            }
        }
        
        internal static string SettingsBackupIncompatibleException {
            get {
                return ResourceManager.GetString("SettingsBackupIncompatibleException", resourceCulture);
            }
        }
        
        internal static string SettingsBackupInvalidException {
            get {
                return ResourceManager.GetString("SettingsBackupInvalidException", resourceCulture);
            }
        }
        
        internal static string SettingsBackupMarketingModelMismatch {
            get {
                return ResourceManager.GetString("SettingsBackupMarketingModelMismatch", resourceCulture);
            }
        }
        
        internal static string SettingsBackupModelMismatch {
            get {
                return ResourceManager.GetString("SettingsBackupModelMismatch", resourceCulture);
            }
        }
        
        internal static string SettingsExportException {
            get {
                return ResourceManager.GetString("SettingsExportException", resourceCulture);
            }
        }
        
        internal static string SettingsImportException {
            get {
                return ResourceManager.GetString("SettingsImportException", resourceCulture);
            }
        }
        
        internal static string SettingsNotSupportedException {
            get {
                return ResourceManager.GetString("SettingsNotSupportedException", resourceCulture);
            }
        }
        
        internal static string SetValueNamesException {
            get {
                return ResourceManager.GetString("SetValueNamesException", resourceCulture);
            }
        }
        
        internal static string ShowNetworkConfigException {
            get {
                return ResourceManager.GetString("ShowNetworkConfigException", resourceCulture);
            }
        }
        
        internal static string StreamStateChangedProcessingException {
            get {
                return ResourceManager.GetString("StreamStateChangedProcessingException", resourceCulture);
            }
        }
        
        internal static string TalkAsyncErrorException {
            get {
                return ResourceManager.GetString("TalkAsyncErrorException", resourceCulture);
            }
        }
        
        internal static string TalkHandlerDisposeException {
            get {
                return ResourceManager.GetString("TalkHandlerDisposeException", resourceCulture);
            }
        }
        
        internal static string TalkHandlerException {
            get {
                return ResourceManager.GetString("TalkHandlerException", resourceCulture);
            }
        }
        
        internal static string TalkHandlerInitException {
            get {
                return ResourceManager.GetString("TalkHandlerInitException", resourceCulture);
            }
        }
        
        internal static string TalkInitException {
            get {
                return ResourceManager.GetString("TalkInitException", resourceCulture);
            }
        }
        
        internal static string TalkProcessException {
            get {
                return ResourceManager.GetString("TalkProcessException", resourceCulture);
            }
        }
        
        internal static string TalkProcessRawAudioQueueException {
            get {
                return ResourceManager.GetString("TalkProcessRawAudioQueueException", resourceCulture);
            }
        }
        
        internal static string TalkRawFrameReceivedException {
            get {
                return ResourceManager.GetString("TalkRawFrameReceivedException", resourceCulture);
            }
        }
        
        internal static string TalkSendFrameToDeviceException {
            get {
                return ResourceManager.GetString("TalkSendFrameToDeviceException", resourceCulture);
            }
        }
        
        internal static string TalkStopByTimeoutException {
            get {
                return ResourceManager.GetString("TalkStopByTimeoutException", resourceCulture);
            }
        }
        
        internal static string TalkStopException {
            get {
                return ResourceManager.GetString("TalkStopException", resourceCulture);
            }
        }
        
        internal static string TalkTimedOutException {
            get {
                return ResourceManager.GetString("TalkTimedOutException", resourceCulture);
            }
        }
        
        internal static string TargetFileDuplicationException {
            get {
                return ResourceManager.GetString("TargetFileDuplicationException", resourceCulture);
            }
        }
        
        internal static string TargetFolderCreatingException {
            get {
                return ResourceManager.GetString("TargetFolderCreatingException", resourceCulture);
            }
        }
        
        internal static string TourNotFoundException {
            get {
                return ResourceManager.GetString("TourNotFoundException", resourceCulture);
            }
        }
        
        internal static string UnableToAssignIPs {
            get {
                return ResourceManager.GetString("UnableToAssignIPs", resourceCulture);
            }
        }
        
        internal static string UnableToCheckTemplate {
            get {
                return ResourceManager.GetString("UnableToCheckTemplate", resourceCulture);
            }
        }
        
        internal static string UnexpectedDeviceResponse {
            get {
                return ResourceManager.GetString("UnexpectedDeviceResponse", resourceCulture);
            }
        }
        
        internal static string UnexpectedFrameFormatException {
            get {
                return ResourceManager.GetString("UnexpectedFrameFormatException", resourceCulture);
            }
        }
        
        internal static string UnknownContainerException {
            get {
                return ResourceManager.GetString("UnknownContainerException", resourceCulture);
            }
        }
        
        internal static string UnknownFirmwareTypeException {
            get {
                return ResourceManager.GetString("UnknownFirmwareTypeException", resourceCulture);
            }
        }
        
        internal static string UnsuppotedAudioFormatException {
            get {
                return ResourceManager.GetString("UnsuppotedAudioFormatException", resourceCulture);
            }
        }
        
        internal static string UnsuppotedOptionalAudioStreamException {
            get {
                return ResourceManager.GetString("UnsuppotedOptionalAudioStreamException", resourceCulture);
            }
        }
        
        internal static string UnsuppotedWrittingVideoFormatException {
            get {
                return ResourceManager.GetString("UnsuppotedWrittingVideoFormatException", resourceCulture);
            }
        }
        
        internal static string UpdateRecorderOptionsCacheException {
            get {
                return ResourceManager.GetString("UpdateRecorderOptionsCacheException", resourceCulture);
            }
        }
        
        internal static string UpdateStreamInfoException {
            get {
                return ResourceManager.GetString("UpdateStreamInfoException", resourceCulture);
            }
        }
        
        internal static string VideobufferSemaphoreFullException {
            get {
                return ResourceManager.GetString("VideobufferSemaphoreFullException", resourceCulture);
            }
        }
        
        internal static string VideoFileCloseException {
            get {
                return ResourceManager.GetString("VideoFileCloseException", resourceCulture);
            }
        }
        
        internal static string VideoFileDeleteException {
            get {
                return ResourceManager.GetString("VideoFileDeleteException", resourceCulture);
            }
        }
        
        internal static string VideoFileOpenException {
            get {
                return ResourceManager.GetString("VideoFileOpenException", resourceCulture);
            }
        }
        
        internal static string VideoFileWriteException {
            get {
                return ResourceManager.GetString("VideoFileWriteException", resourceCulture);
            }
        }
        
        internal static string VpnDeviceNotRegisteredOnServerException {
            get {
                return ResourceManager.GetString("VpnDeviceNotRegisteredOnServerException", resourceCulture);
            }
        }
        
        internal static string VpnIpChangedHandlerException {
            get {
                return ResourceManager.GetString("VpnIpChangedHandlerException", resourceCulture);
            }
        }
        
        internal static string VpnIpToMacCacheUpdateException {
            get {
                return ResourceManager.GetString("VpnIpToMacCacheUpdateException", resourceCulture);
            }
        }
        
        internal static string VpnIpToMacMappingException {
            get {
                return ResourceManager.GetString("VpnIpToMacMappingException", resourceCulture);
            }
        }
        
        internal static string WriteTitleDataException {
            get {
                return ResourceManager.GetString("WriteTitleDataException", resourceCulture);
            }
        }
        
        internal static string XmlCurruptedException {
            get {
                return ResourceManager.GetString("XmlCurruptedException", resourceCulture);
            }
        }
        
        internal static string XmlFileNotFound {
            get {
                return ResourceManager.GetString("XmlFileNotFound", resourceCulture);
            }
        }
        
        internal static string NotConnectedCameraUsedException {
            get {
                return ResourceManager.GetString("NotConnectedCameraUsedException", resourceCulture);
            }
        }
    }
}
