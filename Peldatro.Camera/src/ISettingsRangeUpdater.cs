using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using log4net;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Управляет диапазонами настроек видеопотоков на основании изменений в профилях
	/// </summary>
	public interface ISettingsRangeUpdater
	{
		/// <summary>
		/// Обновляет возможные разрешения видеопотоков на основании изменений в профилях
		/// </summary>
		/// <param name="profiles">Актуальные профили</param>
		/// <returns>Истина если обновление было произведено</returns>
		bool UpdateAvailableResolutions(IEnumerable<VideoProfileInfo> profiles);

		/// <summary>
		/// Обновляет максимальный фреймрейт видеопотоков на основании изменений в профилях
		/// </summary>
		/// <param name="profiles">Актуальные профили</param>
		/// <returns>Истина если обновление было произведено</returns>
		bool UpdateMaxFrameRate(IEnumerable<VideoProfileInfo> profiles);

		/// <summary>
		/// Сбрасывает диапазоны настроек к дефолтным значения
		/// </summary>
		/// <param name="profiles">Актуальные профили</param>
		void ResetToDefault(IEnumerable<VideoProfileInfo> profiles);
	}
}
