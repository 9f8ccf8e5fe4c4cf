namespace Peldatro.WebSourceView {
    using System;

    /// <summary>
    ///   Strongly typed resource class for the ErrorMessages strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ErrorMessages() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Peldatro.WebSourceView.ErrorMessages", typeof(ErrorMessages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string RtspSourceCreateException {
            get { return ResourceManager.GetString("RtspSourceCreateException", resourceCulture); }
        }

        internal static string RtspSourceStartException {
            get { return ResourceManager.GetString("RtspSourceStartException", resourceCulture); }
        }

        internal static string HttpSourceCreateException {
            get { return ResourceManager.GetString("HttpSourceCreateException", resourceCulture); }
        }

        internal static string SetVideoFrameTypeException {
            get { return ResourceManager.GetString("SetVideoFrameTypeException", resourceCulture); }
        }

        internal static string VideoExtraDataGetException {
            get { return ResourceManager.GetString("VideoExtraDataGetException", resourceCulture); }
        }

        internal static string UnknownStreamVideoFormatException {
            get { return ResourceManager.GetString("UnknownStreamVideoFormatException", resourceCulture); }
        }

        internal static string ConnectionLimitException {
            get { return ResourceManager.GetString("ConnectionLimitException", resourceCulture); }
        }
    }
}
