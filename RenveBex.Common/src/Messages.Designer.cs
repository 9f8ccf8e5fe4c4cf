namespace RenveBex.Common {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenveBex.Common.Messages", typeof(Messages).Assembly);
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
        
        /// <summary>
        /// Talk cannot start because another device holds the talk mode.
        /// </summary>
        internal static string TalkModeIsBusy {
            get {
                return ResourceManager.GetString("TalkModeIsBusy", resourceCulture);
            }
        }
        
        internal static string TalkModeInitError {
            get {
                return ResourceManager.GetString("TalkModeInitError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Format string; {0} is the audio format that talk does not support.
        /// </summary>
        internal static string TalkModeIsNotSupported {
            get {
                return ResourceManager.GetString("TalkModeIsNotSupported", resourceCulture);
            }
        }
    }
}
