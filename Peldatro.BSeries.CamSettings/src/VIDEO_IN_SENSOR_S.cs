/*
 * Mirrors a native video-sensor settings block field by field, so the order and types must stay
 * exactly as declared for marshaling to line up. Most adjustable values come as a triple of
 * current value, default and step, each a single byte and so limited to 0 to 255.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Видео-сенсор
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VIDEO_IN_SENSOR_S
    {
        /// <summary>
        /// The two VIDEO_IN_SENSOR_E fields come first, and their size depends on that enum's
        /// underlying type, which sets the offsets of everything after them.
        /// </summary>
        public VIDEO_IN_SENSOR_E eValidSupport;
        public VIDEO_IN_SENSOR_E eValidSetting;
        public byte byBrightness;
        public byte byBrightnessDefault;
        public byte byBrightnessStep;
        public byte byHue;
        public byte byHueDefault;
        public byte byHueStep;
        public byte byContrast;
        public byte byContrastDefault;
        public byte byContrastStep;
        public byte bySaturation;
        public byte bySaturationDefault;
        public byte bySaturationStep;        
        public byte bySharpness;
        public byte bySharpnessDefault;
        public byte bySharpnessStep;
        public byte byRed;
        public byte byRedDefault;
        public byte byRedStep;
        public byte byGreen;
        public byte byGreenDefault;
        public byte byGreenStep;
        public byte byBlue;
        public byte byBlueDefault;
        public byte byBlueStep;
        public byte byGamma;
        public byte byGammaDefault;
        public byte byGammaStep;
        public byte byAutoAwb;
        public byte byAwbRed;
        public byte byAwbRedDefault;
        public byte byAwbRedStep;
        public byte byAwbGreen;
        public byte byAwbGreenDefault;
        public byte byAwbGreenStep;
        public byte byAwBblue;
        public byte byAwBblueDefault;
        public byte byAwBblueStep;                        
        public byte byAutoAgc;
        public byte byAgcLevel;
        public byte byAgcLevelDefault;
        public byte byAgcLevelStep;
        public byte byAutoBlc;
        public byte byBlcLevel;
        public byte byBlcLevelDefault;
        public byte byBlcLevelStep;
        public byte byAutoExposure;
        /// <summary>
        /// With sequential layout and default packing, this int is aligned to a four-byte boundary,
        /// so padding bytes may be inserted before it; the same holds for wShutterSpeed.
        /// </summary>
        public int wExpoSuretime;
        public byte byShutterFirst;
        public byte byAutoShutter;
        public int wShutterSpeed;
        public byte bySlowShutter;
        public byte bySlowShutterLevel;
        public byte bySlowShutterLevelDefault;
        public byte bySlowShutterLevelStep;
        public byte byAwbAutoMode;
        /// <summary>
        /// Marshaled inline as exactly 32 bytes at the end of the structure.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] byRes;
    }  
}
