using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.Camera.DeviceFactory
{
	/// <summary>
	/// Интерфейс предоставляет возможность создания устройств по входным данным
	/// </summary>
	public interface IDeviceFactory
	{
		/// <summary>
		/// Создает видеоустройство
		/// </summary>
		/// <param name="conString">Параметры подключения</param>
		/// <param name="token">Токен отменяющий операцию</param>
		/// <param name="model">Модель интересующего устройства</param>
		/// <param name="type">Требуемый тип устройства</param>
		IAMCamera CreateDevice(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown);

		/// <summary>
		/// Создает видеоустройство
		/// </summary>
		/// <param name="conString">Параметры подключения</param>
		/// <param name="token">Токен отменяющий операцию</param>
		/// <param name="model">Модель интересующего устройства</param>
		/// <param name="type">Требуемый тип устройства</param>
		Task<IAMCamera> CreateDeviceAsync(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown);
	}
}
