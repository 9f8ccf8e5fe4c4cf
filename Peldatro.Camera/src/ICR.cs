namespace Peldatro.Camera
{
	/// <summary>
	/// Режим ИК-фильтра (ICR)
	/// </summary>
	public enum ICR
	{
		/// <summary>
		/// Не задан
		/// </summary>
		None,
		/// <summary>
		/// Автоматический
		/// </summary>
		[ResourceKey("auto")]
		Auto,
		/// <summary>
		/// Включён
		/// </summary>
		[ResourceKey("on")]
		On,
		/// <summary>
		/// Выключен
		/// </summary>
		[ResourceKey("off")]
		Off
	}
}
