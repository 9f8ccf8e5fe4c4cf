using System;

namespace Peldatro.Camera
{
    /// <summary>
    /// Возможности подсистемы тревоги.
    /// </summary>
    /// <remarks>
    /// Если значение свойства false, то эти возможности могут не поддерживаться исходя из типа устройства или наличия необходимого аппаратного оборудования.<br/>
    /// </remarks>
    [Serializable]
    public sealed class AlarmsCapabilities : IAlarmsCapabilities
    {
        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.MotionDetectorSupported"/>
        /// </summary>
        public bool MotionDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.PirMotionDetectorSupported"/>
        /// </summary>
        public bool PirMotionDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.InputSupported"/>
        /// </summary>
        public bool InputSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.DeviceTamperSupported"/>
        /// </summary>
        public bool DeviceTamperSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.IncomingCallSupported"/>
        /// </summary>
        public bool IncomingCallSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.LockOpenSupported"/>
        /// </summary>
		public bool LockOpenSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.DoorOpenSupported"/>
        /// </summary>
		public bool DoorOpenSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.DoorLongOpenSupported"/>
        /// </summary>
		public bool DoorLongOpenSupported { get; set; }
        
        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.DoorTamperSupported"/>
        /// </summary>
		public bool DoorTamperSupported { get; set; }
        
        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.AdvancedMotionDetectorSupported"/>
        /// </summary>
		public bool AdvancedMotionDetectorSupported { get; set; }
        
        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.RegionEntranceDetectorSupported"/>
        /// </summary>
		public bool RegionEntranceDetectorSupported { get; set; }
        
        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.RegionExitDetectorSupported"/>
        /// </summary>
		public bool RegionExitDetectorSupported { get; set; }
        
        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.TamperDetectorSupported"/>
        /// </summary>
		public bool TamperDetectorSupported { get; set; }
        
        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.LineCrossingDetectorSupported"/>
        /// </summary>
		public bool LineCrossingDetectorSupported { get; set; }
        
        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.LoiteringDetectorSupported"/>
        /// </summary>
		public bool LoiteringDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.HumanDetectorSupported"/>
        /// </summary>
		public bool HumanDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.PeopleCountingInDetectorSupported"/>
        /// </summary>
        public bool PeopleCountingInDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.PeopleCountingOutDetectorSupported"/>
        /// </summary>
        public bool PeopleCountingOutDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.PeopleCountingSumDetectorSupported"/>
        /// </summary>
        public bool PeopleCountingSumDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.PeopleCountingCapacityDetectorSupported"/>
        /// </summary>
        public bool PeopleCountingCapacityDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.FaceDetectorSupported"/>
        /// </summary>
        public bool FaceDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.NoFaceMaskDetectorSupported"/>
        /// </summary>
        public bool NoFaceMaskDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.HighTemperatureDetectorSupported"/>
        /// </summary>
        public bool HighTemperatureDetectorSupported { get; set; }

        /// <summary>
        /// /// <see cref="IAlarmsCapabilities.PersonPassSupported"/>
        /// </summary>
        public bool PersonPassSupported { get; set; }
    }
}
