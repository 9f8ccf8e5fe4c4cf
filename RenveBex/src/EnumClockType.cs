namespace RenveBex
{
	/// <summary>
	/// Вид часов главного окна (Settings.ClockType)
	/// </summary>
	public enum EnumClockType
	{
		None,
		Analog,
		Digital
	}
}
