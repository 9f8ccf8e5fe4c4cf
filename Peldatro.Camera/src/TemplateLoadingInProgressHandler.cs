namespace Peldatro.Camera
{
	/// <summary>
	/// Диагностика хода загрузки шаблона
	/// </summary>
	/// <param name="sender">устройство, шаблон которого устанавливается</param>
	/// <param name="percent">прогресс установки шаблона</param>
	public delegate void TemplateLoadingInProgressHandler(IAMCamera sender, int percent);
}
