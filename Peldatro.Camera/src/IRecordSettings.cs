namespace Peldatro.Camera
{
	/// <summary>
	/// Настройки записи
	/// </summary>
	public interface IRecordSettings
	{
		/// <summary>
		/// Путь до директории для записи
		/// </summary>
		string DirectoryPath { get; }
	}
}
