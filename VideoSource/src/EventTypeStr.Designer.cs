namespace VideoSource {
    /// <summary>
    ///   Strongly typed resource class for the names of the event types.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class EventTypeStr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal EventTypeStr() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VideoSource.EventTypeStr", typeof(EventTypeStr).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AllEventType {
            get {
                return ResourceManager.GetString("AllEventType", resourceCulture);
            }
        }

        public static string AudioMotionAlarmEventType {
            get {
                return ResourceManager.GetString("AudioMotionAlarmEventType", resourceCulture);
            }
        }

        public static string CallButtonAlarmEventType {
            get {
                return ResourceManager.GetString("CallButtonAlarmEventType", resourceCulture);
            }
        }

        public static string CamAdvancedMotionAlarmEventType {
            get {
                return ResourceManager.GetString("CamAdvancedMotionAlarmEventType", resourceCulture);
            }
        }

        public static string CamAuthEventName {
            get {
                return ResourceManager.GetString("CamAuthEventName", resourceCulture);
            }
        }

        public static string CamConnectionEventType {
            get {
                return ResourceManager.GetString("CamConnectionEventType", resourceCulture);
            }
        }

        public static string CamFaceDetectorEventType {
            get {
                return ResourceManager.GetString("CamFaceDetectorEventType", resourceCulture);
            }
        }

        public static string CamFirmwareUpdateFinishEventName {
            get {
                return ResourceManager.GetString("CamFirmwareUpdateFinishEventName", resourceCulture);
            }
        }

        public static string CamFirmwareUpdateStartEventName {
            get {
                return ResourceManager.GetString("CamFirmwareUpdateStartEventName", resourceCulture);
            }
        }

        public static string CamHighTemperatureDetectorEventType {
            get {
                return ResourceManager.GetString("CamHighTemperatureDetectorEventType", resourceCulture);
            }
        }

        public static string CamHumanAlarmEventType {
            get {
                return ResourceManager.GetString("CamHumanAlarmEventType", resourceCulture);
            }
        }

        public static string CamLineCrossingAlarmEventType {
            get {
                return ResourceManager.GetString("CamLineCrossingAlarmEventType", resourceCulture);
            }
        }

        public static string CamLoiteringAlarmEventType {
            get {
                return ResourceManager.GetString("CamLoiteringAlarmEventType", resourceCulture);
            }
        }

        public static string CamMotionAlarmEventType {
            get {
                return ResourceManager.GetString("CamMotionAlarmEventType", resourceCulture);
            }
        }

        public static string CamNetworkErrAlarmEventType {
            get {
                return ResourceManager.GetString("CamNetworkErrAlarmEventType", resourceCulture);
            }
        }

        public static string CamNoFaceMaskDetectorEventType {
            get {
                return ResourceManager.GetString("CamNoFaceMaskDetectorEventType", resourceCulture);
            }
        }

        public static string CamPeopleCountingCapacityAlarmEventType {
            get {
                return ResourceManager.GetString("CamPeopleCountingCapacityAlarmEventType", resourceCulture);
            }
        }

        public static string CamPeopleCountingEventType {
            get {
                return ResourceManager.GetString("CamPeopleCountingEventType", resourceCulture);
            }
        }

        public static string CamPeopleCountingInAlarmEventType {
            get {
                return ResourceManager.GetString("CamPeopleCountingInAlarmEventType", resourceCulture);
            }
        }

        public static string CamPeopleCountingOutAlarmEventType {
            get {
                return ResourceManager.GetString("CamPeopleCountingOutAlarmEventType", resourceCulture);
            }
        }

        public static string CamPeopleCountingSumAlarmEventType {
            get {
                return ResourceManager.GetString("CamPeopleCountingSumAlarmEventType", resourceCulture);
            }
        }

        public static string CamRebootEventName {
            get {
                return ResourceManager.GetString("CamRebootEventName", resourceCulture);
            }
        }

        public static string CamRegionEntranceAlarmEventType {
            get {
                return ResourceManager.GetString("CamRegionEntranceAlarmEventType", resourceCulture);
            }
        }

        public static string CamRegionExitAlarmEventType {
            get {
                return ResourceManager.GetString("CamRegionExitAlarmEventType", resourceCulture);
            }
        }

        public static string CamResetSettingsEventName {
            get {
                return ResourceManager.GetString("CamResetSettingsEventName", resourceCulture);
            }
        }

        public static string CamSensorAlarmEventType {
            get {
                return ResourceManager.GetString("CamSensorAlarmEventType", resourceCulture);
            }
        }

        public static string CamTamperAlarmEventType {
            get {
                return ResourceManager.GetString("CamTamperAlarmEventType", resourceCulture);
            }
        }

        public static string CamVideoLossAlarmEventType {
            get {
                return ResourceManager.GetString("CamVideoLossAlarmEventType", resourceCulture);
            }
        }

        public static string ChangeSettingsEventType {
            get {
                return ResourceManager.GetString("ChangeSettingsEventType", resourceCulture);
            }
        }

        public static string DeviceAddRemoveEventType {
            get {
                return ResourceManager.GetString("DeviceAddRemoveEventType", resourceCulture);
            }
        }

        public static string GroupFirmwareUpdateFinishEventName {
            get {
                return ResourceManager.GetString("GroupFirmwareUpdateFinishEventName", resourceCulture);
            }
        }

        public static string GroupFirmwareUpdateStartEventName {
            get {
                return ResourceManager.GetString("GroupFirmwareUpdateStartEventName", resourceCulture);
            }
        }

        public static string SettingsEventType {
            get {
                return ResourceManager.GetString("SettingsEventType", resourceCulture);
            }
        }

        public static string SystemEventType {
            get {
                return ResourceManager.GetString("SystemEventType", resourceCulture);
            }
        }

        public static string TemplateLoadingFinishEventName {
            get {
                return ResourceManager.GetString("TemplateLoadingFinishEventName", resourceCulture);
            }
        }

        public static string TemplateLoadingStartEventName {
            get {
                return ResourceManager.GetString("TemplateLoadingStartEventName", resourceCulture);
            }
        }

        public static string TestEventType {
            get {
                return ResourceManager.GetString("TestEventType", resourceCulture);
            }
        }

        public static string UserActionEventType {
            get {
                return ResourceManager.GetString("UserActionEventType", resourceCulture);
            }
        }

        public static string ZenrorelCheckConnection {
            get {
                return ResourceManager.GetString("ZenrorelCheckConnection", resourceCulture);
            }
        }
    }
}
