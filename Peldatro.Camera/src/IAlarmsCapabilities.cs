namespace Peldatro.Camera
{
	/// <summary>
	/// Предоставляет возможности сигнализации
	/// </summary>
	public interface IAlarmsCapabilities
	{
		/// <summary>
		/// Поддерживается ли детектор движения
		/// </summary>
		bool MotionDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли датчик Pir
		/// </summary>
		bool PirMotionDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли вход на оборудовании контроллера (IN, IAI)
		/// </summary>
		bool InputSupported { get; }
		/// <summary>
		/// Поддерживается ли датчик вмешательства в работу оборудования контроллера (IN, IAI)
		/// </summary>
		bool DeviceTamperSupported { get; }
		/// <summary>
		/// Поддерживается ли детектирование входящего вызова 
		/// </summary>
		bool IncomingCallSupported { get; }
		/// <summary>
		/// Поддерживается ли датчик открытия замка
		/// </summary>
		bool LockOpenSupported { get; }
		/// <summary>
		/// Поддерживается ли датчик открытия двери
		/// </summary>
		bool DoorOpenSupported { get; }
		/// <summary>
		/// Поддерживается ли датчик оповещения о длительном удержании двери в открытии
		/// </summary>
		bool DoorLongOpenSupported { get; }
		/// <summary>
		/// Поддерживается ли датчик вмешательства в работу двери
		/// </summary>
		bool DoorTamperSupported { get; }
		/// <summary>
		/// Поддерживается ли усовершенствованный детектор движения
		/// </summary>
		bool AdvancedMotionDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор нахождения в зоне
		/// </summary>
		bool RegionEntranceDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор нахождения вне зоны
		/// </summary>
		bool RegionExitDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор вмешательства в работу видеокамеры
		/// </summary>
		bool TamperDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор линии
		/// </summary>
		bool LineCrossingDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор прослеживания объекта
		/// </summary>
		bool LoiteringDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор обнаружения человека
		/// </summary>
		bool HumanDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор входа по подсчёту людей
		/// </summary>
		bool PeopleCountingInDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор выхода по подсчёту людей
		/// </summary>
		bool PeopleCountingOutDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор входа-выхода по подсчёту людей
		/// </summary>
		bool PeopleCountingSumDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор вместимости по подсчёту людей
		/// </summary>
		bool PeopleCountingCapacityDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор обнаружения лиц
		/// </summary>
		bool FaceDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор обнаружения отсутствия маски
		/// </summary>
		bool NoFaceMaskDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор повышенной температуры
		/// </summary>
		bool HighTemperatureDetectorSupported { get; }
		/// <summary>
		/// Поддерживается ли детектор манипуляции доступа
		/// </summary>
		bool PersonPassSupported { get; }
	}
}
