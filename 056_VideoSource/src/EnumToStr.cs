using System;
using Peldatro.ApplicationLog;

namespace VideoSource
{
    /// <summary>
    /// Maps event types to localized names and back.
    /// </summary>
    public class EnumToStr
    {
        public static string TypeToString(EventType type)
        {
            switch (type)
            {
                case EventType.CamConnectionEventType:
                    return EventTypeStr.CamConnectionEventType;
                case EventType.DeviceAddRemoveEventType:
                    return EventTypeStr.DeviceAddRemoveEventType;
                case EventType.ChangeSettingsEventType:
                    return EventTypeStr.ChangeSettingsEventType;
                case EventType.CamMotionAlarmEventType:
                    return EventTypeStr.CamMotionAlarmEventType;
                case EventType.CamSensorAlarmEventType:
                    return EventTypeStr.CamSensorAlarmEventType;
                case EventType.CamAdvancedMotionAlarmEventType:
                    return EventTypeStr.CamAdvancedMotionAlarmEventType;
                case EventType.CamRegionEntranceAlarmEventType:
                    return EventTypeStr.CamRegionEntranceAlarmEventType;
                case EventType.CamRegionExitAlarmEventType:
                    return EventTypeStr.CamRegionExitAlarmEventType;
                case EventType.CamTamperAlarmEventType:
                    return EventTypeStr.CamTamperAlarmEventType;
                case EventType.CamLineCrossingAlarmEventType:
                    return EventTypeStr.CamLineCrossingAlarmEventType;
                case EventType.CamLoiteringAlarmEventType:
                    return EventTypeStr.CamLoiteringAlarmEventType;
                case EventType.CamHumanAlarmEventType:
                    return EventTypeStr.CamHumanAlarmEventType;
                case EventType.CamPeopleCountingEventType:
                    return EventTypeStr.CamPeopleCountingEventType;
                case EventType.CamPeopleCountingInAlarmEventType:
                    return EventTypeStr.CamPeopleCountingInAlarmEventType;
                case EventType.CamPeopleCountingOutAlarmEventType:
                    return EventTypeStr.CamPeopleCountingOutAlarmEventType;
                case EventType.CamPeopleCountingSumAlarmEventType:
                    return EventTypeStr.CamPeopleCountingSumAlarmEventType;
                case EventType.CamPeopleCountingCapacityAlarmEventType:
                    return EventTypeStr.CamPeopleCountingCapacityAlarmEventType;
                case EventType.CamFaceDetectorEventType:
                    return EventTypeStr.CamFaceDetectorEventType;
                case EventType.CamNoFaceMaskDetectorEventType:
                    return EventTypeStr.CamNoFaceMaskDetectorEventType;
                case EventType.CamHighTemperatureDetectorEventType:
                    return EventTypeStr.CamHighTemperatureDetectorEventType;
                case EventType.CallButtonAlarmEventType:
                    return EventTypeStr.CallButtonAlarmEventType;
                case EventType.CamVideoLossAlarmEventType:
                    return EventTypeStr.CamVideoLossAlarmEventType;
                case EventType.CamNetworkErrAlarmEventType:
                    return EventTypeStr.CamNetworkErrAlarmEventType;
                case EventType.SystemEventType:
                    return EventTypeStr.SystemEventType;
                case EventType.UserActionEventType:
                    return EventTypeStr.UserActionEventType;
                case EventType.TestEventType:
                    return EventTypeStr.TestEventType;
                case EventType.CamAuthEventName:
                    return EventTypeStr.CamAuthEventName;
                case EventType.GroupFirmwareUpdateStartEventName:
                    return EventTypeStr.GroupFirmwareUpdateStartEventName;
                case EventType.GroupFirmwareUpdateFinishEventName:
                    return EventTypeStr.GroupFirmwareUpdateFinishEventName;
                case EventType.CamFirmwareUpdateStartEventName:
                    return EventTypeStr.CamFirmwareUpdateStartEventName;
                case EventType.CamFirmwareUpdateFinishEventName:
                    return EventTypeStr.CamFirmwareUpdateFinishEventName;
                case EventType.TemplateLoadingStartEventName:
                    return EventTypeStr.TemplateLoadingStartEventName;
                case EventType.TemplateLoadingFinishEventName:
                    return EventTypeStr.TemplateLoadingFinishEventName;
                case EventType.CamResetSettingsEventName:
                    return EventTypeStr.CamResetSettingsEventName;
                case EventType.CamRebootEventName:
                    return EventTypeStr.CamRebootEventName;
                case EventType.SettingsEventType:
                    return EventTypeStr.SettingsEventType;
                case EventType.AllEventType:
                    return EventTypeStr.AllEventType;
                case EventType.ZenrorelCheckConnection:
                    return EventTypeStr.ZenrorelCheckConnection;
                case EventType.AudioMotionAlarmEventType:
                    return EventTypeStr.AudioMotionAlarmEventType;
                default:
                    // Any type not listed here, including UndefinedEventType, gives an empty
                    // string.
                    return "";
            }
        }

        /// <summary>
        /// This reverse lookup depends on the current culture's strings. When two types share one
        /// name, the first in enum order wins.
        /// </summary>
        public static EventType StringToType(string str)
        {
            foreach (EventType type in Enum.GetValues(typeof (EventType)))
            {
                if (str == TypeToString(type))
                {
                    return type;
                }
            }

            // This is also returned for null or unknown text.
            return EventType.UndefinedEventType;
        }
    }
}
