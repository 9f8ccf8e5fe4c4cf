using Peldatro.Camera;
using VideoSource;

namespace RenveBex.Options
{
	/// <summary>
	/// Per-device settings edited by this panel, kept apart from the camera's own objects.
	/// </summary>
	public class DeviceLocalOptions
	{

		/// <summary> параметры обработки события PTZ действия
		/// для контроля, в какой вендор отправлять PTZ запрос		
		/// </summary>
		public PTZAction PTZActionOptions { get; set; }

		/// <summary>
		/// здесь в множество собраны отдельные параметры устройств вендоров
		/// </summary>
		public CameraSpecialParams SpecialParams { get; set; }
	}
}
