/*
 * Chooses, builds and wires the motion-detector listener for B-series cameras. The listener class
 * comes from the camera's MotionDetectorProtocol, with the type query and the factory kept in
 * step. Unsupported gives null and unknown values throw. After creation the alarm subscribes to
 * the listener's raw data and forwards only motion payloads to OnDataReceived. It unsubscribes
 * before the listener is disposed. On CameraZenroRelSlim cameras it also switches the camera's
 * detector on in the background before listening starts.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AlarmListeners;
using Peldatro.AlarmListeners.BSeries;
using Peldatro.BSeries.ZenroRel;
using Peldatro.BSeries.Support;
using Peldatro.Camera;

namespace Peldatro.BSeries
{
  public class BSeriesMotionDetectorAlarm : MotionDetectorAlarm
  {
    public BSeriesMotionDetectorAlarm(AlarmType alarmType, IAMCamera camera, Microsoft.Extensions.Logging.ILogger logger) : base(alarmType, camera, logger) { }

    protected override Type GetAlarmListenerType()
    {
      var protocol = ((BSeriesBaseCamera)Camera).CamSupportFunctions.MotionDetectorProtocol;
      switch (protocol)
      {

        case MotionDetectorProtocol.SDK_CGIv1r1: return typeof(AlarmListenerSDK_CGIv1r1);
        case MotionDetectorProtocol.SDK_SDK: return typeof(AlarmListenerSDK_SDK);
        case MotionDetectorProtocol.SDK_SDKClear: return typeof(AlarmListenerSDK_SDKClear);
        case MotionDetectorProtocol.CGIv1: return typeof(MotionAlarmListenerCGIv1);
        case MotionDetectorProtocol.CGIv1r1: return typeof(AlarmListenerCGIv1r1);
        case MotionDetectorProtocol.CGIv1r2: return typeof(AlarmListenerCGIv1r2);
        case MotionDetectorProtocol.CGIv2r1: return typeof(MotionAlarmListenerCGIv2r1);

        case MotionDetectorProtocol.Unsupported: return null;
        default:
          throw new EnumValueIsUnexpectedException<MotionDetectorProtocol>(protocol);
      }
    }

    protected override BaseAlarmListener CreateAlarmListenerImpl()
    {
      BaseAlarmListener result = null;
      var protocol = ((BSeriesBaseCamera)Camera).CamSupportFunctions.MotionDetectorProtocol;
      switch (protocol)
      {
        case MotionDetectorProtocol.SDK_CGIv1r1:
          result = new AlarmListenerSDK_CGIv1r1(Camera.conString, AlarmType.Motion, true);
          // Every construction case reaches the shared return through goto. For Unsupported,
          // result stays null.
          goto case MotionDetectorProtocol.Unsupported;
        case MotionDetectorProtocol.SDK_SDK:
          result = new AlarmListenerSDK_SDK(Camera.conString, AlarmType.Motion, true);
          goto case MotionDetectorProtocol.Unsupported;
        case MotionDetectorProtocol.SDK_SDKClear:
          result = new AlarmListenerSDK_SDKClear(Camera.conString, AlarmType.Motion, false);
          goto case MotionDetectorProtocol.Unsupported;
        case MotionDetectorProtocol.CGIv1:
          // CGIv1 receives the network timeouts and the current motion configuration, so that
          // configuration is read at creation time.
          result = new MotionAlarmListenerCGIv1(Camera.conString, Camera.NetworkTimeouts, Camera.GetMotionDetectorConfig());
          goto case MotionDetectorProtocol.Unsupported;
        case MotionDetectorProtocol.CGIv1r1:
          result = new AlarmListenerCGIv1r1(Camera.conString, AlarmType.Motion, false, false);
          goto case MotionDetectorProtocol.Unsupported;
        case MotionDetectorProtocol.CGIv1r2:
          result = new AlarmListenerCGIv1r2(Camera.conString, AlarmType.Motion, 0, true);
          goto case MotionDetectorProtocol.Unsupported;
        case MotionDetectorProtocol.CGIv2r1:
          // CGIv2r1 needs the channel number, narrowed with an int cast, and MonitoredAreaMaxCount
          // from the motion configuration.
          result = new MotionAlarmListenerCGIv2r1(Camera.conString, (int)Camera.ChannelNum, Camera.GetMotionDetectorConfig().MonitoredAreaMaxCount);
          goto case MotionDetectorProtocol.Unsupported;
        case MotionDetectorProtocol.Unsupported:
          return result;
        default:
          throw new EnumValueIsUnexpectedException<MotionDetectorProtocol>(protocol);
      }
    }

    /// <summary>
    /// DoBeforeAlarmListenerStarted, для CameraZenroRelSlim включает на камере детектор движения, если он выключен.
    /// </summary>
    protected override void DoBeforeAlarmListenerStarted()
    {
      // Exact type comparison: subclasses of CameraZenroRelSlim do not match.
      if (Camera.GetType() == typeof(CameraZenroRelSlim))
      {
        var bSeriesCamera = (BSeriesBaseCamera)Camera;
        // The read-modify-write runs on an unawaited task, so the listener may start before the
        // detector is on. Exceptions are caught inside because nothing observes the task.
        Task.Run(() => 
        {
          try
          {
            var config = bSeriesCamera.GetMotionDetectorConfig();
            // The configuration is written back only when the detector is off.
            if (!config.IsDetectorOn)
            {
              config.IsDetectorOn = true;
              bSeriesCamera.SetMotionDetectorConfig(config);
            }
          }
          catch (Exception e)
          {
            // Failures are published as AlarmOnException, tagged with the connection and the
            // Motion name, instead of propagating.
            ExceptionManager.Publish(new AlarmOnException(bSeriesCamera.conString, AlarmType.Motion.ToString(), e));
          }
        });
      }
    }
    /// <summary>
    /// На листенере подписываемся на RawDataReceived.
    /// </summary>
    protected override void DoAfterAlarmListenerCreated()
    {
      // Paired with the removal in DoBeforeAlarmListenerDisposed. Without that removal, the
      // listener's event would keep this alarm reachable.
      AlarmListener.RawDataReceived += AlarmListener_RawDataReceived;
    }

    protected override void DoBeforeAlarmListenerDisposed()
    {
      AlarmListener.RawDataReceived -= AlarmListener_RawDataReceived;
    }

    void AlarmListener_RawDataReceived(object sender, object e)
    {
      // Payloads of any other type are ignored.
      if (e is MotionDetectorDataReceivedEventArgs @event)
        OnDataReceived(sender, @event);
    }
  }  
}
