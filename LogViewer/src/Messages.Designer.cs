namespace LogViewer {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Messages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Messages() {
        }
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LogViewer.Messages", typeof(Messages).Assembly);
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
        internal static string AllCameras {
            get {
                return ResourceManager.GetString("AllCameras", resourceCulture);
            }
        }
        internal static string AllEventType {
            get {
                return ResourceManager.GetString("AllEventType", resourceCulture);
            }
        }
        internal static string ChangeLogStoreConfirmMessage {
            get {
                return ResourceManager.GetString("ChangeLogStoreConfirmMessage", resourceCulture);
            }
        }
        internal static string DateAfterLesserDateBefore {
            get {
                return ResourceManager.GetString("DateAfterLesserDateBefore", resourceCulture);
            }
        }
        internal static string LogHeaderDateMessage {
            get {
                return ResourceManager.GetString("LogHeaderDateMessage", resourceCulture);
            }
        }
        internal static string LogHeaderDateMessage1 {
            get {
                return ResourceManager.GetString("LogHeaderDateMessage1", resourceCulture);
            }
        }
        internal static string MSExcelDontInstal {
            get {
                return ResourceManager.GetString("MSExcelDontInstal", resourceCulture);
            }
        }
        internal static string ProgressMessage {
            get {
                return ResourceManager.GetString("ProgressMessage", resourceCulture);
            }
        }
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
    }
}
