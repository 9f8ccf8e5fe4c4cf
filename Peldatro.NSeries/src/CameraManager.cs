using System;

using Peldatro.Camera;

using VideoSource;

namespace Peldatro.NSeries
{
	/// <summary>
	/// Управляет всеми камерами
	/// </summary>
	public class CameraManager : IAMCameraManager
	{
		/// <summary>
		/// Поиск всех камер
		/// </summary>
		/// <param name="oneSearchTimeOut"></param>
		/// <param name="FindCamera"></param>
		/// <param name="param"></param>
		public void SearchAllCam(uint oneSearchTimeOut, FindCam FindCamera, Object param)
		{
			// Delegates discovery to the camera type's static search.
			Camera.SearchAllCam(oneSearchTimeOut, FindCamera, param, null, null, true);
		}

		public IAMCamera CreateCamera()
		{
			return new NSeries.Camera();
		}
	}
}
