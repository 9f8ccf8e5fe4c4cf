namespace LogViewer {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ErrorMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LogViewer.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        internal static string ExcelNotFoundException {
            get {
                return ResourceManager.GetString("ExcelNotFoundException", resourceCulture);
            }
        }
        internal static string ExportLogException {
            get {
                return ResourceManager.GetString("ExportLogException", resourceCulture);
            }
        }
        internal static string LogViewerInitCamListException {
            get {
                return ResourceManager.GetString("LogViewerInitCamListException", resourceCulture);
            }
        }
        internal static string LogViewerInitException {
            get {
                return ResourceManager.GetString("LogViewerInitException", resourceCulture);
            }
        }
        internal static string LogViewerInitLogKeeperSettingsException {
            get {
                return ResourceManager.GetString("LogViewerInitLogKeeperSettingsException", resourceCulture);
            }
        }
        internal static string LogViewerInitMessageTypeException {
            get {
                return ResourceManager.GetString("LogViewerInitMessageTypeException", resourceCulture);
            }
        }
        internal static string LogViewerShowException {
            get {
                return ResourceManager.GetString("LogViewerShowException", resourceCulture);
            }
        }
    }
}
