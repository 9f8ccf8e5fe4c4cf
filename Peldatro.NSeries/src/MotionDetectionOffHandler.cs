using VideoSource;

namespace Peldatro.NSeries
{
	/// <summary>
	/// Событие перехода в состояние Выключен
	/// </summary>
	/// <param name="sender">инициатор события</param>
	public delegate void MotionDetectionOffHandler(object sender, VideoSource.ALARM_MSG_NOTIFY message);
}
