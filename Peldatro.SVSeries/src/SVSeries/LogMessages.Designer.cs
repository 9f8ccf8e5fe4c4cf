namespace Peldatro.SVSeries {
    /// <summary>
    ///   Strongly typed resource class for the LogMessages.resx strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.SVSeries.LogMessages", typeof(LogMessages).Assembly);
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

        internal static string Log_DeviceFirmwareVersion {
            get {
                return ResourceManager.GetString("Log_DeviceFirmwareVersion", resourceCulture);
            }
        }

        internal static string Log_FirmwareFileUploadStart {
            get {
                return ResourceManager.GetString("Log_FirmwareFileUploadStart", resourceCulture);
            }
        }

        internal static string Log_FirmwareFileUploadFinish {
            get {
                return ResourceManager.GetString("Log_FirmwareFileUploadFinish", resourceCulture);
            }
        }

        internal static string Log_UndefinedDeviceRights {
            get {
                return ResourceManager.GetString("Log_UndefinedDeviceRights", resourceCulture);
            }
        }
    }
}
