namespace Peldatro.Camera
{
	/// <summary>
	/// Диагностика окончания загрузки шаблона
	/// </summary>
	/// <param name="sender">устройство, шаблон которого устанавливается</param>
	/// <param name="status">статус установки шаблона</param>
	public delegate void TemplateLoadingFinishedHandler(IAMCamera sender, bool status);
}
