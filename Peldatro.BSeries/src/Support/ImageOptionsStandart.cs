/*
 * Builds, for a camera model string and an optional firmware version, a read-only description of
 * the image adjustments that model exposes. For each adjustment it records a start value, the
 * range its slider may take, and a supported flag; it also records a list of power-frequency
 * choices. The static Distribute method creates an empty instance and picks one switch case by
 * exact model string. It fills the instance through private helpers that write the supported
 * flags, the shared range plus power-frequency list, and the defaults; some cases then overwrite
 * single fields directly. Because each helper rewrites every field in its group, a direct
 * assignment only survives if it comes after the helper call it refines. A final step clears the
 * three white-balance supported flags for any model BCamModels.IsDeviceSDK rejects.
 */
namespace Peldatro.BSeries.Support
{
    /// <summary>
    /// Holds three groups of private state: per-setting defaults, per-setting supported flags, and
    /// one min/max pair that every range property shares. It also holds two optional caps for
    /// saturation and contrast, and a semicolon-joined list of power-frequency names. Every field
    /// is private and every property has only a getter, so an instance cannot change once
    /// Distribute returns it. An instance made with the implicit parameterless constructor keeps
    /// all ints at 0, all flags false, both caps null and the list null.
    /// </summary>
    public sealed class ImageOptionsStandart
    {
        /// <summary>
        /// Start value for each numeric setting. These fields are written only through the
        /// byte-typed SetDefaultValue overloads, so each ends up within 0..255 even though it is
        /// stored as an int. Settings a shorter overload does not take are written as 0 rather than
        /// left untouched, so a later, shorter call wipes earlier values.
        /// </summary>
        int brightnessDefault,
            hueDefault,
            saturationDefault,
            contrastDefault,
            acutanceDefault,
            gammaDefault,
            wbRedDefault,
            wbGreenDefault,
            wbBlueDefault;

        /// <summary>
        /// Start orientation flags. Only the 11- and 12-argument SetDefaultValue overloads can set
        /// them to true, and among the cases here only the B12CW/B1731CW case passes true for both.
        /// </summary>
        bool mirrorDefault,
             flipDefault;                 
 
        /// <summary>
        /// Default power-frequency value, kept as a plain int. Every case here leaves it at 0,
        /// either through SetDefaultValue or by a direct assignment. Nothing in this class ties the
        /// number to a position in powerFreqAvailable.
        /// </summary>
        int powerFreqDefault;

        /// <summary>
        /// One range shared by all nine numeric settings. Every Min property returns
        /// minImagesColor, and every Max property returns maxImagesColor unless a cap below
        /// overrides it. Every case that sets them uses 0 as the minimum; the maximum is 255 except
        /// in the TFR group, which uses 100. Cases that never set them, such as B55_3, leave both
        /// at 0, so every range collapses to 0..0.
        /// </summary>
        int minImagesColor,
            maxImagesColor;

        /// <summary>
        /// Optional upper bounds that replace maxImagesColor for SaturationMax and ContrastMax when
        /// they have a value. Only the B9xx case sets them, to 127. For that model SaturationMax
        /// and ContrastMax return 127 while BrightnessMax still returns 255. For every other model
        /// both stay null and the shared maximum applies.
        /// </summary>
        int? saturationMax,
             contrastMax;

        /// <summary>
        /// Power-frequency choices, built as the names returned by GetName on PowerFrequency values
        /// joined with semicolons. Most cases list two names, v50HZ then v60HZ; the CD group lists
        /// three, with Auto first. The field is null when a case never touches it. It is the empty
        /// string when SetAvailableValue ran and no direct assignment followed.
        /// </summary>
        string powerFreqAvailable;

        /// <summary>
        /// Per-setting flags telling whether the model exposes each adjustment. After the switch,
        /// the three white-balance flags are forced to false for any model BCamModels.IsDeviceSDK
        /// rejects. A true white-balance flag therefore also means that check passed.
        /// </summary>
        bool brightnessSupported,
             hueSupported,
             saturationSupported,
             contrastSupported,
             acutanceSupported,
             gammaSupported,
             wbRedSupported,
             wbGreenSupported,
             wbBlueSupported,
             mirrorSupported,
             flipSupported;

        /// <summary>
        /// Several cases assign this flag directly after SetSupportedValue. Any SetSupportedValue
        /// call rewrites it from its powerFreq argument, which the shorter overloads fix at false,
        /// so such a direct assignment has to come after that call.
        /// </summary>
        bool powerFreqSupported;

        /// <summary>
        /// Read-only views of the default fields. The white-balance defaults keep the values a case
        /// passed even when the IsDeviceSDK step cleared the matching Supported flag. A nonzero
        /// default therefore does not by itself mean the setting is available.
        /// </summary>
        public int BrightnessDefault { get { return brightnessDefault; } }
        public int HueDefault { get { return hueDefault; } }
        public int SaturationDefault { get { return saturationDefault; } }
        public int ContrastDefault { get { return contrastDefault; } }
        public int AcutanceDefault { get { return acutanceDefault; } }
        public int GammaDefault { get { return gammaDefault; } }
        public int WbRedDefault { get { return wbRedDefault; } }
        public int WbGreenDefault { get { return wbGreenDefault; } }
        public int WbBlueDefault { get { return wbBlueDefault; } }

        /// <summary>
        /// Both are false for every model except B12CW and B1731CW, whose case passes true for
        /// both.
        /// </summary>
        public bool MirrorDefault {get {return mirrorDefault;}}
        public bool FlipDefault {get {return flipDefault;}}        

        /// <summary>
        /// Reads back the int written by SetDefaultValue or by a direct assignment; 0 in every case
        /// shown.
        /// </summary>
        public int PowerFreqDefault { get { return powerFreqDefault; } }

        /// <summary>
        /// Every Min property reads the same minImagesColor and every Max property the same
        /// maxImagesColor, so one assignment in a case moves the ranges of all settings together.
        /// Example for the TFR group: BrightnessMin is 0 and BrightnessMax is 100, the same as
        /// HueMax and GammaMax.
        /// </summary>
        public int BrightnessMin { get { return minImagesColor; } }
        public int BrightnessMax { get { return maxImagesColor; } }

        public int HueMin { get { return minImagesColor; } }
        public int HueMax { get { return maxImagesColor; } }

        public int SaturationMin { get { return minImagesColor; } }
        /// <summary>
        /// Uses the saturationMax cap when it has a value, otherwise the shared maximum. For B9xx
        /// this gives 0..127, and that model's saturation default of 64 falls inside. For B130 it
        /// gives 0..255.
        /// </summary>
        public int SaturationMax { get { return (saturationMax.HasValue) ? saturationMax.Value : maxImagesColor; } }

        public int ContrastMin { get { return minImagesColor; } }
        /// <summary>
        /// Same pattern as SaturationMax, using the contrast cap. For B9xx ContrastMax is 127 and
        /// the contrast default is 70; every other model falls back to the shared maximum.
        /// </summary>
        public int ContrastMax { get { return (contrastMax.HasValue) ? contrastMax.Value : maxImagesColor; } }

        public int AcutanceMin { get { return minImagesColor; } }
        public int AcutanceMax { get { return maxImagesColor; } }

        public int GammaMin { get { return minImagesColor; } }
        public int GammaMax { get { return maxImagesColor; } }

