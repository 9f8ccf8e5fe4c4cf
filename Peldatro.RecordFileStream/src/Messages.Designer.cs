namespace Peldatro.RecordFileStream {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.RecordFileStream.Messages", typeof(Messages).Assembly);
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
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string FrameDetail {
            get {
                return ResourceManager.GetString("FrameDetail", resourceCulture);
            }
        }
        
        internal static string FrameMissing {
            get {
                return ResourceManager.GetString("FrameMissing", resourceCulture);
            }
        }
        
        internal static string Log_CorruptedFileDetected {
            get {
                return ResourceManager.GetString("Log_CorruptedFileDetected", resourceCulture);
            }
        }
        
        internal static string Log_DeleteTmpFileCopy {
            get {
                return ResourceManager.GetString("Log_DeleteTmpFileCopy", resourceCulture);
            }
        }
        
        internal static string Log_FileLoadStart {
            get {
                return ResourceManager.GetString("Log_FileLoadStart", resourceCulture);
            }
        }
        
        internal static string Log_FileLoadSuccessful {
            get {
                return ResourceManager.GetString("Log_FileLoadSuccessful", resourceCulture);
            }
        }
        
        internal static string Log_FileLoadTermination {
            get {
                return ResourceManager.GetString("Log_FileLoadTermination", resourceCulture);
            }
        }
        
        internal static string Log_FileOpenedByNonStandardContainer {
            get {
                return ResourceManager.GetString("Log_FileOpenedByNonStandardContainer", resourceCulture);
            }
        }
        
        internal static string Log_FramePositionDuplicate {
            get {
                return ResourceManager.GetString("Log_FramePositionDuplicate", resourceCulture);
            }
        }
        
        internal static string Log_FrameStreamClose {
            get {
                return ResourceManager.GetString("Log_FrameStreamClose", resourceCulture);
            }
        }
        
        internal static string Log_FrameStreamOpen {
            get {
                return ResourceManager.GetString("Log_FrameStreamOpen", resourceCulture);
            }
        }
        
        internal static string Log_FrameWaiterDefaultCultureUsed {
            get {
                return ResourceManager.GetString("Log_FrameWaiterDefaultCultureUsed", resourceCulture);
            }
        }
        
        internal static string Log_FrameWaiterFirstFrameReadFailure {
            get {
                return ResourceManager.GetString("Log_FrameWaiterFirstFrameReadFailure", resourceCulture);
            }
        }
        
        internal static string Log_FrameWaiterFirstFrameReadSuccess {
            get {
                return ResourceManager.GetString("Log_FrameWaiterFirstFrameReadSuccess", resourceCulture);
            }
        }
        
        internal static string Log_FrameWaiterNextFileRead {
            get {
                return ResourceManager.GetString("Log_FrameWaiterNextFileRead", resourceCulture);
            }
        }
        
        internal static string Log_FrameWaiterSendingStart {
            get {
                return ResourceManager.GetString("Log_FrameWaiterSendingStart", resourceCulture);
            }
        }
        
        internal static string Log_FrameWaiterSendingStop {
            get {
                return ResourceManager.GetString("Log_FrameWaiterSendingStop", resourceCulture);
            }
        }
        
        internal static string Log_GetNearIntraFrameFinished {
            get {
                return ResourceManager.GetString("Log_GetNearIntraFrameFinished", resourceCulture);
            }
        }
        
        internal static string Log_GetNearIntraFrameStarted {
            get {
                return ResourceManager.GetString("Log_GetNearIntraFrameStarted", resourceCulture);
            }
        }
        
        internal static string Log_GoToFileWithFrame {
            get {
                return ResourceManager.GetString("Log_GoToFileWithFrame", resourceCulture);
            }
        }
        
        internal static string Log_GoToFileWithoutFrame {
            get {
                return ResourceManager.GetString("Log_GoToFileWithoutFrame", resourceCulture);
            }
        }
        
        internal static string Log_MissingFileDetected {
            get {
                return ResourceManager.GetString("Log_MissingFileDetected", resourceCulture);
            }
        }
        
        internal static string Log_NamePriorityPattern {
            get {
                return ResourceManager.GetString("Log_NamePriorityPattern", resourceCulture);
            }
        }
        
        internal static string Log_OpenFile {
            get {
                return ResourceManager.GetString("Log_OpenFile", resourceCulture);
            }
        }
        
        internal static string Log_PreloadPoolLoadForcedTermination {
            get {
                return ResourceManager.GetString("Log_PreloadPoolLoadForcedTermination", resourceCulture);
            }
        }
        
        internal static string Log_PreloadPoolLoadInit {
            get {
                return ResourceManager.GetString("Log_PreloadPoolLoadInit", resourceCulture);
            }
        }
        
        internal static string Log_SourceStreamFilesLoad {
            get {
                return ResourceManager.GetString("Log_SourceStreamFilesLoad", resourceCulture);
            }
        }
        
        internal static string Log_StreamParametersChanged {
            get {
                return ResourceManager.GetString("Log_StreamParametersChanged", resourceCulture);
            }
        }
        
        internal static string Log_StreamRequestSended {
            get {
                return ResourceManager.GetString("Log_StreamRequestSended", resourceCulture);
            }
        }
        
        internal static string Log_SwapNativeStreamWaiting {
            get {
                return ResourceManager.GetString("Log_SwapNativeStreamWaiting", resourceCulture);
            }
        }
        
        internal static string Log_TimeIncreasingViolation {
            get {
                return ResourceManager.GetString("Log_TimeIncreasingViolation", resourceCulture);
            }
        }
        
        internal static string Log_TimestampIncreasingViolation {
            get {
                return ResourceManager.GetString("Log_TimestampIncreasingViolation", resourceCulture);
            }
        }
        
        internal static string Log_UpdateCloseTimetag {
            get {
                return ResourceManager.GetString("Log_UpdateCloseTimetag", resourceCulture);
            }
        }
        
        internal static string not {
            get {
                return ResourceManager.GetString("not", resourceCulture);
            }
        }
        
        internal static string NotDone {
            get {
                return ResourceManager.GetString("NotDone", resourceCulture);
            }
        }
        
        internal static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
    }
}
