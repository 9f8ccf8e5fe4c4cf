/*
 * Holds the SV-series model catalogue and turns a model name and a parsed firmware version into a
 * set of capability flags. Model names exist as string constants, as the SVSeriesModels array and
 * as prefix tests that group names into families, some families also taking named models without
 * the family prefix. Distribute builds a fresh instance and sets one capability at a time: audio,
 * outgoing audio, sensors and PTZ axes by exact model name, human detection and people counting by
 * firmware platform, and account reset and date-time support against fixed software version
 * thresholds.
 */
using Peldatro.Core;
using System;

namespace Peldatro.SVSeries
{
    public class SupportFunctions
    {
        /// <summary>
        /// Platform numbers compared with SVFirmwareVersion.Platform, the first dot-separated
        /// firmware level. In Distribute, 31, 32, 33, 45 and 61 turn human detection off, 51
        /// depends on the software version, and any other value, 43 included, takes the default
        /// branch.
        /// </summary>
        public const uint
                pl_31 = 31U,
                pl_32 = 32U,
                pl_33 = 33U,
                pl_43 = 43U,
                pl_45 = 45U,
                pl_51 = 51U,
                pl_61 = 61U;
        /// <summary>
        /// Exact model strings; identifiers drop the hyphens, so SV2012DMPDA holds "SV2012DM-PDA".
        /// Distribute's switches compare against these values exactly and case-sensitively, so a
        /// name differing in spelling or case matches no case label.
        /// </summary>
        public const string
                SV2005DB = "SV2005DB",
                SV2005DBS = "SV2005DBS",
                SV2005DM = "SV2005DM",
                SV2005DR = "SV2005DR",
                SV81710DR = "SV81710DR",
                SV2005RC = "SV2005RC",
                SV2005RCB = "SV2005RCB",
                SV2010DBZ = "SV2010DBZ",
                SV2010DM = "SV2010DM",
                NK55124D2 = "NK55124D2",
                SV2010DVZ = "SV2010DVZ",
                SV2010RBZ = "SV2010RBZ",
                SV2010RZX = "SV2010RZX",
                SV2012DB = "SV2012DB",
                SV2012DBS = "SV2012DBS",
                SV2012DM = "SV2012DM",
                SV2012DMPDA = "SV2012DM-PDA",
                SV2012DZ = "SV2012DZ",
                SV2012DZPDA = "SV2012DZ-PDA",
                SV2012RC = "SV2012RC",
                SV2012RCB = "SV2012RCB",
                SV2015M = "SV2015M",
                SV2015R23P2 = "SV2015-R23P2",
                BD915134P = "BD915134P",
                SV2015RZX = "SV2015RZX",
                SV2016DVZ = "SV2016DVZ",
                SV2016M = "SV2016M",
                SV2016RBZ = "SV2016RBZ",
                SV2016RBZ2 = "SV2016RBZ2",
                SV2016RZ = "SV2016RZ",
                SV2016RZX = "SV2016RZX",
                SV2017M = "SV2017M",
                SV2017MR12 = "SV2017-MR12",
                BV5260 = "BV5260",
                NK55127D2 = "NK55127D2",
                SV2017R23 = "SV2017-R23",
                SV2017RBZLP = "SV2017RBZ-LP",
                SV2017RZX = "SV2017RZX",
                SV2018DVZ = "SV2018DVZ",
                SV2018M = "SV2018M",
                SV2018R25 = "SV2018-R25",
                SV2018RBZ2 = "SV2018RBZ2",
                SV2018RZ = "SV2018RZ",
                SV2018RZX = "SV2018RZX",
                SV2215B = "SV2215B",
                SV2215M = "SV2215M",
                SV2216M = "SV2216M",
                SV2216RBZ = "SV2216RBZ",
                B89R2217Z36 = "B89R-2217Z36",
                SV2217R36 = "SV2217-R36",
                SV2217UZ01 = "SV2217U-Z01",
                BV3270 = "BV3270",
                SV2215R36P2 = "SV2215-R36P2",
                BVAS3561R36HPHB = "BVAS3561-R36HPHB",
                BV9630H = "BV96-30H",
                SV2215RBZ = "SV2215RBZ",
                SV2218M = "SV2218M",
                SV2218M2 = "SV2218M2",
                SV3210D = "SV3210D",
                SV3210DB = "SV3210DB",
                SV3210DBS = "SV3210DBS",
                SV3210DBZ = "SV3210DBZ",
                SV3210DM = "SV3210DM",
                SV3210DR = "SV3210DR",
                SV3210DVZ = "SV3210DVZ",
                SV3210M = "SV3210M",
                SV3210R = "SV3210R",
                SV3210R2 = "SV3210R2",
                SV3210R30 = "SV3210-R30",
                SV3210RBZ = "SV3210RBZ",
                SV3210RC = "SV3210RC",
                SV3210RCB = "SV3210RCB",
                SV3210RZ = "SV3210RZ",
                SV3210RZ2 = "SV3210RZ2",
                SV3210RZX = "SV3210RZX",
                SV3212DB = "SV3212DB",
                SV3212DBS = "SV3212DBS",
                SV3212DM = "SV3212DM",
                SV3212DMPDA = "SV3212DM-PDA",
                SV3212DR = "SV3212DR",
                SV3212DZ = "SV3212DZ",
                SV3212DZPDA = "SV3212DZ-PDA",
                SV3212RC = "SV3212RC",
                SV3212RCB = "SV3212RCB",
                SV3215DVZ = "SV3215DVZ",
                SV3215M = "SV3215M",
                SV3215R30P = "SV3215-R30P",
                SV3215R30P2 = "SV3215-R30P2",
                SV3215RBZ = "SV3215RBZ",
                SV3215RZ = "SV3215RZ",
                SV3215RZ2 = "SV3215RZ2",
                SV3215RZX = "SV3215RZX",
                SV3216DVZ = "SV3216DVZ",
                SV3216M = "SV3216M",
                SV3216RBZ = "SV3216RBZ",
                SV3216RBZ2 = "SV3216RBZ2",
                SV3216RZ = "SV3216RZ",
                SV3216RZX = "SV3216RZX",
                SV3217M = "SV3217M",
                SV3217R30 = "SV3217-R30",
                BV3215R30GHB = "BV3215R30-GHB",
                SV3217RBZ = "SV3217RBZ",
                SV3217RZ2 = "SV3217RZ2",
                SV3217RZX = "SV3217RZX",
                SV3218R30 = "SV3218-R30",
                SV3218DVZ = "SV3218DVZ",
                SV3218M = "SV3218M",
                SV3218R2 = "SV3218R2",
                SV3218RBZ = "SV3218RBZ",
                SV3218RBZ2 = "SV3218RBZ2",
                SV3218RZ = "SV3218RZ",
                SV3218RZX = "SV3218RZX",
                SV4218RBZ = "SV4218RBZ",
                SV4218R36 = "SV4218-R36",
                SV5016RBZ = "SV5016RBZ",
                SV5017R36 = "SV5017-R36",
                SV5017RBZ = "SV5017RBZ",
                SV5018RBZ = "SV5018RBZ",
                SV5018R36 = "SV5018-R36",
                B89R5020Z36 = "B89R-5020Z36",
                B89R5020Z36F = "B89R-5020Z36F",
                SV5020R36 = "SV5020-R36",
                SV5020RBZ = "SV5020RBZ",
                SV6016FLM = "SV6016FLM",
                SV6020FLM = "SV6020FLM";
        /// <summary>
        /// Each IsSV method calls StartsWith directly on model, so model must not be null, and uses
        /// the culture-sensitive StartsWith(string) overload. A prefix test accepts any name
        /// beginning with the family prefix, not only the constants above. SV81710DR does not begin
        /// with SV2005, so the prefix test alone returns false for it; the result is ORed with an
        /// In call given that constant.
        /// </summary>
        public static bool IsSV2005(string model)
        {
            return model.StartsWith("SV2005") || model.In(SV81710DR);
        }
        /// <summary>
        /// NK55124D2 has a different prefix, so it is passed to In to join the SV2010 family.
        /// </summary>
        public static bool IsSV2010(string model)
        {
            return model.StartsWith("SV2010") || model.In(NK55124D2);
        }
        /// <summary>
        /// With no In term, only names that literally begin with SV2012 return true.
        /// </summary>
        public static bool IsSV2012(string model)
        {
            return model.StartsWith("SV2012");
        }
        /// <summary>
        /// BD915134P joins the SV2015 family through In.
        /// </summary>
        public static bool IsSV2015(string model)
        {
            return model.StartsWith("SV2015") || model.In(BD915134P);
        }
        /// <summary>
        /// Only names beginning with SV2016 count; no other-prefixed model is added here.
        /// </summary>
        public static bool IsSV2016(string model)
        {
            return model.StartsWith("SV2016");
        }
        /// <summary>
        /// Two names with other prefixes, NK55127D2 and BV5260, are passed to In here.
        /// </summary>
        public static bool IsSV2017(string model)
        {
            return model.StartsWith("SV2017") || model.In(NK55127D2, BV5260);
        }
        public static bool IsSV2018(string model)
        {
            return model.StartsWith("SV2018");
        }
        /// <summary>
        /// BVAS3561-R36HPHB and BV96-30H are grouped under SV2215 through In.
        /// </summary>
        public static bool IsSV2215(string model)
        {
            return model.StartsWith("SV2215") || model.In(BVAS3561R36HPHB, BV9630H);
        }
        public static bool IsSV2216(string model)
        {
            return model.StartsWith("SV2216");
        }
        /// <summary>
        /// B89R-2217Z36 contains 2217 but does not begin with SV2217, hence the In term.
        /// </summary>
        public static bool IsSV2217(string model)
        {
            return model.StartsWith("SV2217") || model.In(B89R2217Z36);
        }
        public static bool IsSV2218(string model)
        {
            return model.StartsWith("SV2218");
        }
        /// <summary>
        /// Only the first six characters are compared, so names such as SV3210-R30 and SV3210RZ2
        /// belong here.
        /// </summary>
        public static bool IsSV3210(string model)
        {
            return model.StartsWith("SV3210");
        }
        public static bool IsSV3212(string model)
        {
            return model.StartsWith("SV3212");
        }
        /// <summary>
        /// BV3215R30-GHB does not begin with SV3215, so it returns false here; IsSV3217 includes it
        /// instead.
        /// </summary>
        public static bool IsSV3215(string model)
        {
            return model.StartsWith("SV3215");
        }
        public static bool IsSV3216(string model)
        {
            return model.StartsWith("SV3216");
        }
        /// <summary>
        /// Takes BV3215R30-GHB through In despite the 3215 in its name.
        /// </summary>
        public static bool IsSV3217(string model)
        {
            return model.StartsWith("SV3217") || model.In(BV3215R30GHB);
        }
        public static bool IsSV3218(string model)
        {
            return model.StartsWith("SV3218");
        }
        public static bool IsSV4218(string model)
        {
            return model.StartsWith("SV4218");
        }
        public static bool IsSV5016(string model)
        {
            return model.StartsWith("SV5016");
        }
        public static bool IsSV5017(string model)
        {
            return model.StartsWith("SV5017");
        }
        public static bool IsSV5018(string model)
        {
            return model.StartsWith("SV5018");
        }
        /// <summary>
        /// Neither B89R-5020Z36 nor B89R-5020Z36F begins with SV5020, so both are passed to In.
        /// </summary>
        public static bool IsSV5020(string model)
        {
            return model.StartsWith("SV5020") || model.In(B89R5020Z36, B89R5020Z36F);
        }
        /// <summary>
        /// Matches SV6016FLM and any other name starting with SV6016.
        /// </summary>
        public static bool IsSV6016(string model)
        {
            return model.StartsWith("SV6016");
        }
        public static bool IsSV6020(string model)
        {
            return model.StartsWith("SV6020");
        }
        /// <summary>
        /// The model constants collected in one array. readonly fixes only the array reference; the
        /// elements themselves can still be overwritten by any caller.
        /// </summary>
        public static readonly string[] SVSeriesModels = new string[]
        {
            SV2005DB,
            SV2005DBS,
            SV2005DM,
            SV2005DR,
            SV81710DR,
            SV2005RC,
            SV2005RCB,
            SV2010DBZ,
            SV2010DM,
            NK55124D2,
            SV2010DVZ,
            SV2010RBZ,
            SV2010RZX,
            SV2012DB,
            SV2012DBS,
            SV2012DM,
            SV2012DMPDA,
            SV2012DZ,
            SV2012DZPDA,
            SV2012RC,
            SV2012RCB,
            SV2015M,
            SV2015R23P2,
            BD915134P,
            SV2015RZX,
            SV2016DVZ,
            SV2016M,
            SV2016RBZ,
            SV2016RBZ2,
            SV2016RZ,
            SV2016RZX,
            SV2017M,
            SV2017MR12,
            BV5260,
            NK55127D2,
            SV2017R23,
            SV2017RBZLP,
            SV2017RZX,
            SV2018DVZ,
            SV2018M,
            SV2018R25,
            SV2018RBZ2,
            SV2018RZ,
            SV2018RZX,
            SV2215B,
            SV2215M,
            SV2215R36P2,
            BVAS3561R36HPHB,
            BV9630H,
            SV2216M,
            SV2216RBZ,
            B89R2217Z36,
            SV2217R36,
            SV2217UZ01,
            SV2218M,
            SV2218M2,
            SV2215RBZ,
            SV3210D,
            SV3210DB,
            SV3210DBS,
            SV3210DBZ,
            SV3210DM,
            SV3210DR,
            SV3210DVZ,
            SV3210M,
            SV3210R,
            SV3210R2,
            SV3210R30,
            SV3210RBZ,
            SV3210RC,
            SV3210RCB,
            SV3210RZ,
            SV3210RZ2,
            SV3210RZX,
            SV3212DB,
            SV3212DBS,
            SV3212DM,
            SV3212DMPDA,
            SV3212DR,
            SV3212DZ,
            SV3212DZPDA,
            SV3212RC,
            SV3212RCB,
            SV3215DVZ,
            SV3215M,
            SV3215R30P,
            SV3215R30P2,
            SV3215RBZ,
            SV3215RZ,
            SV3215RZ2,
            SV3215RZX,
            SV3216DVZ,
            SV3216M,
            SV3216RBZ,
            SV3216RBZ2,
            SV3216RZ,
            SV3216RZX,
            SV3217M,
            SV3217R30,
            BV3215R30GHB,
            SV3217RBZ,
            SV3217RZ2,
            SV3217RZX,
            SV3218R30,
            SV3218DVZ,
            SV3218M,
            SV3218R2,
            SV3218RBZ,
            SV3218RBZ2,
            SV3218RZ,
            SV3218RZX,
            SV4218RBZ,
            SV4218R36,
            SV5016RBZ,
            SV5017R36,
            SV5017RBZ,
            SV5018RBZ,
            SV5018R36,
            B89R5020Z36,
            B89R5020Z36F,
            SV5020R36,
            SV5020RBZ,
            SV6016FLM,
            SV6020FLM
        };
        /// <summary>
        /// Flags with private setters, so only code in this class, in practice Distribute, assigns
        /// them; a flag Distribute does not reach for a given model keeps the bool default, false.
        /// An instance from the implicit public constructor has every flag false.
        /// </summary>
        public bool IsDHCPOnByDefault { get; private set; }
        /// <summary>
        /// True when the software version is below 7.69.0; false when no firmware version was
        /// given.
        /// </summary>
        public bool IsResetAccountsByDefault { get; private set; }
        /// <summary>
        /// Audio input, set by exact model name; a model absent from both lists of its switch stays
        /// false.
        /// </summary>
        public bool IsAudioSupported { get; private set; }
        /// <summary>
        /// Outgoing audio, decided by its own switch with lists that differ from the audio switch.
        /// </summary>
        public bool IsOutAudioSupported { get; private set; }
        /// <summary>
        /// Input and output sensor flags come from two switches that grant them to the same set of
        /// models.
        /// </summary>
        public bool IsInputSensorSupported { get; private set; }
        public bool IsOutputSensorSupported { get; private set; }
        /// <summary>
        /// Off on several platforms and on platform 51 from software 7.76.13 up; on for a null
        /// firmware version.
        /// </summary>
        public bool IsHumanDetectorSupported { get; private set; }
        /// <summary>
        /// False only on platform 51; true on every other platform and for a null firmware version.
        /// </summary>
        public bool IsPeopleCountingSupported { get; private set; }
        /// <summary>
        /// Pan, tilt, zoom, focus and autofocus are all set from the single PTZ model switch in
        /// Distribute.
        /// </summary>
        public bool IsPanSupported { get; private set; }
        public bool IsTiltSupported { get; private set; }
        public bool IsZoomSupported { get; private set; }
        public bool IsFocusSupported { get; private set; }
        public bool IsAutoFocusSupported { get; private set; }
        public bool IsBrushSupported { get; private set; }
        public bool IsLampSupported { get; private set; }
        /// <summary>
        /// Derived, not stored: true when any of the seven mechanical flags is true, so SV2215B,
        /// which gets only pan and tilt, reports true.
        /// </summary>
        public bool IsPTZSupported
        {
            get => IsPanSupported || IsTiltSupported || IsZoomSupported || IsFocusSupported || IsAutoFocusSupported || IsBrushSupported || IsLampSupported;
        }
        public bool IsEPTZSupported { get; private set; }
        /// <summary>
        /// True only when the software version is at least 7.74.0; false for a null version.
        /// </summary>
        public bool IsDateTimeSupported { get; private set; }
        /// <summary>
        /// False only for SV2017RBZ-LP and B89R-5020Z36F; true for any other string, unknown models
        /// and null included.
        /// </summary>
        public bool IsVcaSupported { get; private set; }

