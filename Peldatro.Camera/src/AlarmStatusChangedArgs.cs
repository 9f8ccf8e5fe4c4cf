using System;

namespace Peldatro.Camera {
	/// <summary>
	/// Содержит данные о событии-алярме устройства.
	/// </summary>
	public class AlarmStatusChangedArgs : System.EventArgs
	{
		/// <summary>
		/// Тип контролируемой тревоги устройства
		/// </summary>
		public AlarmType AlarmType { get; }

		/// <summary>
		/// Статус тревоги - true (вкл) или false(выкл)
		/// </summary>
		public bool IsAlarmOn { get; }

		/// <summary>
        /// Сигнализатор тревоги (зависит от модели камеры)
        /// </summary>
        public ushort AlarmIndex { get; internal set; }

		/// <summary>
        /// Идентификатор тревоги
        /// </summary>
        public string AlarmID { get; internal set; }

		public AlarmStatusChangedArgs(AlarmType alarmType, bool isAlarmOn, ushort alarmIndex = 0)
		{
			AlarmType = alarmType;
			IsAlarmOn = isAlarmOn;
			AlarmIndex = alarmIndex;
		}

		public AlarmStatusChangedArgs(AlarmStatusChangedArgs args)
		{
            AlarmType = args.AlarmType;
            IsAlarmOn = args.IsAlarmOn;
            AlarmIndex = args.AlarmIndex;
            AlarmID = args.AlarmID;
        }

		public override string ToString()
		{
			var result = new System.Text.StringBuilder();

			result.AppendFormat("{0}={1}", nameof(AlarmType), AlarmType);
			result.AppendFormat(", {0}={1}", nameof(IsAlarmOn), IsAlarmOn);
			result.AppendFormat(", {0}={1}", nameof(AlarmIndex), AlarmIndex);

			if (!string.IsNullOrEmpty(AlarmID))
				result.AppendFormat(", {0}={1}", nameof(AlarmID), AlarmID);

			return result.ToString();
		}
	}
}
