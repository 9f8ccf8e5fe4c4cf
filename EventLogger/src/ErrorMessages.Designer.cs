namespace EventLogger {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EventLogger.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        
        internal static string LoggerCopyDatabaseException {
            get {
                return ResourceManager.GetString("LoggerCopyDatabaseException", resourceCulture);
            }
        }
        
        internal static string LoggerDataBaseConnectionException {
            get {
                return ResourceManager.GetString("LoggerDataBaseConnectionException", resourceCulture);
            }
        }
        
        /// <summary>
        /// Format string: {0} is the operation, {1} the database name.
        /// </summary>
        internal static string LoggerDatabaseOperationException {
            get {
                return ResourceManager.GetString("LoggerDatabaseOperationException", resourceCulture);
            }
        }
        
        internal static string LoggerTableCreateException {
            get {
                return ResourceManager.GetString("LoggerTableCreateException", resourceCulture);
            }
        }
    }
}
