/*
 * Turns the machine type a B-series device reports into the model name shown for it. Most types
 * map to a fixed name in one large switch. A few need more input: one type's name depends on the
 * channel count. Unlisted types below a numeric threshold get a generic name. Three types are told
 * apart by firmware version, which is read over the web using the connection string, with up to
 * three attempts, before the version comparisons run. Anything that matches none of these paths
 * comes back as "unknown".
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries
{
	public abstract partial class BSeriesBaseCamera : BaseCamera, ISerializable, ITransmittedParameters
	{
		/// <summary>
		/// Nothing is cached, so each call for one of the three firmware-dependent types makes a
		/// fresh web request. For every other type, conString is not touched and channelNum matters
		/// only for HH5801D.
		/// </summary>
		public static string CalculateCamModel(DVS_MACHINE_TYPE dvsType, ConString conString, uint channelNum)
		{
			// The explicit cases are checked before the numeric range test below. A type listed
			// here keeps its own name even if its underlying value would fall under that
			// threshold.
			switch (dvsType)
			{
				case DVS_MACHINE_TYPE.B1018_MachineType:
					return "B-1018";
				case DVS_MACHINE_TYPE.B101S_MachineType:
					return "B101S(P)";
				case DVS_MACHINE_TYPE.B102S_MachineType:
					return "B102S";
				case DVS_MACHINE_TYPE.B850102S_MachineType:
					return "B850102S";
				case DVS_MACHINE_TYPE.B1114_MachineType:
					return "B1114";
				case DVS_MACHINE_TYPE.B1210R_MachineType:
					return "B1210R";
				case DVS_MACHINE_TYPE.B1210DM_MachineType:
					return "B1210DM";
				case DVS_MACHINE_TYPE.B12C_MachineType:
					return "B12C";
				case DVS_MACHINE_TYPE.B12CR_MachineType:
					return "B12CR";
				case DVS_MACHINE_TYPE.B12CRW_MachineType:
					return "B12CRW";
				case DVS_MACHINE_TYPE.B12CW_MachineType:
					return "B12CW";
				case DVS_MACHINE_TYPE.B1510_MachineType:
					return "B1510";
				case DVS_MACHINE_TYPE.B15104G_MachineType:
					return "B1510-4G";
				case DVS_MACHINE_TYPE.B1510DMR_MachineType:
					return "B1510DMR";
				case DVS_MACHINE_TYPE.B1510DR_MachineType:
					return "B1510DR";
				case DVS_MACHINE_TYPE.B1510DV_MachineType:
					return "B1510DV";
				case DVS_MACHINE_TYPE.B1510RCVZ_MachineType:
					return "B1510RCVZ";
				case DVS_MACHINE_TYPE.B1510RV_MachineType:
					return "B1510RV";
				case DVS_MACHINE_TYPE.B1710_MachineType:
					return "B1710";
				case DVS_MACHINE_TYPE.B1710DM_MachineType:
					return "B1710DM";
				case DVS_MACHINE_TYPE.B1710DMR_MachineType:
					return "B1710DMR";
				case DVS_MACHINE_TYPE.B1710DR_MachineType:
					return "B1710DR";
				case DVS_MACHINE_TYPE.B1710DV_MachineType:
					return "B1710DV";
				case DVS_MACHINE_TYPE.B1710RV_MachineType:
					return "B1710RV";
				case DVS_MACHINE_TYPE.B1731C_MachineType:
					return "B1731C";
				case DVS_MACHINE_TYPE.B1731CR_MachineType:
					return "B1731CR";
				case DVS_MACHINE_TYPE.B1731CRW_MachineType:
					return "B1731CRW";
				case DVS_MACHINE_TYPE.B1731CW_MachineType:
					return "B1731CW";
				case DVS_MACHINE_TYPE.B1731DM_MachineType:
					return "B1731DM";
				case DVS_MACHINE_TYPE.B2230_MachineType:
					return "B2230";
				case DVS_MACHINE_TYPE.B2230LP_MachineType:
					return "B2230-LP";
				case DVS_MACHINE_TYPE.B2230RVZ_MachineType:
					return "B2230RVZ";
				case DVS_MACHINE_TYPE.NK54140R2_MachineType:
					return "NK54140R2";
				case DVS_MACHINE_TYPE.B2250_MachineType:
					return "B2250";
				case DVS_MACHINE_TYPE.B23510Z20_MachineType:
					return "B23510Z20";
				case DVS_MACHINE_TYPE.B236518RV_MachineType:
					return "B236518RV";
				case DVS_MACHINE_TYPE.B236518RVZ_MachineType:
					return "B236518RVZ";
				case DVS_MACHINE_TYPE.B2520DVZ_MachineType:
					return "B2520DVZ";
				case DVS_MACHINE_TYPE.B2520RV_MachineType:
					return "B2520RV";
				case DVS_MACHINE_TYPE.B2520RVZ_MachineType:
					return "B2520RVZ";
				case DVS_MACHINE_TYPE.B2520RZK_MachineType:
					return "B2520RZK";
				case DVS_MACHINE_TYPE.B2520RZQ_MachineType:
					return "B2520RZQ";
				case DVS_MACHINE_TYPE.B2530B_MachineType:
					return "B2530B";
				case DVS_MACHINE_TYPE.B2530DMR_MachineType:
					return "B2530DMR";
				case DVS_MACHINE_TYPE.B2530DVZ_MachineType:
					return "B2530DVZ";
				case DVS_MACHINE_TYPE.B2530RVZ_MachineType:
					return "B2530RVZ";
				case DVS_MACHINE_TYPE.B2530RZK_MachineType:
					return "B2530RZK";
				case DVS_MACHINE_TYPE.B2530RZQ_MachineType:
					return "B2530RZQ";
				case DVS_MACHINE_TYPE.B2530RZQLP_MachineType:
					return "B2530RZQ-LP";
				case DVS_MACHINE_TYPE.LTV5CNB50M2812RU_MachineType:
					return "LTV-5CNB50-M2812-RU";
				case DVS_MACHINE_TYPE.LTV5CND20M2812RU_MachineType:
					return "LTV-5CND20-M2812-RU";
				case DVS_MACHINE_TYPE.LTV5CNM20F28RU_MachineType:
					return "LTV-5CNM20-F28-RU";
				case DVS_MACHINE_TYPE.LTV5CNS20RU_MachineType:
					return "LTV-5CNS20-RU";
				case DVS_MACHINE_TYPE.LTV5CNB20M2812FRU_MachineType:
					return "LTV-5CNB20-M2812-F-RU";
				case DVS_MACHINE_TYPE.B2710_MachineType:
					return "B2710";
				case DVS_MACHINE_TYPE.B2710R_MachineType:
					return "B2710R";
				case DVS_MACHINE_TYPE.B2710DM_MachineType:
					return "B2710DM";
				case DVS_MACHINE_TYPE.B2710DMR_MachineType:
					return "B2710DMR";
				case DVS_MACHINE_TYPE.B2710DR_MachineType:
					return "B2710DR";
				case DVS_MACHINE_TYPE.B2710DV_MachineType:
					return "B2710DV";
				case DVS_MACHINE_TYPE.B2710DVZ_MachineType:
					return "B2710DVZ";
				case DVS_MACHINE_TYPE.B2710RCVZ_MachineType:
					return "B2710RCVZ";
				case DVS_MACHINE_TYPE.B2710RV_MachineType:
					return "B2710RV";
				case DVS_MACHINE_TYPE.B2710RVZ_MachineType:
					return "B2710RVZ";
				case DVS_MACHINE_TYPE.B2710RZx_MachineType:
					return "B2710RZx";
				case DVS_MACHINE_TYPE.B2710RZK_MachineType:
					return "B2710RZK";
				case DVS_MACHINE_TYPE.B2710RZQ_MachineType:
					return "B2710RZQ";
				case DVS_MACHINE_TYPE.B27104G_MachineType:
					return "B2710-4G";
				case DVS_MACHINE_TYPE.B2720_MachineType:
					return "B2720";
				case DVS_MACHINE_TYPE.B2720RV_MachineType:
					return "B2720RV";
				case DVS_MACHINE_TYPE.B2720RVZ_MachineType:
					return "B2720RVZ";
				case DVS_MACHINE_TYPE.B2720RZx_MachineType:
					return "B2720RZx";
				case DVS_MACHINE_TYPE.B2720DV_MachineType:
					return "B2720DV";
				case DVS_MACHINE_TYPE.B2720DVZ_MachineType:
					return "B2720DVZ";
				case DVS_MACHINE_TYPE.B28325DV_MachineType:
					return "B28325DV";
				case DVS_MACHINE_TYPE.B28325R2_MachineType:
					return "B28325R2";
				case DVS_MACHINE_TYPE.B4230_MachineType:
					return "B4230";
				case DVS_MACHINE_TYPE.B4230RVZ_MachineType:
					return "B4230RVZ";
				case DVS_MACHINE_TYPE.B4230RCVZ_MachineType:
					return "B4230RCVZ";
				case DVS_MACHINE_TYPE.B553_MachineType:
					return "B55-3";
				case DVS_MACHINE_TYPE.B553H_MachineType:
					return "B55-3H";
				case DVS_MACHINE_TYPE.B555H_MachineType:
					return "B55-5H";
				case DVS_MACHINE_TYPE.B5350RVZ2_MachineType:
					return "B5350RVZ(2)";
				case DVS_MACHINE_TYPE.B5620R_MachineType:
					return "B56-20R";
				case DVS_MACHINE_TYPE.B5630R_MachineType:
					return "B56-30R";
				case DVS_MACHINE_TYPE.LTV5CNSD20Z20RU_MachineType:
					return "LTV-5CNSD20-Z20-RU";
				case DVS_MACHINE_TYPE.LTV5CNSD20Z33RU_MachineType:
					return "LTV-5CNSD20-Z33-RU";
				case DVS_MACHINE_TYPE.B5730RW_MachineType:
					return "B57-30RW";
				case DVS_MACHINE_TYPE.B5650_MachineType:
					return "B5650";
				case DVS_MACHINE_TYPE.B8520_MachineType:
					return "B85-20";
				case DVS_MACHINE_TYPE.B8520H_MachineType:
					return "B85-20H";
				case DVS_MACHINE_TYPE.B8520H2_MachineType:
					return "B85-20H2";
				case DVS_MACHINE_TYPE.B8554xIP2_MachineType:
					return "B85(54)-x-IP2";
				case DVS_MACHINE_TYPE.B89L2_5230Z40_MachineType:
					return "B89L2-5230Z40";
				case DVS_MACHINE_TYPE.B9630_MachineType:
					return "B96-30";
				case DVS_MACHINE_TYPE.B9630H_MachineType:
					return "B96-30H";
				// Both enum values fall through to one shared display name, so the result alone
				// cannot tell these two types apart.
				case DVS_MACHINE_TYPE.BV2720RZKE_B2520RZK_MachineType:
				case DVS_MACHINE_TYPE.BV2720RZKE_B2530RZK_MachineType:
					return "BV2720RZKE";
				case DVS_MACHINE_TYPE.DS03M_MachineType:
					return "DS03M(P)";
				case DVS_MACHINE_TYPE.DS05M_MachineType:
					return "DS05M(P)";
				case DVS_MACHINE_TYPE.DS06_MachineType:
					return "DS06";
				case DVS_MACHINE_TYPE.DS06AP_MachineType:
					return "DS06A(P)";
				case DVS_MACHINE_TYPE.DS07PLP_MachineType:
					return "DS07P-LP";
				case DVS_MACHINE_TYPE.DS06M_MachineType:
					return "DS06M";
				case DVS_MACHINE_TYPE.DS85006MP_MachineType:
					return "DS85006MP";
				case DVS_MACHINE_TYPE.BVA1306MPA_MachineType:
					return "BVA1306MPA";
				case DVS_MACHINE_TYPE.DP303M_MachineType:
					return "DP303M";
				case DVS_MACHINE_TYPE.DSN23215P_MachineType:
					return "DSN23215P";
				case DVS_MACHINE_TYPE.DSN23215PS_MachineType:
					return "DSN23215PS";
				case DVS_MACHINE_TYPE.DSN06PS_MachineType:
					return "DSN06PS";
				case DVS_MACHINE_TYPE.DK103_MachineType:
					return "DK103(P)";
				case DVS_MACHINE_TYPE.DK103M_MachineType:
					return "DK103M";
				case DVS_MACHINE_TYPE.DKS15100_MachineType:
					return "DKS15100";
				case DVS_MACHINE_TYPE.DKS15120_MachineType:
					return "DKS15120";
				case DVS_MACHINE_TYPE.DKS15121_MachineType:
					return "DKS15121";
				case DVS_MACHINE_TYPE.DKS15374_MachineType:
					return "DKS15374";
				case DVS_MACHINE_TYPE.DKS15374Rev430_MachineType:
					return "DKS15374_rev4.3.0";
				case DVS_MACHINE_TYPE.DKS1510xRev22_MachineType:
					return "DKS1510x_rev2.2";
				case DVS_MACHINE_TYPE.DKS1510xRev221_MachineType:
					return "DKS1510x_rev2.2.1";
				case DVS_MACHINE_TYPE.DKS1510xRev321_MachineType:
					return "DKS1510x_rev3.2.1";
				case DVS_MACHINE_TYPE.DKS1512xRev22_MachineType:
					return "DKS1512x_rev2.2";
				case DVS_MACHINE_TYPE.DKS1512xRev221_MachineType:
					return "DKS1512x_rev2.2.1";
				case DVS_MACHINE_TYPE.DKS1512xRev321_MachineType:
					return "DKS1512x_rev3.2.1";
				case DVS_MACHINE_TYPE.DKS15104Rev52681_MachineType:
					return "DKS15104_rev5.2.6.8.1";
				case DVS_MACHINE_TYPE.DKS15124Rev52681_MachineType:
					return "DKS15124_rev5.2.6.8.1";
				case DVS_MACHINE_TYPE.DKS15124Rev52683_MachineType:
					return "DKS15124_rev5.2.6.8.3";
				case DVS_MACHINE_TYPE.DKS15134Rev52681_MachineType:
					return "DKS15134_rev5.2.6.8.1";
				case DVS_MACHINE_TYPE.DKS15134Rev52683_MachineType:
					return "DKS15134_rev5.2.6.8.3";
				case DVS_MACHINE_TYPE.DKS15103Rev52701_MachineType:
					return "DKS15103_rev5.2.7.0.1";
				case DVS_MACHINE_TYPE.DKS15123Rev52701_MachineType:
					return "DKS15123_rev5.2.7.0.1";
				case DVS_MACHINE_TYPE.DKS15123Rev52703_MachineType:
					return "DKS15123_rev5.2.7.0.3";
				case DVS_MACHINE_TYPE.DKS15133Rev52701_MachineType:
					return "DKS15133_rev5.2.7.0.1";
				case DVS_MACHINE_TYPE.DKS15133Rev52703_MachineType:
					return "DKS15133_rev5.2.7.0.3";
				case DVS_MACHINE_TYPE.DKS15103ERev52901_MachineType:
					return "DKS15103E_rev5.2.9.0.1";
				case DVS_MACHINE_TYPE.DKS15123ERev52901_MachineType:
					return "DKS15123E_rev5.2.9.0.1";
				case DVS_MACHINE_TYPE.DKS15123ERev52903_MachineType:
					return "DKS15123E_rev5.2.9.0.3";
				case DVS_MACHINE_TYPE.DKS15133ERev52901_MachineType:
					return "DKS15133E_rev5.2.9.0.1";
				case DVS_MACHINE_TYPE.DKS15133ERev52903_MachineType:
					return "DKS15133E_rev5.2.9.0.3";
				case DVS_MACHINE_TYPE.DKS15103Rev53101_MachineType:
					return "DKS15103_rev5.3.1.0.1";
				case DVS_MACHINE_TYPE.DKS15123Rev53101_MachineType:
					return "DKS15123_rev5.3.1.0.1";
				case DVS_MACHINE_TYPE.DKS15123Rev53102_MachineType:
					return "DKS15123_rev5.3.1.0.2";
				case DVS_MACHINE_TYPE.DKS15133Rev53101_MachineType:
					return "DKS15133_rev5.3.1.0.1";
				case DVS_MACHINE_TYPE.DKS15133Rev53102_MachineType:
					return "DKS15133_rev5.3.1.0.2";
				case DVS_MACHINE_TYPE.DKS15103ERev53301_MachineType:
					return "DKS15103E_rev5.3.3.0.1";
				case DVS_MACHINE_TYPE.DKS15123ERev53301_MachineType:
					return "DKS15123E_rev5.3.3.0.1";
				case DVS_MACHINE_TYPE.DKS15123ERev53302_MachineType:
					return "DKS15123E_rev5.3.3.0.2";
				case DVS_MACHINE_TYPE.DKS15133ERev53301_MachineType:
					return "DKS15133E_rev5.3.3.0.1";
				case DVS_MACHINE_TYPE.DKS15133ERev53302_MachineType:
					return "DKS15133E_rev5.3.3.0.2";
				case DVS_MACHINE_TYPE.DKS15103Rev53701_MachineType:
					return "DKS15103_rev5.3.7.0.1";
				case DVS_MACHINE_TYPE.DKS15123Rev53701_MachineType:
					return "DKS15123_rev5.3.7.0.1";
				case DVS_MACHINE_TYPE.DKS15123Rev53702_MachineType:
					return "DKS15123_rev5.3.7.0.2";
				case DVS_MACHINE_TYPE.DKS15133Rev53701_MachineType:
					return "DKS15133_rev5.3.7.0.1";
				case DVS_MACHINE_TYPE.DKS15133Rev53702_MachineType:
					return "DKS15133_rev5.3.7.0.2";
				case DVS_MACHINE_TYPE.DKS15103ERev53901_MachineType:
					return "DKS15103E_rev5.3.9.0.1";
				case DVS_MACHINE_TYPE.DKS15123ERev53901_MachineType:
					return "DKS15123E_rev5.3.9.0.1";
				case DVS_MACHINE_TYPE.DKS15123ERev53902_MachineType:
					return "DKS15123E_rev5.3.9.0.2";
				case DVS_MACHINE_TYPE.DKS15133ERev53901_MachineType:
					return "DKS15133E_rev5.3.9.0.1";
				case DVS_MACHINE_TYPE.DKS15133ERev53902_MachineType:
					return "DKS15133E_rev5.3.9.0.2";
				case DVS_MACHINE_TYPE.DKS15198Rev53312_MachineType:
					return "DKS15198_rev5.3.3.1.2";
				case DVS_MACHINE_TYPE.DKS15105Rev55685_MachineType:
					return "DKS15105_rev5.5.6.8.5";
				case DVS_MACHINE_TYPE.DKS15125Rev55685_MachineType:
					return "DKS15125_rev5.5.6.8.5";
				case DVS_MACHINE_TYPE.DKS15125Rev55682_MachineType:
					return "DKS15125_rev5.5.6.8.2";
				case DVS_MACHINE_TYPE.DKS15135Rev55685_MachineType:
					return "DKS15135_rev5.5.6.8.5";
				case DVS_MACHINE_TYPE.DKS15135Rev55682_MachineType:
					return "DKS15135_rev5.5.6.8.2";
				case DVS_MACHINE_TYPE.DKS20210Rev54104_MachineType:
					return "DKS20210_rev5.4.1.0.4";
				case DVS_MACHINE_TYPE.DKS20210ERev54304_MachineType:
					return "DKS20210E_rev5.4.3.0.4";
				case DVS_MACHINE_TYPE.DKS20210Rev54704_MachineType:
					return "DKS20210_rev5.4.7.0.4";
				case DVS_MACHINE_TYPE.DKS20210ERev54904_MachineType:
					return "DKS20210E_rev5.4.9.0.4";
				case DVS_MACHINE_TYPE.DKS20210WIGRev541104_MachineType:
					return "DKS20210-WIG_rev5.4.11.0.4";
				case DVS_MACHINE_TYPE.DKS20211Rev54384_MachineType:
					return "DKS20211_rev5.4.3.8.4";
				case DVS_MACHINE_TYPE.DKS20211Rev54684_MachineType:
					return "DKS20211_rev5.4.6.8.4";
				case DVS_MACHINE_TYPE.DKS20211Rev56684_MachineType:
					return "DKS20211_rev5.6.6.8.4";
				case DVS_MACHINE_TYPE.DKS85010xRev12_MachineType:
					return "DKS85010x_rev1.2";
				case DVS_MACHINE_TYPE.DKS85012xRev11_MachineType:
					return "DKS85012x_rev1.1";
				case DVS_MACHINE_TYPE.DKS85010xRev22_MachineType:
					return "DKS85010x_rev2.2";
				case DVS_MACHINE_TYPE.DKS85010xRev221_MachineType:
					return "DKS85010x_rev2.2.1";
				case DVS_MACHINE_TYPE.DKS85012xRev22_MachineType:
					return "DKS85012x_rev2.2";
				case DVS_MACHINE_TYPE.DKS85012xRev221_MachineType:
					return "DKS85012x_rev2.2.1";
				case DVS_MACHINE_TYPE.DKS850130Rev321_MachineType:
					return "DKS850130_rev3.2.1";
				case DVS_MACHINE_TYPE.DKS850230Rev321_MachineType:
					return "DKS850230_rev3.2.1";
				case DVS_MACHINE_TYPE.DKS850330Rev420_MachineType:
					return "DKS850330_rev4.2.0";
				case DVS_MACHINE_TYPE.DKS850330Rev430_MachineType:
					return "DKS850330_rev4.3.0";
				case DVS_MACHINE_TYPE.DKS850430Rev420_MachineType:
					return "DKS850430_rev4.2.0";
				case DVS_MACHINE_TYPE.DKS850430Rev430_MachineType:
					return "DKS850430_rev4.3.0";
				case DVS_MACHINE_TYPE.DKS910990Rev532_MachineType:
					return "DKS910990_rev5.3.2";
				case DVS_MACHINE_TYPE.DKS961981Rev53702_MachineType:
					return "DKS961981_rev5.3.7.0.2";
				case DVS_MACHINE_TYPE.DKS977957Rev55392_MachineType:
					return "DKS977957_rev5.5.3.9.2";
				case DVS_MACHINE_TYPE.DKS977957Rev52393_MachineType:
					return "DKS977957_rev5.2.3.9.3";
				case DVS_MACHINE_TYPE.DKS978968Rev52821_MachineType:
					return "DKS978968_rev5.2.8.2.1";
				case DVS_MACHINE_TYPE.SM700_MachineType:
					return "SM700";
				case DVS_MACHINE_TYPE.SM700W_MachineType:
					return "SM700W";
				case DVS_MACHINE_TYPE.NK55123B2_MachineType:
					return "NK55123B2";
				case DVS_MACHINE_TYPE.SM700PS_MachineType:
					return "SM700-PS";
				case DVS_MACHINE_TYPE.SM710_MachineType:
					return "SM710";
				case DVS_MACHINE_TYPE.TFR50202_MachineType:
					return "TFR50-202";
				case DVS_MACHINE_TYPE.TFR50202RB_MachineType:
					return "TFR50-202RB";
				case DVS_MACHINE_TYPE.TFR70202_MachineType:
					return "TFR70-202";
				case DVS_MACHINE_TYPE.TFR70202RB_MachineType:
					return "TFR70-202RB";
				case DVS_MACHINE_TYPE.TFR70210_MachineType:
					return "TFR70-210";
				case DVS_MACHINE_TYPE.TFR70210W_MachineType:
					return "TFR70-210-W";
				case DVS_MACHINE_TYPE.TFR80210T1_MachineType:
					return "TFR80-210T1";
				case DVS_MACHINE_TYPE.TFR80210T1Q_MachineType:
					return "TFR80-210T1Q";
				case DVS_MACHINE_TYPE.TFR80210_MachineType:
					return "TFR80-210";
				case DVS_MACHINE_TYPE.TFR80210W_MachineType:
					return "TFR80-210-W";
				case DVS_MACHINE_TYPE.S03M_MachineType:
					return "S03M";
				case DVS_MACHINE_TYPE.S06A_MachineType:
					return "S06A";
				case DVS_MACHINE_TYPE.S06P_MachineType:
					return "S06P";
				case DVS_MACHINE_TYPE.S06M_MachineType:
					return "S06M";
				case DVS_MACHINE_TYPE.S06N_MachineType:
					return "S06N";
				case DVS_MACHINE_TYPE.AD103IPP_MachineType:
					return "AD103IPP";
				case DVS_MACHINE_TYPE.AD209IP_MachineType:
					return "AD209IP";
				case DVS_MACHINE_TYPE.ADDI06P3L_MachineType:
					return "ADDI06P-3L";
				case DVS_MACHINE_TYPE.DC11EP_MachineType:
					return "DC11EP";
				case DVS_MACHINE_TYPE.CD300_MachineType:
					return "CD300";
				case DVS_MACHINE_TYPE.CD310_MachineType:
					return "CD310";
				case DVS_MACHINE_TYPE.CD320_MachineType:
					return "CD320";
				case DVS_MACHINE_TYPE.CD330_MachineType:
					return "CD330";
				case DVS_MACHINE_TYPE.CD400_MachineType:
					return "CD400";
				case DVS_MACHINE_TYPE.CD630_MachineType:
					return "CD630";
				case DVS_MACHINE_TYPE.CD6304G_MachineType:
					return "CD630-4G";
				// From here to HH9800CIH, the enum names differ from the model names they return.
				// Any code that parses the model string will see only the B-prefixed names.
				case DVS_MACHINE_TYPE.HH5001C:
					return "B-501C";
				case DVS_MACHINE_TYPE.HH5002H:
					return "B-502H";
				case DVS_MACHINE_TYPE.HH5004C:
					return "B-504C";
				case DVS_MACHINE_TYPE.HH5801D:
					// The name depends on the channel count, with the boundary at five inclusive.
					// For example, channelNum 4 or 5 gives "B-1011", and channelNum 8 gives
					// "B-1018". That is the same string the B1018_MachineType case returns.
					return (channelNum <= 5) ? "B-1011" : "B-1018";
				case DVS_MACHINE_TYPE.HH5802D:
					return "B-1012";
				case DVS_MACHINE_TYPE.HH9800CI:
					return "B-10xx";
				case DVS_MACHINE_TYPE.HH9800CIH:
					return "B130";
				case DVS_MACHINE_TYPE.UVC01_MachineType:
					return "UVC01";
			}
			// This runs only for types no case above matched. The comparison uses the enum's
			// underlying integer, so any unlisted value under 53 gets the generic "B-9xx" name
			// without a firmware lookup.
			if ((int)dvsType < 53)
			{
				return "B-9xx";
			}
			// Only these three types need the firmware version to pick a name. Every other
			// unlisted type at or above the threshold skips the web lookup and reaches the final
			// "unknown".
			if (dvsType.In<DVS_MACHINE_TYPE>(new DVS_MACHINE_TYPE[]
			{
				DVS_MACHINE_TYPE.HH5804D,
				DVS_MACHINE_TYPE.HH9800CIX,
				DVS_MACHINE_TYPE.HH9800MIX
			}))
			{
				// Both outputs start as FirmwareEmpty, so the comparisons below always have a
				// value even if no lookup succeeds. Only the first version is read afterwards; the
				// second is just the other out argument the lookup requires.
				BSeriesFirmwareVersion bseriesFirmwareVersion = BCamModels.FirmwareEmpty;
				BSeriesFirmwareVersion bseriesFirmwareVersion2 = BCamModels.FirmwareEmpty;
				// This makes at most three attempts. Any exception moves on to the next attempt,
				// and the first call that returns cleanly leaves the loop through the break. If
				// all three throw, the loop ends and the variables hold whatever the calls left,
				// starting from FirmwareEmpty.
				for (int i = 0; i < 3; i++)
				{
					try
					{
						// This is a blocking web request, so resolving these three types can take
						// up to three request timeouts. conString is used only here.
						BSeriesBaseCamera.GetFirmwareVersionByWeb(conString, out bseriesFirmwareVersion, out bseriesFirmwareVersion2);
					}
					catch
					{
						continue;
					}
					break;
				}
				// Every branch of the switch below either assigns result or returns directly, so
				// it is always set before the final return.
				string result;
				switch (dvsType)
				{
					case DVS_MACHINE_TYPE.HH5804D:
						try
						{
							// Firmware at or above FirmwareVersion3Gen gives "B1114", and anything
							// lower gives "B-1014".
							result = ((bseriesFirmwareVersion >= BCamModels.FirmwareVersion3Gen) ? "B1114" : "B-1014");
						}
						catch
						{
							result = "B-1014";
						}
						break;
					case DVS_MACHINE_TYPE.HH9800CIX:
						try
						{
							// Only an exact match with one of these two version strings gives
							// "B2.970F"; every other version gives "B2.970". The match is exact
							// equality, not a range.
							result = (((bseriesFirmwareVersion == new BSeriesFirmwareVersion("2.3.1.2.0.6")) || (bseriesFirmwareVersion == new BSeriesFirmwareVersion("2.3.1.2.0.160"))) ? "B2.970F" : "B2.970");
						}
						catch (FirmwareIsNotComparableException)
						{
							result = "B2.970";
						}
						break;
					default:
						// The default branch handles HH9800MIX. Any other type reaching it returns
						// "unknown" without setting result.
						if (dvsType != DVS_MACHINE_TYPE.HH9800MIX)
						{
							return "unknown";
						}
						// The null check runs before .String is read. The pattern is not anchored,
						// so it may match anywhere inside the version string. For example,
						// "5.3.2.0.1.4" matches and gives "B2.980F" without the equality test
						// below.
						if ((bseriesFirmwareVersion != null) && Regex.IsMatch(bseriesFirmwareVersion.String, "5\\.3.\\d{1,3}.\\d{1,3}.\\d{1,3}.\\d{1,3}"))
						{
							result = "B2.980F";
						}
						else
						{
							try
							{
								// This is reached when the version is null or the pattern did not
								// match. Exact equality with "2.3.1.2.0.8" gives "B1720"; any
								// other comparable version gives "B2.920".
								result = ((bseriesFirmwareVersion == new BSeriesFirmwareVersion("2.3.1.2.0.8")) ? "B1720" : "B2.920");
							}
							catch (FirmwareIsNotComparableException)
							{
								result = "B2.920";
							}
						}
						break;
				}
				return result;
			}
			// Types at or above the threshold that have no case and are not one of the three
			// firmware-dependent types end here. Callers get the literal string "unknown" rather
			// than null or an exception.
			return "unknown";
		}
	}
}
