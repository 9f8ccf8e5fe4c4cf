/*
 * Picks and builds the listener for lock-open alarms from the camera's LockOpenAlarmProtocol
 * support setting. GetAlarmListenerType and CreateAlarmListenerImpl switch on the same value and
 * must stay in step. Unsupported gives null in both, and any unlisted protocol value throws
 * EnumValueIsUnexpectedException.
 */
using System;
using Peldatro.AlarmListeners;
using Peldatro.AlarmListeners.BSeries;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Microsoft.Extensions.Logging;


namespace Peldatro.BSeries
{
	public class BSeriesLockOpenAlarm : LockOpenAlarm
	{
		public BSeriesLockOpenAlarm(AlarmType alarmType, IAMCamera camera, ILogger logger) : base(alarmType, camera, logger)
		{
		}


		protected override Type GetAlarmListenerType()
		{
			// Camera must be a BSeriesBaseCamera, otherwise this cast throws InvalidCastException.
			LockOpenAlarmProtocol protocol = ((BSeriesBaseCamera)Camera).CamSupportFunctions.LockOpenAlarmProtocol;

			switch (protocol)
			{
				case LockOpenAlarmProtocol.CGIv1r2:
					return typeof(AlarmListenerCGIv1r2);

				case LockOpenAlarmProtocol.CGIv2r1:
				case LockOpenAlarmProtocol.CGIv2r1FilterByAlarmType:
					return typeof(AlarmListenerCGIv2r1);

				case LockOpenAlarmProtocol.TFR:
					return typeof(AlarmListenerTFR);

				case LockOpenAlarmProtocol.Unsupported:
					return null;
			}

			throw new EnumValueIsUnexpectedException<LockOpenAlarmProtocol>(protocol);
		}


		protected override BaseAlarmListener CreateAlarmListenerImpl()
		{
			BaseAlarmListener aListener = null;

			LockOpenAlarmProtocol protocol = ((BSeriesBaseCamera)Camera).CamSupportFunctions.LockOpenAlarmProtocol;

			switch (protocol)
			{
				case LockOpenAlarmProtocol.CGIv1r2:
					// Each listener is built from the camera connection string and fixed to
					// AlarmType.LockOpen.
					aListener = new AlarmListenerCGIv1r2(Camera.conString, AlarmType.LockOpen);
					break;
				case LockOpenAlarmProtocol.CGIv2r1FilterByAlarmType:
					// This differs from plain CGIv2r1 only by the extra constructor argument 3.
					aListener = new AlarmListenerCGIv2r1(Camera.conString, AlarmType.LockOpen, 3);
					break;
				case LockOpenAlarmProtocol.CGIv2r1:
					aListener = new AlarmListenerCGIv2r1(Camera.conString, AlarmType.LockOpen);
					break;
				case LockOpenAlarmProtocol.TFR:
					aListener = new AlarmListenerTFR(Camera.conString, AlarmType.LockOpen);
					break;

				default:
					throw new EnumValueIsUnexpectedException<LockOpenAlarmProtocol>(protocol);
				// This case sits after default but is still matched by value; it returns the
				// listener while it is still null.
				case LockOpenAlarmProtocol.Unsupported:
					return aListener;
			}

			return aListener;
		}
	}
}
