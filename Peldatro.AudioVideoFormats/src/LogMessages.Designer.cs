namespace Peldatro.AudioVideoFormats {
    /// <summary>
    ///   Strongly typed resource class for the log message texts (LogMessages.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LogMessages() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.AudioVideoFormats.LogMessages", typeof(LogMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a string like "Parameter {0} = {1} is out of its range [{2}; {3}]; parsing stopped.".
        /// </summary>
        internal static string Log_ParameterNotCorrespondToConstraints {
            get {
                return ResourceManager.GetString("Log_ParameterNotCorrespondToConstraints", resourceCulture);
            }
        }
    }
}
