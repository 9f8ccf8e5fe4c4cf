/*
 * Picks and builds the input-pin alarm listener for B-series cameras from the camera's
 * InputDetectorProtocol. The type query and the factory switch over the same value and must stay
 * in step. Each handled protocol maps to one listener class, Unsupported yields null, and any
 * other value throws. Camera is cast to BSeriesBaseCamera, so the alarm needs a camera of that
 * family.
 */
using System;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.AlarmListeners.BSeries;
using Peldatro.BSeries.Support;
using Peldatro.AlarmListeners;

namespace Peldatro.BSeries
{
  public class BSeriesInputAlarm : GeneralAlarm
  {
    public BSeriesInputAlarm(AlarmType alarmType, IAMCamera camera, Microsoft.Extensions.Logging.ILogger logger) : base(alarmType, camera, logger) { }

    #region Overrides
    protected override Type GetAlarmListenerType()
    {
      // The cast throws InvalidCastException if Camera is not a BSeriesBaseCamera.
      var protocol = ((BSeriesBaseCamera)Camera).CamSupportFunctions.InputDetectorProtocol;
      switch (protocol)
      {
        case InputDetectorProtocol.SDK_CGIv1r1: return typeof(AlarmListenerSDK_CGIv1r1);
        case InputDetectorProtocol.SDK_SDK: return typeof(AlarmListenerSDK_SDK);
        case InputDetectorProtocol.SDK_SDKClear: return typeof(AlarmListenerSDK_SDKClear);

        case InputDetectorProtocol.CGIv1r1: return typeof(AlarmListenerCGIv1r1);
        case InputDetectorProtocol.CGIv1r2: return typeof(AlarmListenerCGIv1r2);
        case InputDetectorProtocol.CGIv2r1: return typeof(AlarmListenerCGIv2r1);

        case InputDetectorProtocol.Unsupported: return null;

        default:
          throw new EnumValueIsUnexpectedException<InputDetectorProtocol>(protocol);
      }
    }

    protected override BaseAlarmListener CreateAlarmListenerImpl()
    {
      BaseAlarmListener result = null;
      var camera = (BSeriesBaseCamera)Camera;
      var protocol = camera.CamSupportFunctions.InputDetectorProtocol;
      switch (protocol)
      {
        case InputDetectorProtocol.SDK_CGIv1r1:
          result = new AlarmListenerSDK_CGIv1r1(Camera.conString, AlarmType.Input, true);
          // Each construction case jumps to the Unsupported case, which holds the single return.
          // For Unsupported itself, result is still null, so null comes back.
          goto case InputDetectorProtocol.Unsupported;
        case InputDetectorProtocol.SDK_SDK:
          result = new AlarmListenerSDK_SDK(Camera.conString, AlarmType.Input, true);
          goto case InputDetectorProtocol.Unsupported;
        case InputDetectorProtocol.SDK_SDKClear:
          result = new AlarmListenerSDK_SDKClear(Camera.conString, AlarmType.Input, false);
          goto case InputDetectorProtocol.Unsupported;

        case InputDetectorProtocol.CGIv1r1:
          result = new AlarmListenerCGIv1r1(Camera.conString, AlarmType.Input, false, false);
          goto case InputDetectorProtocol.Unsupported;
        case InputDetectorProtocol.CGIv1r2:
          result = new AlarmListenerCGIv1r2(Camera.conString, AlarmType.Input, 0, true);
          goto case InputDetectorProtocol.Unsupported;
        case InputDetectorProtocol.CGIv2r1:
          // The sensor configuration is read at creation to pass its pin count. With a count of 4,
          // the listener reports pins 0-3 as Input and higher indexes as IncomingCall. With a
          // count of 0 it reports both for every pin.
          result = new AlarmListenerCGIv2r1(Camera.conString, AlarmType.Input, camera.GetSensorConfig().Pins.Count);
          goto case InputDetectorProtocol.Unsupported;

        case InputDetectorProtocol.Unsupported:
          return result;

        // A protocol value with no case here throws instead of leaving the alarm without a
        // listener.
        default:
          throw new EnumValueIsUnexpectedException<InputDetectorProtocol>(protocol);
      }
    }
    #endregion Overrides
  }
}
