namespace Peldatro.Camera
{
	/// <summary>
	/// Типы вызовов домофона
	/// </summary>
	public enum MUICallType
	{
		None,
		Apartment,
		SOS
	}
}
