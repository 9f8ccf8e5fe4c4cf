using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Менеджер управления общими параметрами SOS вызовов
	/// </summary>
	public interface ISosOptionsManager
	{
		/// <summary>
		/// Получить общие параметры SOS вызовов
		/// </summary>
		SosOptions GetSosOptions();
		/// <summary>
		/// Установить общие параметры SOS вызовов
		/// </summary>
		/// <param name="options">общие параметры SOS вызовов</param>
		void SetSosOptions(SosOptions options);
    }
}
