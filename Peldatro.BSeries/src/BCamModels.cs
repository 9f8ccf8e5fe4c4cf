/*
 * Holds the B-series catalogue of model name strings and answers, for a model name or a network
 * device type, which family and which control protocol it belongs to. Names are tested either by
 * exact membership in private hash sets or by an ordinal prefix, and every predicate returns false
 * for null. Overloads taking DVS_MACHINE_TYPE first map the type to a name through ModelOf and
 * CalculateCamModel, which yields null for legacy or unknown types, and then reuse the string
 * predicates. IsDeviceAPI is the remainder case: a non-empty name that no other protocol check
 * claims. ConvertDeviceModelToMarketingAlias maps reported names back to catalogue constants whose
 * values contain a bracketed part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Каталог моделей серии B: имена моделей (как их возвращают CalculateCamModel / systeminfo_cgi),
    /// семейства, пороговые версии прошивок и правила выбора протокола (SDK, API, ZenroRel, DKS, TFR, SM)
    /// </summary>
    public static class BCamModels
    {
        #region Модели

        /// <summary>
        /// Each constant's value is the exact, case-sensitive string that the set lookups and
        /// prefix checks below compare against. The identifier differs from the value wherever the
        /// value holds characters such as '-', '(', ')' or '.', which a C# name cannot contain. All
        /// comparisons use the value, never the identifier.
        /// </summary>
        public const string AD103IPP = "AD103IPP";
        public const string AD209IP = "AD209IP";
        public const string ADDI06P_3L = "ADDI06P-3L";
        public const string B1011 = "B-1011";
        public const string B1012 = "B-1012";
        public const string B1014 = "B-1014";
        public const string B1018 = "B-1018";
        public const string B101S_P = "B101S(P)";
        public const string B102S = "B102S";
        public const string B10xx = "B-10xx";
        public const string B1114 = "B1114";
        public const string B1210DM = "B1210DM";
        public const string B1210R = "B1210R";
        public const string B12C = "B12C";
        public const string B12CR = "B12CR";
        public const string B12CRW = "B12CRW";
        public const string B12CW = "B12CW";
        public const string B130 = "B130";
        public const string B1510 = "B1510";
        public const string B1510DMR = "B1510DMR";
        public const string B1510DR = "B1510DR";
        public const string B1510DV = "B1510DV";
        public const string B1510RCVZ = "B1510RCVZ";
        public const string B1510RV = "B1510RV";
        public const string B1510_4G = "B1510-4G";
        public const string B1710 = "B1710";
        public const string B1710DM = "B1710DM";
        public const string B1710DMR = "B1710DMR";
        public const string B1710DR = "B1710DR";
        public const string B1710DV = "B1710DV";
        public const string B1710RV = "B1710RV";
        public const string B1720 = "B1720";
        public const string B1731C = "B1731C";
        public const string B1731CR = "B1731CR";
        public const string B1731CRW = "B1731CRW";
        public const string B1731CW = "B1731CW";
        public const string B1731DM = "B1731DM";
        public const string B2230 = "B2230";
        public const string B2230RVZ = "B2230RVZ";
        public const string B2230_LP = "B2230-LP";
        public const string B2250 = "B2250";
        public const string B23510Z20 = "B23510Z20";
        public const string B236518RV = "B236518RV";
        public const string B236518RVZ = "B236518RVZ";
        public const string B2520DVZ = "B2520DVZ";
        public const string B2520RV = "B2520RV";
        public const string B2520RVZ = "B2520RVZ";
        public const string B2520RZK = "B2520RZK";
        public const string B2520RZQ = "B2520RZQ";
        public const string B2530B = "B2530B";
        public const string B2530DMR = "B2530DMR";
        public const string B2530DVZ = "B2530DVZ";
        public const string B2530RVZ = "B2530RVZ";
        public const string B2530RVZ_2 = "B2530RVZ(2)";
        public const string B2530RZK = "B2530RZK";
        public const string B2530RZQ = "B2530RZQ";
        public const string B2530RZQ_LP = "B2530RZQ-LP";
        public const string B2710 = "B2710";
        public const string B2710DM = "B2710DM";
        public const string B2710DMR = "B2710DMR";
        public const string B2710DR = "B2710DR";
        public const string B2710DV = "B2710DV";
        public const string B2710DVZ = "B2710DVZ";
        public const string B2710R = "B2710R";
        public const string B2710RCVZ = "B2710RCVZ";
        public const string B2710RV = "B2710RV";
        public const string B2710RVZ = "B2710RVZ";
        public const string B2710RZK = "B2710RZK";
        public const string B2710RZQ = "B2710RZQ";
        public const string B2710RZx = "B2710RZx";
        public const string B2710_4G = "B2710-4G";
        public const string B2720 = "B2720";
        public const string B2720DV = "B2720DV";
        public const string B2720DVZ = "B2720DVZ";
        public const string B2720RV = "B2720RV";
        public const string B2720RVZ = "B2720RVZ";
        public const string B2720RZx = "B2720RZx";
        /// <summary>
        /// These values use a dot, so "B2.970" does not start with "B2710" or "B2720" and falls
        /// into none of the prefix families. It is reached only through the SDK set and the
        /// megapixel arrays.
        /// </summary>
        public const string B2_920 = "B2.920";
        public const string B2_970 = "B2.970";
        public const string B2_970F = "B2.970F";
        public const string B2_980F = "B2.980F";
        public const string B4230 = "B4230";
        public const string B4230RCVZ = "B4230RCVZ";
        public const string B4230RVZ = "B4230RVZ";
        public const string B55_3 = "B55-3";
        public const string B55_3H = "B55-3H";
        public const string B55_5H = "B55-5H";
        public const string B5650 = "B5650";
        public const string B57_30RW = "B57-30RW";
        public const string B850102S = "B850102S";
        public const string B85_20 = "B85-20";
        public const string B85_20H = "B85-20H";
        public const string B85_20H2 = "B85-20H2";
        /// <summary>
        /// The parentheses here are part of the value. A device reporting "B85-x-IP2" or
        /// "B8554-x-IP2" is mapped back to this value by ConvertDeviceModelToMarketingAlias,
        /// because the constant is listed in AliasedModels.
        /// </summary>
        public const string B85_54_x_IP2 = "B85(54)-x-IP2";
        public const string B89L2_5230Z40 = "B89L2-5230Z40";
        public const string B96_30 = "B96-30";
        public const string B96_30H = "B96-30H";
        public const string B9xx = "B-9xx";
        /// <summary>
        /// The identifiers from here on carry a prefix that their values do not have, so search
        /// code by value. For example, BB5350RVZ_2 holds "B5350RVZ(2)", which Is5350Series matches
        /// by prefix.
        /// </summary>
        public const string BB28325DV = "B28325DV";
        public const string BB28325R2 = "B28325R2";
        public const string BB501C = "B-501C";
        public const string BB502H = "B-502H";
        public const string BB504C = "B-504C";
        public const string BB5350RVZ_2 = "B5350RVZ(2)";
        public const string BB56_20R = "B56-20R";
        public const string BB56_30R = "B56-30R";
        /// <summary>
        /// These values start with "LTV-", not "B", so none of the B-family prefix checks match
        /// them. They also appear in none of the protocol sets, so IsDeviceAPI returns true for
        /// them.
        /// </summary>
        public const string BLTV_5CNB20_M2812_F_RU = "LTV-5CNB20-M2812-F-RU";
        public const string BLTV_5CNB50_M2812_RU = "LTV-5CNB50-M2812-RU";
        public const string BLTV_5CND20_M2812_RU = "LTV-5CND20-M2812-RU";
        public const string BLTV_5CNM20_F28_RU = "LTV-5CNM20-F28-RU";
        public const string BLTV_5CNS20_RU = "LTV-5CNS20-RU";
        public const string BLTV_5CNSD20_Z20_RU = "LTV-5CNSD20-Z20-RU";
        public const string BLTV_5CNSD20_Z33_RU = "LTV-5CNSD20-Z33-RU";
        public const string BV2204DR = "BV2204DR";
        public const string BV2720RZKE = "BV2720RZKE";
        public const string BVA1306MPA = "BVA1306MPA";
        public const string CD300 = "CD300";
        public const string CD310 = "CD310";
        public const string CD320 = "CD320";
        public const string CD330 = "CD330";
        public const string CD400 = "CD400";
        public const string CD630_4G = "CD630-4G";
        public const string CD630_BASE = "CD630";
        public const string DK103M = "DK103M";
        public const string DK103_P = "DK103(P)";
        public const string DKS15100 = "DKS15100";
        /// <summary>
        /// Every DKS value embeds its revision after "_rev" but still starts with "DKS".
        /// IsDKSSeries therefore matches each one by prefix, and none of them has to be added to a
        /// set to be treated as DKS or intercom.
        /// </summary>
        public const string DKS15103E_rev5_2_9_0_1 = "DKS15103E_rev5.2.9.0.1";
        public const string DKS15103E_rev5_3_3_0_1 = "DKS15103E_rev5.3.3.0.1";
        public const string DKS15103E_rev5_3_9_0_1 = "DKS15103E_rev5.3.9.0.1";
        public const string DKS15103_rev5_2_7_0_1 = "DKS15103_rev5.2.7.0.1";
        public const string DKS15103_rev5_3_1_0_1 = "DKS15103_rev5.3.1.0.1";
        public const string DKS15103_rev5_3_7_0_1 = "DKS15103_rev5.3.7.0.1";
        public const string DKS15104_rev5_2_6_8_1 = "DKS15104_rev5.2.6.8.1";
        public const string DKS15105_rev5_5_6_8_5 = "DKS15105_rev5.5.6.8.5";
        public const string DKS1510x_rev2_2 = "DKS1510x_rev2.2";
        public const string DKS1510x_rev2_2_1 = "DKS1510x_rev2.2.1";
        public const string DKS1510x_rev3_2_1 = "DKS1510x_rev3.2.1";
        public const string DKS15120 = "DKS15120";
        public const string DKS15121 = "DKS15121";
        public const string DKS15123E_rev5_2_9_0_1 = "DKS15123E_rev5.2.9.0.1";
        public const string DKS15123E_rev5_2_9_0_3 = "DKS15123E_rev5.2.9.0.3";
        public const string DKS15123E_rev5_3_3_0_1 = "DKS15123E_rev5.3.3.0.1";
        public const string DKS15123E_rev5_3_3_0_2 = "DKS15123E_rev5.3.3.0.2";
        public const string DKS15123E_rev5_3_9_0_1 = "DKS15123E_rev5.3.9.0.1";
        public const string DKS15123E_rev5_3_9_0_2 = "DKS15123E_rev5.3.9.0.2";
        public const string DKS15123_rev5_2_7_0_1 = "DKS15123_rev5.2.7.0.1";
        public const string DKS15123_rev5_2_7_0_3 = "DKS15123_rev5.2.7.0.3";
        public const string DKS15123_rev5_3_1_0_1 = "DKS15123_rev5.3.1.0.1";
        public const string DKS15123_rev5_3_1_0_2 = "DKS15123_rev5.3.1.0.2";
        public const string DKS15123_rev5_3_7_0_1 = "DKS15123_rev5.3.7.0.1";
        public const string DKS15123_rev5_3_7_0_2 = "DKS15123_rev5.3.7.0.2";
        public const string DKS15124_rev5_2_6_8_1 = "DKS15124_rev5.2.6.8.1";
        public const string DKS15124_rev5_2_6_8_3 = "DKS15124_rev5.2.6.8.3";
        public const string DKS15125_rev5_5_6_8_2 = "DKS15125_rev5.5.6.8.2";
        public const string DKS15125_rev5_5_6_8_5 = "DKS15125_rev5.5.6.8.5";
        public const string DKS1512x_rev2_2 = "DKS1512x_rev2.2";
        public const string DKS1512x_rev2_2_1 = "DKS1512x_rev2.2.1";
        public const string DKS1512x_rev3_2_1 = "DKS1512x_rev3.2.1";
        public const string DKS15133E_rev5_2_9_0_1 = "DKS15133E_rev5.2.9.0.1";
        public const string DKS15133E_rev5_2_9_0_3 = "DKS15133E_rev5.2.9.0.3";
        public const string DKS15133E_rev5_3_3_0_1 = "DKS15133E_rev5.3.3.0.1";
        public const string DKS15133E_rev5_3_3_0_2 = "DKS15133E_rev5.3.3.0.2";
        public const string DKS15133E_rev5_3_9_0_1 = "DKS15133E_rev5.3.9.0.1";
        public const string DKS15133E_rev5_3_9_0_2 = "DKS15133E_rev5.3.9.0.2";
        public const string DKS15133_rev5_2_7_0_1 = "DKS15133_rev5.2.7.0.1";
        public const string DKS15133_rev5_2_7_0_3 = "DKS15133_rev5.2.7.0.3";
        public const string DKS15133_rev5_3_1_0_1 = "DKS15133_rev5.3.1.0.1";
        public const string DKS15133_rev5_3_1_0_2 = "DKS15133_rev5.3.1.0.2";
        public const string DKS15133_rev5_3_7_0_1 = "DKS15133_rev5.3.7.0.1";
        public const string DKS15133_rev5_3_7_0_2 = "DKS15133_rev5.3.7.0.2";
        public const string DKS15134_rev5_2_6_8_1 = "DKS15134_rev5.2.6.8.1";
        public const string DKS15134_rev5_2_6_8_3 = "DKS15134_rev5.2.6.8.3";
        public const string DKS15135_rev5_5_6_8_2 = "DKS15135_rev5.5.6.8.2";
        public const string DKS15135_rev5_5_6_8_5 = "DKS15135_rev5.5.6.8.5";
        public const string DKS15198_rev5_3_3_1_2 = "DKS15198_rev5.3.3.1.2";
        public const string DKS15374 = "DKS15374";
        public const string DKS15374_rev4_3_0 = "DKS15374_rev4.3.0";
        public const string DKS20210E_rev5_4_3_0_4 = "DKS20210E_rev5.4.3.0.4";
        public const string DKS20210E_rev5_4_9_0_4 = "DKS20210E_rev5.4.9.0.4";
        public const string DKS20210_WIG_rev5_4_11_0_4 = "DKS20210-WIG_rev5.4.11.0.4";
        public const string DKS20210_rev54_1 = "DKS20210_rev5.4.1";
        public const string DKS20210_rev5_4_1_0_4 = "DKS20210_rev5.4.1.0.4";
        public const string DKS20210_rev5_4_7_0_4 = "DKS20210_rev5.4.7.0.4";
        public const string DKS20211_rev5_4_3_8_4 = "DKS20211_rev5.4.3.8.4";
        public const string DKS20211_rev5_4_6_8_4 = "DKS20211_rev5.4.6.8.4";
        public const string DKS20211_rev5_6_6_8_4 = "DKS20211_rev5.6.6.8.4";
        public const string DKS85010x_rev1_2 = "DKS85010x_rev1.2";
        public const string DKS85010x_rev2_2 = "DKS85010x_rev2.2";
        public const string DKS85010x_rev2_2_1 = "DKS85010x_rev2.2.1";
        public const string DKS85012x_rev1_1 = "DKS85012x_rev1.1";
        public const string DKS85012x_rev2_2 = "DKS85012x_rev2.2";
        public const string DKS85012x_rev2_2_1 = "DKS85012x_rev2.2.1";
        public const string DKS850130_rev3_2_1 = "DKS850130_rev3.2.1";
        public const string DKS850230_rev3_2_1 = "DKS850230_rev3.2.1";
        public const string DKS850330_rev4_2_0 = "DKS850330_rev4.2.0";
        public const string DKS850330_rev4_3_0 = "DKS850330_rev4.3.0";
        public const string DKS850430_rev4_2_0 = "DKS850430_rev4.2.0";
        public const string DKS850430_rev4_3_0 = "DKS850430_rev4.3.0";
        public const string DKS910990_rev5_3_2 = "DKS910990_rev5.3.2";
        public const string DKS961981_rev5_3_7_0_2 = "DKS961981_rev5.3.7.0.2";
        public const string DKS977957_rev5_2_3_9_3 = "DKS977957_rev5.2.3.9.3";
        public const string DKS977957_rev5_5_3_9_2 = "DKS977957_rev5.5.3.9.2";
        public const string DKS978968_rev5_2_8_2_1 = "DKS978968_rev5.2.8.2.1";
        public const string DP303M = "DP303M";
        public const string DS03M_P = "DS03M(P)";
        public const string DS05M_P = "DS05M(P)";
        public const string DS06 = "DS06";
        public const string DS06A = "DS06A(P)";
        public const string DS06M = "DS06M";
        public const string DS07P_LP = "DS07P-LP";
        public const string DS85006MP = "DS85006MP";
        public const string DSN06PS = "DSN06PS";
        public const string DSN23215P = "DSN23215P";
        public const string DSN23215PS = "DSN23215PS";
        public const string NK54140R2 = "NK54140R2";
        public const string S03M = "S03M";
        public const string S06A = "S06A";
        public const string S06M = "S06M";
        public const string S06N = "S06N";
        public const string S06P = "S06P";
        public const string TFR50_202 = "TFR50-202";
        public const string TFR50_202RB = "TFR50-202RB";
        public const string TFR70_202 = "TFR70-202";
        public const string TFR70_202RB = "TFR70-202RB";
        public const string TFR70_210 = "TFR70-210";
        public const string TFR70_210_W = "TFR70-210-W";
        public const string TFR80_210 = "TFR80-210";
        public const string TFR80_210T1 = "TFR80-210T1";
        public const string TFR80_210T1Q = "TFR80-210T1Q";
        public const string TFR80_210_W = "TFR80-210-W";

        /// <summary>
        /// Видеосерверы серии 1000
        /// </summary>
        public static readonly string[] B1000Server = { B1011, B1012, B1014, B1018 };

        /// <summary>
        /// Видеосерверы серии 900
        /// </summary>
        public static readonly string[] B900Server = { B9xx };

        /// <summary>
        /// Мегапиксельные камеры серии 900 (HH9800MIX/CIX)
        /// </summary>
        public static readonly string[] B900Megapixel = { B2_920, B2_970, B2_970F };

        /// <summary>
        /// Subset of B900Megapixel without B2_920; the same names are also in SDKModels.
        /// </summary>
        public static readonly string[] B2970Megapixel = { B2_970, B2_970F };

        /// <summary>
        /// Single-element array, kept separate from B900Megapixel, which does not contain B2_980F.
        /// </summary>
        public static readonly string[] B2980Megapixel = { B2_980F };

        /// <summary>
        /// This is the exact list IsB2720Series checks. A new B2720 variant counts as part of the
        /// family only once it is added here, unlike the families tested by prefix.
        /// </summary>
        public static readonly string[] B2720Series = { B2720, B2720DV, B2720DVZ, B2720RV, B2720RVZ, B2720RZx };

        /// <summary>
        /// Модели, работающие только по SDK
        /// </summary>
        private static readonly HashSet<string> SDKModels = new HashSet<string>
        {
            B9xx, B10xx, B1011, B1012, B1014, BB501C, BB502H, BB504C, B130, B1720, B2_920, B2_970, B2_970F, B2_980F
        };

        /// <summary>
        /// These names are plain literals with no matching constants. IsSMSeries uses exact
        /// membership, so a suffixed variant such as "SM700X" is not SM and would fall through to
        /// IsDeviceAPI as true.
        /// </summary>
        private static readonly HashSet<string> SMModels = new HashSet<string>
        {
            "SM700", "SM700W", "SM700-PS", "SM710", "NK55123B2"
        };

        /// <summary>
        /// Облачные камеры ZenroRel
        /// </summary>
        private static readonly HashSet<string> ZenroRelModels = new HashSet<string>
        {
            CD300, CD310, CD320, CD330, CD400, CD630_BASE, CD630_4G
        };

        /// <summary>
        /// Устройства, которые могут работать через ZenroRel при его включении (кроме DKS)
        /// </summary>
        private static readonly HashSet<string> ZenroRelCompatibleModels = new HashSet<string>
        {
            AD103IPP, AD209IP, ADDI06P_3L, BVA1306MPA, DS03M_P, DS05M_P, DS06, DS06A, DS06M, DS07P_LP, DS85006MP, DP303M,
            S03M, S06A, S06M, S06N, S06P, B102S, B850102S
        };

        /// <summary>
        /// Домофоны и вызывные панели (кроме DKS)
        /// </summary>
        private static readonly HashSet<string> IntercomModels = new HashSet<string>
        {
            B101S_P, B102S, B850102S, AD103IPP, AD209IP, ADDI06P_3L, BVA1306MPA, "DC11EP", DK103_P, DK103M, DP303M,
            DS03M_P, DS05M_P, DS06, DS06A, DS06M, DS07P_LP, DS85006MP, DSN06PS, DSN23215P, DSN23215PS,
            S03M, S06A, S06M, S06N, S06P
        };

        #endregion

        #region Прошивки

        /// <summary>
        /// Firmware thresholds are built once when the type initialises. Parsing and ordering are
        /// up to BSeriesFirmwareVersion, so how a threshold compares is decided there, not here.
        /// </summary>
        public static readonly BSeriesFirmwareVersion FirmwareEmpty = new BSeriesFirmwareVersion(string.Empty);

        /// <summary>
        /// Прошивки третьего поколения
        /// </summary>
        public static readonly BSeriesFirmwareVersion FirmwareVersion3Gen = new BSeriesFirmwareVersion("3.0.0.0.0.0");

        /// <summary>
        /// The thresholds have different component counts, from two parts ("2.18") to six
        /// ("3.1.0.0.1.18"). Some further thresholds carry a "CD" prefix. Any comparison between
        /// them relies on BSeriesFirmwareVersion handling such mixed forms.
        /// </summary>
        public static readonly BSeriesFirmwareVersion FirmwareVersion1_18_12 = new BSeriesFirmwareVersion("1.18.12");
        public static readonly BSeriesFirmwareVersion FirmwareVersion2_18 = new BSeriesFirmwareVersion("2.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_16 = new BSeriesFirmwareVersion("3.16");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_0_1_18 = new BSeriesFirmwareVersion("3.1.0.0.1.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_0_2_18 = new BSeriesFirmwareVersion("3.1.0.0.2.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_0_3_17 = new BSeriesFirmwareVersion("3.1.0.0.3.17");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_0_3_18 = new BSeriesFirmwareVersion("3.1.0.0.3.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_0_4_17 = new BSeriesFirmwareVersion("3.1.0.0.4.17");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_0_4_18 = new BSeriesFirmwareVersion("3.1.0.0.4.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_0_5_18 = new BSeriesFirmwareVersion("3.1.0.0.5.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_0_6_18 = new BSeriesFirmwareVersion("3.1.0.0.6.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_1_4_18 = new BSeriesFirmwareVersion("3.1.0.1.4.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_1_5_18 = new BSeriesFirmwareVersion("3.1.0.1.5.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersion3_1_0_1_6_18 = new BSeriesFirmwareVersion("3.1.0.1.6.18");
        /// <summary>
        /// The "CD" prefix is part of the string handed to the constructor.
        /// </summary>
        public static readonly BSeriesFirmwareVersion FirmwareVersionCD1_0_0_0_1_18 = new BSeriesFirmwareVersion("CD1.0.0.0.1.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersionCD1_0_0_0_2_18 = new BSeriesFirmwareVersion("CD1.0.0.0.2.18");
        public static readonly BSeriesFirmwareVersion FirmwareVersionCD1_0_0_0_3_18 = new BSeriesFirmwareVersion("CD1.0.0.0.3.18");

        #endregion

        #region Семейства

        /// <summary>
        /// Exact match on two names only, not a prefix. "B102S" and "B850102S" are both in
        /// IntercomModels and ZenroRelCompatibleModels.
        /// </summary>
        public static bool IsB102SSeries(this string model) => model == B102S || model == B850102S;

        /// <summary>
        /// The prefix families below match any name that begins with the given text. For example,
        /// "B1510-4G" and "B1510RCVZ" are both B1510, and "B1510" alone matches too. Matching is
        /// ordinal, so "b1510" does not.
        /// </summary>
        public static bool IsB1210Series(this string model) => StartsWith(model, "B1210");

        public static bool IsB1510Series(this string model) => StartsWith(model, "B1510");

        public static bool IsB1710Series(this string model) => StartsWith(model, "B1710");

        public static bool IsB2230Series(this string model) => StartsWith(model, "B2230");

        public static bool IsB2520Series(this string model) => StartsWith(model, "B2520");

        public static bool IsB2530Series(this string model) => StartsWith(model, "B2530");

        public static bool IsB2710Series(this string model) => StartsWith(model, "B2710");

        /// <summary>
        /// The null check comes before In, so a null name returns false without calling In.
        /// </summary>
        public static bool IsB2720Series(this string model) => model != null && model.In(B2720Series);

        /// <summary>
        /// The prefix "B55-3" matches both "B55-3" and "B55-3H", but not "B55-5H".
        /// </summary>
        public static bool IsB553Series(this string model) => StartsWith(model, "B55-3");

        public static bool Is5350Series(this string model) => StartsWith(model, "B5350");

        /// <summary>
        /// Because the prefix includes the "H", "B85-20H" and "B85-20H2" match but plain "B85-20"
        /// does not.
        /// </summary>
        public static bool IsB8520HSeries(this string model) => StartsWith(model, "B85-20H");

        /// <summary>
        /// Matches "B96-30" and "B96-30H".
        /// </summary>
        public static bool IsB9630Series(this string model) => StartsWith(model, "B96-30");

        public static bool IsDKSSeries(this string model) => StartsWith(model, "DKS");

        /// <summary>
        /// ModelOf returns null for legacy and unknown types, and the string overload turns null
        /// into false. So this overload, and the other DVS_MACHINE_TYPE overloads, answer false for
        /// such types.
        /// </summary>
        public static bool IsDKSSeries(DVS_MACHINE_TYPE deviceType) => IsDKSSeries(ModelOf(deviceType));

        public static bool IsTFRSeries(this string model) => StartsWith(model, "TFR");

        public static bool IsTFRSeries(DVS_MACHINE_TYPE deviceType) => IsTFRSeries(ModelOf(deviceType));

        /// <summary>
        /// Exact set lookup, in contrast with the prefix test used for TFR above.
        /// </summary>
        public static bool IsSMSeries(this string model) => model != null && SMModels.Contains(model);

        /// <summary>
        /// Combines the explicit intercom set, which also holds the literal "DC11EP", with the DKS
        /// prefix. Every DKS revision counts as an intercom without being listed.
        /// </summary>
        public static bool IsIntercom(this string model) => model != null && (IntercomModels.Contains(model) || IsDKSSeries(model));

        public static bool IsIntercom(DVS_MACHINE_TYPE deviceType) => IsIntercom(ModelOf(deviceType));

        #endregion

        #region Протокол устройства

        /// <summary>
        /// Устройство управляется только по SDK
        /// </summary>
        public static bool IsDeviceSDK(this string model) => model != null && SDKModels.Contains(model);

        /// <summary>
        /// Облачная камера ZenroRel
        /// </summary>
        public static bool IsDeviceZenroRel(this string model) => model != null && ZenroRelModels.Contains(model);

        /// <summary>
        /// Null from ModelOf makes this false, so legacy device types are never reported as
        /// ZenroRel cloud cameras.
        /// </summary>
        public static bool IsDeviceZenroRel(DVS_MACHINE_TYPE deviceType) => IsDeviceZenroRel(ModelOf(deviceType));

        /// <summary>
        /// Устройство API, которое при включённом ZenroRel работает через него
        /// </summary>
        /// <param name="includeDKSSeries">Считать ли совместимыми панели DKS (у них своя реализация ZenroRel)</param>
        public static bool IsDeviceZenroRelCompatible(this string model, bool includeDKSSeries)
        {
            // && binds tighter than ||, so this reads as set membership OR (includeDKSSeries AND
            // DKS prefix). Example: "DKS15100" gives true with true and false with false, while
            // "DS06" gives true either way because it is in the set.
            return model != null && (ZenroRelCompatibleModels.Contains(model) || includeDKSSeries && IsDKSSeries(model));
        }

        /// <summary>
        /// The type-based overload always counts DKS panels as compatible.
        /// </summary>
        public static bool IsDeviceZenroRelCompatible(DVS_MACHINE_TYPE deviceType) => IsDeviceZenroRelCompatible(ModelOf(deviceType), true);

        /// <summary>
        /// Устройство, работающее только через CGI API (без ZenroRel)
        /// </summary>
        public static bool IsDeviceAPI(this string model)
        {
            // API is what is left after every other protocol is ruled out, so adding a name to any
            // protocol set or prefix family removes it from API. Example: "B2710RV" passes all
            // seven tests and gives true. "DS06" fails the compatible test, "DKS15100" fails the
            // DKS test, and "CD300" fails the ZenroRel test. The empty-string check also makes
            // empty input false even though no set contains it.
            return !string.IsNullOrEmpty(model)
                && !IsDeviceSDK(model)
                && !IsDKSSeries(model)
                && !IsTFRSeries(model)
                && !IsSMSeries(model)
                && !IsDeviceZenroRel(model)
                && !IsDeviceZenroRelCompatible(model, true);
        }

        /// <summary>
        /// A null name from ModelOf fails the IsNullOrEmpty test, so legacy and unknown types are
        /// never API.
        /// </summary>
        public static bool IsDeviceAPI(DVS_MACHINE_TYPE deviceType) => IsDeviceAPI(ModelOf(deviceType));

        /// <summary>
        /// Модель из каталога серии B
        /// </summary>
        public static bool IsBSeriesModel(string model) => BSeriesBaseCamera.CalculateDeviceType(model) != DVS_MACHINE_TYPE.unknown;

        #endregion

        /// <summary>
        /// Приводит модель, которую сообщает устройство, к имени модели каталога:
        /// варианты моделей с необязательной частью в скобках ("DS03M(P)", "B5350RVZ(2)", "B85(54)-x-IP2")
        /// устройства сообщают без скобок, с частью или без неё
        /// </summary>
        public static string ConvertDeviceModelToMarketingAlias(string deviceModel)
        {
            // Null and empty input are returned as given, without trimming and without a catalogue
            // lookup.
            if (string.IsNullOrEmpty(deviceModel))
            {
                return deviceModel;
            }

            // Surrounding whitespace is removed before any comparison. The trimmed form is what
            // gets returned when no alias matches, so callers receive a trimmed name even for
            // models outside the catalogue.
            string model = deviceModel.Trim();
            // A name the catalogue already recognises through CalculateDeviceType is returned
            // unchanged, and the alias search is skipped.
            if (IsBSeriesModel(model))
            {
                return model;
            }

            // Each alias is compared in two reported forms: with only the brackets dropped, and
            // with the bracketed part dropped entirely. For example, "DS03M(P)" is tried as
            // "DS03MP" and "DS03M", and "B85(54)-x-IP2" as "B8554-x-IP2" and "B85-x-IP2". The lazy
            // pattern removes each bracket pair on its own. Matching is exact and case-sensitive,
            // and the first alias in array order wins.
            string alias = AliasedModels.FirstOrDefault(a =>
                model == a.Replace("(", "").Replace(")", "") ||
                model == Regex.Replace(a, @"\(.*?\)", ""));
            // Example: a reported "B5350RVZ2" or "B5350RVZ" becomes "B5350RVZ(2)". A name that
            // matches no alias comes back trimmed but otherwise unchanged.
            return alias ?? model;
        }

        /// <summary>
        /// Only constants listed here are resolved from their bracket-free forms. A new constant
        /// with a bracketed part must be added here, or devices that report it without brackets
        /// will not be mapped to it. The order of entries decides which alias wins when two of them
        /// reduce to the same form.
        /// </summary>
        private static readonly string[] AliasedModels =
        {
            B101S_P, DK103_P, DS03M_P, DS05M_P, DS06A, B2530RVZ_2, BB5350RVZ_2, B85_54_x_IP2
        };

        /// <summary>
        /// Single place that gives every prefix family the same behaviour: null returns false
        /// instead of throwing, and matching is ordinal, so case and culture do not affect the
        /// result.
        /// </summary>
        private static bool StartsWith(string model, string familyPrefix)
        {
            return model != null && model.StartsWith(familyPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Модель по сетевому типу устройства; для старых типов (до FullComplianceDeviceType),
        /// модель которых зависит от прошивки, и неизвестных типов - null
        /// </summary>
        private static string ModelOf(DVS_MACHINE_TYPE deviceType)
        {
            // This is a numeric comparison on the enum's underlying values, so it depends on how
            // DVS_MACHINE_TYPE members are numbered. Every type below the marker returns null
            // without calling CalculateCamModel, which makes all the type-based predicates false
            // for those types.
            if (deviceType < DVS_MACHINE_TYPE.FullComplianceDeviceType)
            {
                return null;
            }

            // The other two arguments are passed as null and 0, so the result depends on the
            // device type alone.
            string model = BSeriesBaseCamera.CalculateCamModel(deviceType, null, 0);
            // The literal "unknown" is turned into null. Otherwise it would be treated as a real,
            // non-empty name, and IsDeviceAPI would return true for it, since it is in no set and
            // has no known prefix.
            return model == "unknown" ? null : model;
        }
    }
}
