using System;
using Peldatro.AudioVideoFormats;
using Peldatro.Player;

namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Класс-контейнер для хранения настроек отображаемого OSD-меню.
	/// </summary>
	public class FramePresenterOsdSettings : OsdSettings
	{
		/// <summary>
		/// Read directly by DeviceTitle and DisplayedTime. frameTime stays MinValue until set.
		/// </summary>
		public string deviceTitle = string.Empty;
		public DateTime frameTime = DateTime.MinValue;

		/// <summary>
		/// Признак отображения даты.
		/// </summary>
		public override bool IsDateShow
		{
			// All four flags are fixed to true, so date, title, time and weekday always show. Only
			// deviceTitle and frameTime change the caption.
			get { return true; }
		}

		/// <summary>
		/// Признак отображения заголовка.
		/// </summary>
		public override bool IsDeviceTitleShow
		{
			get { return true; }
		}

		/// <summary>
		/// Признак отображения времени.
		/// </summary>
		public override bool IsTimeShow
		{
			get { return true; }
		}

		/// <summary>
		/// Признак отображения дня недели.
		/// </summary>
		public override bool IsWeekDayShow
		{
			get { return true; }
		}

		/// <summary>
		/// Заголовок отображаемый в OSD.
		/// </summary>
		public override string DeviceTitle
		{
			get { return deviceTitle; }
		}

		/// <summary>
		/// Отображаемая дата и время.
		/// </summary>
		public override DateTime DisplayedTime
		{
			get { return frameTime; }
		}
	}
}
