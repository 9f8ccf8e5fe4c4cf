namespace Peldatro.Camera
{
	/// <summary>
	/// Нормальное состояние контакта
	/// </summary>
	public enum PinNormalState
	{
		/// <summary>
		/// Состояние не определено
		/// </summary>
		Undefined,
		/// <summary>
		/// Нормально разомкнутый
		/// </summary>
		[Name("Refl_NO")]
		NormalOpen,
		/// <summary>
		/// Нормально замкнутый
		/// </summary>
		[Name("Refl_NC")]
		NormalClosed
	}
}
