namespace Peldatro.MotionDetection {
    /// <summary>
    ///   Strongly typed resource class for the motion detector's log texts and state names (Messages.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Messages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Peldatro.MotionDetection.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string Log_AbortThreadAlarmListener {
            get {
                return ResourceManager.GetString("Log_AbortThreadAlarmListener", resourceCulture);
            }
        }

        public static string Log_BeginMethod {
            get {
                return ResourceManager.GetString("Log_BeginMethod", resourceCulture);
            }
        }

        public static string Log_CancelDisposeOperation {
            get {
                return ResourceManager.GetString("Log_CancelDisposeOperation", resourceCulture);
            }
        }

        public static string Log_CancelOperation {
            get {
                return ResourceManager.GetString("Log_CancelOperation", resourceCulture);
            }
        }

        public static string Log_CancelStartOperation {
            get {
                return ResourceManager.GetString("Log_CancelStartOperation", resourceCulture);
            }
        }

        public static string Log_CancelStopOperation {
            get {
                return ResourceManager.GetString("Log_CancelStopOperation", resourceCulture);
            }
        }

        public static string Log_ConnectingDoneInputDetection {
            get {
                return ResourceManager.GetString("Log_ConnectingDoneInputDetection", resourceCulture);
            }
        }

        public static string Log_ConnectingDoneMotionDetector {
            get {
                return ResourceManager.GetString("Log_ConnectingDoneMotionDetector", resourceCulture);
            }
        }

        public static string Log_ConnectingDoneMotionDetectorPort {
            get {
                return ResourceManager.GetString("Log_ConnectingDoneMotionDetectorPort", resourceCulture);
            }
        }

        public static string Log_ConnectingRequestInputDetection {
            get {
                return ResourceManager.GetString("Log_ConnectingRequestInputDetection", resourceCulture);
            }
        }

        public static string Log_ConnectingRequestMotionDetector {
            get {
                return ResourceManager.GetString("Log_ConnectingRequestMotionDetector", resourceCulture);
            }
        }

        public static string Log_ConnectingRequestMotionDetectorPort {
            get {
                return ResourceManager.GetString("Log_ConnectingRequestMotionDetectorPort", resourceCulture);
            }
        }

        public static string Log_EndMethod {
            get {
                return ResourceManager.GetString("Log_EndMethod", resourceCulture);
            }
        }

        public static string Log_StartThreadAlarmListener {
            get {
                return ResourceManager.GetString("Log_StartThreadAlarmListener", resourceCulture);
            }
        }

        public static string Log_StopThreadAlarmListener {
            get {
                return ResourceManager.GetString("Log_StopThreadAlarmListener", resourceCulture);
            }
        }

        public static string Log_SubscribeToEvent {
            get {
                return ResourceManager.GetString("Log_SubscribeToEvent", resourceCulture);
            }
        }

        public static string Log_TotalDetectionArea {
            get {
                return ResourceManager.GetString("Log_TotalDetectionArea", resourceCulture);
            }
        }

        public static string Log_UnSubscribeToEvent {
            get {
                return ResourceManager.GetString("Log_UnSubscribeToEvent", resourceCulture);
            }
        }
    }
}
