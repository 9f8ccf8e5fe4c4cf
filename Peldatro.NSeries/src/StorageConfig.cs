/*
 * Holds one camera's storage settings as plain get/set properties: prefixes, server and schedule
 * numbers, network share access, recording and alarm options, and memory card options. No property
 * checks or reacts to its value. The only derived value is IsEventExist, computed from the
 * EventsNumber list. Clone makes a shallow copy through MemberwiseClone, so the copy shares that
 * list with the original.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.NSeries
{
	/// <summary>
	/// Конфигурация хранилища
	/// </summary>
	public class StorageConfig : ICloneable
	{
		/// <summary>
		/// These defaults hold until a caller assigns other values; nothing here keeps the server
		/// prefix in step with the other three.
		/// </summary>
		private string _serverPrifix = "s";
		private string _mediaPrefix = "m";
		private string _eventPrefix = "m";
		private string _schedulePrifix = "s";

		/// <summary>
		/// Префикс имени системы, одинаковый для мультимедиа, событий и расписагия
		/// </summary>
		public string ServerPrifix
		{
			get { return _serverPrifix; }
			set { _serverPrifix = value; }
		}
		/// <summary>
		/// Префикс имени системы мультимедиа
		/// </summary>
		public string MediaPrefix
		{
			get { return _mediaPrefix; }
			set { _mediaPrefix = value; }
		}
		/// <summary>
		/// Префикс имени системы событий
		/// </summary>
		public string EventPrefix
		{
			get { return _eventPrefix; }
			set { _eventPrefix = value; }
		}
		/// <summary>
		/// Префикс имени системы расписания
		/// </summary>
		public string SchedulePrifix
		{
			get { return _schedulePrifix; }
			set { _schedulePrifix = value; }
		}
		
		private int _serverNumber;
		/// <summary>
		/// Количество мультимедиа серверов
		/// </summary>
		public int ServerNumber
		{
			get { return _serverNumber; }
			set { _serverNumber = value; }
		}

		/// <summary>
		/// Event server and schedule presence start as true, while the other bool settings start
		/// false.
		/// </summary>
		private bool _isEventServerExist = true;

		/// <summary>
		/// Event server exist
		/// </summary>
		public bool IsEventServerExist
		{
			get { return _isEventServerExist; }
			set { _isEventServerExist = value; }
		}

		/// <summary>
		/// Created once and exposed without a setter, so callers fill or clear this same list.
		/// IsEventExist follows its count and becomes true with the first added number.
		/// </summary>
		private List<int> eventsNumber = new List<int>();
		/// <summary>
		/// Events number has store
		/// </summary>
		public bool IsEventExist
		{
			get {
				return eventsNumber.Count > 0;
			}
		}
		
		/// <summary>
		/// Events number has store
		/// </summary>
		public List<int> EventsNumber
		{
			// Returns the live list, not a copy; changes made through it alter IsEventExist and,
			// after Clone, are seen by the clone too.
			get { return eventsNumber; }
		}

		private bool _isScheduledExist = true;

		/// <summary>
		/// Schedule sereo exist
		/// </summary>
		public bool IsScheduledExist
		{
			get { return _isScheduledExist; }
			set { _isScheduledExist = value; }
		}

		/// <summary>
		/// Both schedule mode numbers start at 0; no range is checked on assignment.
		/// </summary>
		private int scheduleNumberRecord;

		/// <summary>
		/// Номер режима расписания для записи
		/// </summary>
		public int ScheduleNumberRecord
		{
			get { return scheduleNumberRecord; }
			set { scheduleNumberRecord = value; }
		}

		private int scheduleNumberAlarm;

		/// <summary>
		/// Номер режима расписания для тревоги
		/// </summary>
		public int ScheduleNumberAlarm
		{
			get { return scheduleNumberAlarm; }
			set { scheduleNumberAlarm = value; }
		}

		/// <summary>
		/// Stays "networkstorage" until a caller sets another request type.
		/// </summary>
		private string requestType = "networkstorage";

		/// <summary>
		/// Тип запроса
		/// </summary>
		public string RequestType
		{
			get { return requestType; }
			set { requestType = value; }
		}

		/// <summary>
		/// The settings below start as false, 0 or null; a null string property stays null until
		/// assigned.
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
		private string path;

		public string Path
		{
			get { return path; }
			set { path = value; }
		}
		private string login;

		public string Login
		{
			get { return login; }
			set { login = value; }
		}
		private string pass;

		public string Pass
		{
			get { return pass; }
			set { pass = value; }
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
		/// RecordTime and RecordSize are bytes, so they hold 0 to 255; RecordFullSize is a uint and
		/// holds 0 to 4294967295.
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
		/// PreAlarm, PostAlarm and Interval are plain ints with no unit or range enforced here.
		/// </summary>
		private int preAlarm;

		public int PreAlarm
		{
			get { return preAlarm; }
			set { preAlarm = value; }
		}
		private int postAlarm;

		public int PostAlarm
		{
			get { return postAlarm; }
			set { postAlarm = value; }
		}
		private int interval;

		public int Interval
		{
			get { return interval; }
			set { interval = value; }
		}
		private string triggerCondition;

		public string TriggerCondition
		{
			get { return triggerCondition; }
			set { triggerCondition = value; }
		}
		private int memoryCardPreAlarm;

		public int MemoryCardPreAlarm
		{
			get { return memoryCardPreAlarm; }
			set { memoryCardPreAlarm = value; }
		}
		private int memoryCardPostAlarm;

		public int MemoryCardPostAlarm
		{
			get { return memoryCardPostAlarm; }
			set { memoryCardPostAlarm = value; }
		}
		private string memoryCardOverwrite;

		public string MemoryCardOverwrite
		{
			get { return memoryCardOverwrite; }
			set { memoryCardOverwrite = value; }
		}
		/// <summary>
		/// MemberwiseClone copies every field value. Strings and numbers are independent afterward,
		/// but the EventsNumber list object is shared, so adding to one copy's list shows in both.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
