/*
 * Holds the data that describes a video-recording setup: each camera configuration with its
 * recording targets and supported record modes, application-wide settings with a weekly restart
 * schedule, lists of failed items, runtime camera status, external-event arguments and disk usage.
 * Configuration wraps a camera device and a list of BRCRecordDirectorySettings, and compares them
 * through Same, which leans on the hash-based Equals of those settings. AppSettings owns a
 * RestartSchedule made of RestartScheduleItem slots, and GetNearStartTime turns the enabled slots
 * into the next restart moment. Several types define equality by comparing GetHashCode results, so
 * changing a hash changes what counts as equal. ControlInterfaceDummy implements the control and
 * audio-detector service interfaces, and every one of its members throws.
 */
using Peldatro.Camera;
using Schedule;
using Peldatro.RecordStorage;
using VideoSource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ControlInterface
{
    /// <summary>
    /// One camera stream setup: the device, its group name, an identifier, the recording targets
    /// and a sound flag, plus a lazily built map of record modes the device supports.
    /// </summary>
    [Serializable]
    public class Configuration : ICloneable
    {
        /// <summary>
        /// Название потока/группы
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Экземпляр устройства, предоставляющий видеопоток.
        /// </summary>
        public Peldatro.Camera.IAMCamera Device { get; set; }

        /// <summary>
        /// Идентификатор конфигурации, типа "Configuration_{УИД}".
        /// </summary>
        public string ConfigurationID { get; set; } = null;

        /// <summary>
        /// Набор направлений для сохранения видеоданных. Представляют собой набор настроек для записи в указанное направление.
        /// </summary>
        public List<BRCRecordDirectorySettings> targets { get; set; }

        /// <summary>
        /// Excluded from serialization, so after deserialization it is null and the
        /// LocalizedRecordModes getter rebuilds it from Device.
        /// </summary>
        [NonSerialized]
        Dictionary<RecordType, string> localizedRecordModes = null;

        /// <summary>
        /// Доступные режимы записи видеопотоков.
        /// </summary>
        public Dictionary<RecordType, string> LocalizedRecordModes
        {
            // Builds the map on first read and returns the same instance afterwards; building
            // reads Device, so Device must be set before the first read.
            get
            {
                if (localizedRecordModes == null)
                {
                    // The dictionary is created before FillAvailableRecordModes runs because that
                    // method adds straight into this field.
                    localizedRecordModes = new Dictionary<RecordType, string>();
                    FillAvailableRecordModes();
                }
                return localizedRecordModes;
            }
            set
            {
                // A null or empty map is ignored, so the current map stays and an unset one will
                // still be built on the next read.
                if(value != null && value.Count > 0)
                {
                    localizedRecordModes = value;
                }
            }
        }

        /// <summary>
        /// Состояние устройства.
        /// </summary>
        public ConStatus CurentDeviceStatus;

        public bool bEnableSound;

        /// <summary>
        /// Leaves Device, targets and Group null; LocalizedRecordModes, Clone, Same and СreateID
        /// all dereference them, so they must be assigned before those are used.
        /// </summary>
        public Configuration() { }

        /// <summary>
        /// Group starts as an empty string, the status is taken from the device at this moment,
        /// targets starts empty and sound is on.
        /// </summary>
        public Configuration(IAMCamera device)
        {
            this.Group = "";
            Device = device;
            CurentDeviceStatus = device.status;
            targets = new List<BRCRecordDirectorySettings>();
            bEnableSound = true;
        }

        /// <summary>
        /// Runs the device constructor first, then replaces its empty group with the given one.
        /// </summary>
        public Configuration(IAMCamera device, string group) : this(device)
        {
            this.Group = group;
        }

        /// <summary>
        /// Walks every RecordType value and adds only the modes the device reports as supported, in
        /// enum order, each with a name from GetName that depends on whether the device is an
        /// intercom.
        /// </summary>
        void FillAvailableRecordModes()
        {
            bool isSupported = false;

            foreach (var item in Enum.GetValues(typeof(RecordType)))
            {
                switch ((RecordType)item)
                {
                    case RecordType.Permanent:
                        isSupported = true;
                        break;
                    case RecordType.VideoMotionDetected:
                        // Each case overwrites isSupported, so no value carries over from the
                        // previous enum member.
                        isSupported = Device.IsMotionDetectorSupport;
                        break;
                    case RecordType.Input:
                        // Input recording is offered when the device is an intercom or has a
                        // sensor; for example an intercom without a sensor still gets it.
                        isSupported = Device.IsIntercom || Device.IsSensorSupport;
                        break;
                    case RecordType.Sensor_Motion:
                        // Needs both an input source (intercom or sensor) and a motion detector;
                        // either one alone is not enough.
                        isSupported = (Device.IsIntercom || Device.IsSensorSupport) && Device.IsMotionDetectorSupport;
                        break;
                    case RecordType.DuplexAudioOn:
                        // Requires outgoing audio and excludes devices of type SM_Series even when
                        // they report outgoing audio.
                        isSupported = Device.IsOutAudioSupported && (Device.type != CamType.SM_Series);
                        break;
                    case RecordType.AudioDetector:
                        isSupported = Device.IsAudioSupported;
                        break;
                    case RecordType.AdvancedMotionDetector:
                        isSupported = Device.Capabilities.Alarms.AdvancedMotionDetectorSupported;
                        break;
                    case RecordType.RegionEntrace:
                        isSupported = Device.Capabilities.Alarms.RegionEntranceDetectorSupported;
                        break;
                    case RecordType.RegionExit:
                        isSupported = Device.Capabilities.Alarms.RegionExitDetectorSupported;
                        break;
                    case RecordType.Loitering:
                        isSupported = Device.Capabilities.Alarms.LoiteringDetectorSupported;
                        break;
                    case RecordType.LineCrossing:
                        isSupported = Device.Capabilities.Alarms.LineCrossingDetectorSupported;
                        break;
                    case RecordType.MotionTamper:
                        isSupported = Device.Capabilities.Alarms.TamperDetectorSupported;
                        break;
                    case RecordType.Human:
                        isSupported = Device.Capabilities.Alarms.HumanDetectorSupported;
                        break;
                    case RecordType.PeopleCountingIn:
                        isSupported = Device.Capabilities.Alarms.PeopleCountingInDetectorSupported;
                        break;
                    case RecordType.PeopleCountingOut:
                        isSupported = Device.Capabilities.Alarms.PeopleCountingOutDetectorSupported;
                        break;
                    case RecordType.PeopleCountingSum:
                        isSupported = Device.Capabilities.Alarms.PeopleCountingSumDetectorSupported;
                        break;
                    case RecordType.PeopleCountingCapacity:
                        isSupported = Device.Capabilities.Alarms.PeopleCountingCapacityDetectorSupported;
                        break;
                    case RecordType.Face:
                        isSupported = Device.Capabilities.Alarms.FaceDetectorSupported;
                        break;
                    case RecordType.NoFaceMask:
                        isSupported = Device.Capabilities.Alarms.NoFaceMaskDetectorSupported;
                        break;
                    case RecordType.HighTemperatureDetector:
                        isSupported = Device.Capabilities.Alarms.HighTemperatureDetectorSupported;
                        break;
                    // Any RecordType value without its own case is treated as unsupported and left
                    // out of the map.
                    default:
                        isSupported = false;
                        break;
                }

                if (isSupported)
                {
                    // Add throws on a duplicate key, which cannot happen here because each enum
                    // value is visited once on a freshly created dictionary.
                    localizedRecordModes.Add((RecordType)item, ((RecordType)item).GetName(Device.IsIntercom));
                }
            }
        }

        /// <summary>
        /// Builds a new Configuration around a device copy for the same channel, then copies the
        /// scalar fields, audio detector settings and a clone of each target.
        /// </summary>
        public object Clone()
        {
            // Going through the (device, group) constructor resets targets and bEnableSound, so
            // both are overwritten below.
            Configuration result = new Configuration(Device.GetCopyForChannel(Device.conString.channel), Group);
            // The status comes from the device's live status, not from this object's
            // CurentDeviceStatus field.
            result.CurentDeviceStatus = Device.status;
            result.ConfigurationID = ConfigurationID;
            result.bEnableSound = bEnableSound;

            result.Device.AudioDetectorSettings = Device.AudioDetectorSettings;
            result.Device.IsAudioDetectorEnable = Device.IsAudioDetectorEnable;

            BRCRecordDirectorySettings cloned;
            List<BRCRecordDirectorySettings> list = new List<BRCRecordDirectorySettings>();
            // Each target is cloned on its own, so editing a target in the clone leaves this
            // configuration's list untouched.
            foreach (var item in targets)
            {
                cloned = (BRCRecordDirectorySettings)item.Clone();
                list.Add(cloned);
            }
            result.targets = list;
            // When the map exists the clone receives the same dictionary instance; when it was
            // never built the clone builds its own from its device copy on first read.
            if (localizedRecordModes != null)
            {
                result.LocalizedRecordModes = localizedRecordModes;
            }
            return result;
        }

        /// <summary>
        /// Event-handler shaped callback that stores the new device status; status must be a
        /// ConStatus or the cast throws.
        /// </summary>
        public void CamStatusChanged(object sender, object status)
        {
            CurentDeviceStatus = (ConStatus)status;
        }

        /// <summary>
        /// Passes this configuration's Device to the static overload, so a null Device raises the
        /// ArgumentException there.
        /// </summary>
        public string GetDisplayTitle(DeviceNameDisplayFormat view)
        {
            return GetDisplayTitle(Device, view);
        }

        /// <summary>
        /// Title is built by the connection string from the channel name, and the multi-channel
        /// flag is true when the device has more than one channel (ChannelNum of 2 or more).
        /// </summary>
        public static string GetDisplayTitle(IAMCamera device, DeviceNameDisplayFormat format)
        {
            // Both checks throw ArgumentException carrying the name of the missing part.
            if(device == null)
            {
                throw new ArgumentException("device");
            }
            if(device.conString == null)
            {
                throw new ArgumentException("device.conString");
            }
            return device.conString.СreateDeviceTitle(device.ChannelName, device.ChannelNum > 1, format);
        }

        /// <summary>
        /// Uses the same multi-channel rule as GetDisplayTitle, ChannelNum &gt; 1, together with
        /// this configuration's group.
        /// </summary>
        public string СreateID()
        {
            return СreateID(this.Device.conString, this.Device.ChannelNum > 1, this.Group);
        }

        /// <summary>
        /// The key comes from ConString.CreateDeviceKey; group defaults to null when the caller
        /// omits it.
        /// </summary>
        public static string СreateID(ConString conString, bool isMultiChannel, string group = null)
        {
            if (conString == null)
            {
                throw new ArgumentNullException(nameof(conString));
            }
            return conString.CreateDeviceKey(isMultiChannel, group);
        }

        /// <summary>
        /// True when the other configuration matches on group, connection string, profile key,
        /// channel name, protocol, audio detector settings, identifier, sound flag and targets;
        /// both sides need Device, conString and targets set or this throws.
        /// </summary>
        public bool Same(Configuration other)
        {
            // The Count test rejects lists of different length before SequenceEqual, which
            // compares targets pairwise in order using BRCRecordDirectorySettings.Equals, so the
            // same targets in another order are not the same.
            return other != null && 
                Group == other.Group &&
                Device.conString == other.Device.conString &&
                Device.conString.ProfileKey == other.Device.conString.ProfileKey &&
                Device.ChannelName == other.Device.ChannelName &&
                Device.Protocol == other.Device.Protocol &&
                Device.AudioDetectorSettings == other.Device.AudioDetectorSettings &&
                ConfigurationID == other.ConfigurationID &&
                targets.Count == other.targets.Count &&
                bEnableSound == other.bEnableSound &&
                targets.SequenceEqual(other.targets);
        }
    }

    /// <summary>
    /// Application-wide options: notification flags, database connection fields, UI culture,
    /// restart schedule and the motion-detector camera switching flag.
    /// </summary>
    [Serializable]
    public class AppSettings : ICloneable
    {
        public bool beepUserNotify, messageUserNotify;
        public string dbServer, dbLogin, dbPass;
        /// <summary>
        /// Default database name; the full constructor keeps it when given null.
        /// </summary>
        public string dbName = RecordSettingsConstants.SQLDBName;
        public System.Globalization.CultureInfo AppCulture;
        public RestartSchedule restartSchedule = new RestartSchedule();
        public bool AutoSwitchCamerasMotionDetector { get; set; }

        public AppSettings()
        {
            // Culture defaults to the OEM default language and database strings to empty, so
            // GetHashCode has no null string to trip on.
            AppCulture = OEMResources.Items.DefaultLanguage;
            dbServer = String.Empty;
            dbLogin = String.Empty;
            dbPass = String.Empty;
            AutoSwitchCamerasMotionDetector = true;
        }

        public AppSettings(bool beepUserNotify, bool messageUserNotify, string dbServer, string dbName, string dbLogin, string dbPass, System.Globalization.CultureInfo AppCulture)
        {
            this.beepUserNotify = beepUserNotify;
            this.messageUserNotify = messageUserNotify;
            this.dbServer = dbServer;
            // Null dbName falls back to the field default, but the other string arguments are
            // stored as given, including null.
            this.dbName = dbName ?? this.dbName;
            this.dbLogin = dbLogin;
            this.dbPass = dbPass;
            this.AppCulture = AppCulture;
            AutoSwitchCamerasMotionDetector = true;
        }

        /// <summary>
        /// Copies every field and clones the restart schedule, so changing the schedule of one copy
        /// leaves the other unchanged; other must not be null.
        /// </summary>
        public AppSettings(AppSettings other)
        {
            this.beepUserNotify = other.beepUserNotify;
            this.messageUserNotify = other.messageUserNotify;
            this.dbServer = other.dbServer;
            this.dbName = other.dbName;
            this.dbLogin = other.dbLogin;
            this.dbPass = other.dbPass;
            this.AppCulture = other.AppCulture;
            this.restartSchedule = (RestartSchedule)other.restartSchedule.Clone();
            AutoSwitchCamerasMotionDetector = other.AutoSwitchCamerasMotionDetector;
        }

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise equality goes to Equals, which
        /// compares hash codes.
        /// </summary>
        public static bool operator ==(AppSettings left, AppSettings right)
        {
            if (Object.Equals(left, null) || Object.Equals(right, null))
                return Object.Equals(left, right);

            return left.Equals(right);
        }

        public static bool operator !=(AppSettings left, AppSettings right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Combines every field with the multiplier 31 inside unchecked, so overflow wraps instead
        /// of throwing; a null string, culture or schedule throws here.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = beepUserNotify.GetHashCode();
                hash = hash * 31 + messageUserNotify.GetHashCode();
                hash = hash * 31 + dbServer.GetHashCode();
                hash = hash * 31 + dbName.GetHashCode();
                hash = hash * 31 + dbLogin.GetHashCode();
                hash = hash * 31 + dbPass.GetHashCode();
                hash = hash * 31 + AppCulture.GetHashCode();
                hash = hash * 31 + restartSchedule.GetHashCode();
                hash = hash * 31 + AutoSwitchCamerasMotionDetector.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Any non-null object whose hash code equals this one counts as equal, including objects
        /// of another type.
        /// </summary>
        public override bool Equals(object obj)
        {
            return !Object.Equals(obj, null) && (obj.GetHashCode() == this.GetHashCode());
        }

        public object Clone()
        {
            return new AppSettings(this);
        }
    }

    /// <summary>
    /// Eight restart slots, each a start time plus an enabled flag; GetNearStartTime reads slot 0
    /// as a daily restart and slots 1 to 7 as Monday to Sunday.
    /// </summary>
    [Serializable]
    public class RestartSchedule : ICloneable
    {
        #region  fields
        /// <summary>
        /// Slot index, not the item's dow field, decides which day a time belongs to.
        /// </summary>
        List<RestartScheduleItem> schedule = new List<RestartScheduleItem>(8);
        /// <summary>
        /// Коллекция показывает список дней, когда есть запуск
        /// </summary>
        List<bool> enabling = new List<bool>(8);
        #endregion

        /// <summary>
        /// Creates all eight slots at midnight and disabled, so indexes 0 to 7 are always present
        /// after construction.
        /// </summary>
        public RestartSchedule()
        {
            for (int i = 0; i < 8; i++)
            {
                schedule.Add(new RestartScheduleItem(i, TimeSpan.Zero));
                enabling.Add(false);
            }
        }
         
        /// <summary>
        /// Размерность расписания перезагрузок приложения.
        /// </summary>
        public int Count
        {
            get
            {
                return schedule.Count;
            }
        }

        /// <summary>
        /// Время перезагрузки для указанного дня расписания.
        /// </summary>
        public TimeSpan this[int dow]
        {
            get
            {
                // Out-of-range reads return TimeSpan.MinValue rather than throwing; for example
                // this[8] gives MinValue.
                if (dow <= -1 || dow >= schedule.Count) return TimeSpan.MinValue;
                return schedule[dow].startTime;
            }
            set
            {
                // Out-of-range writes are ignored silently.
                if (dow <= -1 || dow >= schedule.Count)
                    return;
                schedule[dow].startTime = value;
            }
        }
        /// <summary>
        /// Включение/отключение перезагрузки в указанный день расписания.
        /// </summary>
        /// <param name="dow">Индекс для адресации дня расписания.</param>
        /// <param name="enabled">True если перезагрузка для такого дня должна быть включена.</param>
        public void SetEnabling(int dow, bool enabled)
        {
            // The range test uses schedule.Count, which matches the eight enabling entries created
            // by the constructor.
            if (dow <= -1 || dow >= schedule.Count)
                return;
            else
                enabling[dow] = enabled;
        }

        /// <summary>
        /// Получить состояние включения/выключения дня для осуществления перезагрузки.
        /// </summary>
        /// <param name="dow">Индекс для адресации дня расписания.</param>
        /// <returns>True если перезагрузка для такого дня включена.</returns>
        public bool GetEnabling(int dow)
        {
            // Out-of-range indexes report the day as disabled.
            if (dow <= -1 || dow >= schedule.Count)
                return false;
            else
                return this.enabling[dow];
        }
        
        /// <summary>
        /// Возвращает ближайшее время перезагрузки для текущего дня или следующего дня
        /// </summary>
        /// <returns>Возвращает DateTime.MinValue, если расписание не задано</returns>
        public DateTime GetNearStartTime()
        {
            // Both dates start at today's midnight; today stays fixed while scannedDay advances
            // day by day through the loops below.
            DateTime today = DateTime.Now.Date;

            DateTime scannedDay = DateTime.Now.Date;
            DateTime result = DateTime.MinValue;

            // DayOfWeek numbers Sunday as 0, so it is moved to 7 to match the Monday-to-Sunday
            // slots 1 to 7; Monday to Saturday keep 1 to 6.
            int currdow = today.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)today.DayOfWeek;

            // если текущий день недели задействован и его время еще не прошло, то задействуем его
            if (enabling[currdow] && (today.Add(schedule[currdow].startTime) - DateTime.Now).TotalSeconds > 4)
            {
                // A slot counts only if its time is more than 4 seconds away; for example at
                // 09:59:58 a 10:00 slot is skipped and looked for later in the week.
                result = today.Add(schedule[currdow].startTime);
            }
            else
            {
                //в оставшихся последующих днях недели 
                for (int i = currdow + 1; i < enabling.Count; i++)
                {
                    // scannedDay moves forward one day for each weekday scanned, so slot i lands on its
                    // own date. Example: on Wednesday, slot 5 gives Friday at
                    // schedule[5].startTime.
                    scannedDay =scannedDay.AddDays(1);
                    //ищем первый запуск в расписании запусках, если отмечена галочка наудачу, то подходим
                    if (enabling[i])
                    {
                        result = scannedDay.Add(schedule[i].startTime);
                        break;
                    }
                }
            }
            //в оставшихся предыдущих днях недели
            if (result == DateTime.MinValue)
            {
                // Wraps into next week. scannedDay continues from where the first loop stopped, which is
                // Sunday after a full miss, so slot 1 lands on next Monday. Today's own slot is
                // tried last, for next week.
                for (int i = 1; i <= currdow; i++)
                {
                    scannedDay = scannedDay.AddDays(1);
                    //ищем первый запуск в расписании запусках, если отмечена галочка наудачу, то подходим
                    if (enabling[i])
                    {
                        result = scannedDay.Add(schedule[i].startTime);
                        break;
                    }
                }
            }

            // Slot 0 is a daily restart that applies regardless of weekday and competes with the
            // weekly result.
            if (enabling[0])
            {
                //Если весь цикл недельных запусков не вернул ни что, то принудительно назначается ближайший запуск смотря тольо расписанию
                if (result == DateTime.MinValue)
                {
                    // With no weekly slot enabled, the daily time today is used if it is more than
                    // 4 seconds ahead, otherwise the same time tomorrow.
                    if ((today.Add(schedule[0].startTime) - DateTime.Now).TotalSeconds > 4)
                    {
                        result = today.Add(schedule[0].startTime);
                    }
                    else
                    {
                        result = today.AddDays(1).Add(schedule[0].startTime);
                    }
                }
                else
                {
                    // Daily candidate for comparison with the weekly result found above.
                    var dailyStart = today.Add(schedule[0].startTime);
                    // A daily time already reached today moves to tomorrow; for example at 15:00 a
                    // 14:00 daily slot becomes tomorrow 14:00.
                    if (schedule[0].startTime <= DateTime.Now.TimeOfDay)
                    {
                        dailyStart = dailyStart.AddDays(1);
                    }
                    if((dailyStart - DateTime.Now).TotalSeconds > 4)
                    {
                        // The earlier of the weekly and daily candidates wins; example: on
                        // Wednesday at 15:00 with Friday 10:00 enabled and daily 16:00, today
                        // 16:00 is returned.
                        if (dailyStart < result)
                        {
                            result = dailyStart;
                        }
                    }
                }
            }

            // Stays DateTime.MinValue only when no slot at all is enabled.
            return result;
        }

        /// <summary>
        /// Starts from a fresh eight-slot schedule and overwrites it, so the source must not have
        /// more than eight slots.
        /// </summary>
        public object Clone()
        {
            RestartSchedule clone = new RestartSchedule();

            for (int i = 0; i < schedule.Count; i++)
            {
                // Items are cloned so edits to a clone's times do not reach this schedule.
                clone.schedule[i] = (RestartScheduleItem)schedule[i].Clone();
            }
            // Clearing first keeps the flag list the same length as the source instead of
            // appending to the eight default flags.
            clone.enabling.Clear();
            clone.enabling.AddRange(this.enabling);
            
            return clone;
        }

        /// <summary>
        /// Equal when the hash codes match, the same rule used throughout this file.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null &&
                obj.GetHashCode() == this.GetHashCode();
        }

        /// <summary>
        /// Items are folded with multiplier 17 and flags with 23 in slot order, so moving a time or
        /// flag to another day changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 1;

            foreach (var value in schedule)
            {
                hashCode = hashCode * 17 + value.GetHashCode();
            }
            foreach (var value in enabling)
            {
                hashCode = hashCode * 23 + value.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Handles nulls by reference before calling Equals; a null y with a non-null x reaches
        /// Equals, which returns false.
        /// </summary>
        public static bool operator==(RestartSchedule x, RestartSchedule y)
        {
            if ((object)x == null)
            {
                if ((object)y == null)
                {
                    return true;
                }
                return false;
            }
            return x.Equals(y);
        }

        public static bool operator!=(RestartSchedule x, RestartSchedule y)
        {
            return !(x == y);
        }
    }

    /// <summary>
    /// A single restart slot: a day index and a start time of day.
    /// </summary>
    [Serializable]
    public class RestartScheduleItem : ICloneable
    {
        /// <summary>
        /// Set from the slot index by RestartSchedule's constructor; lookups go by position, not by
        /// this value.
        /// </summary>
        public int dow;
        public TimeSpan startTime;

        public RestartScheduleItem(int dow, TimeSpan startTime)
        {
            this.dow = dow;
            this.startTime = startTime;
        }

        /// <summary>
        /// Copies both values into a new item.
        /// </summary>
        public object Clone()
        {
            return new RestartScheduleItem(dow, startTime);
        }

        /// <summary>
        /// Equality is by hash, which is dow XOR the start time's hash.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null &&
                obj.GetHashCode() == this.GetHashCode();
        }

        /// <summary>
        /// With XOR the hash depends on both parts; a dow of 0 leaves the time's hash unchanged.
        /// </summary>
        public override int GetHashCode()
        {
            return dow.GetHashCode() ^
                startTime.GetHashCode();
        }

        /// <summary>
        /// Both null is equal, only one null is not, otherwise Equals decides.
        /// </summary>
        public static bool operator ==(RestartScheduleItem x, RestartScheduleItem y)
        {
            if ((object)x == null)
            {
                if ((object)y == null)
                {
                    return true;
                }
                return false;
            }
            return x.Equals(y);
        }

        public static bool operator !=(RestartScheduleItem x, RestartScheduleItem y)
        {
            return !(x == y);
        }
    }

    /// <summary>
    /// Two lists of string entries, configurations and folders, reported as failed.
    /// </summary>
    [Serializable]
    public class FailedObjects : ICloneable
    {
        public List<string> failedConfigs;
        public List<string> failedFolders;

        public FailedObjects()
        {
            failedConfigs = new List<string>();
            failedFolders = new List<string>();
        }

        /// <summary>
        /// Builds fresh lists and copies each string into them, so adding to the clone's lists does
        /// not affect the original.
        /// </summary>
        public object Clone()
        {
            FailedObjects result = new FailedObjects();
            foreach(string item in this.failedConfigs)
            { 
                result.failedConfigs.Add(item);
            }
            foreach(string item in this.failedFolders)
            {
                result.failedFolders.Add(item);
            }
            return result;
        }
    }

    //Отображает все текущие данные, определенные по конкретной камере. 
    [Serializable]
    [DataContract(Name = "DeviceСondition")]
    public class RuntimeCamStatus
    {
        /// <summary>
        /// IP камеры
        /// </summary>
        [DataMemberAttribute(Name = "IP")]
        public string ip;

        /// <summary>
        /// Ip регистрации камеры
        /// </summary>
        [DataMemberAttribute(Name = "RegistrationIP")]
        public string registrationIp;

        /// <summary>
        /// Адрес канала на видеокодере
        /// </summary>
        [DataMemberAttribute(Name = "Channel")]
        public UInt32 channel;

        /// <summary>
        /// номер порта
        /// </summary>
        [DataMemberAttribute(Name = "Port")]
        public UInt16 port;

        /// <summary>
        /// Название потока/группы
        /// </summary>
        [DataMemberAttribute(Name = "Group")]
        public string Group;

        /// <summary>
        /// Директория записи видеопотока
        /// </summary>
        [DataMemberAttribute(Name = "Directory")]
        public string recDir;

        /// <summary>
        /// состояние устройства
        /// </summary>
        [DataMemberAttribute(Name = "DeviceStatus")]
        public ConStatus curCamStatus;

        /// <summary>
        /// Переполнение жесткого диска?
        /// </summary>
        [IgnoreDataMember]
        public bool bNoHDDSpace;

        /// <summary>
        /// Последние ошибки
        /// </summary>
        [DataMemberAttribute(Name = "LastError")]
        public string lastFatalErrorMessage;

        /// <summary>
        /// Тип записи видеопотока
        /// </summary>
        [DataMemberAttribute(Name = "RecordType")]
        public RecordType recordType;

        /// <summary>
        /// Последний запись от интеркома
        /// </summary>
        [DataMemberAttribute(Name = "RecordingByIntercome")]
        public bool bIntercomeOccured;

        /// <summary>
        /// Время последнего кадра?
        /// </summary>
        [DataMemberAttribute(Name = "LastFrameTime")]
        public DateTime lastFrameTime;

        /// <summary>
        /// Последний отработнный кадр
        /// </summary>
        [DataMemberAttribute(Name = "LastProcessedFrameTime")]
        public DateTime lastProcessedFrameTime;

        /// <summary>
        /// Идет запись?
        /// </summary>
        [DataMemberAttribute(Name = "IsRecording")]
        public bool bRecord;

        /// <summary>
        /// ОШИБКА: null?
        /// </summary>
        [IgnoreDataMember]
        public bool bCurrentScheduleTaskIsNULL;

        /// <summary>
        /// Ошибка ввода / вывода?
        /// </summary>
        [DataMemberAttribute(Name = "IOErrorOccured")]
        public bool bIOErrorOccured;

        /// <summary>
        /// Пропущен?
        /// </summary>
        [DataMemberAttribute(Name = "SkipOccured")]
        public bool bSkipOccured;

        /// <summary>
        /// название устройства
        /// </summary>
        [DataMemberAttribute(Name = "DeviceName")]
        public string deviceName = String.Empty;
    }

    /// <summary>
    /// Event payload carrying the camera identifier string, event type, extra parameters and the
    /// connection string.
    /// </summary>
    [Serializable]
    public class ExternalEventArgs
    {
        public string camMacAddressString;
        public ExternalEventType eventType;
        /// <summary>
        /// Stored as the given array reference, so later changes to the caller's array are visible
        /// here.
        /// </summary>
        public object[] param;
        public ConString conString;
        public ExternalEventArgs(string camMacAddressString, ExternalEventType eventType, object[] param, ConString conString)
        {
            this.camMacAddressString = camMacAddressString;
            this.eventType = eventType;
            this.param = param;
            this.conString = conString;
        }
    }

    /// <summary>
    /// Implements both service interfaces with members that each throw NotImplementedException, so
    /// any call on an instance fails at once.
    /// </summary>
    public class ControlInterfaceDummy : IControlInterface, IAudioDetectorPacketSourceService
    {
        #region Конфигурации
        public List<Configuration> GetConfigurations()
        {
            throw new NotImplementedException();
        }

        public FailedObjects SetConfigurations(ICollection<Configuration> configurations)
        {
            throw new NotImplementedException();
        }
        #endregion

        public DeviceProfiles UpdateCamProfiles(string ip, UInt16 port)
        {
            throw new NotImplementedException();
        }

        public DeviceProfiles GetCamProfiles(IAMCamera cam)
        {
            throw new NotImplementedException();
        }

        #region Видеозапись
        public void StartAllRecord()
        {
            throw new NotImplementedException();
        }

        public void StopAllRecord()
        {
            throw new NotImplementedException();
        }

        public bool GetStatusRecording()
        {
            throw new NotImplementedException();
        }

        public IAMCamera CamQuery(IAMCamera target)
        {
            throw new NotImplementedException();
        }


        public UserMessage CheckConnectionString(ConString value)
        {
            throw new NotImplementedException();
        }

        public IAMCamera CreateDevice(ConString conString)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Свойства
        public void SetAppSettings(AppSettings appSettings)
        {
            throw new NotImplementedException();
        }

        public AppSettings GetAppSettings()
        {
            throw new NotImplementedException();
        }

        public void SetLogKillInterval(int newInterval)
        {
            throw new NotImplementedException();
        }

        public ContainerFormat GetContainerFormatDefault()
        {
            throw new NotImplementedException();
        }

        public List<ContainerFormat> GetContainerFormatAvailable()
        {
            throw new NotImplementedException();
        }
        #endregion

        public System.Data.DataTable GetVideoArchive()
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable GetVideoArchive(IAMCamera camera)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable GetVideoArchive(Peldatro.Camera.IAMCamera camera, string dir)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable GetDateListForCameraFromVideoArchive(Peldatro.Camera.IAMCamera camera)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable GetDestinationListForDateCameraFromVideoArchive(Peldatro.Camera.IAMCamera camera, DateTime date)
        {
            throw new NotImplementedException();
        }

        public System.Data.DataTable GetVideoArchive(Peldatro.Camera.IAMCamera camera, string dir, DateTime date)
        {
            throw new NotImplementedException();
        }

        #region Журнал и лог
        public string GetEventsLogName()
        {
            throw new NotImplementedException();
        }

        public Peldatro.ErrorHandling.TemporaryFileReader GetErrorLogReader()
        {
            throw new NotImplementedException();
        }

        public UserMessage GetNextUserMessage()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Статус записи камер
        public List<RuntimeCamStatus> GetRuntimeStatus()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Статус жесткого диска
        public HardDriveInfo GetDriveInfo(string path)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Управление логом
        public Peldatro.ErrorHandling.CleaningResult ErrorLogCleanUp(DateTime dtBegin, DateTime dtEnd)
        {
            throw new NotImplementedException();
        }
        #endregion

        public void SendAudioFrame(string camMacAddressString, object audioFrame)
        {
            throw new NotImplementedException();
        }

        #region External Events
        public void OnExternalEventRaise(string camMacAddressString, ExternalEventType eventType, object[] param)
        {
            throw new NotImplementedException();
        }
        public void OnExternalEventRaise(ExternalEventArgs args)
        {
            throw new NotImplementedException();
        }
        #endregion

        public bool CheckFolder(BRCRecordDirectorySettings rd)
        {
            throw new NotImplementedException();
        }

        #region AudioDetector
        public void SetAudioDetectorSettings(string configurationID, Peldatro.AudioFilter.AudioDetectorSettings settings)
        {
            throw new NotImplementedException();
        }

        public Peldatro.AudioFilter.AudioDetectorSettings GetAudioDetectorSettings(string configurationID)
        {
            throw new NotImplementedException();
        }

        public void ConnectAudioDetector(string configurationID)
        {
            throw new NotImplementedException();
        }

        public void DisconnectAudioDetector(string configurationID)
        {
            throw new NotImplementedException();
        }

        public bool IsDeviceSupportAudio(string configurationID)
        {
            throw new NotImplementedException();
        }
        #endregion

        public void SetSearchEnabled(bool enabled)
        {
            throw new NotImplementedException();
        }

        public bool GetSearchEnabled()
        {
            throw new NotImplementedException();
        }

        public List<Peldatro.NetworkDeviceInfo.DeviceInfo> ReceiveNewPortionDevices()
        {
            throw new NotImplementedException();
        }

        #region AudioDetector Events
        public void SubscribeAudioPacketReceiveClient(IAudioDetectorPacketCallback channel)
        {
            throw new NotImplementedException();
        }

        public void UnsubscribeAudioPacketReceiveClient(IAudioDetectorPacketCallback channel)
        {
            throw new NotImplementedException();
        }

        public void AudioDetectorPacketSend(ConString deviceConString, double signal)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

    /// <summary>
    /// Snapshot of one drive's size and free space with the time it was taken; properties can be
    /// set only by the constructors.
    /// </summary>
    [Serializable]
    public class HardDriveInfo
    {
        public string Root { get; private set; }
        public long TotalSize { get; private set; }
        public long AvailableFreeSpace { get; private set; }
        public DateTime LastUpdate { get; private set; }

        /// <summary>
        /// Leaves Root null, sizes 0 and LastUpdate at DateTime's default value.
        /// </summary>
        public HardDriveInfo() { }

        public HardDriveInfo(string root, long totalSize, long availableFreeSpace)
        {
            this.Root = root;
            this.TotalSize = totalSize;
            this.AvailableFreeSpace = availableFreeSpace;
            // The stamp is local time at construction, not the time the sizes were measured by the
            // caller.
            this.LastUpdate = DateTime.Now;
        }
    }

    /// <summary>
    /// Recording target settings with a schedule, a record type, the list of allowed container
    /// formats and the previously used format.
    /// </summary>
    [Serializable]
    public class BRCRecordDirectorySettings : Peldatro.Camera.RecordDirectorySettings
    {
        public List<ContainerFormat> ContainerFormatAvailable { get; set; }
        public List<ScheduleTask> Schedule { get; set; }
        public RecordType RecordType { get; set; }
        public ContainerFormat ContainerFormatPrevious { get; set; }
        /// <summary>
        /// Adds to the base defaults: an empty schedule, MP4 as previous format, and every
        /// ContainerFormat value as available.
        /// </summary>
        protected override void InitializeParams()
        {
            base.InitializeParams();
            Schedule = new List<ScheduleTask>();
            ContainerFormatPrevious = ContainerFormat.MP4;
            ContainerFormatAvailable = new List<ContainerFormat>();
            // Every enum value is added in enum order, so a new ContainerFormat member becomes
            // available by default.
            foreach (var item in Enum.GetValues(typeof(ContainerFormat)))
            {
                ContainerFormatAvailable.Add((ContainerFormat)item);
            }
        }

        public BRCRecordDirectorySettings() { }

        /// <summary>
        /// The default free-space limit is 2^32 (4294967296); login, password, prefix and record
        /// type are set after the base constructor has stored the rest.
        /// </summary>
        public BRCRecordDirectorySettings(string directory, string directoryLogin, string directoryPassword, ContainerFormat containerFormat, TimeSpan fileLength, string filePrefix, RecordType recordType, TimeSpan predBufferLength, TimeSpan postBufferLength, long diskFreeSpaceLimit = 4294967296L) : base(directory, containerFormat, fileLength, predBufferLength, postBufferLength)
        {
            DirectoryLogin = directoryLogin;
            DirectoryPassword = directoryPassword;
            FilePrefix = filePrefix;
            RecordType = recordType;
            DiskFreeSpaceLimit = diskFreeSpaceLimit;
        }

        /// <summary>
        /// Copy constructor used by Clone; the base copies the shared fields and this part copies
        /// the type-specific ones.
        /// </summary>
        protected BRCRecordDirectorySettings(BRCRecordDirectorySettings value)
            : base(value)
        {
            RecordType = value.RecordType;
            // The schedule goes through DeepClone and the format list is rebuilt, so the copy does
            // not share these lists with the source.
            Schedule = value.Schedule.DeepClone();
            ContainerFormatAvailable = new List<ContainerFormat>(value.ContainerFormatAvailable);
            ContainerFormatPrevious = value.ContainerFormatPrevious;
        }

        public override object Clone()
        {
            return new BRCRecordDirectorySettings(this);
        }

        /// <summary>
        /// Two nulls are equal, one null is not, otherwise Equals compares hash codes.
        /// </summary>
        public static bool operator ==(BRCRecordDirectorySettings left, BRCRecordDirectorySettings right)
        {
            if (Object.Equals(left, null) || Object.Equals(right, null))
                return Object.Equals(left, right);

            return left.Equals(right);
        }

        public static bool operator !=(BRCRecordDirectorySettings left, BRCRecordDirectorySettings right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Combines the two lists by XOR, then folds the scalar settings with multiplier 31 inside
        /// unchecked; a null string such as DirectoryLogin throws.
        /// </summary>
        public override int GetHashCode()
        {
            int collectionHash = 1;

            // XOR ignores order and two equal entries cancel, so the lists [A, B] and [B, A] give
            // the same value and [A, A] gives the same as an empty list.
            foreach (var item in ContainerFormatAvailable)
            {
                collectionHash ^= item.GetHashCode();
            }

            foreach (var item in Schedule)
            {
                collectionHash ^= item.GetHashCode();
            }

            unchecked
            {
                int hash = collectionHash;
                hash = hash * 31 + DiskFreeSpaceLimit.GetHashCode();
                hash = hash * 31 + DirectoryPath.GetHashCode();
                hash = hash * 31 + DirectoryLogin.GetHashCode();
                hash = hash * 31 + DirectoryPassword.GetHashCode();
                hash = hash * 31 + ContainerFormat.GetHashCode();
                hash = hash * 31 + FileLength.GetHashCode();
                hash = hash * 31 + FilePrefix.GetHashCode();
                hash = hash * 31 + PredBufferLength.GetHashCode();
                hash = hash * 31 + PostBufferLength.GetHashCode();
                hash = hash * 31 + RecordType.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Used by Configuration.Same through SequenceEqual; any non-null object with a matching
        /// hash counts as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return !Object.Equals(obj, null) && (obj.GetHashCode() == this.GetHashCode());
        }
    }
}
