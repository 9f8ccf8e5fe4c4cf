/*
 * Declares contracts only, with no behavior: a device configuration exposes identity, ports and
 * channels; each channel holds streams and a record schedule; channels and streams take updates
 * from string-keyed dictionaries. The device side also builds reboot, default-parameter and
 * network-restart command strings, and supplies frame streams for a channel over an interval.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.NVR;
using Peldatro.RecordFileStreamBase;
using System;
using System.Collections.Generic;
using System.Data;
using VideoSource;

namespace Peldatro.BDRSeries
{
    #region Interfaces


    /// <summary>
    /// Having no access modifier, this interface is internal, so only this assembly can implement
    /// or use it.
    /// </summary>
    interface IDeviceConfiguration
    {
        FirmwareVersion FirmwareVersion { get; set; }
        String DeviceModel { get; set; }
        Int32 RtspPort { get; }
        Int32 HttpPort { get; }

        List<IChannelItem> Channels { get; }
        List<ChannelInfo> ConnectedChannels { get; }

        Boolean IsDefaultNetworkSettingsSupported { get; }

        void FillNetworkSettings(NVRNetworkSettings networkSettings);
        List<FrameStream> GetFrameStreams(Int32 channel, TimeSpanBound interval, DataTable descriptor);
        /// <summary>
        /// Direction and speed are optional, so a call with only key and start time passes 0 and
        /// 1.0.
        /// </summary>
        void PlaybackStart(String playbackKey, DateTime initTime, Int32 direction = 0, Double speed = 1.0);
        /// <summary>
        /// With no argument, null reaches the implementation.
        /// </summary>
        void Refresh(TimeSpan? refreshInterval = null);
        String GetRebootCommandText();
        String GetSetDefaultParametersCommandText();

        IAMDefaultConnectOptions GetDefaultConnectOptions();
        String GetNetworkRestartCommandText(IAMNetworkOptions modifiedNetworkOptions);
        IAMNetworkOptions GetNetworkInfo();
        void ReleaseNetworkInfo();
        UserSecurityLevelType GetUserSecurityLevel(String username, Int32 channel);
        void FillDeviceInfo();
        Int64 ToLinuxTime(DateTime dateTime);
    }

    interface IChannelItem
    {
        Int32 Number { get; }
        String Host { get; set; }
        String Name { get; set; }
        List<IStreamItem> Streams { get; }
        List<Peldatro.MotionDetection.ScheduleInterval> recordSchedule { get; }

        Boolean IsActive { get; set; }

        void Update(Dictionary<String, Object> channelInfo);
        /// <summary>
        /// Unlike Update, this targets one stream by name and returns a Boolean.
        /// </summary>
        Boolean UpdateStream(String streamName, Dictionary<String, Object> streamInfo);
    }

    interface IStreamItem
    {
        Boolean IsMain { get; }
        String Name { get; }
        Int32 Connected { get; }
        String Host { get; }
        VideoResolution Resolution { get; }
        Int32 Fps { get; }
        Int32 Bitrate { get; }

        void Update(Dictionary<String, Object> streamInfo);
    }

    #endregion
}
