/*
 * Turns pan, tilt, zoom, iris, focus, brush, lamp and preset requests into PAN_CTRL commands for
 * one camera channel and sends them with DirectSDK.SetServerConfig as HHCMD_SET_PAN_CTRL. Most
 * calls go through SendCommand synchronously. Preset recall runs on its own thread and is spaced
 * at least 2500 ms apart under a lock. Lamp off is deferred on a task until TimeLampOn ms after
 * the last lamp on. Move commands set device.isCameraMoving and stop commands clear it, and send
 * errors are swallowed.
 */
using System;
using System.Threading.Tasks;
using System.Collections;
using System.Threading;

using VideoSource;

using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.BSeries.SDK.Definitions;


namespace Peldatro.BSeries.SDK
{
	/// <summary>
	/// Every command is addressed with device.conString and its channel number, so one instance is
	/// bound to a single device.
	/// </summary>
	public class PTZ : IAMPTZ
	{
		/// <summary>
		/// Время в течение которого включается подсветка после комманды вкл-выкл
		/// </summary>
		public const int TimeLampOn = 500;

		readonly IAMCamera device;

		public PTZ(IAMCamera device)
		{
			this.device = device;
		}

		/// <summary>
		/// Sends YT_PRESET with the id in data1. In the default unchecked context (byte)id keeps
		/// only the low 8 bits, so 300 is sent as 44.
		/// </summary>
		public void FixedPreset(int id)
		{
			SendCommand(YT.YT_PRESET, (byte)id, 10);
		}
		public void RemovePreset(int id)
		{}

		private DateTime lastGoToPresetTime = DateTime.MinValue;
		private readonly object goToPresetLock = new object();
		/// <summary>
		/// Returns at once. The device and id are packed into an ArrayList in that order and handed
		/// to a new thread, so the caller never waits out the spacing delay.
		/// </summary>
		public void GoToPreset(int id)
		{
			ArrayList parameters = new ArrayList();
			parameters.Add(device);
			parameters.Add(id);
			Thread thread = new Thread(GoToPresetExecute);
			thread.Start(parameters);
		}

		private void GoToPresetExecute(object methodParam)
		{
			try
			{
				// Convert.ToByte below throws for an id outside 0..255, and the outer catch then
				// drops the call without sending.
				ArrayList goToPresetParameters = (ArrayList)methodParam;
				IAMCamera device = (IAMCamera)goToPresetParameters[0];
				
				PAN_CTRL panCtrl = new PAN_CTRL{ChannelNo = (byte)device.conString.channel,
					COMMNo = 0, PanType = 0xff, PanCmd = YT.YT_CALL, Data1 = Convert.ToByte(goToPresetParameters[1]), Data2 = 10};

				// Serialises recalls across threads, so one call's wait, send and timestamp update
				// all finish before the next call measures its delay.
				lock (goToPresetLock)
				{
				// If the previous recall ended 1000 ms ago, 2500 - 1000 gives a 1500 ms sleep. If
				// it ended 3000 ms ago the result is -500 and there is no sleep.
				int _toSleepMs = (int)Math.Ceiling(2500 - (DateTime.Now - lastGoToPresetTime).TotalMilliseconds);
				if (_toSleepMs > 0)
					Thread.Sleep(_toSleepMs); // пауза чтобы выполнить параллельные комманды зумирования и фокусировки

				try
				{
					//не отлавливать ошибки иначе модуль управления камерой будет всё время показывать красный индикатор
					DirectSDK.SetServerConfig(device.conString, HHCMD_NET.HHCMD_SET_PAN_CTRL, panCtrl, 0);
				}
				catch
				{}
				// Stamped after the send, even when the send threw, so the spacing is counted from
				// the end of the previous command.
				lastGoToPresetTime = DateTime.Now;
				}
			}
			catch(ThreadAbortException)
			{ }
			catch(Exception)
			{ }
		}
		
