/*
 * Maps application-log event types to display strings and back. TypeToString is a switch from
 * EventType values to constants in EventTypeStr. StringToType inverts it by walking every
 * EventType value and returning the first one whose TypeToString result equals the input, so only
 * the switch needs editing to keep both directions in step. Types missing from the switch map to
 * an empty string, and strings with no match come back as EventType.Empty.
 */
using System;
using Peldatro.ApplicationLog;

namespace VideoSource
{
    public class EnumToStr
    {
        /// <summary>
        /// Some cases map to constants with different names, e.g. CamFaceAlarm gives
        /// CamFaceDetectorEventType and CamAuth gives CamAuthEventName. A new EventType needs its
        /// own case here, or it yields the empty string and StringToType cannot return it.
        /// </summary>
        public static string TypeToString(EventType type)
        {
            switch (type)
            {
                case EventType.CamConnection:
                    return EventTypeStr.CamConnectionEventType;
                case EventType.DeviceAddRemove:
                    return EventTypeStr.DeviceAddRemoveEventType;
                case EventType.ChangeSettings:
                    return EventTypeStr.ChangeSettingsEventType;
                case EventType.CamMotionAlarm:
                    return EventTypeStr.CamMotionAlarmEventType;
                case EventType.CamSensorAlarm:
                    return EventTypeStr.CamSensorAlarmEventType;
                case EventType.CamAdvancedMotionAlarm:
                    return EventTypeStr.CamAdvancedMotionAlarmEventType;
                case EventType.CamRegionEntranceAlarm:
                    return EventTypeStr.CamRegionEntranceAlarmEventType;
                case EventType.CamRegionExitAlarm:
                    return EventTypeStr.CamRegionExitAlarmEventType;
                case EventType.CamTamperAlarm:
                    return EventTypeStr.CamTamperAlarmEventType;
                case EventType.CamLineCrossingAlarm:
                    return EventTypeStr.CamLineCrossingAlarmEventType;
                case EventType.CamLoiteringAlarm:
                    return EventTypeStr.CamLoiteringAlarmEventType;
                case EventType.CamHumanAlarm:
                    return EventTypeStr.CamHumanAlarmEventType;
                case EventType.CamPeopleCounting:
                    return EventTypeStr.CamPeopleCountingEventType;
                case EventType.CamPeopleCountingInAlarm:
                    return EventTypeStr.CamPeopleCountingInAlarmEventType;
                case EventType.CamPeopleCountingOutAlarm:
                    return EventTypeStr.CamPeopleCountingOutAlarmEventType;
                case EventType.CamPeopleCountingSumAlarm:
                    return EventTypeStr.CamPeopleCountingSumAlarmEventType;
                case EventType.CamPeopleCountingCapacityAlarm:
                    return EventTypeStr.CamPeopleCountingCapacityAlarmEventType;
                case EventType.CamFaceAlarm:
                    return EventTypeStr.CamFaceDetectorEventType;
                case EventType.CamNoFaceMaskAlarm:
                    return EventTypeStr.CamNoFaceMaskDetectorEventType;
                case EventType.CamHighTemperatureAlarm:
                    return EventTypeStr.CamHighTemperatureDetectorEventType;
                case EventType.CallButton:
                    return EventTypeStr.CallButtonAlarmEventType;
                case EventType.CamVideoLoss:
                    return EventTypeStr.CamVideoLossAlarmEventType;
                case EventType.CamNetworkErr:
                    return EventTypeStr.CamNetworkErrAlarmEventType;
                case EventType.System:
                    return EventTypeStr.SystemEventType;
                case EventType.UserAction:
                    return EventTypeStr.UserActionEventType;
                case EventType.TestEvent:
                    return EventTypeStr.TestEventType;
                case EventType.CamAuth:
                    return EventTypeStr.CamAuthEventName;
                case EventType.GroupFirmwareUpdateStart:
                    return EventTypeStr.GroupFirmwareUpdateStartEventName;
                case EventType.GroupFirmwareUpdateFinish:
                    return EventTypeStr.GroupFirmwareUpdateFinishEventName;
                case EventType.CamFirmwareUpdateStart:
                    return EventTypeStr.CamFirmwareUpdateStartEventName;
                case EventType.CamFirmwareUpdateFinish:
                    return EventTypeStr.CamFirmwareUpdateFinishEventName;
                case EventType.TemplateLoadingStart:
                    return EventTypeStr.TemplateLoadingStartEventName;
                case EventType.TemplateLoadingFinish:
                    return EventTypeStr.TemplateLoadingFinishEventName;
                case EventType.CamResetSettings:
                    return EventTypeStr.CamResetSettingsEventName;
                case EventType.CamReboot:
                    return EventTypeStr.CamRebootEventName;
                case EventType.SettingsEvent:
                    return EventTypeStr.SettingsEventType;
                case EventType.All:
                    return EventTypeStr.AllEventType;
                case EventType.ZenrorelCheckConnection:
                    return EventTypeStr.ZenrorelCheckConnection;
                case EventType.CamAudioMotionAlarm:
                    return EventTypeStr.AudioMotionAlarmEventType;
                default:
                    // Any type not listed here, including Empty, gives an empty
                    // string.
                    return "";
            }
        }

        /// <summary>
        /// This is a linear search that calls TypeToString once per EventType value, in the order
        /// Enum.GetValues returns them. If two types map to the same string, the first in that
        /// order wins. An empty input matches whichever unmapped type comes first.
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

            // No value's mapped string equalled the input.
            return EventType.Empty;
        }
    }
}
