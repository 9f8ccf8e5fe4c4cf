using System;
using Microsoft.Extensions.Logging;
using log4net;
using System.Threading;

namespace Peldatro.Camera
{
	/// <summary>
	/// Тип выходного контакта
	/// </summary>
	[Serializable]
	public enum TypeContact
	{
		/// <summary>
		/// Сигнализация
		/// </summary>
		[Name("Alarm")]
		[Title("TurnOn")]
		Alarm,
		/// <summary>
		/// Шлагбаум
		/// </summary>
		[Name("Barrier")]
		[Title("Open")]
		Barrier,
		/// <summary>
		/// Ворота/Калитка
		/// </summary>
		[Name("Gate")]
		[Title("Open")]
		Gate,
		/// <summary>
		/// Лампа
		/// </summary>
		[Name("Lamp")]
		[Title("TurnOn")]
		Lamp,
		/// <summary>
		/// Ключ
		/// </summary>
		[Name("Key")]
		[Title("Open")]
		Key
	}
}
