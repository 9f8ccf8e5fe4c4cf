namespace Peldatro.BSeries.CamSettings
{
	/// <summary>
	/// Структура для описания прямоугольных областей видеокадра.
	/// </summary>
	public struct AREA_RECT

	{
		/// <summary>
		/// Х-координата
		/// </summary>
		public short X;

		/// <summary>
		/// Y-координата
		/// </summary>
		public short Y ;

		/// <summary>
		/// Ширина
		/// </summary>
		public short W ;
		
		/// <summary>
		/// Высота
		/// </summary>
		public short H ;
	}
}
