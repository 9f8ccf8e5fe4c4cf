namespace Peldatro.Camera
{
	/// <summary>
	/// Параметры камер
	/// </summary>
	/// <remarks>Если убрать, сломается сериализация в деривед классах</remarks>
	public interface ICameraTypeSpecificParameters
	{
		/// <summary>
		/// Детекшн порт
		/// </summary>
		ushort detectorPort { get; set; }

		/// <summary>
		/// Флаг, указывающий, что было изменение детекторного порта
		/// </summary>
		bool DetectorPortChanged { get; set; }
	}
}
