namespace Peldatro.Intercom.EventManagement {
    
    /// <summary>
    ///  Strongly-typed resource class of the event-log texts.
    /// </summary>
    internal class EventMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Peldatro.Intercom.EventManagement.EventMessages", typeof(EventMessages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        internal static string AuthFailed {
            get {
                return ResourceManager.GetString("AuthFailed", Culture);
            }
        }
        
        internal static string ConnectionLost {
            get {
                return ResourceManager.GetString("ConnectionLost", Culture);
            }
        }
        
        internal static string ConnectionRestored {
            get {
                return ResourceManager.GetString("ConnectionRestored", Culture);
            }
        }
        
        internal static string IntercomNetSettingsChangeFailed {
            get {
                return ResourceManager.GetString("IntercomNetSettingsChangeFailed", Culture);
            }
        }
        
        internal static string IntercomNetSettingsChangeFinished {
            get {
                return ResourceManager.GetString("IntercomNetSettingsChangeFinished", Culture);
            }
        }
        
        internal static string IntercomNetSettingsChangeStarted {
            get {
                return ResourceManager.GetString("IntercomNetSettingsChangeStarted", Culture);
            }
        }
        
        internal static string IntercomUploadFileFailed {
            get {
                return ResourceManager.GetString("IntercomUploadFileFailed", Culture);
            }
        }
        
        internal static string IntercomUploadFileFinished {
            get {
                return ResourceManager.GetString("IntercomUploadFileFinished", Culture);
            }
        }
        
        internal static string IntercomUploadFileStarted {
            get {
                return ResourceManager.GetString("IntercomUploadFileStarted", Culture);
            }
        }
    }
}