		/// <summary>
		/// Up and Down put the speed in data2, while Left and Right use data1. isCameraMoving is
		/// set even if the send failed, because SendCommand swallows every exception.
		/// </summary>
		public void Up(int speed)
		{
			SendCommand(YT.YT_UP, data2: (byte)speed);
			device.isCameraMoving = true;
		}
		public void Down(int speed)
		{
			SendCommand(YT.YT_DOWN, data2: (byte)speed);
			device.isCameraMoving = true;
		}
		public void Left(int speed)
		{
			SendCommand(YT.YT_LEFT, data1: (byte)speed);
			device.isCameraMoving = true;
		}
		public void Right(int speed)
		{
			SendCommand(YT.YT_RIGHT, data1: (byte)speed);
			device.isCameraMoving = true;
		}
		public void StopUp()
		{
			SendCommand(YT.YT_UP_STOP);
			device.isCameraMoving = false;
		}
		public void StopDown()
		{
			SendCommand(YT.YT_DOWN_STOP);
			device.isCameraMoving = false;
		}
		public void StopLeft()
		{
			SendCommand(YT.YT_LEFT_STOP);
			device.isCameraMoving = false;
		}
		public void StopRight()
		{
			SendCommand(YT.YT_RIGHT_STOP);
			device.isCameraMoving = false;
		}
		/// <summary>
		/// Delegates to StopDown, so it sends only the down-stop command and clears isCameraMoving.
		/// </summary>
		public void Stop()
		{
			StopDown();
		}
		public void ZoomPlus()
		{
			SendCommand(YT.YT_ZOOMADD);
			device.isCameraMoving = true;
		}
		public void ZoomMinus()
		{
			SendCommand(YT.YT_ZOOMSUB);
			device.isCameraMoving = true;
		}
		public void IrisPlus()
		{
			SendCommand(YT.YT_IRISADD);
			device.isCameraMoving = true;
		}
		public void IrisMinus()
		{
			SendCommand(YT.YT_IRISSUB);
			device.isCameraMoving = true;
		}
		public void FocusPlus()
		{
			SendCommand(YT.YT_FOCUSADD);
			device.isCameraMoving = true;
		}
		public void FocusMinus()
		{
			SendCommand(YT.YT_FOCUSSUB);
			device.isCameraMoving = true;
		}

		public void StopZoomPlus()
		{
			SendCommand(YT.YT_ZOOMADD_STOP);
			device.isCameraMoving = false;
		}
		public void StopZoomMinus()
		{
			SendCommand(YT.YT_ZOOMSUB_STOP);
			device.isCameraMoving = false;
		}
		public void StopIrisPlus()
		{
			SendCommand(YT.YT_IRISADD_STOP);
			device.isCameraMoving = false;
		}
		public void StopIrisMinus()
		{
			SendCommand(YT.YT_IRISSUB_STOP);
			device.isCameraMoving = false;
		}
		public void StopFocusPlus()
		{
			SendCommand(YT.YT_FOCUSADD_STOP);
			device.isCameraMoving = false;
		}
		public void StopFocusMinus()
		{
			SendCommand(YT.YT_FOCUSSUB_STOP);
			device.isCameraMoving = false;
		}
		public void BrushOn()
		{
			SendCommand(YT.YT_BRUSHOPEN);
		}
		public void BrushOff()
		{
			SendCommand(YT.YT_BRUSHCLOSE);
		}
		public void LampOn()
		{
			SendCommand(YT.YT_LAMPOPEN);
			lastLampOnTime = DateTime.Now;
		}
		/// <summary>
		/// Set at construction, so a LampOff soon after the object is created also waits out the
		/// rest of TimeLampOn.
		/// </summary>
		private DateTime lastLampOnTime = DateTime.Now;
		/// <summary>
		/// The task sleeps for whatever is left of TimeLampOn since the last LampOn, then sends
		/// YT_LAMPCLOSE. For example, LampOn 200 ms ago gives 500 - 200 = 300 ms.
		/// </summary>
		public void LampOff() 
		{
			Task.Factory.StartNew(() => { 
				int _toSleepMs = TimeLampOn - (int)Math.Ceiling((DateTime.Now - lastLampOnTime).TotalMilliseconds);
				if (_toSleepMs > 0)
					Thread.Sleep(_toSleepMs); // пауза чтобы дать заработать подсветке камеры
				
				SendCommand(YT.YT_LAMPCLOSE);
			} );
			
			
		}
		/// <summary>
		/// Sends YT_LEFT with speed 0 and then YT_LEFT_STOP, leaving isCameraMoving false.
		/// </summary>
		public void AutoFocus()
		{
			Left(speed: 0);
			StopLeft();
		}

		/// <summary>
		/// Data bytes default to 0 for commands that take no argument.
		/// </summary>
		private void SendCommand(YT panCmd, byte data1 = 0, byte data2 = 0)
		{
			PAN_CTRL panCtrl = new PAN_CTRL { ChannelNo= (byte)device.conString.channel, 
				COMMNo = 0, PanType = 0xff, PanCmd = panCmd, Data1 = data1, Data2 = data2};
			try 
			{
				DirectSDK.SetServerConfig(device.conString, HHCMD_NET.HHCMD_SET_PAN_CTRL, panCtrl, 0);
			} 
			catch // не отлавливать ошибки иначе модуль управления камерой будет всё время показывать красный индикатор
			{
				
			}
		}

		public void Dispose()
		{
		}		
	}
}
