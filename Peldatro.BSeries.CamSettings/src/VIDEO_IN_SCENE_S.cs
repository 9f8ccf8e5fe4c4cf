/*
 * Video input scene state in native order: two int masks, then bytes for iris, focus, zoom, level,
 * mirror and flip, IR, WDR and noise reduction, the input width and height, and 48 reserved bytes.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary> 
    /// Имя структуры: VIDEO_IN_SCENE_S
    /// Описание: Видео сцены информационных структур 
    /// </summary>
    public struct VIDEO_IN_SCENE_S
    {
        /// <summary> 
        /// Поддержка действительной сцены demand VIDEO_IN_SENSOR_ E
        /// </summary>
        private int eValidSupport;
        /// <summary> 
        /// Действительная установка сцены VIDEO_IN_SENSOR_E
        /// </summary>
        private int eValidSetting;
        /// <summary>
        /// Private fields still occupy the layout, and their order and sizes fix every later
        /// offset.
        /// </summary>
        private byte byAutoIris;
        private byte byIrisLevel;
        private byte byIrisLevelDefault;
        private byte byIrisLevelStep;
        private byte byAutoFocus;
        private byte byFocusLevel;
        private byte byFocusLevelDefault;
        private byte byFocusLevelStep;
        private byte byZoomSpeed;
        private byte byAutoPtzSpeed;
        private byte byAutoAlc;
        private byte byAlcLevel;
        private byte byAlcLevelDefault;
        private byte byAlcLevelStep;
        private byte byCtb;
        private byte byScene;
        private byte byMirror;
        private byte byFlip;
        private byte byAutoFlip;
        private byte byPwdFreq1;
        private byte byPwdFreq2;
        private byte byIRExist;
        private byte byIRCFMode;
        private byte byIRLightType;
        private byte byWDR;
        private byte byWDRLevel;
        private byte byLowIllumination;
        private byte byImageMode;
        /// <summary>
        /// The two 4-byte masks and the 28 bytes before this field end at offset 36, so this ushort
        /// needs no padding.
        /// </summary>
        private ushort u16ViWidth;
        private ushort u16ViHeight;
        private byte byCtbLevel;
        private byte byMinFocusLen;
        private byte byIRLevel;
        private byte byLensCorrection;
        private byte bySmartNR;
        private byte bySmartNRDefault;
        private byte by3DNR;
        private byte by3DNRLevel;
        /// <summary>
        /// The public reserved tail; with it the struct marshals to 96 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
        public byte[] byRes;
    }
}
