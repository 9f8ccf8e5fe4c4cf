namespace Peldatro.Camera
{
	/// <summary>
	/// Качество изображения
	/// </summary>
	public enum ImageQuality
	{
		/// <summary>
		/// Наилучшее
		/// </summary>
		[Name("Best")]
		Best,
		/// <summary>
		/// Хорошее
		/// </summary>
		[Name("Good")]
		Good,
		/// <summary>
		/// Обычное
		/// </summary>
		[Name("Normal")]
		Normal,
		/// <summary>
		/// Ниже обычного
		/// </summary>
		[Name("NotSoGood")]
		NotSoGood,
		/// <summary>
		/// Плохое
		/// </summary>
		[Name("Bad")]
		Bad
	}
}
