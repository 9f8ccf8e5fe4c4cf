using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VideoSource;

using CamType = VideoSource.CamType;

namespace Peldatro.Camera.DeviceFactory
{
	/// <summary>
	/// Создает видеоустройство по входным данным
	/// </summary>
	public interface IDeviceCreator
	{
		/// <summary>
		/// Приоритет в выборке IDeviceCreator
		/// </summary>
		int Priority { get; set; }
		/// <summary>
		/// Создает видеоустройство
		/// </summary>
		/// <param name="conString">Параметры подключения</param>
		/// <param name="token">Токен отменяющий операцию</param>
		/// <param name="model">Модель интересующего устройства</param>
		/// <param name="type">Требуемый тип устройства</param>
		/// <param name="createGeneralizedDevice">Создавать локальную сущность для связи вместо физического подключения</param>
		IAMCamera CreateDevice(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false);
		/// <summary>
		/// Создает видеоустройство
		/// </summary>
		/// <param name="conString">Параметры подключения</param>
		/// <param name="token">Токен отменяющий операцию</param>
		/// <param name="model">Модель интересующего устройства</param>
		/// <param name="type">Требуемый тип устройства</param>
		/// <param name="createGeneralizedDevice">Создавать локальную сущность для связи вместо физического подключения</param>
		Task<IAMCamera> CreateDeviceAsync(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false);
	}
}
