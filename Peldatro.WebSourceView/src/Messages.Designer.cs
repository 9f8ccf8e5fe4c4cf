namespace Peldatro.WebSourceView {
    using System;

    /// <summary>
    ///   Strongly typed resource class for the Messages strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Messages() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Peldatro.WebSourceView.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Log_IntraFlagReset {
            get { return ResourceManager.GetString("Log_IntraFlagReset", resourceCulture); }
        }

        internal static string Log_BadVideoFrame {
            get { return ResourceManager.GetString("Log_BadVideoFrame", resourceCulture); }
        }

        internal static string Log_UnknownTypeVideoFrame {
            get { return ResourceManager.GetString("Log_UnknownTypeVideoFrame", resourceCulture); }
        }

        internal static string Log_AcceptVideoFrame {
            get { return ResourceManager.GetString("Log_AcceptVideoFrame", resourceCulture); }
        }

        internal static string Log_IntraFlagSet {
            get { return ResourceManager.GetString("Log_IntraFlagSet", resourceCulture); }
        }

        internal static string Log_DropVideoFrame {
            get { return ResourceManager.GetString("Log_DropVideoFrame", resourceCulture); }
        }

        internal static string StreamStartedMessageSendedFlagNotSet {
            get { return ResourceManager.GetString("StreamStartedMessageSendedFlagNotSet", resourceCulture); }
        }

        internal static string IntraFrameReceivedFlagNotSet {
            get { return ResourceManager.GetString("IntraFrameReceivedFlagNotSet", resourceCulture); }
        }

        internal static string Log_AudioTimestampReset {
            get { return ResourceManager.GetString("Log_AudioTimestampReset", resourceCulture); }
        }

        internal static string Log_DropAudioFrame {
            get { return ResourceManager.GetString("Log_DropAudioFrame", resourceCulture); }
        }

        internal static string Log_AcceptAudioFrame {
            get { return ResourceManager.GetString("Log_AcceptAudioFrame", resourceCulture); }
        }

        internal static string Log_DeviceAccessElapsed {
            get { return ResourceManager.GetString("Log_DeviceAccessElapsed", resourceCulture); }
        }

        internal static string VideoLostTimeoutExceed {
            get { return ResourceManager.GetString("VideoLostTimeoutExceed", resourceCulture); }
        }
    }
}
