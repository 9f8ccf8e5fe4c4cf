namespace Peldatro.VideoCamRecord {
    /// <summary>
    ///   Строки журнала (log4net) записи, из LogMessages.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LogMessages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.VideoCamRecord.LogMessages", typeof(LogMessages).Assembly);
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
        
        internal static string DR_AddHungTaskIOManager {
            get {
                return ResourceManager.GetString("DR_AddHungTaskIOManager", resourceCulture);
            }
        }
        
        internal static string DR_CancelStopRecord {
            get {
                return ResourceManager.GetString("DR_CancelStopRecord", resourceCulture);
            }
        }
        
        internal static string DR_CloseFileAborted {
            get {
                return ResourceManager.GetString("DR_CloseFileAborted", resourceCulture);
            }
        }
        
        internal static string DR_CloseFileFinish {
            get {
                return ResourceManager.GetString("DR_CloseFileFinish", resourceCulture);
            }
        }
        
        internal static string DR_CloseFileStart {
            get {
                return ResourceManager.GetString("DR_CloseFileStart", resourceCulture);
            }
        }
        
        internal static string DR_CreateFileAborted {
            get {
                return ResourceManager.GetString("DR_CreateFileAborted", resourceCulture);
            }
        }
        
        internal static string DR_CreateFileFinish {
            get {
                return ResourceManager.GetString("DR_CreateFileFinish", resourceCulture);
            }
        }
        
        internal static string DR_CreateFileStart {
            get {
                return ResourceManager.GetString("DR_CreateFileStart", resourceCulture);
            }
        }
        
        internal static string DR_IOErrorsEncountered {
            get {
                return ResourceManager.GetString("DR_IOErrorsEncountered", resourceCulture);
            }
        }
        
        internal static string DR_RemoveHungTaskIOManager {
            get {
                return ResourceManager.GetString("DR_RemoveHungTaskIOManager", resourceCulture);
            }
        }
        
        internal static string DR_StartRecord {
            get {
                return ResourceManager.GetString("DR_StartRecord", resourceCulture);
            }
        }
        
        internal static string DR_StopRecord {
            get {
                return ResourceManager.GetString("DR_StopRecord", resourceCulture);
            }
        }
        
        internal static string DR_WaitTaskIOTimeout {
            get {
                return ResourceManager.GetString("DR_WaitTaskIOTimeout", resourceCulture);
            }
        }
        
        internal static string ObjectDisposing {
            get {
                return ResourceManager.GetString("ObjectDisposing", resourceCulture);
            }
        }
        
        internal static string RMan_AlarmEventReceived {
            get {
                return ResourceManager.GetString("RMan_AlarmEventReceived", resourceCulture);
            }
        }
        
        internal static string RMan_WorkThreadStarted {
            get {
                return ResourceManager.GetString("RMan_WorkThreadStarted", resourceCulture);
            }
        }
        
        internal static string RMan_WorkThreadStopped {
            get {
                return ResourceManager.GetString("RMan_WorkThreadStopped", resourceCulture);
            }
        }
        
        internal static string ThreadAborted {
            get {
                return ResourceManager.GetString("ThreadAborted", resourceCulture);
            }
        }
        
        internal static string ThreadAborting {
            get {
                return ResourceManager.GetString("ThreadAborting", resourceCulture);
            }
        }
        
        internal static string ThreadCancelled {
            get {
                return ResourceManager.GetString("ThreadCancelled", resourceCulture);
            }
        }
        
        internal static string ThreadFinished {
            get {
                return ResourceManager.GetString("ThreadFinished", resourceCulture);
            }
        }
        
        internal static string ThreadStarted {
            get {
                return ResourceManager.GetString("ThreadStarted", resourceCulture);
            }
        }
    }
}
