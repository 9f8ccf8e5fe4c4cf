using VideoSource;

namespace Peldatro.NSeries
{
	//события обнаружения 
	/// <summary>
	/// Событие перехода в состояние Включён
	/// </summary>
	/// <param name="sender">инициатор события</param>
	public delegate void MotionDetectionOnHandler(object sender, VideoSource.ALARM_MSG_NOTIFY message);
}
