namespace Peldatro.Camera
{
	/// <summary>
	/// Менеджер общих параметров
	/// </summary>
	public interface ICmnOptionsManager
	{
		/// <summary>
		/// Поддерживает ли настройки для режима "домофона", от имени которых осуществляется вызов
		/// </summary>
		bool IntercomMode { get; }
		/// <summary>
		/// Предоставляет общие параметры для адресации, конфигурации, параметра отключения звонка и защиты паролем видеопотока обращения к камере
		/// <para>Получить свойства камеры/камер для обращения к ним</para>
		/// </summary>
		CmnOptions GetCmnOptions();
	}
}
