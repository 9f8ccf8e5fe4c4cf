namespace Peldatro.Camera
{
	/// <summary>
	/// Интерфейс, предоставляющий сигнализации устройства
	/// </summary>
	public interface IDeviceAlarms
	{
		/// <summary>
		/// Детектор движения
		/// </summary>
		IMotionDetectorAlarm MotionDetector { get; }
        /// <summary>
        /// Датчик Pir
        /// </summary>
        IPirMotionDetectorAlarm PirMotionDetector { get; }
        /// <summary>
        /// Вход на оборудовании контроллера (IN, IAI)
        /// </summary>
        IGeneralAlarm Input { get; }
        /// <summary>
        /// Датчик вмешательства в работу оборудования контроллера (IN, IAI)
        /// </summary>
        IGeneralAlarm DeviceTamper { get; }
        /// <summary>
        /// Детектирование входящего вызова 
        /// </summary>
        IIncomingCallAlarm IncomingCall { get; }
        /// <summary>
        /// Датчик открытия замка
        /// </summary>
        ILockOpenAlarm LockOpen { get; }
        /// <summary>
        /// Датчик открытия двери
        /// </summary>
        IGeneralAlarm DoorOpen { get; }
        /// <summary>
        /// Датчик оповещения о длительном удержании двери в открытии
        /// </summary>
        IGeneralAlarm DoorLongOpen { get; }
        /// <summary>
        /// Датчик вмешательства в работу двери
        /// </summary>
        IGeneralAlarm DoorTamper { get; }
        /// <summary>
        /// Усовершенствованный детектор движения
        /// </summary>
        IGeneralAlarm AdvancedMotionDetector { get; }
        /// <summary>
        /// Детектор нахождения в зоне
        /// </summary>
        IGeneralAlarm RegionEntranceDetector { get; }
        /// <summary>
        /// Детектор нахождения вне зоны
        /// </summary>
        IGeneralAlarm RegionExitDetector { get; }
        /// <summary>
        /// Детектор вмешательства в работу видеокамеры
        /// </summary>
        IGeneralAlarm TamperDetector { get; }
        /// <summary>
        /// Детектор линии
        /// </summary>
        IGeneralAlarm LineCrossingDetector { get; }
        /// <summary>
        /// Детектор прослеживания объекта
        /// </summary>
        IGeneralAlarm LoiteringDetector { get; }
        /// <summary>
        /// Детектор обнаружения человека
        /// </summary>
        IHumanDetectorAlarm HumanDetector { get; }
        /// <summary>
        /// Детектор входа по подсчёту людей
        /// </summary>
        IPeopleCountingAlarm PeopleCountingInDetector { get; }
        /// <summary>
        /// Детектор выхода по подсчёту людей
        /// </summary>
        IPeopleCountingAlarm PeopleCountingOutDetector { get; }
        /// <summary>
        /// Детектор входа-выхода по подсчёту людей
        /// </summary>
        IPeopleCountingAlarm PeopleCountingSumDetector { get; }
        /// <summary>
        /// Детектор вместимости по подсчёту людей
        /// </summary>
        IPeopleCountingAlarm PeopleCountingCapacityDetector { get; }
        /// <summary>
        /// Детектор обнаружения лиц
        /// </summary>
        IFaceDetectorAlarm FaceDetector { get; }
        /// <summary>
        /// Детектор обнаружения отсутствия маски
        /// </summary>
        IFaceDetectorAlarm NoFaceMaskDetector { get; }
        /// <summary>
        /// Детектор повышенной температуры
        /// </summary>
        IFaceDetectorAlarm HighTemperatureDetector { get; }
        /// <summary>
        /// Детектор манипуляции доступа
        /// </summary>
        IPersonPassAlarm PersonPass { get;  }
    }
}
