/*
 * Produces the text-overlay settings for a camera: which overlay items can be configured, which
 * colors are offered, and the default title, color and visibility of title, date, time, weekday
 * and bitrate. Distribute is the only way to get an instance. It fills the private fields through
 * the private setters and the color field. The values it sets depend only on camID, which feeds
 * the default title.
 */
using System;
using VideoSource;

namespace Peldatro.BSeries.Support
{
    /// <summary>
    /// Read-only result of Distribute. The backing fields have getter-only properties and are
    /// written only from inside the class.
    /// </summary>
    public sealed class TextOverlayStandart
    {
        private string titleDefault;
        private int colorDefault;
        private bool isVisibleTitleDefault;
        private bool isVisibleDateDefault;
        private bool isVisibleTimeDefault;
        private bool isVisibleWeekDefault;
        private bool isVisibleBitrateDefault;

        /// <summary>
        /// Color names joined by semicolons, in the order Distribute builds them.
        /// </summary>
        private string colorAvailable;

        private bool titleSupported;
        private bool colorSupported;
        private bool isVisibleTitleSupported;
        private bool isVisibleDateSupported;
        private bool isVisibleTimeSupported;
        private bool isVisibleWeekSupported;
        private bool isVisibleBitrateSupported;

        public string TitleDefault { get { return titleDefault; } }
        public int ColorDefault { get { return colorDefault; } }
        public bool IsVisibleTitleDefault { get { return isVisibleTitleDefault; } }
        public bool IsVisibleDateDefault { get { return isVisibleDateDefault; } }
        public bool IsVisibleTimeDefault { get { return isVisibleTimeDefault; } }
        public bool IsVisibleWeekDefault { get { return isVisibleWeekDefault; } }
        public bool IsVisibleBitrateDefault { get { return isVisibleBitrateDefault; } }
        public string ColorAvailable { get { return colorAvailable; } }
        public bool TitleSupported {get { return titleSupported; } }
        public bool ColorSupported {get { return colorSupported; } }
        public bool IsVisibleTitleSupported {get { return isVisibleTitleSupported; } }
        public bool IsVisibleDateSupported { get { return isVisibleDateSupported; } }
        public bool IsVisibleTimeSupported { get { return isVisibleTimeSupported; } }
        public bool IsVisibleWeekSupported { get { return isVisibleWeekSupported; } }
        public bool IsVisibleBitrateSupported { get { return isVisibleBitrateSupported; } }

        /// <summary>
        /// The argument order must match the field order: title, color, then the title, date, time,
        /// weekday and bitrate visibility flags.
        /// </summary>
        private void SetDefaultValue(string title, int color, bool isVisibleTitle, bool isVisibleDate, bool isVisibleTime, bool isVisibleWeek, bool isVisibleBitrate)
        {
            titleDefault = title;
            colorDefault = color;
            isVisibleTitleDefault = isVisibleTitle;
            isVisibleDateDefault = isVisibleDate;
            isVisibleTimeDefault = isVisibleTime;
            isVisibleWeekDefault = isVisibleWeek;
            isVisibleBitrateDefault = isVisibleBitrate;
        }

        private void SetAvailableValue(string color)
        {
            colorAvailable = color;
        }

        /// <summary>
        /// Takes the same seven-item order as SetDefaultValue, one supported flag for each overlay
        /// setting.
        /// </summary>
        private void SetSupportedValue(bool title, bool color, bool isVisibleTitle, bool isVisibleDate, bool isVisibleTime, bool isVisibleWeek, bool isVisibleBitrate)
        {
            titleSupported = title;
            colorSupported = color;
            isVisibleTitleSupported = isVisibleTitle;
            isVisibleDateSupported = isVisibleDate;
            isVisibleTimeSupported = isVisibleTime;
            isVisibleWeekSupported = isVisibleWeek;
            isVisibleBitrateSupported = isVisibleBitrate;
        }

        /// <summary>
        /// camID is added after the fixed prefix "IPC" to make the default title; for example,
        /// camID "7" gives "IPC7".
        /// </summary>
        public static TextOverlayStandart Distribute(String camModel, string camID = "")
        {
            var textOverlayStandart = new TextOverlayStandart();
            // All seven overlay settings are marked as supported.
            textOverlayStandart.SetSupportedValue(true, true, true, true, true, true, true);
            // Lists the five colors in the order White, Black, Yellow, Red, Blue.
            textOverlayStandart.colorAvailable = ColorTextOverlay.White.GetName() + ";" + ColorTextOverlay.Black.GetName() + ";" + ColorTextOverlay.Yellow.GetName() + ";" + ColorTextOverlay.Red.GetName() + ";" + ColorTextOverlay.Blue.GetName();
            // Default color value 0; the title, date and time are shown, and the weekday and
            // bitrate are hidden.
            textOverlayStandart.SetDefaultValue("IPC"+camID, 0, true, true, true, false, false);
            // A new object is returned each call, so changes to one result never reach another.
            return textOverlayStandart;
        }
    }
}
