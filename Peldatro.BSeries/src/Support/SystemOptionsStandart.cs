/*
 * Works out, from a camera model string and an optional firmware version, which transport
 * protocols and TV systems a camera offers and which of each is the default. Callers use only the
 * static Distribute factory. It builds the protocol list first, then uses a switch on the model to
 * set the TV-system fields and, for a few models, to replace the default protocol set before the
 * switch. The properties have private setters, so callers can only read the result. In most
 * version checks a null firmware version passes as if it met the version threshold.
 */
using System;
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.BSeries.Support
{
    /// <summary>
    /// Read-only result of Distribute. TVSystemDefault holds a TVSystem value cast to int, and
    /// TVSystemAvailable holds TVSystem names joined by semicolons.
    /// </summary>
    public sealed class SystemOptionsStandart
    {
        /// <summary>
        /// Stored as int through SetDefaultValue, for example (int)TVSystem.PAL, not as the enum
        /// itself.
        /// </summary>
        public int TVSystemDefault { get; private set; }
        /// <summary>
        /// Set to TCP before the model switch and replaced only for some models inside it.
        /// </summary>
        public NET_PROTOCOL_TYPE TransportProtocolTypeDefault { get; private set; }

        /// <summary>
        /// Either the PAL name alone, or the PAL name, a semicolon and the NTSC name, in that
        /// order.
        /// </summary>
        public string TVSystemAvailable { get; private set; }
        public List<NET_PROTOCOL_TYPE> TransportProtocolTypeAvailable { get; private set; }

        /// <summary>
        /// In every branch of Distribute, true goes with the two-name PAL and NTSC list and false
        /// goes with PAL alone. The flag therefore shows whether more than one TV system is listed.
        /// </summary>
        public bool TVSystemSupported { get; private set; }

        /// <summary>
        /// Sets only the TV-system default; Distribute assigns the transport default to its
        /// property directly.
        /// </summary>
        private void SetDefaultValue(int tvSystem)
        {
            TVSystemDefault = tvSystem;
        }

        private void SetAvailableValue(string tvSystem)
        {
            TVSystemAvailable = tvSystem;
        }

        private void SetSupportedValue(bool tvSystem)
        {
            TVSystemSupported = tvSystem;
        }


        /// <summary>
        /// Builds a new instance on each call, so callers never share state. Trace for B4230RVZ
        /// with no firmware: the first model check fails, so TCP and UDP entries are added. The
        /// model is one of the named RTSP_AUTO models, so RTSP_AUTO is appended. The switch then
        /// lists PAL and NTSC, sets PAL as the default and keeps the TCP default.
        /// </summary>
        public static SystemOptionsStandart Distribute(String camModel, BSeriesFirmwareVersion firmwareVersion = null)
        {
            SystemOptionsStandart systemOptionsStandart = new SystemOptionsStandart();
            // The list is created before any branch, so every path adds to this one fresh list.
            systemOptionsStandart.TransportProtocolTypeAvailable = new List<NET_PROTOCOL_TYPE>();
            // The null/empty check comes first so that In is never called on a missing model;
            // B1012, B1014 and B1018 get a TCP entry only.
            if (!string.IsNullOrEmpty(camModel) && camModel.In(BCamModels.B1012, BCamModels.B1014, BCamModels.B1018))
            {
                systemOptionsStandart.TransportProtocolTypeAvailable.Add(
                    NET_PROTOCOL_TYPE.TCP);
            }
            else
            {
                // Every other model, including a null or empty one, gets TCP and UDP entries here.
                systemOptionsStandart.TransportProtocolTypeAvailable.Add(NET_PROTOCOL_TYPE.TCP);
                systemOptionsStandart.TransportProtocolTypeAvailable.Add(NET_PROTOCOL_TYPE.TCP);
                systemOptionsStandart.TransportProtocolTypeAvailable.Add(NET_PROTOCOL_TYPE.UDP);
            }
            // && binds tighter than ||, so the firmware check on the first line applies only to
            // the B1210, B1510 and B1710 series. B2710 has its own firmware check. The B2520 and
            // B2530 series, the 5350 series and the named models get RTSP_AUTO with any firmware.
            if ((BCamModels.IsB1210Series(camModel) || BCamModels.IsB1510Series(camModel) || BCamModels.IsB1710Series(camModel)) && (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_6_18) ||
                (BCamModels.IsB2520Series(camModel) || BCamModels.IsB2530Series(camModel) || (BCamModels.IsB2710Series(camModel) && (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_4_17)) || BCamModels.Is5350Series(camModel) || camModel == BCamModels.B57_30RW || camModel == BCamModels.DP303M || camModel == BCamModels.B4230RVZ || camModel == BCamModels.B4230RCVZ || camModel == BCamModels.DSN06PS || camModel == BCamModels.B2230_LP || camModel == BCamModels.S06N || camModel == BCamModels.DS07P_LP || camModel == BCamModels.BV2720RZKE || camModel == BCamModels.BVA1306MPA))
            {
                systemOptionsStandart.TransportProtocolTypeAvailable.Add(
                    NET_PROTOCOL_TYPE.RTSP_AUTO);
            }
            // Fallback default for every model; only the DSN06PS,
            // BVA1306MPA/DP303M/DS85006MP/DS07P_LP and DS06A cases change it below.
            systemOptionsStandart.TransportProtocolTypeDefault = NET_PROTOCOL_TYPE.TCP;

            // A null camModel matches no constant case and falls to default.
            switch (camModel)
            {
                case BCamModels.B1011:
                case BCamModels.B1012:
                case BCamModels.B1014:
                case BCamModels.B101S_P:
                case BCamModels.B102S:
                case BCamModels.B10xx:
                case BCamModels.B130:
                case BCamModels.B2230:
                case BCamModels.B2230_LP:
                case BCamModels.B2230RVZ:
                case BCamModels.B2250:
                case BCamModels.B23510Z20:
                case BCamModels.B4230:
                case BCamModels.B55_3:
                case BCamModels.B55_3H:
                case BCamModels.B55_5H:
                case BCamModels.B5650:
                case BCamModels.B9xx:
                case BCamModels.DS03M_P:
                case BCamModels.DK103_P:
                case BCamModels.B85_20H:
                case BCamModels.B85_20H2:
                case BCamModels.B85_54_x_IP2:
                case BCamModels.B96_30H:
                    // A null firmware version counts as at or above the threshold. For these
                    // models that means PAL only and no TV-system choice, and only older firmware
                    // gets both systems.
                    if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18)
                    {
                        systemOptionsStandart.SetSupportedValue(false);
                        systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName();
                    }
                    else
                    {
                        systemOptionsStandart.SetSupportedValue(true);
                        systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    }
                    // PAL is the default whichever firmware branch was taken.
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                    break;
                // These two models list both systems with any firmware, unlike the group above.
                case BCamModels.B4230RVZ:
                case BCamModels.B4230RCVZ:
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                    break;
                case BCamModels.DK103M:
                    // The Platform 17 test comes first, so a Platform 17 firmware gets both
                    // systems even when its version is at or above the threshold. Null firmware
                    // skips this test because of the null check and falls to the threshold rule.
                    if (firmwareVersion != null && firmwareVersion.Platform == 17)
                    {
                        systemOptionsStandart.SetSupportedValue(true);
                        systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    }
                    else if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18)
                    {
                        systemOptionsStandart.SetSupportedValue(false);
                        systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName();
                    }
			        else
			        {
				        systemOptionsStandart.SetSupportedValue(true);
				        systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
			        }
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                    break;
                case BCamModels.B57_30RW:
                case BCamModels.NK54140R2:
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                    break;

                // Revision-specific models: both systems, PAL default, no firmware check; the
                // transport default stays TCP.
                case BCamModels.B850102S:
                case BCamModels.B89L2_5230Z40:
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
                case BCamModels.DKS15374_rev4_3_0:
                case BCamModels.DKS15103_rev5_2_7_0_1:
                case BCamModels.DKS15123_rev5_2_7_0_1:
                case BCamModels.DKS15123_rev5_2_7_0_3:
                case BCamModels.DKS15133_rev5_2_7_0_1:
                case BCamModels.DKS15133_rev5_2_7_0_3:
                case BCamModels.DKS15103E_rev5_2_9_0_1:
                case BCamModels.DKS15123E_rev5_2_9_0_1:
                case BCamModels.DKS15123E_rev5_2_9_0_3:
                case BCamModels.DKS15133E_rev5_2_9_0_1:
                case BCamModels.DKS15133E_rev5_2_9_0_3:
                case BCamModels.DKS15103_rev5_3_1_0_1:
                case BCamModels.DKS15123_rev5_3_1_0_1:
                case BCamModels.DKS15123_rev5_3_1_0_2:
                case BCamModels.DKS15133_rev5_3_1_0_1:
                case BCamModels.DKS15133_rev5_3_1_0_2:
                case BCamModels.DKS15103E_rev5_3_3_0_1:
                case BCamModels.DKS15123E_rev5_3_3_0_1:
                case BCamModels.DKS15123E_rev5_3_3_0_2:
                case BCamModels.DKS15133E_rev5_3_3_0_1:
                case BCamModels.DKS15133E_rev5_3_3_0_2:
                case BCamModels.DKS15103_rev5_3_7_0_1:
                case BCamModels.DKS15123_rev5_3_7_0_1:
                case BCamModels.DKS15123_rev5_3_7_0_2:
                case BCamModels.DKS15133_rev5_3_7_0_1:
                case BCamModels.DKS15133_rev5_3_7_0_2:
                case BCamModels.DKS15103E_rev5_3_9_0_1:
                case BCamModels.DKS15123E_rev5_3_9_0_1:
                case BCamModels.DKS15123E_rev5_3_9_0_2:
                case BCamModels.DKS15133E_rev5_3_9_0_1:
                case BCamModels.DKS15133E_rev5_3_9_0_2:
                case BCamModels.DKS15105_rev5_5_6_8_5:
                case BCamModels.DKS15125_rev5_5_6_8_5:
                case BCamModels.DKS15125_rev5_5_6_8_2:
                case BCamModels.DKS15135_rev5_5_6_8_5:
                case BCamModels.DKS15135_rev5_5_6_8_2:
                case BCamModels.DKS20210_rev54_1:
                case BCamModels.DKS20210_rev5_4_1_0_4:
                case BCamModels.DKS20210E_rev5_4_3_0_4:
                case BCamModels.DKS20210_rev5_4_7_0_4:
                case BCamModels.DKS20210E_rev5_4_9_0_4:
                case BCamModels.DKS20210_WIG_rev5_4_11_0_4:
                case BCamModels.DKS20211_rev5_4_3_8_4:
                case BCamModels.DKS20211_rev5_4_6_8_4:
                case BCamModels.DKS20211_rev5_6_6_8_4:
                case BCamModels.DKS85012x_rev1_1:
                case BCamModels.DKS85010x_rev1_2:
                case BCamModels.DKS85010x_rev2_2:
                case BCamModels.DKS85012x_rev2_2:
                case BCamModels.DKS85010x_rev2_2_1:
                case BCamModels.DKS85012x_rev2_2_1:
                case BCamModels.DKS850130_rev3_2_1:
                case BCamModels.DKS850230_rev3_2_1:
                case BCamModels.DKS850430_rev4_2_0:
                case BCamModels.DKS850330_rev4_3_0:
                case BCamModels.DKS850430_rev4_3_0:
                case BCamModels.DKS910990_rev5_3_2:
                case BCamModels.DKS978968_rev5_2_8_2_1:
                case BCamModels.DKS15198_rev5_3_3_1_2:
                case BCamModels.DKS961981_rev5_3_7_0_2:
                case BCamModels.DKS977957_rev5_2_3_9_3:
                case BCamModels.DKS977957_rev5_5_3_9_2:
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                    break;
                // Same as the group above except that NTSC is the default.
                case BCamModels.DKS15104_rev5_2_6_8_1:
                case BCamModels.DKS15124_rev5_2_6_8_1:
                case BCamModels.DKS15124_rev5_2_6_8_3:
                case BCamModels.DKS15134_rev5_2_6_8_1:
                case BCamModels.DKS15134_rev5_2_6_8_3:
                case BCamModels.DKS850330_rev4_2_0:
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.NTSC);
                    break;
                // These cases set the TCP default again, which is the same value assigned before
                // the switch.
                case BCamModels.AD103IPP:
                case BCamModels.AD209IP:
                case BCamModels.ADDI06P_3L:
                case BCamModels.DS05M_P:
                case BCamModels.DS06:
                case BCamModels.DS06M:
                case BCamModels.DSN23215P:
                case BCamModels.DSN23215PS:
                case BCamModels.S03M:
                case BCamModels.S06A:
                case BCamModels.S06P:
                case BCamModels.S06M:
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                    systemOptionsStandart.TransportProtocolTypeDefault = NET_PROTOCOL_TYPE.TCP;
                    break;
                case BCamModels.S06N:
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.NTSC);
                    systemOptionsStandart.TransportProtocolTypeDefault = NET_PROTOCOL_TYPE.TCP;
                    break;
                // Same TV-system settings as the group above, but the default transport becomes
                // UDP.
                case BCamModels.DSN06PS:
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                    systemOptionsStandart.TransportProtocolTypeDefault = NET_PROTOCOL_TYPE.UDP;
                    break;
                // NTSC default together with a UDP transport default.
                case BCamModels.BVA1306MPA:
                case BCamModels.DP303M:
                case BCamModels.DS85006MP:
                case BCamModels.DS07P_LP:
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.NTSC);
                    systemOptionsStandart.TransportProtocolTypeDefault = NET_PROTOCOL_TYPE.UDP;
                    break;
                // Only firmware on Platform 25 looks at the version. At or above 3.1.0.0.1.25 the
                // defaults are PAL and TCP, and below it they are NTSC and UDP. Null firmware or
                // any other platform gets PAL and TCP.
                case BCamModels.DS06A:
                    systemOptionsStandart.SetSupportedValue(true);
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName() + ";" + TVSystem.NTSC.GetName();
                    if (firmwareVersion != null && firmwareVersion.Platform == 25)
                    {
                        if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.1.25"))
                        {
                            systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                            systemOptionsStandart.TransportProtocolTypeDefault = NET_PROTOCOL_TYPE.TCP;
                        }
                        else
                        {
                            systemOptionsStandart.SetDefaultValue((int)TVSystem.NTSC);
                            systemOptionsStandart.TransportProtocolTypeDefault = NET_PROTOCOL_TYPE.UDP;
                        }
                    }
                    else
                    {
                        systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                        systemOptionsStandart.TransportProtocolTypeDefault = NET_PROTOCOL_TYPE.TCP;
                    }
                    break;

                // Any unlisted model, including null or empty, gets PAL only with no choice and a
                // PAL default, and keeps the TCP default.
                default:
                    systemOptionsStandart.SetSupportedValue(false);
                    systemOptionsStandart.TVSystemAvailable = TVSystem.PAL.GetName();
                    systemOptionsStandart.SetDefaultValue((int)TVSystem.PAL);
                    break;
            }

            return systemOptionsStandart;
        }
    }
}
