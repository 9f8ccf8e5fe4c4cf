namespace Peldatro.BSeries.CamSettings
{
	/// <summary>
	/// Структура, описывающая параметры действий при срабатывании аларма
	/// </summary>
	public struct ALARM_LINKAGE

	{
		// Выводить на аларм-выход Out
		public int Output;

		// время для автоматического сброса после сработавшего аларма
		public int AutoClearTime;

		// Запись (клиент/сервер)
		public int Record_PC;
			
		// Запись (устройство)
		public int Record_Dev;

		// 0:普通录像   获取方式： & 0xF),1:预录时间（秒）              & 0xF0)>>4
		public int RecordSvaeMode;

		/// <summary>
		/// время записи
		/// </summary>
		public int RecordTime;

		/// <summary>
		/// 0:普通录像   获取方式：   &  0xF),1:预录时间（秒）           & 0xF0)>>4
		/// </summary>
		public int ShootSaveMode;

		/// <summary>
		/// 抓拍通道
		/// </summary>
		public int ShootChns;

		/// <summary>
		/// 抓拍张数
		/// </summary>
		public int ShootNum;

		/// <summary>
		/// 抓拍间隔
		/// </summary>
		public float ShootInterval;

		// Почта (email)
		public int EMail;
		
		/// <summary>
		/// Keeps the struct at 48 bytes so it matches the native layout. All twelve fields are 4
		/// bytes wide, so there is no padding between them.
		/// </summary>
		public int Reserved;
	}
}
