/*
 * Supplies the on-screen display settings for a player. Display flags and the title are read from
 * an IAMVideoOptions object, and the measured bitrate and frame rate from a StreamInfo; both are
 * handed to the constructor. Each getter checks its source for null and falls back to false, an
 * empty title or zero, so reads still work after Dispose drops both references.
 */
using System;
using System.Windows.Forms;
using Peldatro.Player;
using VideoSource;
using Peldatro.CameraStream;

namespace b900Player
{
    public class B900PlayerOsdSettings : OsdSettings
    {
        IAMVideoOptions videoOptions;
        StreamInfo streamInfo;
        #region Property overrides

        /// <summary>
        /// Like the other flag getters, this reads the option value on each access rather than
        /// caching it.
        /// </summary>
        public override bool IsDateShow
        {
            get
            {
                if (videoOptions == null) return false;
                return Convert.ToBoolean(videoOptions.DateOSD);
            }
        }

        public override bool IsDeviceTitleShow
        {
            get
            {
                if (videoOptions == null) return false;
                return Convert.ToBoolean(videoOptions.TitleOSD);
            }
        }

        public override bool IsTimeShow
        {
            get
            {
                if (videoOptions == null) return false;

                return Convert.ToBoolean(videoOptions.TimeOSD);
            }
        }

        public override bool IsVideoBitrateShow
        {
            get
            {
                if (videoOptions == null) return false;

                return Convert.ToBoolean(videoOptions.BitrateOSD);
            }
        }

        public override bool IsVideoFramerateShow
        {
            get
            {
                if (videoOptions == null) return false;

                return Convert.ToBoolean(videoOptions.BitrateOSD);
            }
        }

        public override bool IsWeekDayShow
        {
            get
            {
                if (videoOptions == null) return false;

                return  Convert.ToBoolean(videoOptions.WeekOSD);
            }
        }

        public override string DeviceTitle
        {
            get 
            {
                if (videoOptions == null) return "";
                return videoOptions.Title;
            }
        }

        /// <summary>
        /// Read on each access from the StreamInfo passed in, giving 0 when none was given or after
        /// Dispose.
        /// </summary>
        public override double VideoBitrate
        {
            get { return streamInfo != null ? streamInfo.RealVideoBps :  0; }
        }

        public override double VideoFramerate
        {
            get { return streamInfo != null ? streamInfo.RealVideoFps : 0; }
        }
        #endregion

        /// <summary>
        /// Base cleanup runs first, then both references are cleared so that later reads return
        /// their defaults.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            streamInfo = null;
            this.videoOptions = null;
            
        }
        /// <summary>
        /// Either argument may be null; the getters then return their default values.
        /// </summary>
        public B900PlayerOsdSettings(IAMVideoOptions videoOptions,StreamInfo streamInfo) 
        {
            this.videoOptions = videoOptions;
            this.streamInfo = streamInfo;
        }
    }
}
