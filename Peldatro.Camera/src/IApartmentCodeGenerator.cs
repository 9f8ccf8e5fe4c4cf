using log4net;
using VideoSource;
using Microsoft.Extensions.Logging;

namespace Peldatro.Camera
{
	/// <summary>
	/// Генератор кодов для квартир
	/// </summary>
	public interface IApartmentCodeGenerator
	{
		/// <summary>
		/// Формирует код открытия двери для квартиры
		/// </summary>
		/// <param name="apartmentNumber">номер квартиры</param>
		string GenerateDoorCode(int apartmentNumber);

        string GenerateRfidRegistrationCode(int apartmentNumber);
	}
}
