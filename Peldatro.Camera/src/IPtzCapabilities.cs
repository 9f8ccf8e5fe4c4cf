namespace Peldatro.Camera
{
	/// <summary>
	/// Интерфейс, предоставляющий возможности PTZ
	/// </summary>
	public interface IPtzCapabilities
	{
		/// <summary>
		/// Поддерживается ли EPtz
		/// </summary>
		bool EPtzSupported { get; }
		/// <summary>
		/// Поддерживается ли вращение по часовой стрелке/против часовой стрелке
		/// </summary>
		bool PanSupported { get; }
		/// <summary>
		/// Поддерживается ли наклон
		/// </summary>
		bool TiltSupported { get; }
		/// <summary>
		/// Поддерживается ли масштабирование
		/// </summary>
		bool ZoomSupported { get; }
		/// <summary>
		/// Поддерживается ли автофокус
		/// </summary>
		bool AutoFocusSupported { get; }
		/// <summary>
		/// Поддерживается ли ручной фокус
		/// </summary>
		bool ManualFocusSupported { get; }
		/// <summary>
		/// Поддерживаются ли очистители
		/// </summary>
		bool BrushSupported { get; }
		/// <summary>
		/// Поддерживается ли автостоп очистителей
		/// </summary>
		bool AutoStopBrushSupported { get; }
		/// <summary>
		/// Поддерживается ли ручное управления подсветкой
		/// </summary>
		bool ManualLightSupported { get; }
        /// <summary>
        /// Поддерживается ли обновление протокола управления PTZ
        /// </summary>
        bool UpdatePTZProtocolSupported { get; }
    }
}
