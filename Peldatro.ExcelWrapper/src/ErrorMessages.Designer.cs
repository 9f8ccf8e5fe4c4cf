namespace Peldatro.ExcelWrapper {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ErrorMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal ErrorMessages() {
        }
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.ExcelWrapper.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        internal static string ReportTemplateFolderNotDefinedException {
            get {
                return ResourceManager.GetString("ReportTemplateFolderNotDefinedException", resourceCulture);
            }
        }
        internal static string ReportTemplateNotFoundException {
            get {
                return ResourceManager.GetString("ReportTemplateNotFoundException", resourceCulture);
            }
        }
        internal static string ExcelCallException {
            get {
                return ResourceManager.GetString("ExcelCallException", resourceCulture);
            }
        }
        internal static string ReportTemplateOpenException {
            get {
                return ResourceManager.GetString("ReportTemplateOpenException", resourceCulture);
            }
        }
        internal static string ExcelFileOpenException {
            get {
                return ResourceManager.GetString("ExcelFileOpenException", resourceCulture);
            }
        }
    }
}