        public int WBRedMin { get { return minImagesColor; } }
        public int WBRedMax { get { return maxImagesColor; } }

        public int WBGreenMin { get { return minImagesColor; } }
        public int WBGreenMax { get { return maxImagesColor; } }

        public int WBBlueMin { get { return minImagesColor; } }
        public int WBBlueMax { get { return maxImagesColor; } }

        /// <summary>
        /// Returns the raw joined string, which can be null, empty or a semicolon-separated list
        /// depending on the case. Splitting it into entries is left to callers.
        /// </summary>
        public string PowerFreqAvailable { get { return powerFreqAvailable; } }

        /// <summary>
        /// Each flag reflects the chosen case, and for the white-balance three also the final
        /// IsDeviceSDK step. Models that match no case report false for all of them.
        /// </summary>
        public bool BrightnessSupported { get { return brightnessSupported; } }
        public bool HueSupported { get { return hueSupported; } }
        public bool SaturationSupported { get { return saturationSupported; } }
        public bool ContrastSupported { get { return contrastSupported; } }
        public bool AcutanceSupported { get { return acutanceSupported; } }
        public bool GammaSupported { get { return gammaSupported; } }
        /// <summary>
        /// Can read false even when WbRedDefault is nonzero, because the IsDeviceSDK step after the
        /// switch clears only the flags.
        /// </summary>
        public bool WBRedSupported { get { return wbRedSupported; } }
        public bool WBGreenSupported { get { return wbGreenSupported; } }
        public bool WBBlueSupported { get { return wbBlueSupported; } }

        /// <summary>
        /// Set by the 11- and 12-argument SetSupportedValue overloads only; the shorter forms
        /// always pass false.
        /// </summary>
        public bool MirrorSupported {get {return mirrorSupported;}}
        public bool FlipSupported {get {return flipSupported;}}

        /// <summary>
        /// True when the full or 11-argument SetSupportedValue form passed true, or when a case
        /// assigned it directly afterwards. It can be false while PowerFreqAvailable still holds a
        /// list, as for B1510 and B2_970.
        /// </summary>
        public bool PowerFreqSupported { get { return powerFreqSupported; } }


        #region SetDefaultValue
        /// <summary>
        /// Shortest defaults form, for cases that give only the four basic settings. It forwards to
        /// the 11-argument form with acutance, both passed white-balance values and gamma at 0,
        /// flip and mirror false, and power frequency 0. Calling it therefore wipes any default set
        /// earlier on the same instance. Example: B130 passes 171, 128, 178, 100 and ends with
        /// AcutanceDefault and GammaDefault both 0.
        /// </summary>
        private void SetDefaultValue(byte brightness,
                                     byte hue,
                                     byte saturation,
                                     byte contrast)
        {
            // The named arguments match the 11-argument overload exactly; wbGreen is not named
            // there, so that overload supplies 0 for it in turn.
            SetDefaultValue(brightness: brightness,
                            hue: hue,
                            saturation: saturation,
                            contrast: contrast,
                            acutance: 0,
                            wbRed: 0,
                            wbBlue: 0,
                            gamma: 0,
                            flip: false,
                            mirror: false,
                            powerFreq: 0);
        }

        /// <summary>
        /// Adds acutance for cases that expose it but not gamma; gamma is written as 0. Used by the
        /// DKS15125 rev5_5_6_8_2 group and the DKS20210_rev54_1 case, whose GammaSupported is
        /// false.
        /// </summary>
        private void SetDefaultValue(byte brightness,
                                     byte hue,
                                     byte saturation,
                                     byte contrast,
                                     byte acutance)
        {
            // Chains through the 11-argument overload, so green white balance is zeroed one level
            // further down.
            SetDefaultValue(brightness: brightness,
                            hue: hue,
                            saturation: saturation,
                            contrast: contrast,
                            acutance: acutance,
                            wbRed: 0,
                            wbBlue: 0,
                            gamma: 0,
                            flip: false,
                            mirror: false,
                            powerFreq: 0);
        }

        /// <summary>
        /// Most common form: the six image settings, with white balance zeroed and flip, mirror and
        /// power frequency reset. Because it forwards powerFreq 0, any powerFreqDefault assigned
        /// directly before this call is overwritten. The CD group therefore assigns it afterwards.
        /// </summary>
        private void SetDefaultValue(byte brightness,
                                     byte hue,
                                     byte saturation,
                                     byte contrast,
                                     byte acutance,
                                     byte gamma)
        {
            // Gamma is passed through while all three white-balance values become 0, so
            // GammaDefault can be nonzero even where WbRedDefault reads 0.
            SetDefaultValue(brightness: brightness,
                            hue: hue,
                            saturation: saturation,
                            contrast: contrast,
                            acutance: acutance,
                            wbRed: 0, 
                            wbBlue: 0,
                            gamma: gamma,
                            flip: false,
                            mirror: false,
                            powerFreq: 0);
        }

        /// <summary>
        /// Form without green white balance. It supplies wbGreen 0 and forwards to the full
        /// overload. The B2720 group, B1720 and the Blackfin cases land here because they pass
        /// named arguments but no wbGreen; C# binds named arguments by name, so their own order
        /// does not matter.
        /// </summary>
        private void SetDefaultValue(byte brightness,
                                     byte hue,
                                     byte saturation,
                                     byte contrast,
                                     byte acutance,
                                     byte wbRed,
                                     byte wbBlue,
                                     byte gamma,
                                     bool flip,
                                     bool mirror,
                                     int powerFreq)
        {
            // The only place that fills wbGreen with a fixed 0; every shorter overload reaches it
            // through this call.
            SetDefaultValue(brightness: brightness,
                            hue: hue,
                            saturation: saturation,
                            contrast: contrast,
                            acutance: acutance,
                            wbRed: wbRed,
                            wbGreen: 0,
                            wbBlue: wbBlue,
                            gamma: gamma,
                            flip: flip,
                            mirror: mirror,
                            powerFreq: powerFreq);
        }

        /// <summary>
        /// The only overload that writes fields. Every other overload ends here, so every defaults
        /// call replaces all twelve default fields at once. The byte parameters mean a constant
        /// argument outside 0..255 does not compile, which keeps each numeric default inside the
        /// shared 0..255 range; powerFreq alone is an int.
        /// </summary>
        private void SetDefaultValue(byte brightness,
                                     byte hue,
                                     byte saturation,
                                     byte contrast,
                                     byte acutance,
                                     byte wbRed,
                                     byte wbGreen,
                                     byte wbBlue,
                                     byte gamma,
                                     bool flip,
                                     bool mirror,
                                     int powerFreq)
        {
            // Each byte widens to int without change, so a default of 171 reads back as 171.
            brightnessDefault = brightness;
            hueDefault = hue;
            saturationDefault = saturation;
            contrastDefault = contrast;
            acutanceDefault = acutance;
            gammaDefault = gamma;
            wbRedDefault = wbRed;
            wbGreenDefault = wbGreen;
            wbBlueDefault = wbBlue;

            // Flip and mirror defaults are written even when the caller passed the implicit false
            // from a shorter overload, clearing any earlier true.
            mirrorDefault = mirror;
            flipDefault = flip;

            // Written on every call, so a direct powerFreqDefault assignment survives only if it
            // follows the last SetDefaultValue call of its case.
            powerFreqDefault = powerFreq;
        }
        #endregion
                
