/*
 * Holds a network-storage configuration as plain mutable state in two groups. The first group
 * holds the starting bindings: name prefixes, server, schedule and event numbers, presence flags
 * and the request type. The second group holds the storage settings: on/off, file system,
 * workgroup, alarm triggers, recording file names and sizes, periodic modes, pre/post-alarm times
 * and the trigger condition. No member validates or converts a value, and every property reads and
 * writes its backing field directly. The only exceptions are the event list, which is exposed
 * through a getter alone, and IsEventExist, which is computed from that list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Peldatro.NSeries
{
    /// <summary>
    /// Adds these settings to the inherited storage configuration; nothing here overrides or calls
    /// a base member.
    /// </summary>
    public class NetworkStorageConfig : Peldatro.Camera.StorageConfig
    {
        #region Стартовые привязки

        private string _serverPrifix = "s";
        /// <summary>
        /// Префикс к имени сервера
        /// </summary>
        public string ServerPrifix
        {
            get { return _serverPrifix; }
            set { _serverPrifix = value; }
        }

        private string _mediaPrefix = "m";
        /// <summary>
        /// Префикс к обработчику на медиа-файлы
        /// </summary>
        public string MediaPrefix
        {
            get { return _mediaPrefix; }
            set { _mediaPrefix = value; }
        }

        /// <summary>
        /// Starts with the same "m" as MediaPrefix, but the two fields are separate, so changing
        /// one leaves the other as it was.
        /// </summary>
        private string _eventPrefix = "m";
        /// <summary>
        /// Префикс к обработчику на события
        /// </summary>
        public string EventPrefix
        {
            get { return _eventPrefix; }
            set { _eventPrefix = value; }
        }

        private string _schedulePrifix = "s";
        /// <summary>
        /// Префикс к имени расписаний
        /// </summary>
        public string SchedulePrifix
        {
            get { return _schedulePrifix; }
            set { _schedulePrifix = value; }
        }

        /// <summary>
        /// Starts at 0 and is kept apart from ServerPrifix; nothing in this class joins the two.
        /// </summary>
        private int _serverNumber = 0;
        /// <summary>
        /// Номер сервера
        /// </summary>
        public int ServerNumber
        {
            get { return _serverNumber; }
            set { _serverNumber = value; }
        }

        /// <summary>
        /// Defaults to true whether or not EventsNumber holds anything; IsEventExist does not read
        /// this flag.
        /// </summary>
        private bool _isEventServerExist = true;
        /// <summary>
        /// Есть ли серверы событий
        /// </summary>
        public bool IsEventServerExist
        {
            get { return _isEventServerExist; }
            set { _isEventServerExist = value; }
        }

        /// <summary>
        /// Created once and never replaced, since EventsNumber has no setter; every caller that
        /// adds or removes numbers changes this same list.
        /// </summary>
        private List<int> eventsNumber = new List<int>();

        /// <summary>
        /// True as soon as the list holds at least one number, even when IsEventServerExist is
        /// false; an empty list gives false.
        /// </summary>
        public bool IsEventExist
        {
            get { return eventsNumber.Count > 0; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so a caller's Add or Clear immediately changes what
        /// IsEventExist reports.
        /// </summary>
        public List<int> EventsNumber
        {
            get { return eventsNumber; }
        }

        /// <summary>
        /// Defaults to true on its own; it is not tied to the schedule numbers below, which both
        /// start at 0.
        /// </summary>
        private bool _isScheduledExist = true;
        /// <summary>
        /// Есть ли расписания
        /// </summary>
        public bool IsScheduledExist
        {
            get { return _isScheduledExist; }
            set { _isScheduledExist = value; }
        }

        private int scheduleNumberRecord = 0;
        /// <summary>
        /// Номер записываемого расписания режима Recording
        /// </summary>
        public int ScheduleNumberRecord
        {
            get { return scheduleNumberRecord; }
            set { scheduleNumberRecord = value; }
        }

        /// <summary>
        /// Номер записываемого расписания режима Alarm
        /// </summary>
        private int scheduleNumberAlarm = 0;
        /// <summary>
        /// The Recording and Alarm schedule numbers are stored in separate fields, so setting one
        /// never changes the other.
        /// </summary>
        public int ScheduleNumberAlarm
        {
            get { return scheduleNumberAlarm; }
            set { scheduleNumberAlarm = value; }
        }

        /// <summary>
        /// Starts as "networkstorage" but accepts any string, including null.
        /// </summary>
        private string requestType = "networkstorage";

        public string RequestType
        {
            get { return requestType; }
            set { requestType = value; }
        }

        #endregion

        #region networkstorage

        /// <summary>
        /// Fields in this region have no initializer, so bools start false, numbers 0 and strings
        /// null until a caller sets them.
        /// </summary>
        private bool on;
        public bool On
        {
            get { return on; }
            set { on = value; }
        }

        private string fsType;
        public string FsType
        {
            get { return fsType; }
            set { fsType = value; }
        }

        private string workgroup;
        public string Workgroup
        {
            get { return workgroup; }
            set { workgroup = value; }
        }

        private bool videoRecord;
        public bool VideoRecord
        {
            get { return videoRecord; }
            set { videoRecord = value; }
        }

        private bool alarmReact;
        public bool AlarmReact
        {
            get { return alarmReact; }
            set { alarmReact = value; }
        }

        private string alarmFile;
        public string AlarmFile
        {
            get { return alarmFile; }
            set { alarmFile = value; }
        }

        private string alarmSuffix;
        public string AlarmSuffix
        {
            get { return alarmSuffix; }
            set { alarmSuffix = value; }
        }

        private bool alarmMotion;
        public bool AlarmMotion
        {
            get { return alarmMotion; }
            set { alarmMotion = value; }
        }

        private bool alarmAudio;
        public bool AlarmAudio
        {
            get { return alarmAudio; }
            set { alarmAudio = value; }
        }

        private bool alarmSensor;
        public bool AlarmSensor
        {
            get { return alarmSensor; }
            set { alarmSensor = value; }
        }

        private bool alarmBuffer;
        public bool AlarmBuffer
        {
            get { return alarmBuffer; }
            set { alarmBuffer = value; }
        }

        /// <summary>
        /// Stored as a byte, so only 0 to 255 fit; a wider value needs an explicit cast before it
        /// can be assigned.
        /// </summary>
        private byte recordTime;
        public byte RecordTime
        {
            get { return recordTime; }
            set { recordTime = value; }
        }

        private bool periodical;
        public bool Periodical
        {
            get { return periodical; }
            set { periodical = value; }
        }


        private bool recordEnabled;
        public bool RecordEnabled
        {
            get { return recordEnabled; }
            set { recordEnabled = value; }
        }

        private string recordFile;
        public string RecordFile
        {
            get { return recordFile; }
            set { recordFile = value; }
        }

        private string recordSuffix;
        public string RecordSuffix
        {
            get { return recordSuffix; }
            set { recordSuffix = value; }
        }

        /// <summary>
        /// Also a byte limited to 0 to 255, while RecordFullSize below is a uint and can hold up to
        /// 4294967295.
        /// </summary>
        private byte recordSize;
        public byte RecordSize
        {
            get { return recordSize; }
            set { recordSize = value; }
        }

        private uint recordFullSize;
        public uint RecordFullSize
        {
            get { return recordFullSize; }
            set { recordFullSize = value; }
        }

        private bool recordPeriodical;
        public bool RecordPeriodical
        {
            get { return recordPeriodical; }
            set { recordPeriodical = value; }
        }
        /// <summary>
        /// PreAlarm, PostAlarm and Interval are plain ints starting at 0; negative values are
        /// accepted as they are.
        /// </summary>
        private int preAlarm = 0;
        /// <summary>
        /// Время предыаварийной записи, сек
        /// </summary>
        public int PreAlarm
        {
            get { return preAlarm; }
            set { preAlarm = value; }
        }

        private int postAlarm = 0;
        /// <summary>
        /// Время поставарийной записи, сек
        /// </summary>
        public int PostAlarm
        {
            get { return postAlarm; }
            set { postAlarm = value; }
        }

        private int interval = 0;
        /// <summary>
        /// Промежуток времени между записями, сек
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        /// <summary>
        /// Kept as one unparsed string; no member here splits it into its letters or checks them.
        /// </summary>
        private string triggerCondition; // пример T|M|S< M - Detection-based - Motion, T - Time Triggered, S - Sensor-based    
        /// <summary>
        /// Условия записи
        /// </summary>
        public string TriggerCondition
        {
            get { return triggerCondition; }
            set { triggerCondition = value; }
        }
        #endregion
    }
}
