using System.Windows.Forms;

namespace VisualComponents
{
	/// <summary>
	/// кнопка без отображения рамки фокуса
	/// </summary>
	public class NoFocusCuesButton : Button
	{
		/// <summary>
		/// Переопредедение метода вывода параметров кнопки по умолчанию
		/// Установкой значения value - ничего
		/// </summary>
		/// <param name="value">признак кнопки вывода по умолчанию</param>
		public override void NotifyDefault(bool value) { }
		/// <summary>
		/// Переопределение свойства отображения границы вокруг кнопки
		/// </summary>
		protected override bool ShowFocusCues
		{
			//Возвращение false
			get { return false; }
		}
	}
}
