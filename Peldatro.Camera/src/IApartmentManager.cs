using System.Collections.Generic;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Менеджер квартир и апартаментов
	/// </summary>
	public interface IApartmentManager
	{
		/// <summary>
		/// Получает минимально и максимально допустимый коды для генерации ключевых фраз
		/// </summary>
		/// <param name="min">минимально допустимый код</param>
		/// <param name="max">максимально допустимый код</param>
		void GetAvailableApartmentNumbersRange(out int min, out int max);
		/// <summary>
		/// Получает первый и последний существующие внутренние номера квартир/апартаментов
		/// </summary>
		/// <param name="first">первый существующий код квартиры/апартамента</param>
		/// <param name="last">последний существующий код квартиры/апартамента</param>
		void GetExistingApartmentNumbersRange(out int first, out int last);
		/// <summary>
		/// Получить свойства квартиры/апартамента
		/// </summary>
		/// <param name="apartmentNumber">код квартиры/апартамента</param>
		ApartmentOptions GetApartmentOptions(int apartmentNumber);
		/// <summary>
		/// Получить в виде списка свойства квартир и апартаментов
		/// </summary>
		/// <param name="firstNumber">код первой квартиры/апартамента</param>
		/// <param name="lastNumber">код последней квартиры/апартамента</param>
		List<ApartmentOptions> ListApartmentOptions(int firstNumber = -1, int lastNumber = -1);
		/// <summary>
		/// Установить или изменить свойства квартиры/апартамента
		/// </summary>
		/// <param name="options">свойства квартиры/апартамента</param>
		void SetApartmentOptions(ApartmentOptions options);
		/// <summary>
		/// Сбросраывает параметры для квартиры/апартамента с присвоенными кодами firstNum и lastNum к их значениям по умолчанию
		/// (в частности, сбрасывает статус вызывной панели в "доступна")
		/// </summary>
		/// <param name="firstNumber">код квартиры/апартамента, с которого начнётся сброс параметров</param>
		/// <param name="lastNumber">код квартиры/апартамента, на которой закончится сброс параметров</param>
		void ClearApartmentOptions(int firstNumber, int lastNumber = -1);
	}
}