        /// <summary>
        /// Sets the shared range and the power-frequency list together. Every caller here passes an
        /// empty string for the list, and most then assign powerFreqAvailable directly right after.
        /// The order matters: a list assigned before this call would be reset to empty. The TFR
        /// group and the BB5350RVZ_2 group keep the empty string.
        /// </summary>
        private void SetAvailableValue(int minImagesColor,
                                       int maxImagesColor,
                                       string powerFreq)
        {
            // The this. prefix is required because the parameters carry the same names as the
            // fields they fill.
            this.minImagesColor = minImagesColor;
            this.maxImagesColor = maxImagesColor;

            // Overwrites whatever list was there, including a null from the start state.
            this.powerFreqAvailable = powerFreq;                       
        }
        
        #region SetSupportedValue
        /// <summary>
        /// Marks only the four basic settings; every other flag, power frequency included, becomes
        /// false. Used by the plain groups at the top of the switch, the first group in the
        /// Ambarella region and the TFR group.
        /// </summary>
        private void SetSupportedValue(bool brightness,
                                       bool hue,
                                       bool saturation,
                                       bool contrast)
        {
            SetSupportedValue(brightness: brightness,
                              hue: hue,
                              saturation: saturation,
                              contrast: contrast,
                              acutance: false,
                              wbRed: false,
                              wbBlue: false,
                              gamma: false,
                              flip: false,
                              mirror: false,
                              powerFreq: false);
        }

        /// <summary>
        /// For cases with acutance and gamma but no white balance, flip, mirror or power frequency.
        /// Because it resets powerFreqSupported to false, cases that need power frequency set that
        /// flag directly after this call.
        /// </summary>
        private void SetSupportedValue(bool brightness,
                                       bool hue,
                                       bool saturation,
                                       bool contrast,
                                       bool acutance,
                                       bool gamma)
        {
            SetSupportedValue(brightness: brightness,
                              hue: hue,
                              saturation: saturation,
                              contrast: contrast,
                              acutance: acutance,
                              wbRed: false,
                              wbBlue: false,
                              gamma: gamma,
                              flip: false,
                              mirror: false,
                              powerFreq: false);
        }

        /// <summary>
        /// Form without wbGreen, which it forwards as false. The B2720 group, B1720 and the
        /// Blackfin cases use it, so their WBGreenSupported is false even where red and blue are
        /// true.
        /// </summary>
        private void SetSupportedValue(bool brightness,
                                       bool hue,
                                       bool saturation,
                                       bool contrast,
                                       bool acutance,
                                       bool wbRed,
                                       bool wbBlue,
                                       bool gamma,
                                       bool flip,
                                       bool mirror,
                                       bool powerFreq)
        {
            SetSupportedValue(brightness: brightness,
                              hue: hue,
                              saturation: saturation,
                              contrast: contrast,
                              acutance: acutance,
                              wbRed: wbRed,
                              wbGreen: false,
                              wbBlue: wbBlue,
                              gamma: gamma,
                              flip: flip,
                              mirror: mirror,
                              powerFreq: powerFreq);
        }

        /// <summary>
        /// The only overload that writes the flags. Each call replaces all twelve, so a flag
        /// assigned before it is lost; a flag assigned after it is kept.
        /// </summary>
        private void SetSupportedValue(bool brightness,
                                       bool hue,
                                       bool saturation,
                                       bool contrast,
                                       bool acutance,
                                       bool wbRed,
                                       bool wbGreen,
                                       bool wbBlue,
                                       bool gamma,
                                       bool flip,
                                       bool mirror,
                                       bool powerFreq)
        {
            // Flags are copied as given with no check against the defaults, so a setting may be
            // unsupported yet still carry a default, as gamma does for BLTV_5CNB20_M2812_F_RU.
            brightnessSupported = brightness;
            hueSupported = hue;
            saturationSupported = saturation;
            contrastSupported = contrast;
            acutanceSupported = acutance;
            gammaSupported = gamma;
            wbRedSupported = wbRed;
            wbGreenSupported = wbGreen;
            wbBlueSupported = wbBlue;

            mirrorSupported = mirror;
            flipSupported = flip;

            powerFreqSupported = powerFreq;
        }
        #endregion        

        /// <summary>
        /// Creates a fresh instance on every call and fills it from the case whose label equals
        /// camModel exactly. String switch matching is ordinal equality, so different casing or
        /// extra spaces match no case. With no match, including a null camModel, the instance keeps
        /// every default at 0, every flag false, range 0..0 and a null list. It still passes
        /// through the IsDeviceSDK step before being returned. firmwareVersion is optional and is
        /// read only by a few cases, and each of them treats a null version in its own way.
        /// </summary>
        public static ImageOptionsStandart Distribute(string camModel, BSeriesFirmwareVersion firmwareVersion = null)
        {
            // Starts from the all-zero state. A case writes only the fields it needs, so anything
            // it skips keeps its 0, false or null start value.
            ImageOptionsStandart rezult = new ImageOptionsStandart();

            // C# requires the case labels in a string switch to be compile-time constants, so
            // these BCamModels members are constant strings. A model listed in two groups would be
            // a duplicate label and would not compile.
            switch (camModel)
            {
                #region Simple
                // Basic four settings only. The range 0..255 is set by direct assignment, so
                // powerFreqAvailable stays null rather than empty. Defaults are 171, 128, 178 and
                // 100 for brightness, hue, saturation and contrast; everything else is 0 or false.
                case BCamModels.B130:
                case BCamModels.BB501C:
                case BCamModels.BB502H:
                case BCamModels.BB504C:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true);

                        // Direct assignment instead of SetAvailableValue leaves powerFreqAvailable
                        // untouched, here still null from the start state.
                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 171,
                                               hue: 128,
                                               saturation: 178,
                                               contrast: 100);
                    }; break;

