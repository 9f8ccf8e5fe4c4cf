/*
 * Provides the PIR motion alarm for B-series cameras through a PirAlarmListenerCGIv2, used only
 * when the camera reports PirMotionDetectorSupported; otherwise the type and the listener are
 * null. Once the listener is created, its raw data is filtered to PIR payloads and passed to
 * OnDataReceived. The handler is removed before disposal. On CameraZenroRelSlim cameras the PIR
 * detector is switched on in the background before listening starts.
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
  public class BSeriesPirMotionDetectorAlarm : PirMotionDetectorAlarm
  {
    public BSeriesPirMotionDetectorAlarm(AlarmType alarmType, IAMCamera camera, Microsoft.Extensions.Logging.ILogger logger) : base(alarmType, camera, logger) { }

    protected override Type GetAlarmListenerType()
    {
      if (!Camera.Capabilities.Alarms.PirMotionDetectorSupported) return null;
      return typeof(PirAlarmListenerCGIv2);
    }

    protected override BaseAlarmListener CreateAlarmListenerImpl()
    {
      if (!Camera.Capabilities.Alarms.PirMotionDetectorSupported) return null;
      return new PirAlarmListenerCGIv2(Camera.conString);
    }

    #region Overrides
    /// <summary>
    /// DoBeforeAlarmListenerStarted, для CameraZenroRelSlim включает на камере PIR-детектор, если он выключен.
    /// </summary>
    protected override void DoBeforeAlarmListenerStarted()
    {
      // Exact type match only; subclasses are not included.
      if (Camera.GetType() == typeof(CameraZenroRelSlim))
      {
        var bSeriesCamera = (BSeriesBaseCamera)Camera;
        // Fire-and-forget, so the listener may start before the PIR configuration is written.
        // Errors are published as AlarmOnException for PirMotionDetector rather than thrown.
        Task.Run(() => 
        {
          try
          {
            var config = bSeriesCamera.GetPirDetectorConfig();
            // Writes the configuration back only when the detector is off.
            if (!config.IsDetectorOn)
            {
              config.IsDetectorOn = true;
              bSeriesCamera.SetPirDetectorConfig(config);
            }
          }
          catch (Exception e)
          {
            ExceptionManager.Publish(new AlarmOnException(bSeriesCamera.conString, AlarmType.PirMotionDetector.ToString(), e));
          }
        });
      }
    }
    /// <summary>
    /// На листенере подписываемся на RawDataReceived.
    /// </summary>
    protected override void DoAfterAlarmListenerCreated()
    {
      // Removed again in DoBeforeAlarmListenerDisposed, so the handler does not outlive the
      // listener.
      AlarmListener.RawDataReceived += AlarmListener_RawDataReceived;
    }
    protected override void DoBeforeAlarmListenerDisposed()
    {
      AlarmListener.RawDataReceived -= AlarmListener_RawDataReceived;
    }

    void AlarmListener_RawDataReceived(object sender, object e)
    {
      // Other payload types are dropped.
      if (e is PirMotionDetectorDataReceivedEventArgs @event)
        OnDataReceived(sender, @event);
    }
    #endregion
  }
}
