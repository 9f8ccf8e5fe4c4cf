using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing;
using Schedule;

namespace Peldatro.MotionDetection
{
    /// <summary>
    /// Represent motion detector configuration.
    /// </summary>
    public class MotionDetectorConfig : IMotionDetectorConfig
    {
        #region Fields

        private int monitoredAreaMaxCount;
        private int monitoredRowCount;
        private int monitoredColumnCount;
        private bool isThresholdShared;
        private bool isSensitivityShared;
        private bool isAlarmDelayShared;

        /// <summary>
        /// Steps default to 5 units per change.
        /// </summary>
        private int sensetivityStep = 5;
        private int thresholdStep = 5;
        private bool isAreaIntersectPossible = true;
        private bool isScheduleEnabled = true;
        private Dictionary<int, ScheduleTask> weeklySchedule = new Dictionary<int, ScheduleTask>();

        private  List<MonitoredArea> monitoredAreas = new List<MonitoredArea>();
        /// <summary>
        /// Left null until assigned; readers must check before use.
        /// </summary>
        private  List<ScheduleInterval> scheduleIntervals;

        private bool isDetectorOn;
        private bool isThresholdEnabled = true;

        private MotionDetectorState state;
        private bool scheduleOnOff;

        
        /// <summary>
        /// Default smallest area of 10 by 10.
        /// </summary>
        private Size minimumAreaSize = new Size(10, 10);


        #endregion Fields

