/*
 * Holds one device event and converts it to and from UTF-8 JSON. The byte constructor decodes the
 * text, deserializes it into a dictionary and copies each recognised key into a property, while
 * GetBytes builds JSON from the same properties. Parse failures surface as
 * DeviceEventMessageParseException and pack failures as DeviceEventMessagePackException, each
 * wrapping the original error. ExtraData and UtcEventDateTime are neither read nor written by this
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using log4net;

namespace Peldatro.DeviceStreamReceptionInterface.EventMonitoring
{
    public class DeviceEventMessage
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Fixed culture, so date text is read and written the same way whatever the host culture
        /// is; it is used with DATE_TIME_FORMAT in both directions.
        /// </summary>
        private static readonly CultureInfo dateTimeCulture = new CultureInfo("ru-RU");

        public const string APARTMENT_NUMBER_PARAMETER_NAME = "ApartmentNo";
        public const string RFID_PARAMETER_NAME = "RFID";
        public const string DOOR_CODE_PARAMETER_NAME = "DoorCode";
        public const string DOOR_INDEX_PARAMETER_NAME = "DoorIndex";

        /// <summary>
        /// Eight-digit year-month-day, a space, then 24-hour time with seconds; it carries no time
        /// zone.
        /// </summary>
        private const string DATE_TIME_FORMAT = "yyyyMMdd HH:mm:ss";

        public DeviceEventType EventType { get; set; }
        public Dictionary<string, object> ExtraData { get; } = new Dictionary<string, object>();
        public string EventId { get; set; }
        public byte[] DeviceMac { get; set; }
        public DateTime EventDateTime { get; set; } = DateTime.Now;
        public DateTime UtcEventDateTime { get; set; } = DateTime.UtcNow;
        public bool IsEventBeginning { get; set; }
        public string ScreenshotFile { get; set; }

        public DeviceEventMessage()
        {
        }

        public DeviceEventMessage(byte[] messageContent)
        {
            ParseContent(messageContent);
        }
        
        private void ParseContent(byte[] messageContent)
        {
            // This check is outside the wrapping try, so null bytes raise ArgumentNullException
            // directly rather than a parse exception.
            if (messageContent == null)
            {
                throw new ArgumentNullException("requestContent");
            }

            ParseContent(Encoding.UTF8.GetString(messageContent));
        }

        private void ParseContent(string stringContent)
        {
            try
            {
                // Inside the try, so an empty or null string ends up as
                // DeviceEventMessageParseException wrapping this exception.
                if (String.IsNullOrEmpty(stringContent))
                {
                    throw new ArgumentNullException("stringContent");
                }

                Dictionary<string, object> content = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(stringContent);

                foreach (string argName in content.Keys)
                {
                    // Keys match case-insensitively, so eventType and EVENTTYPE reach the same
                    // case; if both spellings appear, the one enumerated later overwrites.
                    string argNameLower = argName.ToLower();

                    switch (argNameLower)
                    {
                        case "eventtype":
                            DeviceEventType eventType;
                            // Accepts a member name, comma-separated names or a numeric string, so
                            // the number 48 that GetBytes writes for DoorOpen | LockOpen (16 + 32)
                            // parses back.
                            if (Enum.TryParse(Convert.ToString(content[argName]), out eventType))
                            {
                                this.EventType = eventType;
                            }
                            else
                            {
                                throw new VideoSource.DataConvertException("EventType", content[argName].GetType().ToString(), typeof(DeviceEventType).ToString());
                            }
                            break;

                        case "eventid":
                            this.EventId = Convert.ToString(content[argName]);
                            break;

                        case "eventdatetime":
                            DateTime dateTime;
                            // Only the exact DATE_TIME_FORMAT layout is accepted, and AssumeLocal
                            // marks the result as local time; any other layout aborts the whole
                            // parse.
                            if (DateTime.TryParseExact(Convert.ToString(content[argName]), DeviceEventMessage.DATE_TIME_FORMAT, DeviceEventMessage.dateTimeCulture, DateTimeStyles.AssumeLocal, out dateTime))
                            {
                                EventDateTime = dateTime;
                            }
                            else
                            {
                                throw new VideoSource.DataConvertException("EventDateTime", content[argName].GetType().ToString(), typeof(DateTime).ToString());
                            }
                            break;

                        case "iseventbeginning":
                            this.IsEventBeginning = Convert.ToBoolean(content[argName]);
                            break;

                        case "devicemac":
                            this.DeviceMac = MACAddress.StringToMacAddress(Convert.ToString(content[argName]));
                            break;

                        case "screenshotfile":
                            this.ScreenshotFile = Convert.ToString(content[argName]);
                            break;

                        default:
                            // Unknown keys are only logged, so extra fields from a device never
                            // fail the parse.
                            DeviceEventMessage.log.WarnFormat(LogMessages.Log_DeviceEventMessageUnknownParameter, argName, stringContent);
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Keeps the raw text; because this runs from the constructor, a failure on any key
                // means no instance is returned.
                throw new DeviceEventMessageParseException(stringContent, ex);
            }
        }

        public byte[] GetBytes()
        {
            try
            {
                // EventType is written as its integer value and EventDateTime in the format and
                // culture the parser expects, so the output parses back; every slash is then
                // escaped, e.g. a/b.jpg becomes a\/b.jpg, which JSON readers decode to the
                // original.
                string json = new JavaScriptSerializer().Serialize(new
                {
                    EventType,
                    EventId,
                    EventDateTime = this.EventDateTime.ToString(DeviceEventMessage.DATE_TIME_FORMAT, DeviceEventMessage.dateTimeCulture),
                    IsEventBeginning,
                    DeviceMac = MACAddress.MacAddressToString(DeviceMac, ""),
                    ScreenshotFile,
                }).Replace("/", "\\/");
                return Encoding.UTF8.GetBytes(json);
            }
            catch (Exception ex)
            {
                // The event type and MAC are attached to the rethrown error for context.
                throw new DeviceEventMessagePackException(EventType, DeviceMac, ex);
            }
        }
    }    
}
