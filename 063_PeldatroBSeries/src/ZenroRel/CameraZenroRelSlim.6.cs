namespace Peldatro.BSeries.ZenroRel
{
	/// <summary>
	/// Облегченный вариант камеры
	/// </summary>
	public partial class CameraZenroRelSlim : BSeriesBaseCamera
	{
	}
}