        /// <summary>
        /// Returns a new instance on every call. A null or unknown deviceModel matches no case
        /// label, so the model-based flags stay false, except VCA, which takes its default true. A
        /// null fwVersion makes every ?. expression null; the SVSoftwareVersion operators then
        /// yield false and the platform switches take their default. Each capability has its own
        /// switch, so a new model must be added to every switch that should grant it; the IsSV
        /// prefix helpers are not used here.
        /// </summary>
        public static SupportFunctions Distribute(string deviceModel, SVFirmwareVersion fwVersion)
        {
            SupportFunctions supportFunctions = new SupportFunctions();

            // Set explicitly, though it equals the default; no input changes it.
            supportFunctions.IsDHCPOnByDefault = false;
            // fwVersion?.Software is null when fwVersion is null, and < then returns false.
            // Example: 51.7.58.75.0 gives Software 7.75.0, not below 7.69.0, so false; software
            // 7.68.9 would give true. Software builds a new object on each access.
            supportFunctions.IsResetAccountsByDefault = fwVersion?.Software < new SVSoftwareVersion(7, 69, 0);

            // The first group gets true and the second an explicit false; a model in neither, such
            // as SV2217U-Z01, also ends false because the flag keeps its default.
            switch (deviceModel)
            {
                case SV2005DB:
                case SV2005DBS:
                case SV2005DM:
                case SV81710DR:
                case SV2005DR:
                case SV2010DBZ:
                case SV2010DM:
                case NK55124D2:
                case SV2010DVZ:
                case SV2010RBZ:
                case SV2010RZX:
                case SV2012DB:
                case SV2012DBS:
                case SV2012DM:
                case SV2012DMPDA:
                case SV2012DZ:
                case SV2012DZPDA:
                case SV2015M:
                case SV2015R23P2:
                case BD915134P:
                case SV2015RZX:
                case SV2016DVZ:
                case SV2016M:
                case SV2016RBZ:
                case SV2016RBZ2:
                case SV2016RZX:
                case SV2017M:
                case SV2017MR12:
                case BV5260:
                case NK55127D2:
                case SV2017R23:
                case SV2017RBZLP:
                case SV2017RZX:
                case SV2018DVZ:
                case SV2018M:
                case SV2018R25:
                case SV2018RBZ2:
                case SV2018RZX:
                case SV2215B:
                case SV2215M:
                case SV2215R36P2:
                case SV2216M:
                case SV2216RBZ:
                case B89R2217Z36:
                case SV2217R36:
                case BVAS3561R36HPHB:
                case BV9630H:
                case SV2218M:
                case SV2218M2:
                case SV2215RBZ:
                case SV3210D:
                case SV3210DB:
                case SV3210DBS:
                case SV3210DBZ:
                case SV3210DM:
                case SV3210DR:
                case SV3210DVZ:
                case SV3210M:
                case SV3210R30:
                case SV3210RBZ:
                case SV3210RZX:
                case SV3212DB:
                case SV3212DBS:
                case SV3212DM:
                case SV3212DMPDA:
                case SV3212DR:
                case SV3212DZ:
                case SV3212DZPDA:
                case SV3215DVZ:
                case SV3215M:
                case SV3215R30P:
                case SV3215R30P2:
                case SV3215RBZ:
                case SV3215RZX:
                case SV3216DVZ:
                case SV3216M:
                case SV3216RBZ:
                case SV3216RBZ2:
                case SV3216RZX:
                case SV3217M:
                case SV3217R30:
                case BV3215R30GHB:
                case SV3217RBZ:
                case SV3217RZX:
                case SV3218R30:
                case SV3218DVZ:
                case SV3218M:
                case SV3218RBZ:
                case SV3218RBZ2:
                case SV3218RZX:
                case SV4218RBZ:
                case SV4218R36:
                case SV5016RBZ:
                case SV5017R36:
                case SV5017RBZ:
                case SV5018R36:
                case SV5018RBZ:
                case B89R5020Z36:
                case B89R5020Z36F:
                case SV5020R36:
                case SV5020RBZ:
                case SV6016FLM:
                case SV6020FLM:
                    supportFunctions.IsAudioSupported = true;
                    break;
                case SV2005RC:
                case SV2005RCB:
                case SV2012RC:
                case SV2012RCB:
                case SV2016RZ:
                case SV2018RZ:
                case SV3210R:
                case SV3210R2:
                case SV3210RC:
                case SV3210RCB:
                case SV3210RZ:
                case SV3210RZ2:
                case SV3212RC:
                case SV3212RCB:
                case SV3215RZ:
                case SV3215RZ2:
                case SV3216RZ:
                case SV3217RZ2:
                case SV3218R2:
                case SV3218RZ:
                    supportFunctions.IsAudioSupported = false;
                    break;
            }
            // Outgoing audio uses its own lists: B89R-2217Z36 and B89R-5020Z36F have audio above
            // but are set false here.
            switch (deviceModel)
            {
                case SV2010DVZ:
                case SV2010RBZ:
                case SV2010RZX:
                case SV2012DMPDA:
                case SV2012DZPDA:
                case SV2015M:
                case SV2015R23P2:
                case BD915134P:
                case SV2015RZX:
                case SV2016DVZ:
                case SV2016M:
                case SV2016RBZ:
                case SV2016RBZ2:
                case SV2016RZX:
                case SV2017M:
                case SV2017MR12:
                case BV5260:
                case NK55127D2:
                case SV2017R23:
                case SV2017RBZLP:
                case SV2017RZX:
                case SV2018DVZ:
                case SV2018M:
                case SV2018R25:
                case SV2018RBZ2:
                case SV2018RZX:
                case SV2215B:
                case SV2215M:
                case SV2215R36P2:
                case SV2216M:
                case SV2216RBZ:
                case SV2217R36:
                case BVAS3561R36HPHB:
                case BV9630H:
                case SV2218M:
                case SV2218M2:
                case SV2215RBZ:
                case SV3210DVZ:
                case SV3210M:
                case SV3210R30:
                case SV3210RBZ:
                case SV3210RZX:
                case SV3212DMPDA:
                case SV3212DZPDA:
                case SV3215DVZ:
                case SV3215M:
                case SV3215R30P:
                case SV3215R30P2:
                case SV3215RBZ:
                case SV3215RZX:
                case SV3216DVZ:
                case SV3216M:
                case SV3216RBZ:
                case SV3216RBZ2:
                case SV3216RZX:
                case SV3217M:
                case SV3217R30:
                case BV3215R30GHB:
                case SV3217RBZ:
                case SV3217RZX:
                case SV3218R30:
                case SV3218DVZ:
                case SV3218M:
                case SV3218RBZ:
                case SV3218RBZ2:
                case SV3218RZX:
                case SV4218RBZ:
                case SV4218R36:
                case SV5016RBZ:
                case SV5017R36:
                case SV5017RBZ:
                case SV5018R36:
                case SV5018RBZ:
                case SV5020R36:
                case SV5020RBZ:
                case SV6016FLM:
                case SV6020FLM:
                    supportFunctions.IsOutAudioSupported = true;
                    break;
                // Explicit false for models without outgoing audio, the same value the default
                // would leave.
                case SV2005DB:
                case SV2005DBS:
                case SV2005DM:
                case SV2005DR:
                case SV81710DR:
                case SV2005RC:
                case SV2005RCB:
                case SV2010DBZ:
                case SV2010DM:
                case NK55124D2:
                case SV2012DB:
                case SV2012DBS:
                case SV2012DM:
                case SV2012DZ:
                case SV2012RC:
                case SV2012RCB:
                case SV2016RZ:
                case SV2018RZ:
                case B89R2217Z36:
                case B89R5020Z36F:
                case SV3210D:
                case SV3210DB:
                case SV3210DBS:
                case SV3210DBZ:
                case SV3210DM:
                case SV3210DR:
                case SV3210R:
                case SV3210R2:
                case SV3210RC:
                case SV3210RCB:
                case SV3210RZ:
                case SV3210RZ2:
                case SV3212DB:
                case SV3212DBS:
                case SV3212DM:
                case SV3212DR:
                case SV3212DZ:
                case SV3212RC:
                case SV3212RCB:
                case SV3215RZ:
                case SV3215RZ2:
                case SV3216RZ:
                case SV3217RZ2:
                case SV3218R2:
                case SV3218RZ:
                    supportFunctions.IsOutAudioSupported = false;
                    break;
            }
            // Input sensors: unlike outgoing audio, B89R-2217Z36 and both B89R-5020Z36 variants
            // are in the true group here.
            switch (deviceModel)
            {
                case SV2010DVZ:
                case SV2010RBZ:
                case SV2010RZX:
                case SV2012DMPDA:
                case SV2012DZPDA:
                case SV2015M:
                case SV2015R23P2:
                case BD915134P:
                case SV2016DVZ:
                case SV2015RZX:
                case SV2016M:
                case SV2016RBZ:
                case SV2016RBZ2:
                case SV2016RZX:
                case SV2017M:
                case SV2017MR12:
                case BV5260:
                case NK55127D2:
                case SV2017R23:
                case SV2017RBZLP:
                case SV2017RZX:
                case SV2018DVZ:
                case SV2018M:
                case SV2018R25:
                case SV2018RBZ2:
                case SV2018RZX:
                case SV2215B:
                case SV2215M:
                case SV2215R36P2:
                case BVAS3561R36HPHB:
                case BV9630H:
                case SV2215RBZ:
                case SV2216M:
                case SV2216RBZ:
                case B89R2217Z36:
                case SV2217R36:
                case SV2218M:
                case SV2218M2:
                case SV3210DVZ:
                case SV3210M:
                case SV3210R30:
                case SV3210RBZ:
                case SV3210RZX:
                case SV3212DMPDA:
                case SV3212DZPDA:
                case SV3215DVZ:
                case SV3215M:
                case SV3215R30P:
                case SV3215R30P2:
                case SV3215RBZ:
                case SV3215RZX:
                case SV3216DVZ:
                case SV3216M:
                case SV3216RBZ:
                case SV3216RBZ2:
                case SV3216RZX:
                case SV3217M:
                case SV3217R30:
                case BV3215R30GHB:
                case SV3217RBZ:
                case SV3217RZX:
                case SV3218R30:
                case SV3218DVZ:
                case SV3218M:
                case SV3218RBZ:
                case SV3218RBZ2:
                case SV3218RZX:
                case SV4218RBZ:
                case SV4218R36:
                case SV5016RBZ:
                case SV5017R36:
                case SV5017RBZ:
                case SV5018R36:
                case SV5018RBZ:
                case B89R5020Z36:
                case B89R5020Z36F:
                case SV5020R36:
                case SV5020RBZ:
                case SV6016FLM:
                case SV6020FLM:
                    supportFunctions.IsInputSensorSupported = true;
                    break;
                // Explicit false; a model missing from this switch gets the same value.
                case SV2005DB:
                case SV2005DBS:
                case SV2005DM:
                case SV2005DR:
                case SV81710DR:
                case SV2005RC:
                case SV2005RCB:
                case SV2010DBZ:
                case SV2010DM:
                case NK55124D2:
                case SV2012DB:
                case SV2012DBS:
                case SV2012DM:
                case SV2012DZ:
                case SV2012RC:
                case SV2012RCB:
                case SV2016RZ:
                case SV2018RZ:
                case SV3210D:
                case SV3210DB:
                case SV3210DBS:
                case SV3210DBZ:
                case SV3210DM:
                case SV3210DR:
                case SV3210R:
                case SV3210R2:
                case SV3210RC:
                case SV3210RCB:
                case SV3210RZ:
                case SV3210RZ2:
                case SV3212DB:
                case SV3212DBS:
                case SV3212DM:
                case SV3212DR:
                case SV3212DZ:
                case SV3212RC:
                case SV3212RCB:
                case SV3215RZ:
                case SV3215RZ2:
                case SV3216RZ:
                case SV3217RZ2:
                case SV3218R2:
                case SV3218RZ:
                    supportFunctions.IsInputSensorSupported = false;
                    break;
            }
            // Output sensors are granted to exactly the models given input sensors above, listed
            // in a different order.
            switch (deviceModel)
            {
                case SV2010DVZ:
                case SV2010RBZ:
                case SV2010RZX:
                case SV2012DMPDA:
                case SV2012DZPDA:
                case SV2015M:
                case SV2015R23P2:
                case BD915134P:
                case SV2015RZX:
                case SV2016DVZ:
                case SV2016RZX:
                case SV2017M:
                case SV2017MR12:
                case BV5260:
                case NK55127D2:
                case SV2016M:
                case SV2016RBZ:
                case SV2016RBZ2:
                case SV2017R23:
                case SV2017RBZLP:
                case SV2017RZX:
                case SV2018DVZ:
                case SV2018M:
                case SV2018R25:
                case SV2018RBZ2:
                case SV2018RZX:
                case SV2215B:
                case SV2215M:
                case SV2215R36P2:
                case SV2216M:
                case SV2216RBZ:
                case B89R2217Z36:
                case SV2217R36:
                case BVAS3561R36HPHB:
                case BV9630H:
                case SV2218M:
                case SV2218M2:
                case SV2215RBZ:
                case SV3210DVZ:
                case SV3210M:
                case SV3210R30:
                case SV3210RBZ:
                case SV3210RZX:
                case SV3212DMPDA:
                case SV3212DZPDA:
                case SV3215DVZ:
                case SV3215M:
                case SV3215R30P:
                case SV3215R30P2:
                case SV3215RBZ:
                case SV3215RZX:
                case SV3216DVZ:
                case SV3216M:
                case SV3216RBZ:
                case SV3216RBZ2:
                case SV3216RZX:
                case SV3217M:
                case SV3217R30:
                case SV3218DVZ:
                case BV3215R30GHB:
                case SV3217RBZ:
                case SV3217RZX:
                case SV3218R30:
                case SV3218M:
                case SV3218RBZ:
                case SV3218RBZ2:
                case SV3218RZX:
                case SV4218RBZ:
                case SV4218R36:
                case SV5016RBZ:
                case SV5017R36:
                case SV5017RBZ:
                case SV5018R36:
                case SV5018RBZ:
                case B89R5020Z36:
                case B89R5020Z36F:
                case SV5020R36:
                case SV5020RBZ:
                case SV6016FLM:
                case SV6020FLM:
                    supportFunctions.IsOutputSensorSupported = true;
                    break;
                case SV2005DB:
                case SV2005DBS:
                case SV2005DM:
                case SV2005DR:
                case SV81710DR:
                case SV2005RC:
                case SV2005RCB:
                case SV2010DBZ:
                case SV2010DM:
                case NK55124D2:
                case SV2012DB:
                case SV2012DBS:
                case SV2012DM:
                case SV2012DZ:
                case SV2012RC:
                case SV2012RCB:
                case SV2016RZ:
                case SV2018RZ:
                case SV3210D:
                case SV3210DB:
                case SV3210DBS:
                case SV3210DBZ:
                case SV3210DM:
                case SV3210DR:
                case SV3210R:
                case SV3210R2:
                case SV3210RC:
                case SV3210RCB:
                case SV3210RZ:
                case SV3210RZ2:
                case SV3212DB:
                case SV3212DBS:
                case SV3212DM:
                case SV3212DR:
                case SV3212DZ:
                case SV3212RC:
                case SV3212RCB:
                case SV3215RZ:
                case SV3215RZ2:
                case SV3216RZ:
                case SV3217RZ2:
                case SV3218R2:
                case SV3218RZ:
                    supportFunctions.IsOutputSensorSupported = false;
                    break;
            }
            // Switches on a uint? that is null when fwVersion is null; null matches no case label
            // and reaches the default.
            switch (fwVersion?.Platform)
            {
                // These platforms turn human detection off whatever the software version.
                case pl_31:
                case pl_32:
                case pl_33:
                case pl_45:
                case pl_61:
                    supportFunctions.IsHumanDetectorSupported = false;
                    break;
                // Platform 51 alone also checks the software version: from 7.76.13 up the detector
                // is off, below it on. Example: 51.7.58.75.0 gives 7.75.0, below 7.76.13, so true.
                // fwVersion cannot be null here, since Platform matched 51.
                case pl_51:
                    if (fwVersion?.Software >= new SVSoftwareVersion(7, 76, 13))
                    {
                        supportFunctions.IsHumanDetectorSupported = false;
                    }
                    else
                    {
                        supportFunctions.IsHumanDetectorSupported = true;
                    }
                    break;
                // Reached for any unlisted platform, 43 included, and for a null firmware version.
                default:
                    supportFunctions.IsHumanDetectorSupported = true;
                    break;
            }
            // People counting is off on platform 51 and on everywhere else, including platforms
            // where human detection is off and a null firmware version.
            switch (fwVersion?.Platform)
            {
                case pl_51:
                    supportFunctions.IsPeopleCountingSupported = false;
                    break;
                default:
                    supportFunctions.IsPeopleCountingSupported = true;
                    break;
            }
            // Each group sets only the flags it lists; a model matching no group, SV2005DB for
            // example, keeps every mechanical flag false and so reports IsPTZSupported false.
            switch (deviceModel)
            {
                // Full pan, tilt, zoom, focus and autofocus.
                case SV2015R23P2:
                case BD915134P:
                case SV2215R36P2:
                case BVAS3561R36HPHB:
                case BV9630H:
                case SV2017MR12:
                case SV2017R23:
                case SV2018R25:
                case B89R2217Z36:
                case B89R5020Z36F:
                case SV2217R36:
                case SV3210R30:
                case SV3215R30P:
                case SV3215R30P2:
                case SV3217R30:
                case SV3218R30:
                case BV3215R30GHB:
                case SV4218R36:
                case SV5017R36:
                case SV5018R36:
                case B89R5020Z36:
                case SV5020R36:
                    supportFunctions.IsPanSupported = true;
                    supportFunctions.IsTiltSupported = true;
                    supportFunctions.IsZoomSupported = true;
                    supportFunctions.IsFocusSupported = true;
                    supportFunctions.IsAutoFocusSupported = true;
                    break;
                // Zoom, focus and autofocus without pan or tilt. SV2217U-Z01 appears in this group
                // and in no earlier switch, so its audio and sensor flags stay false.
                case SV2010DBZ:
                case SV2010DVZ:
                case SV2010RBZ:
                case SV2010RZX:
                case SV2012DZ:
                case SV2012DZPDA:
                case SV2015RZX:
                case SV2016DVZ:
                case SV2016RBZ:
                case SV2016RBZ2:
                case SV2016RZ:
                case SV2016RZX:
                case SV2017RBZLP:
                case SV2017RZX:
                case SV2018DVZ:
                case SV2018RBZ2:
                case SV2018RZ:
                case SV2018RZX:
                case SV2215RBZ:
                case SV2216RBZ:
                case SV2217UZ01:
                case SV3210DBZ:
                case SV3210DVZ:
                case SV3210RBZ:
                case SV3210RZ:
                case SV3210RZ2:
                case SV3210RZX:
                case SV3212DZ:
                case SV3212DZPDA:
                case SV3215DVZ:
                case SV3215RBZ:
                case SV3215RZ:
                case SV3215RZ2:
                case SV3215RZX:
                case SV3216DVZ:
                case SV3216RBZ:
                case SV3216RBZ2:
                case SV3216RZ:
                case SV3216RZX:
                case SV3217RBZ:
                case SV3217RZ2:
                case SV3217RZX:
                case SV3218DVZ:
                case SV3218RBZ:
                case SV3218RBZ2:
                case SV3218RZ:
                case SV3218RZX:
                case SV4218RBZ:
                case SV5016RBZ:
                case SV5017RBZ:
                case SV5018RBZ:
                case SV5020RBZ:
                    supportFunctions.IsZoomSupported = true;
                    supportFunctions.IsFocusSupported = true;
                    supportFunctions.IsAutoFocusSupported = true;
                    break;
                // Pan, tilt, focus and autofocus but no zoom; this covers the M-suffixed names
                // plus BV5260 and NK55127D2.
                case SV2015M:
                case SV2016M:
                case SV2017M:
                case SV2018M:
                case BV5260:
                case NK55127D2:
                case SV2215M:
                case SV2216M:
                case SV2218M:
                case SV2218M2:
                case SV3210M:
                case SV3215M:
                case SV3216M:
                case SV3217M:
                case SV3218M:
                    supportFunctions.IsPanSupported = true;
                    supportFunctions.IsTiltSupported = true;
                    supportFunctions.IsFocusSupported = true;
                    supportFunctions.IsAutoFocusSupported = true;
                    break;
                // Pan and tilt only, no zoom or focus, which is still enough for IsPTZSupported.
                case SV2215B:
                    supportFunctions.IsPanSupported = true;
                    supportFunctions.IsTiltSupported = true;
                    break;
            }
            // A null fwVersion gives false. With equal Majors the Minor part decides, so 7.75.0
            // passes the 7.74.0 threshold while 7.73.99 fails.
            supportFunctions.IsDateTimeSupported = fwVersion?.Software >= new SVSoftwareVersion(7, 74, 0);
            // VCA is set through an exclusion list, so any model not named here, new or unknown
            // ones included, gets it.
            switch (deviceModel)
            {
                case SV2017RBZLP:
                case B89R5020Z36F:
                    supportFunctions.IsVcaSupported = false;
                    break;
                default:
                    supportFunctions.IsVcaSupported = true;
                    break;
            }
            // Private setters keep callers from changing the flags of the returned object.
            return supportFunctions;
        }
    }
}