        #region Properties
        /// <summary>
        /// Gets or sets value of <see cref="MonitoredAreaMaxCount"/>.
        /// </summary>
        public int MonitoredAreaMaxCount
        {
            get
            {
                return monitoredAreaMaxCount;
            }

            set
            {
                monitoredAreaMaxCount = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="monitoredRowCount"/>.
        /// </summary>
        public int MonitoredRowCount
        {
            get
            {
                return monitoredRowCount;
            }

            set
            {
                monitoredRowCount = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="monitoredColumnCount"/>.
        /// </summary>
        public int MonitoredColumnCount
        {
            get
            {
                return monitoredColumnCount;
            }

            set
            {
                monitoredColumnCount = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="IsThresholdShared"/>.
        /// </summary>
        public bool IsThresholdShared
        {
            get
            {
                return isThresholdShared;
            }

            set
            {
                isThresholdShared = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="IsSensitivityShared"/>.
        /// </summary>
        public bool IsSensitivityShared
        {
            get
            {
                return isSensitivityShared;
            }

            set
            {
                isSensitivityShared = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="IsAlarmDelayShared"/>.
        /// </summary>
        public bool IsAlarmDelayShared
        {
            get
            {
                return isAlarmDelayShared;
            }

            set
            {
                isAlarmDelayShared = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="SensetivityStep"/>.
        /// </summary>
        public int SensetivityStep
        {
            get
            {
                return sensetivityStep;
            }

            set
            {
                sensetivityStep = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="ThresholdStep"/>.
        /// </summary>
        public int ThresholdStep
        {
            get
            {
                return thresholdStep;
            }

            set
            {
                thresholdStep = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="IsAreaIntersectPossible"/>
        /// </summary>
        public bool IsAreaIntersectPossible
        {
            get
            {
                return isAreaIntersectPossible;
            }

            set
            {
                isAreaIntersectPossible = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="IsScheduleEnabled"/>.
        /// </summary>
        public bool IsScheduleEnabled
        {
            get
            {
                return isScheduleEnabled;
            }

            set
            {
                isScheduleEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="WeeklySchedule"/>.
        /// </summary>
        public Dictionary<int, ScheduleTask> WeeklySchedule
        {
            get
            {
                return weeklySchedule;
            }

            set
            {
                // Null is rejected because the schedule methods and Clone index and enumerate this
                // dictionary without checks.
                if (value == null)
                {
                    throw new ArgumentNullException("WeeklySchedule");
                }
                else
                {
                    weeklySchedule = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="ScheduleIntervals"/>.
        /// </summary>
        public List<ScheduleInterval> ScheduleIntervals
        {
            get
            {
                return scheduleIntervals;
            }
            set
            {
                scheduleIntervals = value;
            }
        }


        /// <summary>
        /// Gets value of <see cref="MonitoredAreas"/>.
        /// </summary>
        public List<MonitoredArea> MonitoredAreas
        {
            get
            {
                return monitoredAreas;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="IsDetectorOn"/>. 
        /// </summary>
        public bool IsDetectorOn
        {
            get
            {
                return isDetectorOn;
            }
            // Writing the flag also overwrites State with On or Off, so a Scheduled state is lost
            // whenever this is set.
            set
            {
                isDetectorOn = value;
                if (isDetectorOn)
                {
                    state = MotionDetectorState.On;
                }
                else
                {
                    state = MotionDetectorState.Off;
                }
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="State"/>.
        /// </summary>
        public MotionDetectorState State
        {
            get
            {
                return state;
            }

            // Setting On or Off goes through IsDetectorOn so the flag and state agree; Scheduled
            // leaves IsDetectorOn as it was and only turns on IsScheduleEnabled.
            set
            {

                if (value == MotionDetectorState.On)
                {
                    IsDetectorOn = true;
                }
                else if (value == MotionDetectorState.Off)
                {
                    IsDetectorOn = false;
                }
                else if (value == MotionDetectorState.Scheduled)
                {
                    IsScheduleEnabled = true;
                }

                // Assigned again after the branches so Scheduled, which IsDetectorOn never sets,
                // is stored too.
                state = value;

            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="ScheduleOnOff"/>.
        /// </summary>
        public bool ScheduleOnOff
        {
            get
            {
                return scheduleOnOff;
            }

            set
            {
                scheduleOnOff = value;

            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="IsThresholdEnabled"/>.
        /// </summary>
        public bool IsThresholdEnabled
        {
            get
            {
                return isThresholdEnabled;
            }

            set
            {
                isThresholdEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="MinimumAreaSize"/>.
        /// </summary>
        public Size MinimumAreaSize
        {
            get
            {
                return minimumAreaSize;
            }

            set
            {
                minimumAreaSize = value;
            }
        }

        /// <summary>
        /// Gets or sets value of <see cref="AutoSwitchCamerasMotionDetector"/>.
        /// </summary>
        public bool AutoSwitchCamerasMotionDetector { get; set; }

        /// <summary>
        /// Gets or sets value of ResolutionBased.
        /// </summary>
        public Peldatro.AudioVideoFormats.VideoResolution ResolutionBased { get; set; }

        #endregion

        #region Constructors    

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MotionDetectorConfig()
        {
            // Automatic camera switching is on by default; other bool settings default to false
            // unless initialized above.
            AutoSwitchCamerasMotionDetector = true;
        }

        

        #endregion

        #region Methods    
        /// <summary>
        /// Sets time on schedule.
        /// </summary>
        /// <param name="dayNum">Number of day, 0 for Sunday, 1 for Monday, etc.</param>
        /// <param name="time">New time.</param>
        public void SetScheduleDayBegTime(int dayNum, DateTime time)
        {
            // Days without an entry are silently ignored; nothing is added to the schedule.
            if (weeklySchedule.ContainsKey(dayNum))
            {
                weeklySchedule[dayNum].StartTime = time;
            }
        }

        /// <summary>
        /// Sets time on schedule.
        /// </summary>
        /// <param name="dayNum">Number of day, 0 for Sunday, 1 for Monday, etc.</param>
        /// <param name="time">New time.</param>
        public void SetScheduleDayEndTime(int dayNum, DateTime time)
        {
            // Same rule as the begin time: an unknown day number changes nothing.
            if (weeklySchedule.ContainsKey(dayNum))
            {
                weeklySchedule[dayNum].EndTime = time;
            }
        }

        /// <summary>
        /// Sets is period used or not.
        /// </summary>
        /// <param name="dayNum">Number of day, 0 for Sunday, 1 for Monday, etc.</param>
        /// <param name="used">Is period used or not.</param>
        public void SetScheduleDayUsed(int dayNum, bool used)
        {
            // Same rule: only days already present in the schedule are updated.
            if (weeklySchedule.ContainsKey(dayNum))
            {
                weeklySchedule[dayNum].IsUsed = used;
            }
        }

        /// <summary>
        /// Does deep copy of object instance.
        /// </summary>
        /// <returns>Copy of this object.</returns>
        public object Clone()
        {
            // MemberwiseClone copies value fields and references; the collections below are then
            // replaced so the copy shares no mutable schedule or area with the original.
            MotionDetectorConfig newConfig = (MotionDetectorConfig)MemberwiseClone();

            // Keeps the original comparer so key lookups behave the same in the copy.
            Dictionary<int, ScheduleTask> copySchedule = new Dictionary<int, ScheduleTask>(weeklySchedule.Count, weeklySchedule.Comparer);
            foreach (var item in weeklySchedule)
            {
                copySchedule.Add(item.Key, (ScheduleTask)item.Value.Clone());
            }
            newConfig.weeklySchedule = copySchedule;

            // Intervals may be null on a fresh config; the copy then keeps null through
            // MemberwiseClone.
            if (scheduleIntervals != null)
            {
                newConfig.scheduleIntervals = CollectionExtensions.DeepClone(this.scheduleIntervals);
            }

            // Areas are never null here because the field is initialized and has no setter.
            newConfig.monitoredAreas = CollectionExtensions.DeepClone(this.monitoredAreas);

            // A null resolution stays null in the copy; otherwise the copy gets its own instance.
            if (this.ResolutionBased != null)
            {
                newConfig.ResolutionBased = (Peldatro.AudioVideoFormats.VideoResolution)this.ResolutionBased.Clone();
            }

            return newConfig;
        }

        #endregion Methods
    }

    
}
