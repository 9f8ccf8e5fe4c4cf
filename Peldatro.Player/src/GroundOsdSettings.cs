/*
 * Adapts a camera's text-overlay settings and its live stream statistics to the OsdSettings
 * contract, so display code can read visibility flags, the title, bitrate and framerate from one
 * object. Either source may be null: the flags then read false, the title empty and the numbers 0.
 * Dispose lets the base clean up first, then drops only the stream statistics reference.
 */
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.Player
{
    public class GroundOsdSettings : OsdSettings
    {
        private IAMTextOverlay textOverlay;
        private StreamInfo streamInfo;

        public override bool IsDateShow
        {
            // The null check comes first and && short-circuits, so a missing overlay reads as
            // hidden instead of throwing.
            get { return !ReferenceEquals(null, textOverlay) && textOverlay.IsVisibleDate; }
        }

        public override bool IsDeviceTitleShow
        {
            get { return !ReferenceEquals(null, textOverlay) && textOverlay.IsVisibleTitle; }
        }

        public override bool IsTimeShow
        {
            get { return !ReferenceEquals(null, textOverlay) && textOverlay.IsVisibleTime; }
        }

        public override bool IsVideoBitrateShow
        {
            get { return !ReferenceEquals(null, textOverlay) && textOverlay.IsVisibleBitrate; }
        }

        public override bool IsVideoFramerateShow
        {
            get { return !ReferenceEquals(null, textOverlay) && textOverlay.IsVisibleBitrate; }
        }

        public override bool IsWeekDayShow
        {
            get { return !ReferenceEquals(null, textOverlay) && textOverlay.IsVisibleWeek; }
        }

        public override string DeviceTitle
        {
            // Returns an empty string rather than null when there is no overlay, so callers can
            // draw or measure the title without a null check.
            get { return ReferenceEquals(null, textOverlay) ? "" : textOverlay.Title; }
        }

        public override double VideoBitrate
        {
            // The value is read live from streamInfo on each access, so it follows the current
            // measured rate rather than a snapshot.
            get { return ReferenceEquals(null, streamInfo) ? 0 : streamInfo.RealVideoBps; }
        }

        public override double VideoFramerate
        {
            get { return ReferenceEquals(null, streamInfo) ? 0 : streamInfo.RealVideoFps; }
        }

        public GroundOsdSettings(IAMTextOverlay textOverlay, StreamInfo streamInfo)
        {
            this.textOverlay = textOverlay;
            this.streamInfo = streamInfo;
        }

        public override void Dispose()
        {
            base.Dispose();
            // After this, VideoBitrate and VideoFramerate return 0, while textOverlay is kept, so
            // the flags and title still read from it.
            this.streamInfo = null;
        }
    }
}
