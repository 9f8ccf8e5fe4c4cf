/*
 * Checks motion-detection settings in three ways. A cloned config must own its areas, schedule
 * days and resolution. The State property must map to the detector and schedule flags. ScaleValue
 * must map between a 0 to 500 device range and 0 to 100 percent, clamping values that fall outside
 * it.
 */
using System;
using System.Drawing;
using Peldatro.AudioVideoFormats;
using Peldatro.MotionDetection;
using Schedule;
using Xunit;

namespace Peldatro.Tests.MotionDetection
{
    public class MotionDetectionTests
    {
        // The settings form edits a clone of the camera's config (Peldatro.DeviceSettings.WinForms, Peldatro.NSeries Camera.14): the clone
        // shares no area, schedule day or resolution with the original.
        [Fact]
        public void Config_Clone_CopiesAreasScheduleAndResolution()
        {
            // The config has one area, day 1 of the weekly schedule in use, and a 640x480 base
            // resolution.
            var config = new MotionDetectorConfig { MonitoredAreaMaxCount = 4, ResolutionBased = new VideoResolution(640, 480) };
            config.MonitoredAreas.Add(new MonitoredArea { Bounds = new Rectangle(0, 0, 8, 6), Sensitivity = 70, Threshold = 20, AlarmDelay = 3 });
            config.WeeklySchedule[1] = new ScheduleTask(1, TimeSpan.Zero, new TimeSpan(23, 59, 59)) { IsUsed = true };

            var copy = (MotionDetectorConfig)config.Clone();

            // Just after cloning, the copied area equals its source; after the copy's sensitivity
            // changes they differ, and the original keeps 70.
            Assert.Equal(config.MonitoredAreas[0], copy.MonitoredAreas[0]);
            copy.MonitoredAreas[0].Sensitivity = 10;
            copy.SetScheduleDayUsed(1, false);
            copy.ResolutionBased.Width = 320;

            Assert.Equal(70, config.MonitoredAreas[0].Sensitivity);
            Assert.NotEqual(config.MonitoredAreas[0], copy.MonitoredAreas[0]);
            // Turning off day 1 in the copy and narrowing its resolution leave the original's day
            // and 640 width as they were.
            Assert.True(config.WeeklySchedule[1].IsUsed);
            Assert.Equal(640, config.ResolutionBased.Width);
        }

        [Fact]
        public void Config_State_ScheduledKeepsDetectorFlagUntilItIsSet()
        {
            var config = new MotionDetectorConfig { IsDetectorOn = true, IsScheduleEnabled = false };

            // Scheduled turns the schedule flag on and leaves IsDetectorOn true.
            config.State = MotionDetectorState.Scheduled;
            Assert.True(config.IsDetectorOn);
            Assert.True(config.IsScheduleEnabled);

            config.IsDetectorOn = false;
            // With the detector flag cleared, State reads Off even though scheduling is still
            // enabled.
            Assert.Equal(MotionDetectorState.Off, config.State);

            // Days missing from the weekly schedule are not added.
            config.SetScheduleDayUsed(5, true);
            Assert.Empty(config.WeeklySchedule);
        }

        // The form shows each area's sensitivity in percent of the device's range.
        [Fact]
        public void ScaleValue_MapsDeviceRangeToPercentAndBack_Clamped()
        {
            var scale = new ScaleValue(0, 500, 0, 100);

            // 250 of 500 is 50 percent; 600 is above 500 and clamps to 100; ReverseScale(50) gives
            // 250, and -5 clamps to 0.
            Assert.Equal(50, scale.Scale(250));
            Assert.Equal(100, scale.Scale(600));
            Assert.Equal(250, scale.ReverseScale(50));
            Assert.Equal(0, scale.ReverseScale(-5));
        }
    }
}