                // Its own case, but it applies the same flags, range and defaults as the group
                // above.
                case BCamModels.B10xx:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 171,
                                               hue: 128,
                                               saturation: 178,
                                               contrast: 100);
                    }; break;

                // Defaults 112, 113, 128, 100. It differs from the B1011 group only in contrast,
                // which that group sets to 132.
                case BCamModels.B85_54_x_IP2:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 112,
                                               hue: 113,
                                               saturation: 128,
                                               contrast: 100);
                    }; break;

                // Same basic flags and range as the groups above, with the contrast default raised
                // to 132.
                case BCamModels.B1011:
                case BCamModels.B1012:
                case BCamModels.B1014:
                case BCamModels.B1018:
                case BCamModels.B1114:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 112,
                                               hue: 113,
                                               saturation: 128,
                                               contrast: 132);
                    }; break;

                // Applies the same values as the B85_54_x_IP2 case: brightness 112, hue 113,
                // saturation 128, contrast 100.
                case BCamModels.B101S_P:
                case BCamModels.B102S:
                case BCamModels.B850102S:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 112,
                                               hue: 113,
                                               saturation: 128,
                                               contrast: 100);
                    }; break;

                // All twelve flags are passed to the full overload, so wbGreen is supported here
                // until the IsDeviceSDK step after the switch, which may clear the three
                // white-balance flags.
                case BCamModels.B1210R:
                case BCamModels.B1210DM:
                case BCamModels.B1731DM:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbGreen: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        // The empty list written by this call is replaced by the assignment that
                        // follows.
                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");
                    
                        // Two entries in the order v50HZ then v60HZ, joined by ';'.
                        // PowerFreqDefault stays 0 from the defaults call below.
                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                        
                        // Full defaults: white balance red 98, green 128, blue 178; gamma 128;
                        // both orientation flags false.
                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128,
                                               wbRed: 98,
                                               wbGreen: 128,
                                               wbBlue: 178,
                                               gamma: 128,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                // Same flags, range and list as the B1210R group, but the saturation default is
                // 100 instead of 128.
                case BCamModels.B12C:
                case BCamModels.B1731C:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbGreen: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                    
                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 128,
                                               acutance: 128,
                                               wbRed: 98,
                                               wbGreen: 128,
                                               wbBlue: 178,
                                               gamma: 128,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                // The six-argument supported form leaves white balance, flip and mirror false and
                // also resets the power-frequency flag, so that flag has to be set directly after
                // this call.
                case BCamModels.B12CR:
                case BCamModels.B12CRW:
                case BCamModels.B1731CR:
                case BCamModels.B1731CRW:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        // Placed after SetSupportedValue because that call writes false into this
                        // flag; moved above it, power frequency would end up unsupported for these
                        // models.
                        rezult.powerFreqSupported = true;

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                    
                        // Six-argument defaults zero the white-balance defaults and reset
                        // powerFreqDefault to 0; saturation starts at 100.
                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 128,
                                               acutance: 128,
                                               gamma: 128);
                    }; break;


                // Same flags as the B12C group. Its defaults differ in two ways: flip and mirror
                // start true, which no other case does, and gamma starts at 125 instead of 128.
                case BCamModels.B12CW:
                case BCamModels.B1731CW:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbGreen: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                    
                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 128,
                                               acutance: 128,
                                               wbRed: 98,
                                               wbGreen: 128,
                                               wbBlue: 178,
                                               gamma: 125,
                                               flip: true,
                                               mirror: true,
                                               powerFreq: 0);
                    }; break;

                // Six settings plus a directly set power-frequency flag. The list has three names
                // with Auto first, unlike the two-name lists elsewhere.
                case BCamModels.CD300:
                case BCamModels.CD310:
                case BCamModels.CD320:
                case BCamModels.CD330:
                case BCamModels.CD400:
                case BCamModels.CD630_BASE:
                case BCamModels.CD630_4G:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        // Follows SetSupportedValue for the same reason as in the B12CR group:
                        // that call reset the flag to false.
                        rezult.powerFreqSupported = true;

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        // Three entries: Auto, v50HZ, v60HZ. PowerFreqDefault is 0 in the code,
                        // which by itself says nothing about which entry that means.
                        rezult.powerFreqAvailable = PowerFrequency.Auto.GetName() + ";" + PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        // All six defaults at 128; this call also writes powerFreqDefault 0 before
                        // the direct assignment below.
                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128,
                                               gamma: 128);

                        // Because it follows SetDefaultValue, a different value written here would
                        // survive. Placed before that call, it would be reset to 0.
                        rezult.powerFreqDefault = 0;
                    }; break;

                // The list of two names is filled, but powerFreqSupported stays false: the
                // six-argument SetSupportedValue wrote false and nothing sets it later. The list
                // and the flag are independent fields. The acutance default is 160.
                case BCamModels.B1510:
                case BCamModels.B1510_4G:
                case BCamModels.B1510DMR:
                case BCamModels.B1510DR:
                case BCamModels.B1510DV:
                case BCamModels.B1510RCVZ:
                case BCamModels.B1510RV:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                                                    
                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 160,
                                               gamma: 128);
                    }; break;

                // Full flags. Defaults: brightness 150, hue 130, saturation 161, acutance 110,
                // white balance red 128, green 76, blue 128.
                case BCamModels.B1710:
                case BCamModels.B1710DR:
                case BCamModels.B1710DV:
                case BCamModels.B1710DM:
                case BCamModels.B1710DMR:
                case BCamModels.B1710RV:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbGreen: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                        
                        rezult.SetDefaultValue(brightness: 150,
                                               hue: 130,
                                               saturation: 161,
                                               contrast: 128,
                                               acutance: 110,
                                               wbRed: 128,
                                               wbGreen: 76,
                                               wbBlue: 128,
                                               gamma: 128,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                // Six settings with a power-frequency list but the flag left false, as in the
                // B1510 group. Defaults: saturation 180, gamma 120.
                case BCamModels.B2230:
                case BCamModels.B2230_LP:
                case BCamModels.B2230RVZ:
                case BCamModels.B2250:
                case BCamModels.NK54140R2:
                {
                    rezult.SetSupportedValue(brightness: true,
                                             hue: true,
                                             saturation: true,
                                             contrast: true,
                                             acutance: true,
                                             gamma: true);

                    rezult.SetAvailableValue(minImagesColor: 0,
                                             maxImagesColor: 255,
                                             powerFreq: "");

                    rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                    
                    rezult.SetDefaultValue(brightness: 128,
                                           hue: 128,
                                           saturation: 180,
                                           contrast: 128,
                                           acutance: 128,
                                           gamma: 120);
                }; break;

                // Full flags, with defaults saturation 110, acutance 160 and green white balance
                // 76. These match the older-firmware branch of the B2710 group below.
                case BCamModels.B236518RV:
                case BCamModels.B236518RVZ:
                case BCamModels.BB28325DV:
                case BCamModels.BB28325R2:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbGreen: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 110,
                                               contrast: 128,
                                               acutance: 160,
                                               wbRed: 128,
                                               wbGreen: 76,
                                               wbBlue: 128,
                                               gamma: 128,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                // A single-model case carrying the same flags, list and defaults as the B236518RV
                // group.
                case BCamModels.B2710RZx:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbGreen: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 110,
                                               contrast: 128,
                                               acutance: 160,
                                               wbRed: 128,
                                               wbGreen: 76,
                                               wbBlue: 128,
                                               gamma: 128,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                // Full flags; the defaults depend on firmwareVersion.
                case BCamModels.B2710:
                case BCamModels.B2710_4G:
                case BCamModels.B2710DR:
                case BCamModels.B2710RCVZ:
                case BCamModels.B2710RZK:
                case BCamModels.B2710RZQ:
                case BCamModels.BV2204DR:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbGreen: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        // A null version fails the first test and takes the else branch, so
                        // callers that omit the version get the second set. At or above
                        // FirmwareVersion3_1_0_0_3_17, saturation is 180 and acutance 128;
                        // otherwise they are 110 and 160. All other defaults are the same in both
                        // branches.
                        if (firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_17)
                            rezult.SetDefaultValue(brightness: 128,
                                                   hue: 128,
                                                   saturation: 180,
                                                   contrast: 128,
                                                   acutance: 128,
                                                   wbRed: 128,
                                                   wbGreen: 76,
                                                   wbBlue: 128,
                                                   gamma: 128,
                                                   flip: false,
                                                   mirror: false,
                                                   powerFreq: 0);
                        else
                            rezult.SetDefaultValue(brightness: 128,
                                                   hue: 128,
                                                   saturation: 110,
                                                   contrast: 128,
                                                   acutance: 160,
                                                   wbRed: 128,
                                                   wbGreen: 76,
                                                   wbBlue: 128,
                                                   gamma: 128,
                                                   flip: false,
                                                   mirror: false,
                                                   powerFreq: 0);
                    }; break;

                // Same flags and branching as the previous group; only the branch values differ.
                case BCamModels.B2710DM:
                case BCamModels.B2710DMR:
                case BCamModels.B2710DV:
                case BCamModels.B2710DVZ:
                case BCamModels.B2710R:
                case BCamModels.B2710RV:
                case BCamModels.B2710RVZ:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbGreen: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        // At or above FirmwareVersion3_1_0_0_3_17 the brightness default is 115
                        // rather than 128, with saturation 180 and acutance 128. A null version
                        // takes the else branch with brightness 128, saturation 110 and acutance
                        // 160.
                        if (firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_17)
                            rezult.SetDefaultValue(brightness: 115,
                                                   hue: 128,
                                                   saturation: 180,
                                                   contrast: 128,
                                                   acutance: 128,
                                                   wbRed: 128,
                                                   wbGreen: 76,
                                                   wbBlue: 128,
                                                   gamma: 128,
                                                   flip: false,
                                                   mirror: false,
                                                   powerFreq: 0);
                        else
                            rezult.SetDefaultValue(brightness: 128,
                                                   hue: 128,
                                                   saturation: 110,
                                                   contrast: 128,
                                                   acutance: 160,
                                                   wbRed: 128,
                                                   wbGreen: 76,
                                                   wbBlue: 128,
                                                   gamma: 128,
                                                   flip: false,
                                                   mirror: false,
                                                   powerFreq: 0);
                    }; break;

                // Uses the 11-argument supported form, so WBGreenSupported is false while red and
                // blue are true. The 11-argument defaults form likewise leaves WbGreenDefault at
                // 0.
                case BCamModels.B2720:
                case BCamModels.B2720DV:
                case BCamModels.B2720DVZ:
                case BCamModels.B2720RV:
                case BCamModels.B2720RVZ:
                case BCamModels.B2720RZx:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 wbRed: true,
                                                 wbBlue: true,
                                                 gamma: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        // Defaults: red and blue white balance 32, gamma 147, acutance 200,
                        // saturation 150.
                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 150,
                                               contrast: 128,
                                               acutance: 200,
                                               wbRed: 32,
                                               wbBlue: 32,
                                               gamma: 147,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                // Six settings with a power-frequency list but the flag left false; gamma starts
                // at 135.
                case BCamModels.B4230:
                {
                    rezult.SetSupportedValue(brightness: true,
                                             hue: true,
                                             saturation: true,
                                             contrast: true,
                                             acutance: true,
                                             gamma: true);

                    rezult.SetAvailableValue(minImagesColor: 0,
                                             maxImagesColor: 255,
                                             powerFreq: "");

                    rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                    rezult.SetDefaultValue(brightness: 128,
                                           hue: 128,
                                           saturation: 128,
                                           contrast: 128,
                                           acutance: 128,
                                           gamma: 135);
                }; break;

                // Same as B4230 except the brightness default is 145.
                case BCamModels.B4230RVZ:
                case BCamModels.B4230RCVZ:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        rezult.SetDefaultValue(brightness: 145,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128,
                                               gamma: 135);
                    }; break;

                // Only the power-frequency fields are set. No image setting is supported, the
                // range stays 0..0, every numeric default is 0, and every Min/Max property reads
                // 0.
                case BCamModels.B55_3:
                case BCamModels.B85_20:
                case BCamModels.B96_30:
                {
                        rezult.powerFreqSupported = true;
                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                        rezult.powerFreqDefault = 0;
                    }; break;

                // Same power-frequency-only setup as the group above; all image fields keep their
                // start state.
                case BCamModels.B55_3H:
                case BCamModels.B85_20H:
                case BCamModels.B96_30H:
                {
                        rezult.powerFreqSupported = true;
                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                        rezult.powerFreqDefault = 0;
                    }; break;


                // Six settings, with power frequency switched on directly after SetSupportedValue.
                case BCamModels.B23510Z20:
                case BCamModels.B85_20H2:
                case BCamModels.B89L2_5230Z40:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqSupported = true;
                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                        // Written before SetDefaultValue, which writes 0 again. With 0 the result
                        // is the same either way, but a nonzero value here would be lost.
                        rezult.powerFreqDefault = 0;

                        // Defaults: brightness 140, saturation 100, acutance 204, gamma 102.
                        rezult.SetDefaultValue(brightness: 140,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 128,
                                               acutance: 204,
                                               gamma: 102);
                    }; break;

                // Same setup as the group above, with its own hue 62 and contrast 162 defaults.
                case BCamModels.B55_5H:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqSupported = true;
                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                        rezult.powerFreqDefault = 0;

                        rezult.SetDefaultValue(brightness: 140,
                                               hue: 62,
                                               saturation: 103,
                                               contrast: 162,
                                               acutance: 204,
                                               gamma: 102);
                    }; break;


                // Keeps the empty list from SetAvailableValue, because no assignment follows, and
                // powerFreqSupported stays false.
                case BCamModels.BB5350RVZ_2:
                case BCamModels.BLTV_5CNB50_M2812_RU:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.SetDefaultValue(brightness: 115,
                                               hue: 160,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 180,
                                               gamma: 120);
                    }; break;

                // Same setup and the same defaults as the B23510Z20 group, including the
                // powerFreqDefault assignment that SetDefaultValue then rewrites with 0.
                case BCamModels.B57_30RW:
                {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqSupported = true;
                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                        rezult.powerFreqDefault = 0;


                        rezult.SetDefaultValue(brightness: 140,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 128,
                                               acutance: 204,
                                               gamma: 102);
                    }; break;


                // Full flags and a two-name list. Defaults: acutance 20, gamma 80, white balance
                // 128 for all three channels.
                case BCamModels.B5650:
                {
                    rezult.SetSupportedValue(brightness: true,
                                             hue: true,
                                             saturation: true,
                                             contrast: true,
                                             acutance: true,
                                             wbRed: true,
                                             wbGreen: true,
                                             wbBlue: true,
                                             gamma: true,
                                             flip: true,
                                             mirror: true,
                                             powerFreq: true);

                    rezult.SetAvailableValue(minImagesColor: 0,
                                             maxImagesColor: 255,
                                             powerFreq: "");

                    rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();
                    
                    rezult.SetDefaultValue(brightness: 128,
                                           hue: 128,
                                           saturation: 128,
                                           contrast: 128,
                                           acutance: 20,
                                           wbRed: 128,
                                           wbGreen: 128,
                                           wbBlue: 128,
                                           gamma: 80,
                                           flip: false,
                                           mirror: false,
                                           powerFreq: 0);
                }; break;

                // Range set by direct assignment, so the list stays null and power frequency
                // unsupported. Defaults: saturation 100, contrast 115, gamma 140.
                case BCamModels.B2520DVZ:
                case BCamModels.B2520RV:
                case BCamModels.B2520RVZ:
                case BCamModels.B2520RZK:
                case BCamModels.B2520RZQ:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 115,
                                               acutance: 128,
                                               gamma: 140);

                    }; break;

                // Largest group in this region. Range set directly and the list left null;
                // brightness starts at 115 and every other setting at 128.
                case BCamModels.B2530B:
                case BCamModels.B2530DMR:
                case BCamModels.B2530DVZ:
                case BCamModels.B2530RVZ:
                case BCamModels.B2530RVZ_2:
                case BCamModels.B2530RZK:
                case BCamModels.B2530RZQ:
                case BCamModels.B2530RZQ_LP:
                case BCamModels.BB56_20R:
                case BCamModels.BB56_30R:
                case BCamModels.BLTV_5CND20_M2812_RU:
                case BCamModels.BLTV_5CNM20_F28_RU:
                case BCamModels.BLTV_5CNS20_RU:
                case BCamModels.BLTV_5CNSD20_Z20_RU:
                case BCamModels.BLTV_5CNSD20_Z33_RU:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 115,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128,
                                               gamma: 128);

                    }; break;

                // Gamma is marked unsupported, yet the six-argument defaults form still receives
                // 128, so GammaDefault reads 128 while GammaSupported is false.
                case BCamModels.BLTV_5CNB20_M2812_F_RU:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: false);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 115,
                                               saturation: 128,
                                               contrast: 100,
                                               acutance: 128,
                                               gamma: 128);
                    }; break;

                // Six settings with the range set directly; the defaults depend on the firmware
                // platform.
                case BCamModels.BV2720RZKE:
                {
                    rezult.SetSupportedValue(brightness: true,
                                             hue: true,
                                             saturation: true,
                                             contrast: true,
                                             acutance: true,
                                             gamma: true);

                    rezult.minImagesColor = 0;
                    rezult.maxImagesColor = 255;
                        
                    // Branches on Platform rather than on version order. Only a non-null version
                    // whose Platform equals 25 gets the first set (saturation 100, contrast 115,
                    // acutance and gamma 140). A null version or any other platform gets the
                    // second set.
                    if (firmwareVersion != null && firmwareVersion.Platform == 25)
                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 115,
                                               acutance: 140,
                                               gamma: 140);
                    else
                        rezult.SetDefaultValue(brightness: 115,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128,
                                               gamma: 128);
                    }; break;

                #endregion

                #region Ambarella
                // Basic four settings with the same defaults as the B85_54_x_IP2 case: 112, 113,
                // 128, 100.
                case BCamModels.DS03M_P:
                case BCamModels.DK103_P:
                case BCamModels.DK103M:
                case BCamModels.S03M:
                case BCamModels.AD209IP:
                {
                    rezult.SetSupportedValue(brightness: true,
                                             hue: true,
                                             saturation: true,
                                             contrast: true);

                    rezult.minImagesColor = 0;
                    rezult.maxImagesColor = 255;

                    rezult.SetDefaultValue(brightness: 112,
                                           hue: 113,
                                           saturation: 128,
                                           contrast: 100);
                }; break;

                // Six settings; the defaults depend on firmwareVersion in three tiers.
                case BCamModels.DS06:
                case BCamModels.S06P:
                {
                    rezult.SetSupportedValue(brightness: true,
                                             hue: true,
                                             saturation: true,
                                             contrast: true,
                                             acutance: true,
                                             gamma: true);

                    rezult.minImagesColor = 0;
                    rezult.maxImagesColor = 255;

                    // A null version takes this first branch, so omitting the version yields this
                    // set. Since null is already handled here, the next branch is reached only by
                    // non-null versions below "3.1.5.0.7.18" that compare at or above
                    // FirmwareVersion3_1_0_0_5_18; it differs only in contrast, 128 instead of
                    // 127. A new version object is built from the string on every call.
                    if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.5.0.7.18"))
                        rezult.SetDefaultValue(brightness: 151,
                                               hue: 130,
                                               saturation: 99,
                                               contrast: 127,
                                               acutance: 180,
                                               gamma: 109);

                    else if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_5_18)
                        rezult.SetDefaultValue(brightness: 151,
                                               hue: 130,
                                               saturation: 99,
                                               contrast: 128,
                                               acutance: 180,
                                               gamma: 109);
                    else
                        rezult.SetDefaultValue(brightness: 150,
                                               hue: 156,
                                               saturation: 190,
                                               contrast: 128,
                                               acutance: 180,
                                               gamma: 109);
                }; break;

                // A single model with no firmware check, using the same defaults as the first DS06
                // branch: brightness 151, hue 130, saturation 99, contrast 127.
                case BCamModels.AD103IPP:
                {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 151,
                                               hue: 130,
                                               saturation: 99,
                                               contrast: 127,
                                               acutance: 180,
                                               gamma: 109);
                    }; break;

                // Six settings with the range set directly. The defaults are 128 throughout except
                // acutance 160.
                case BCamModels.ADDI06P_3L:
                case BCamModels.DKS15100:
                case BCamModels.DKS15120:
                case BCamModels.DKS15121:
                case BCamModels.DKS15374:
                case BCamModels.DKS1510x_rev2_2:
                case BCamModels.DKS1512x_rev2_2:
                case BCamModels.DKS1510x_rev2_2_1:
                case BCamModels.DKS1512x_rev2_2_1:
                case BCamModels.DKS1510x_rev3_2_1:
                case BCamModels.DKS1512x_rev3_2_1:
                case BCamModels.DKS15104_rev5_2_6_8_1:
                case BCamModels.DKS15124_rev5_2_6_8_1:
                case BCamModels.DKS15134_rev5_2_6_8_1:
                case BCamModels.DKS15103_rev5_2_7_0_1:
                case BCamModels.DKS15123_rev5_2_7_0_1:
                case BCamModels.DKS15133_rev5_2_7_0_1:
                case BCamModels.DKS15103E_rev5_2_9_0_1:
                case BCamModels.DKS15123E_rev5_2_9_0_1:
                case BCamModels.DKS15133E_rev5_2_9_0_1:
                case BCamModels.DKS85012x_rev1_1:
                case BCamModels.DKS85010x_rev1_2:
                case BCamModels.DKS85010x_rev2_2:
                case BCamModels.DKS85012x_rev2_2:
                case BCamModels.DKS85010x_rev2_2_1:
                case BCamModels.DKS85012x_rev2_2_1:
                case BCamModels.DKS850130_rev3_2_1:
                case BCamModels.DKS850330_rev4_2_0:
                case BCamModels.DKS978968_rev5_2_8_2_1:
                case BCamModels.DP303M:
                case BCamModels.DS06M:
                case BCamModels.DSN06PS:
                case BCamModels.DSN23215P:
                case BCamModels.DSN23215PS:
                case BCamModels.S06A:
                case BCamModels.S06M:
                        {
                            rezult.SetSupportedValue(brightness: true,
                                                     hue: true,
                                                     saturation: true,
                                                     contrast: true,
                                                     acutance: true,
                                                     gamma: true);

                            rezult.minImagesColor = 0;
                            rezult.maxImagesColor = 255;

                            rezult.SetDefaultValue(brightness: 128,
                                                   hue: 128,
                                                   saturation: 128,
                                                   contrast: 128,
                                                   acutance: 160,
                                                   gamma: 128);
                        }; break;

                // Same flags and range as the group above. Defaults: saturation 100, contrast 115,
                // acutance and gamma 160.
                case BCamModels.BVA1306MPA:
                case BCamModels.DS85006MP:
                case BCamModels.S06N:
                        { 
                            rezult.SetSupportedValue(brightness: true,
                                                     hue: true,
                                                     saturation: true,
                                                     contrast: true,
                                                     acutance: true,
                                                     gamma: true);

                            rezult.minImagesColor = 0;
                            rezult.maxImagesColor = 255;
                        
                            rezult.SetDefaultValue(brightness: 128,
                                                   hue: 128,
                                                   saturation: 100,
                                                   contrast: 115,
                                                   acutance: 160,
                                                   gamma: 160);
                        }; break;

                // Six settings; the defaults depend on firmwareVersion.
                case BCamModels.DKS15103_rev5_3_1_0_1:
                case BCamModels.DKS15123_rev5_3_1_0_1:
                case BCamModels.DKS15133_rev5_3_1_0_1:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        // A null version counts as new and takes the first set (contrast 120,
                        // acutance 160, gamma 120). Non-null versions below "3.5.0.0.2.25" get
                        // contrast 115, acutance 100 and gamma 140.
                        if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.5.0.0.2.25"))
                            rezult.SetDefaultValue(brightness: 128,
                                                   hue: 128,
                                                   saturation: 100,
                                                   contrast: 120,
                                                   acutance: 160,
                                                   gamma: 120);
                        else
                            rezult.SetDefaultValue(brightness: 128,
                                                   hue: 128,
                                                   saturation: 100,
                                                   contrast: 115,
                                                   acutance: 100,
                                                   gamma: 140);
                    }; break;

                // No firmware check. These models always get the same values as the first branch
                // of the group above.
                case BCamModels.DKS15103E_rev5_3_3_0_1:
                case BCamModels.DKS15123E_rev5_3_3_0_1:
                case BCamModels.DKS15133E_rev5_3_3_0_1:
                case BCamModels.DKS15103_rev5_3_7_0_1:
                case BCamModels.DKS15123_rev5_3_7_0_1:
                case BCamModels.DKS15133_rev5_3_7_0_1:
                case BCamModels.DKS15103E_rev5_3_9_0_1:
                case BCamModels.DKS15123E_rev5_3_9_0_1:
                case BCamModels.DKS15133E_rev5_3_9_0_1:
                    {                        
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 120,
                                               acutance: 160,
                                               gamma: 120);
                    }; break;

                // Fixed defaults: saturation 100, contrast 110, acutance 140, gamma 140.
                case BCamModels.DKS15133_rev5_3_1_0_2:
                case BCamModels.DKS15123_rev5_3_1_0_2:
                case BCamModels.DKS15123E_rev5_3_3_0_2:
                case BCamModels.DKS15133E_rev5_3_3_0_2:
                case BCamModels.DKS15123_rev5_3_7_0_2:
                case BCamModels.DKS15133_rev5_3_7_0_2:
                case BCamModels.DKS15123E_rev5_3_9_0_2:
                case BCamModels.DKS15133E_rev5_3_9_0_2:
                case BCamModels.DKS15198_rev5_3_3_1_2:
                case BCamModels.DKS961981_rev5_3_7_0_2:
                {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 110,
                                               acutance: 140,
                                               gamma: 140);
                    }; break;
                // Fixed defaults: saturation 180, contrast 140, everything else 128.
                case BCamModels.DKS15123_rev5_2_7_0_3:
                case BCamModels.DKS15133_rev5_2_7_0_3:
                case BCamModels.DKS15123E_rev5_2_9_0_3:
                case BCamModels.DKS15133E_rev5_2_9_0_3:
                case BCamModels.DKS15124_rev5_2_6_8_3:
                case BCamModels.DKS15134_rev5_2_6_8_3:
                case BCamModels.DKS977957_rev5_2_3_9_3:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 180,
                                               contrast: 140,
                                               acutance: 128,
                                               gamma: 128);
                    }; break;

                // Fixed defaults: saturation 100, acutance 160, everything else 128.
                case BCamModels.DKS15105_rev5_5_6_8_5:
                case BCamModels.DKS15125_rev5_5_6_8_5:
                case BCamModels.DKS15135_rev5_5_6_8_5:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 100,
                                               contrast: 128,
                                               acutance: 160,
                                               gamma: 128);
                    }; break;

                // Gamma unsupported, and the five-argument defaults form writes GammaDefault as 0;
                // contrast starts at 120.
                case BCamModels.DKS15125_rev5_5_6_8_2:
                case BCamModels.DKS15135_rev5_5_6_8_2:
                case BCamModels.DKS977957_rev5_5_3_9_2:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: false);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 120,
                                               acutance: 128);
                    }; break;

                // Six settings; the defaults depend on both platform and version.
                case BCamModels.DS06A:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        // Only a non-null version with Platform 25 enters the nested check. A null
                        // version or any other platform falls to the outer else, with acutance 160
                        // and the rest 128.
                        if (firmwareVersion != null && firmwareVersion.Platform == 25)
                        {
                            // Inside platform 25, versions at or above "3.1.0.0.1.25" get
                            // saturation 99, contrast 115, acutance and gamma 161; lower versions
                            // get 128 everywhere.
                            if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.1.25"))
                                rezult.SetDefaultValue(brightness: 128,
                                                       hue: 128,
                                                       saturation: 99,
                                                       contrast: 115,
                                                       acutance: 161,
                                                       gamma: 161);
                            else
                                rezult.SetDefaultValue(brightness: 128,
                                                       hue: 128,
                                                       saturation: 128,
                                                       contrast: 128,
                                                       acutance: 128,
                                                       gamma: 128);
                        }
                        else
                            rezult.SetDefaultValue(brightness: 128,
                                                   hue: 128,
                                                   saturation: 128,
                                                   contrast: 128,
                                                   acutance: 160,
                                                   gamma: 128);

                    }; break;

                // Fixed defaults, with brightness 115 and everything else 128.
                case BCamModels.DS07P_LP:
                {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 115,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128,
                                               gamma: 128);
                    }; break;

                // Fixed defaults, with saturation 180 and everything else 128.
                case BCamModels.DKS850230_rev3_2_1:
                case BCamModels.DKS850430_rev4_2_0:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 180,
                                               contrast: 128,
                                               acutance: 128,
                                               gamma: 128);
                    }; break;

                // All six defaults fixed at 128.
                case BCamModels.DKS15374_rev4_3_0:
                case BCamModels.DKS850330_rev4_3_0:
                case BCamModels.DKS850430_rev4_3_0:
                case BCamModels.DKS910990_rev5_3_2:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128,
                                               gamma: 128);
                    }; break;

                // Gamma unsupported; the five-argument defaults set every given value to 128 and
                // GammaDefault to 0.
                case BCamModels.DKS20210_rev54_1:
                {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: false);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 128,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128);
                    }; break;

                // Same as the case above except the brightness default is 115.
                case BCamModels.DKS20210_rev5_4_1_0_4:
                case BCamModels.DKS20210E_rev5_4_3_0_4:
                case BCamModels.DKS20210_rev5_4_7_0_4:
                case BCamModels.DKS20210E_rev5_4_9_0_4:
                case BCamModels.DKS20210_WIG_rev5_4_11_0_4:
                case BCamModels.DKS20211_rev5_4_3_8_4:
                case BCamModels.DKS20211_rev5_4_6_8_4:
                case BCamModels.DKS20211_rev5_6_6_8_4:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: false);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        rezult.SetDefaultValue(brightness: 115,
                                               hue: 128,
                                               saturation: 128,
                                               contrast: 128,
                                               acutance: 128);

                    }; break;

                // Six settings; the defaults depend on firmwareVersion in three tiers.
                case BCamModels.DS05M_P:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: true,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        // A null version or one at or above FirmwareVersion3_1_0_0_5_18 gets the
                        // first set. Among the rest, a version equal under == to
                        // FirmwareVersion3_1_0_0_4_18 gets hue 156 and saturation 190 with
                        // contrast 127. Every other version gets brightness 125 and contrast 40
                        // instead.
                        if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_5_18)
                            rezult.SetDefaultValue(brightness: 151,
                                                   hue: 130,
                                                   saturation: 99,
                                                   contrast: 127,
                                                   acutance: 180,
                                                   gamma: 109);
                        else
                            if (firmwareVersion == BCamModels.FirmwareVersion3_1_0_0_4_18)
                                rezult.SetDefaultValue(brightness: 151,
                                                       hue: 156,
                                                       saturation: 190,
                                                       contrast: 127,
                                                       acutance: 180,
                                                       gamma: 109);
                            else
                                rezult.SetDefaultValue(brightness: 125,
                                                       hue: 156,
                                                       saturation: 190,
                                                       contrast: 40,
                                                       acutance: 180,
                                                       gamma: 109);
                    }; break;

                #endregion

                #region Hi3518

                // The named arguments are written out of parameter order, and C# binds them by
                // name. Hue, gamma and mirror are off; red and blue white balance and flip are on.
                // Naming no wbGreen selects the 11-argument form, which leaves green off.
                case BCamModels.B1720:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: false,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: false,
                                                 wbRed: true,
                                                 wbBlue: true,
                                                 flip: true,
                                                 mirror: false,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        // Hue and gamma defaults are 0 to match their unsupported flags; the other
                        // numeric settings start at 130.
                        rezult.SetDefaultValue(brightness: 130,
                                               hue: 0,
                                               saturation: 130,
                                               contrast: 130,
                                               acutance: 130,
                                               gamma: 0,
                                               wbRed: 130,
                                               wbBlue: 130,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                #endregion

                #region Blackfin

                // Hue and contrast are unsupported, and their defaults are 0. Power frequency is
                // on. Defaults: brightness 69, saturation 22, acutance 160, gamma 75, red 17, blue
                // 136.
                case BCamModels.B2_920:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: false,
                                                 saturation: true,
                                                 contrast: false,
                                                 acutance: true,
                                                 gamma: true,
                                                 wbRed: true,
                                                 wbBlue: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        rezult.SetDefaultValue(brightness: 69,
                                               hue: 0,
                                               saturation: 22,
                                               contrast: 0,
                                               acutance: 160,
                                               gamma: 75,
                                               wbRed: 17,
                                               wbBlue: 136,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                // Power frequency is off in the flags, yet the two-name list is still assigned;
                // gamma and hue are also off.
                case BCamModels.B2_970:
                case BCamModels.B2_970F:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: false,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: false,
                                                 wbRed: true,
                                                 wbBlue: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: false);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        rezult.SetDefaultValue(brightness: 148,
                                               hue: 0,
                                               saturation: 224,
                                               contrast: 175,
                                               acutance: 144,
                                               gamma: 70,
                                               wbRed: 219,
                                               wbBlue: 179,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                // Same flags as B2_920 except contrast is on. Defaults: brightness 68, contrast
                // 208, acutance 172, gamma 70, red 219, blue 179.
                case BCamModels.B2_980F:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: false,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: true,
                                                 gamma: true,
                                                 wbRed: true,
                                                 wbBlue: true,
                                                 flip: true,
                                                 mirror: true,
                                                 powerFreq: true);

                        rezult.SetAvailableValue(minImagesColor: 0,
                                                 maxImagesColor: 255,
                                                 powerFreq: "");

                        rezult.powerFreqAvailable = PowerFrequency.v50HZ.GetName() + ";" + PowerFrequency.v60HZ.GetName();

                        rezult.SetDefaultValue(brightness: 68,
                                               hue: 0,
                                               saturation: 130,
                                               contrast: 208,
                                               acutance: 172,
                                               gamma: 70,
                                               wbRed: 219,
                                               wbBlue: 179,
                                               flip: false,
                                               mirror: false,
                                               powerFreq: 0);
                    }; break;

                #endregion

                #region MT9M033_1_91  //MT9M034 

                // Hue and acutance are unsupported. The range is 0..255, with caps for saturation
                // and contrast set below.
                case BCamModels.B9xx:
                    {
                        rezult.SetSupportedValue(brightness: true,
                                                 hue: false,
                                                 saturation: true,
                                                 contrast: true,
                                                 acutance: false,
                                                 gamma: true);

                        rezult.minImagesColor = 0;
                        rezult.maxImagesColor = 255;

                        // These two caps are read by SaturationMax and ContrastMax; no other case
                        // sets them.
                        rezult.saturationMax = 127;
                        rezult.contrastMax = 127;

                        // Defaults of 64 and 70 sit within the 0..127 caps. Hue, acutance and
                        // gamma start at 0.
                        rezult.SetDefaultValue(brightness: 100,
                                               hue: 0,
                                               saturation: 64,
                                               contrast: 70,
                                               acutance: 0,
                                               gamma: 0);
                    }; break;

                #endregion

                #region MT9D111

                // The only group using a 0..100 range. The list stays empty from
                // SetAvailableValue, and power frequency is unsupported.
                case BCamModels.TFR50_202:
                case BCamModels.TFR50_202RB:
                case BCamModels.TFR70_202:
                case BCamModels.TFR70_202RB:
                case BCamModels.TFR70_210:
                case BCamModels.TFR70_210_W:
                case BCamModels.TFR80_210T1:
                case BCamModels.TFR80_210T1Q:
                case BCamModels.TFR80_210:
                case BCamModels.TFR80_210_W:
                {
                    rezult.SetSupportedValue(brightness: true,
                                             hue: true,
                                             saturation: true,
                                             contrast: true);

                    rezult.SetAvailableValue(minImagesColor: 0,
                                             maxImagesColor: 100,
                                             powerFreq: "");

                    // Brightness, saturation and contrast start at 50, the middle of the 0..100
                    // range; hue starts at 0.
                    rezult.SetDefaultValue(brightness: 50,
                                           hue: 0,
                                           saturation: 50,
                                           contrast: 50);
                }; break;

                #endregion

            }

            // Runs after the switch for every model, matched or not. It clears only the three
            // white-balance flags; their defaults and the shared range stay as the case left them.
            // Example: a B1210R rejected by IsDeviceSDK reports WBRedSupported false but
            // WbRedDefault 98.
            if (!BCamModels.IsDeviceSDK(camModel))
            {
                rezult.wbRedSupported = false;
                rezult.wbGreenSupported = false;
                rezult.wbBlueSupported = false;
            }

            // The instance is returned with no further checks; callers read it through the getters
            // only.
            return rezult;
        }
    }


}
