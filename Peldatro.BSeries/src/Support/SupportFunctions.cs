/*
 * Builds the capability record for one B-series device from its model string, an optional camera
 * implementation type and an optional firmware version. The static Distribute is the only way to
 * get an instance. It starts from the private constructor's baseline and sets hardware flags per
 * model in one large switch. It then runs a fixed chain of switches and if-chains that each fill
 * one protocol property, and some of them read flags set earlier. Firmware thresholds choose
 * between protocol variants, and the camera type can rewrite the motion and input detector
 * protocols. Setters are private, so callers cannot change the result once Distribute returns.
 */
using System;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.BSeries.SDK;
using Peldatro.BSeries.ZenroRel;

namespace Peldatro.BSeries.Support
{
/// <summary>
/// Класс, описывающий функциональные особенности камер
/// </summary>
public sealed class SupportFunctions : IAudioCapabilities, IPtzCapabilities
{
	#region Properties

	/// <summary>
	/// True from the constructor; only the SM700/SM710 family cases in Distribute turn it off.
	/// </summary>
	public bool VideoInSupported { get; private set; }

	public bool AudioInSupported { get; private set; }

	public bool AudioOutSupported { get; private set; }

	/// <summary>
	/// Derived, not stored: it is true only when Distribute chose a real audio settings protocol,
	/// which needs AudioInSupported and a non-null model outside the TFR series.
	/// </summary>
	public bool AudioSettingsSupported => this.AudioSettingsProtocol != AudioSettingsProtocol.Unsupported;

    public AudioSettingsProtocol AudioSettingsProtocol { get; private set; }

	/// <summary>
	/// Assigned only when AudioOutSupported is true; otherwise it keeps the enum's zero value.
	/// </summary>
	public AudioOutProtocol AudioOutProtocol { get; private set; }

    public bool EPtzSupported { get; private set; }

    public bool PanSupported { get; private set; }

	public bool TiltSupported { get; private set; }

	public bool ZoomSupported { get; private set; }

	public bool AutoFocusSupported { get; private set; }

	public bool ManualFocusSupported { get; private set; }

	public bool BrushSupported { get; private set; }

	public bool AutoStopBrushSupported { get; private set; }

	public bool ManualLightSupported { get; private set; }

	public bool UpdatePTZProtocolSupported { get; private set; }

	/// <summary>
	/// For B55-3H, B55-5H, B96-30 and B96-30H this is cleared once the firmware reaches
	/// FirmwareVersion3_16; unknown firmware keeps it on.
	/// </summary>
	public bool UpdatePTZProtocolSettingsSupported { get; private set; }

	public bool SensorSupported { get; private set; }

	public InputDetectorProtocol InputDetectorProtocol { get; private set; }

	public bool MultipleSensorSupported { get; private set; }

    public bool OutputSensorSupported { get; private set; }

    public OutputSensorSettingsProtocol OutputSensorSettingsProtocol { get; private set; }

	public OutputDetectorProtocol OutputDetectorProtocol { get; private set; }

	/// <summary>
	/// Derived from MotionDetectorProtocol, so any rule in Distribute that leaves the protocol
	/// Unsupported also makes this false.
	/// </summary>
	public bool MotionDetectorSupported => this.MotionDetectorProtocol != MotionDetectorProtocol.Unsupported;

	public MotionDetectorProtocol MotionDetectorProtocol { get; private set; }

	public PirDetectorProtocol PirDetectorProtocol { get; private set; }

	public IncomingCallAlarmProtocol IncomingCallAlarmProtocol { get; private set; }

	public LockOpenAlarmProtocol LockOpenAlarmProtocol { get; private set; }

	public HighTemperatureAlarmProtocol HighTemperatureAlarmProtocol { get; private set; }

	/// <summary>
	/// Keeps the enum's zero value when the model is null and the firmware block does not set it.
	/// </summary>
	public ImageGettingProtocol ImageGettingProtocol { get; private set; }

	public bool WiFiSupported { get; private set; }

	public bool LTESupported { get; private set; }

	public bool EthernetSupported { get; private set; }

    public bool VPNSupported { get; private set; }

    public bool DDNSSupported { get; private set; }

	public bool PPPoESupported { get; private set; }

	public bool DHCPOnByDefault { get; private set; }

	/// <summary>
	/// Composite format string with two placeholders; CD models get the cd pattern and the
	/// SM700/SM710 family gets an empty string.
	/// </summary>
	public string RtspUriPattern { get; private set; }

	public UserOptionsProtocol UserOptionsProtocol { get; private set; }

	public bool StrongPasswordRequired { get; private set; }

	public DateTimeProtocol DateTimeProtocol { get; private set; }

	public ImageOptionsProtocol ImageOptionsProtocol { get; private set; }

	public NetworkOptionsProtocol NetworkOptionsProtocol { get; private set; }

	public PTZConfigProtocol PTZConfigProtocol { get; private set; }

	public RTSPConfigProtocol RTSPConfigProtocol { get; private set; }

	public VideoConfigProtocol VideoConfigProtocol { get; private set; }

	public SystemConfigProtocol SystemConfigProtocol { get; private set; }

	public DeviceSettingsExportProtocol DeviceSettingsExportProtocol { get; private set; }

	public DeviceSettingsImportProtocol DeviceSettingsImportProtocol { get; private set; }

	public HttpAuthenticationProtocol HttpAuthenticationProtocol { get; private set; }

	/// <summary>
	/// Starts true through the initializer; only the SM and TFR cases set it false.
	/// </summary>
	public bool HardwareTitleSupported { get; private set; } = true;

	public RfidManageProtocol RfidManageProtocol { get; private set; }

	/// <summary>
	/// Null unless the RFID switch near the end of Distribute assigns an array; models that are
	/// neither listed there nor accepted by BCamModels.IsDKSSeries keep null.
	/// </summary>
	public System.Collections.Generic.IEnumerable<RfidKeyTypeSettings> SupportedRfidKeyTypes { get; private set; }

	/// <summary>
	/// Three states: true for the protected-mode Mifare groups, false for the other Mifare groups,
	/// and null for every remaining model, including those given RfidCgi.
	/// </summary>
	public bool? ProtectedModeSupport { get; private set; }

	public bool RS485ControllerSupported { get; private set; }

    /// <summary>
    /// 1 for B12CR and 2 for every other model, including a null model.
    /// </summary>
    public int MaxParallelLoadCountSDRecord { get; private set; }

    public bool CloudSettingsSupported { get; private set; }

    public bool CipherManagerSupported { get; private set; }

	#endregion

	#region Methods

	/// <summary>
	/// Baseline for every instance: the object initializers and assignments in Distribute run after
	/// this body, so they override these values per model. Members set neither here nor there keep
	/// false, null or the enum value zero.
	/// </summary>
	private SupportFunctions()
	{
		VideoInSupported = true;
		DDNSSupported = true;
		EthernetSupported = true;
        VPNSupported = true;
		RtspUriPattern = "av{0}_{1}";
	}

	/// <summary>
	/// Resolves capabilities in a fixed order: hardware flags, then motion, sensor and alarm
	/// protocols, PIR, high temperature, audio output, image getting, the settings protocols,
	/// authentication, SD load count, RFID and RS485. Null firmware has two meanings: blocks
	/// written as firmwareVersion == null || ... treat it as the newest firmware, and blocks
	/// written as firmwareVersion != null &amp;&amp; ... treat it as the oldest. Keep that form
	/// when editing a threshold. A null or unlisted model takes each switch's default branch.
	/// </summary>
	public static SupportFunctions Distribute(string deviceModel, Type iamCameraType, BSeriesFirmwareVersion firmwareVersion = null)
	{
		// A null type is accepted and simply skips the type-based rewrites, because
		// Type.IsAssignableFrom returns false for null. A non-null type that does not implement
		// IAMCamera throws before any work is done.
		if (iamCameraType != null && !typeof(IAMCamera).IsAssignableFrom(iamCameraType))
			throw new ArgumentInvalidException(nameof(iamCameraType));

		SupportFunctions support;
		// First pass: audio, PTZ, network, cloud and DHCP flags per model. A switch on a null
		// string matches no case, so a null model takes the default branch along with every
		// unlisted model.
		switch (deviceModel)
		{
			case "CD300":
			case "CD320":
				// CD models turn off DDNS, default to DHCP and use the cd RTSP pattern. CD300 and
				// CD320 add audio input only, while CD310 and CD330 below also add audio output.
				support = new SupportFunctions
				{
					AudioInSupported = true,
					DDNSSupported = false,
					DHCPOnByDefault = true,
					RtspUriPattern = "cd{0}_{1}"
				};
				break;

			case "CD310":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					DDNSSupported = false,
					DHCPOnByDefault = true,
					RtspUriPattern = "cd{0}_{1}"
				};
				break;

			case "CD330":
				// CD330 is the only CD model with WiFi; CD630-4G below is the only one with LTE.
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					DDNSSupported = false,
					WiFiSupported = true,
					DHCPOnByDefault = true,
					RtspUriPattern = "cd{0}_{1}"
				};
				break;

			case "CD400":
			case "CD630":
				support = new SupportFunctions
				{
					DDNSSupported = false,
					DHCPOnByDefault = true,
					RtspUriPattern = "cd{0}_{1}"
				};
				break;

			case "CD630-4G":
				support = new SupportFunctions
				{
					DDNSSupported = false,
					LTESupported = true,
					DHCPOnByDefault = true,
					RtspUriPattern = "cd{0}_{1}"
				};
				break;

			case "AD103IPP":
			case "AD209IP":
			case "ADDI06P-3L":
			case "BVA1306MPA":
			case "DS03M(P)":
			case "DS05M(P)":
			case "DS06":
			case "DS06A(P)":
			case "DS06M":
			case "DS85006MP":
			case "DP303M":
			case "S03M":
			case "S06A":
			case "S06M":
			case "S06P":
			case "S06N":
				// This group has two-way audio and cloud settings, and DHCP stays off by default.
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					CloudSettingsSupported = true
				};
				break;

			case "DS07P-LP":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					CloudSettingsSupported = true,					
					DHCPOnByDefault = true
				};
				break;

			case "DKS15100":
			case "DKS15120":
			case "DKS15121":
			case "DKS15374":
			case "DKS15374_rev4.3.0":
			case "DKS850130_rev3.2.1":
			case "DKS850230_rev3.2.1":
			case "DKS850330_rev4.2.0":
			case "DKS850430_rev4.2.0":
			case "DKS850330_rev4.3.0":
			case "DKS850430_rev4.3.0":
			case "DSN06PS":
			case "DSN23215P":
			case "DSN23215PS":
			case "DC11EP":
				// These DKS models have two-way audio and DHCP but no cloud settings, unlike the
				// larger DKS group that follows.
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					DHCPOnByDefault = true					
				};
				break;

			case "DKS85012x_rev1.1":
			case "DKS85010x_rev1.2":
			case "DKS85010x_rev2.2":
			case "DKS85012x_rev2.2":
			case "DKS85010x_rev2.2.1":
			case "DKS85012x_rev2.2.1":
			case "DKS1510x_rev2.2":
			case "DKS1512x_rev2.2":
			case "DKS1510x_rev2.2.1":
			case "DKS1512x_rev2.2.1":
			case "DKS1510x_rev3.2.1":
			case "DKS1512x_rev3.2.1":
			case "DKS15104_rev5.2.6.8.1":
			case "DKS15124_rev5.2.6.8.1":
			case "DKS15124_rev5.2.6.8.3":
			case "DKS15134_rev5.2.6.8.1":
			case "DKS15134_rev5.2.6.8.3":
			case "DKS15103_rev5.2.7.0.1":
			case "DKS15123_rev5.2.7.0.1":
			case "DKS15123_rev5.2.7.0.3":
			case "DKS15133_rev5.2.7.0.1":
			case "DKS15133_rev5.2.7.0.3":
			case "DKS978968_rev5.2.8.2.1":
			case "DKS15103E_rev5.2.9.0.1":
			case "DKS15123E_rev5.2.9.0.1":
			case "DKS15123E_rev5.2.9.0.3":
			case "DKS15133E_rev5.2.9.0.1":
			case "DKS15133E_rev5.2.9.0.3":
			case "DKS910990_rev5.3.2":
			case "DKS15198_rev5.3.3.1.2":
			case "DKS15103E_rev5.3.3.0.1":
			case "DKS15123E_rev5.3.3.0.1":
			case "DKS15123E_rev5.3.3.0.2":
			case "DKS15133E_rev5.3.3.0.1":
			case "DKS15133E_rev5.3.3.0.2":
			case "DKS961981_rev5.3.7.0.2":
			case "DKS15103_rev5.3.7.0.1":
			case "DKS15123_rev5.3.7.0.1":
			case "DKS15123_rev5.3.7.0.2":
			case "DKS15133_rev5.3.7.0.1":
			case "DKS15133_rev5.3.7.0.2":
			case "DKS15103E_rev5.3.9.0.1":
			case "DKS15123E_rev5.3.9.0.1":
			case "DKS15123E_rev5.3.9.0.2":
			case "DKS15133E_rev5.3.9.0.1":
			case "DKS15133E_rev5.3.9.0.2":
			case "DKS20210_rev5.4.1.0.4":
			case "DKS20210E_rev5.4.3.0.4":
			case "DKS20210_rev5.4.7.0.4":
			case "DKS20210E_rev5.4.9.0.4":
			case "DKS20210-WIG_rev5.4.11.0.4":
			case "DKS20210_rev5.4.1":
			case "DKS20211_rev5.4.3.8.4":
			case "DKS20211_rev5.4.6.8.4":
			case "DKS20211_rev5.6.6.8.4":
			case "DKS15105_rev5.5.6.8.5":
			case "DKS15125_rev5.5.6.8.5":
			case "DKS15125_rev5.5.6.8.2":
			case "DKS15135_rev5.5.6.8.5":
			case "DKS15135_rev5.5.6.8.2":
			case "DKS977957_rev5.5.3.9.2":
			case "DKS977957_rev5.2.3.9.3":
				// Two-way audio, DHCP and cloud settings, the same for every listed revision
				// whatever the firmware.
				support = new SupportFunctions
				{
					CloudSettingsSupported = true,
					AudioInSupported = true,
					AudioOutSupported = true,					
					DHCPOnByDefault = true
				};				
				break;

			case "DKS15103_rev5.3.1.0.1":
			case "DKS15123_rev5.3.1.0.1":
			case "DKS15123_rev5.3.1.0.2":
			case "DKS15133_rev5.3.1.0.1":
			case "DKS15133_rev5.3.1.0.2":
				// Same model list with two outcomes by firmware: null or at least 3.5.0.0.2.25
				// adds CloudSettingsSupported, and older firmware gets the same set without it.
				// The same threshold chooses MifareCgi or RfidCgi in the RFID switch near the end,
				// so cloud settings and Mifare management arrive together.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.5.0.0.2.25"))
				{
					support = new SupportFunctions
					{
						CloudSettingsSupported = true,
						AudioInSupported = true,
						AudioOutSupported = true,
						DHCPOnByDefault = true
					};
				}
				else
				{
					support = new SupportFunctions
					{
						AudioInSupported = true,
						AudioOutSupported = true,
						DHCPOnByDefault = true
					};
				}				
				break;

			case "DK103(P)":
			case "DK103M":
				// DK103 models combine two-way audio with both LTE and WiFi but keep DHCP off by
				// default.
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					LTESupported = true,
					WiFiSupported = true
				};
				break;

			case "B12C":
			case "B1731C":
				// The B12C/B1731C variants differ only in audio output and in LTE versus WiFi: the
				// R suffix adds audio output and the W suffix swaps LTE for WiFi.
				support = new SupportFunctions
				{
					AudioInSupported = true,
					LTESupported = true
				};
				break;

			case "B12CR":
			case "B1731CR":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					LTESupported = true
				};
				break;

			case "B12CRW":
			case "B1731CRW":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					WiFiSupported = true
				};
				break;
				
			case "B12CW":
			case "B1731CW":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					WiFiSupported = true
				};
				break;

			case "B23510Z20":
			case "B55-3":
			case "B85-20":
			case "B85-20H":
			case "B85-20H2":
				// Full pan, tilt, zoom and both focus modes, with PTZ protocol settings updatable
				// but no PTZ protocol update flag.
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = true,
					UpdatePTZProtocolSettingsSupported = true
				};
				break;

			case "B55-3H":
			case "B55-5H":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					UpdatePTZProtocolSupported = true,
					UpdatePTZProtocolSettingsSupported = !(firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_16)
				};
				break;

			case "B56-20R":
			case "B56-30R":
			case "LTV-5CNSD20-Z20-RU":
			case "LTV-5CNSD20-Z33-RU":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					AutoFocusSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					ManualLightSupported = true,
					UpdatePTZProtocolSupported = true,
					UpdatePTZProtocolSettingsSupported = true
				};
				break;

			case "B57-30RW":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					BrushSupported = true,
					AutoStopBrushSupported = true,
					ManualLightSupported = true,
					UpdatePTZProtocolSupported = true,
					UpdatePTZProtocolSettingsSupported = true
				};
				break;

			case "B96-30":
			case "B96-30H":
				// Computed into a local with the same rule as B55-3H: unknown or
				// pre-FirmwareVersion3_16 firmware keeps PTZ protocol settings updatable.
				bool updatePTZProtocolSettingsSupported = !(firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_16);
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = true,
					UpdatePTZProtocolSupported = true,
					UpdatePTZProtocolSettingsSupported = updatePTZProtocolSettingsSupported
				};
				break;

			case "B89L2-5230Z40":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = true,
					BrushSupported = true,
					UpdatePTZProtocolSupported = true,
					UpdatePTZProtocolSettingsSupported = true
				};
				break;

			case "B-9xx":
			case "B-10xx":
			case "B-1011":
			case "B-1012":
			case "B-1014":
			case "B-1018":
			case "B1114":
			case "B101S(P)":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = true,
					BrushSupported = true,
					ManualLightSupported = true,
					UpdatePTZProtocolSupported = true,
					UpdatePTZProtocolSettingsSupported = true
				};
				break;

			case "B102S":
			case "B850102S":
				support = new SupportFunctions
				{
					LTESupported = true,
					WiFiSupported = true,
					AudioInSupported = true,
					AudioOutSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = true,
					BrushSupported = true,
					ManualLightSupported = true,
					UpdatePTZProtocolSupported = true,
					UpdatePTZProtocolSettingsSupported = true
				};

                // The model is checked again because both models share this case but have
                // different thresholds. Cloud settings need a known firmware at or above the
                // threshold, so null firmware leaves them off.
                if ((deviceModel == "B102S" && firmwareVersion != null && firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.4.18.12")) ||
                    (deviceModel == "B850102S" && firmwareVersion != null && firmwareVersion >= new BSeriesFirmwareVersion("3.1.1.4.4.18.12")))
                {
                    support.CloudSettingsSupported = true;
                }

				break;

			case "B-501C":
			case "B-502H":
			case "B-504C":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = true,
					BrushSupported = true,
					ManualLightSupported = true,
					UpdatePTZProtocolSettingsSupported = true
				};
				break;

			case "B130":
			case "B1510":
			case "B1510-4G":
			case "B1510DR":
			case "B1510DMR":
			case "B1710":
			case "B1710DR":
			case "B1710DMR":
			case "B1720":
			case "B2.920":
			case "B2.970F":
			case "B2.970":
			case "B2.980F":
			case "B2230":
			case "B2230-LP":
			case "B2250":
			case "B2530B":
			case "B2530DMR":
			case "B2710":
			case "B2710DR":
			case "B2710-4G":
			case "B2710DMR":
			case "B2720":
			case "B4230":
			case "B5650":
			case "BV2204DR":
			case "LTV-5CNM20-F28-RU":
			case "LTV-5CNS20-RU":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true
				};
				break;

			case "B1510RCVZ":
			case "B2230RVZ":
			case "B236518RVZ":
			case "B2710DVZ":
			case "B2710RCVZ":
			case "B2710RVZ":
			case "B2710RZx":
			case "B2710RZK":
			case "B2710RZQ":
			case "B2720RVZ":
			case "B2720DVZ":
			case "B2720RZx":
			case "NK54140R2":
				// Zoom-lens cameras with manual focus and no pan, tilt or autofocus, but with
				// updatable PTZ protocol settings. The next group is the same without that last
				// flag.
				support = new SupportFunctions
				{
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = false,
					UpdatePTZProtocolSettingsSupported = true
				};
				break;

			case "B2520DVZ":
			case "B2520RVZ":
			case "B2520RZK":
			case "B2520RZQ":
			case "B2530DVZ":
			case "B2530RVZ":
			case "B2530RVZ(2)":
			case "B2530RZK":
			case "B2530RZQ":
			case "B2530RZQ-LP":
			case "B5350RVZ(2)":
			case "LTV-5CNB20-M2812-F-RU":
			case "LTV-5CNB50-M2812-RU":
			case "LTV-5CND20-M2812-RU":
				support = new SupportFunctions
				{
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = false
				};
				break;

			case "B85(54)-x-IP2":
				support = new SupportFunctions
				{
					AudioInSupported = true,
					AudioOutSupported = true,
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = true,					
					UpdatePTZProtocolSettingsSupported = true
				};
				break;

			case "B4230RVZ":
			case "B4230RCVZ":
				support = new SupportFunctions
				{
					ZoomSupported = true,
					ManualFocusSupported = true
				};
				break;

			case "SM700":
			case "SM700-PS":
				// SM models have no video input, an empty RTSP pattern and no hardware title, but
				// have cloud settings and DHCP on by default. The W, NK55123B2 and SM710 variants
				// add WiFi.
				support = new SupportFunctions
				{
					CloudSettingsSupported = true,
					DHCPOnByDefault = true,
					HardwareTitleSupported = false,
					RtspUriPattern = "",
					VideoInSupported = false
				};
				break;

			case "SM700W":
			case "NK55123B2":
			case "SM710":
				support = new SupportFunctions
				{
					CloudSettingsSupported = true,
					DHCPOnByDefault = true,
					HardwareTitleSupported = false,
					RtspUriPattern = "",
					VideoInSupported = false,
					WiFiSupported = true
				};
				break;

			case "TFR50-202":			
				// Built from the plain constructor and then adjusted, so it keeps the baseline
				// video, DDNS, Ethernet and RTSP pattern. Its own changes are: audio input on, VPN
				// off, and DHCP on only when the firmware is null or at least the given TFR
				// version.
				support = new SupportFunctions();
				if (firmwareVersion == null || firmwareVersion >= new TFR.TFRFirmwareVersion("TFR50-202 - 4.1.4.0"))
					support.DHCPOnByDefault = true;
				support.HardwareTitleSupported = false;
				support.AudioInSupported = true;
				support.VPNSupported = false;
				break;

			case "TFR50-202RB":
			case "TFR70-202":
			case "TFR70-202RB":
			case "TFR70-210":
			case "TFR70-210-W":
			case "TFR80-210":
			case "TFR80-210-W":
			case "TFR80-210T1Q":
				// The other TFR models always default to DHCP, whatever the firmware, and have no
				// audio input.
				support = new SupportFunctions();
				support.DHCPOnByDefault = true;
				support.HardwareTitleSupported = false;
                support.VPNSupported = false;
                break;

			case "TFR80-210T1":
				support = new SupportFunctions();
				// Like TFR50-202 but with its own TFR version threshold, and without audio input.
				if (firmwareVersion == null || firmwareVersion >= new TFR.TFRFirmwareVersion("TFR80-210T1 - 1.1.12.0"))
					support.DHCPOnByDefault = true;
				support.HardwareTitleSupported = false;
                support.VPNSupported = false;
                break;

			case "UVC01":
				support = new SupportFunctions
				{
					PanSupported = true,
					TiltSupported = true,
					ZoomSupported = true,
					ManualFocusSupported = true,
					AutoFocusSupported = true
				};
				break;

			default:
				// Unknown and null models get only the constructor baseline: video, DDNS, Ethernet
				// and VPN on, everything else off.
				support = new SupportFunctions();
				break;
		}

		// Second pass: the motion detector protocol. It runs on the instance built above, and
		// models not listed here, including null, get SDK_CGIv1r1 from the default branch.
		switch (deviceModel)
		{
			case "B12CR":
			case "B12CRW":
			case "B1510DV":
			case "B1731CR":
			case "B1731CRW":
			case "B2230":
			case "B2230-LP":
			case "B23510Z20":
			case "B2520DVZ":
			case "B2520RV":
			case "B2520RVZ":
			case "B2520RZK":
			case "B2520RZQ":
			case "B2530B":
			case "B2530DMR":
			case "B2530DVZ":
			case "B2530RVZ":
			case "B2530RVZ(2)":
			case "B2530RZK":
			case "B2530RZQ":
			case "B2530RZQ-LP":
			case "B28325DV":
			case "B4230":
			case "B4230RVZ":
			case "B4230RCVZ":
			case "B55-5H":
			case "B56-20R":
			case "B56-30R":
			case "B57-30RW":
			case "B85-20H2":
			case "B89L2-5230Z40":
			case "BV2720RZKE":
			case "DKS15374":
			case "DKS1510x_rev2.2":
			case "DKS1512x_rev2.2":
			case "DKS1510x_rev2.2.1":
			case "DKS1512x_rev2.2.1":
			case "DKS1510x_rev3.2.1":
			case "DKS1512x_rev3.2.1":
			case "DKS15374_rev4.3.0":
			case "DKS15104_rev5.2.6.8.1":
			case "DKS15124_rev5.2.6.8.1":
			case "DKS15124_rev5.2.6.8.3":
			case "DKS15134_rev5.2.6.8.1":
			case "DKS15134_rev5.2.6.8.3":
			case "DKS15103_rev5.2.7.0.1":
			case "DKS15123_rev5.2.7.0.1":
			case "DKS15123_rev5.2.7.0.3":
			case "DKS15133_rev5.2.7.0.1":
			case "DKS15133_rev5.2.7.0.3":
			case "DKS15103E_rev5.2.9.0.1":
			case "DKS15123E_rev5.2.9.0.1":
			case "DKS15123E_rev5.2.9.0.3":
			case "DKS15133E_rev5.2.9.0.1":
			case "DKS15133E_rev5.2.9.0.3":
			case "DKS15103_rev5.3.1.0.1":
			case "DKS15123_rev5.3.1.0.1":
			case "DKS15123_rev5.3.1.0.2":
			case "DKS15133_rev5.3.1.0.1":
			case "DKS15133_rev5.3.1.0.2":
			case "DKS15103E_rev5.3.3.0.1":
			case "DKS15123E_rev5.3.3.0.1":
			case "DKS15123E_rev5.3.3.0.2":
			case "DKS15133E_rev5.3.3.0.1":
			case "DKS15133E_rev5.3.3.0.2":
			case "DKS15103_rev5.3.7.0.1":
			case "DKS15123_rev5.3.7.0.1":
			case "DKS15123_rev5.3.7.0.2":
			case "DKS15133_rev5.3.7.0.1":
			case "DKS15133_rev5.3.7.0.2":
			case "DKS15103E_rev5.3.9.0.1":
			case "DKS15123E_rev5.3.9.0.1":
			case "DKS15123E_rev5.3.9.0.2":
			case "DKS15133E_rev5.3.9.0.1":
			case "DKS15133E_rev5.3.9.0.2":
			case "DKS15105_rev5.5.6.8.5":
			case "DKS15125_rev5.5.6.8.5":
			case "DKS15125_rev5.5.6.8.2":
			case "DKS15135_rev5.5.6.8.5":
			case "DKS15135_rev5.5.6.8.2":
			case "DKS20210_rev5.4.1":
			case "DKS20210_rev5.4.1.0.4":
			case "DKS20210E_rev5.4.3.0.4":
			case "DKS20210_rev5.4.7.0.4":
			case "DKS20210E_rev5.4.9.0.4":
			case "DKS20210-WIG_rev5.4.11.0.4":
			case "DKS20211_rev5.4.3.8.4":
			case "DKS20211_rev5.4.6.8.4":
			case "DKS20211_rev5.6.6.8.4":
			case "DKS85012x_rev1.1":
			case "DKS85010x_rev1.2":
			case "DKS85010x_rev2.2":
			case "DKS85012x_rev2.2":
			case "DKS85010x_rev2.2.1":
			case "DKS85012x_rev2.2.1":
			case "DKS850130_rev3.2.1":
			case "DKS850230_rev3.2.1":
			case "DKS850330_rev4.2.0":
			case "DKS850430_rev4.2.0":
			case "DKS850330_rev4.3.0":
			case "DKS850430_rev4.3.0":
			case "DKS910990_rev5.3.2":
			case "DKS978968_rev5.2.8.2.1":
			case "DKS15198_rev5.3.3.1.2":
			case "DKS961981_rev5.3.7.0.2":
			case "NK54140R2":
			case "DKS977957_rev5.2.3.9.3":
			case "DKS977957_rev5.5.3.9.2":
			case "LTV-5CNB20-M2812-F-RU":
			case "LTV-5CND20-M2812-RU":
			case "LTV-5CNM20-F28-RU":
			case "LTV-5CNS20-RU":
			case "LTV-5CNSD20-Z20-RU":
			case "LTV-5CNSD20-Z33-RU":
				// This large group always uses CGIv2r1 for motion, whatever the firmware.
				support.MotionDetectorProtocol = MotionDetectorProtocol.CGIv2r1;
				break;

			case "B2710":
			case "B2710-4G":
			case "B2710DM":
			case "B2710DMR":
			case "B2710DR":
			case "B2710DV":
			case "B2710DVZ":
			case "B2710R":
			case "B2710RCVZ":
			case "B2710RV":
			case "B2710RVZ":
			case "B2710RZK":
			case "B2710RZQ":
			case "BV2204DR":
				// Only a known firmware at or above FirmwareVersion3_1_0_0_3_17 moves these models
				// to CGIv2r1; null or older firmware stays on SDK_CGIv1r1.
				if (firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_17)
					support.MotionDetectorProtocol = MotionDetectorProtocol.CGIv2r1;
				else
					support.MotionDetectorProtocol = MotionDetectorProtocol.SDK_CGIv1r1;
				break;

			case "AD103IPP":
			case "AD209IP":
			case "ADDI06P-3L":
			case "BVA1306MPA":			
			case "DK103(P)":
			case "DK103M":
			case "DKS15100":
			case "DKS15120":
			case "DKS15121":
			case "DS05M(P)":
			case "DS06":
			case "DS06A(P)":
			case "DS07P-LP":
			case "DS06M":
			case "DS85006MP":
			case "DSN06PS":
			case "DSN23215P":
			case "DSN23215PS":
			case "DP303M":
			case "S06A":
			case "S06P":
			case "S06M":
			case "S06N":
				// Door-station and intercom models using CGIv1r2 for motion regardless of
				// firmware.
				support.MotionDetectorProtocol = MotionDetectorProtocol.CGIv1r2;
				break;

			case "DS03M(P)":
			case "S03M":
				// Here null counts as new firmware: null or at least FirmwareVersion3Gen gives
				// CGIv1r2. Older firmware leaves motion Unsupported, which also makes
				// MotionDetectorSupported false.
				if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3Gen)
					support.MotionDetectorProtocol = MotionDetectorProtocol.CGIv1r2;
				else
					support.MotionDetectorProtocol = MotionDetectorProtocol.Unsupported;
				break;

			case "B102S":
			case "B850102S":
				support.MotionDetectorProtocol = MotionDetectorProtocol.CGIv1r2;
				break;

			case "B-1014":
				// B-1014 and B-10xx use SDK_SDKClear, which the SDK rewrite below leaves alone.
				support.MotionDetectorProtocol = MotionDetectorProtocol.SDK_SDKClear;
				break;

			case "B-1018":
			case "B1114":
				support.MotionDetectorProtocol = MotionDetectorProtocol.CGIv1r1;
				break;

			case "B-10xx":
				support.MotionDetectorProtocol = MotionDetectorProtocol.SDK_SDKClear;
				break;

			case "SM700":
			case "SM700-PS":
			case "SM700W":
			case "NK55123B2":
			case "SM710":
			case "TFR50-202":
			case "TFR50-202RB":
			case "TFR70-202":
			case "TFR70-202RB":
			case "TFR70-210":
			case "TFR70-210-W":
			case "TFR80-210T1":
			case "TFR80-210T1Q":
			case "TFR80-210":
			case "TFR80-210-W":
				// Unsupported here also shields these models from both type-based rewrites below.
				support.MotionDetectorProtocol = MotionDetectorProtocol.Unsupported;
				break;

			default:
				support.MotionDetectorProtocol = MotionDetectorProtocol.SDK_CGIv1r1;
				break;
		}

        // Корректирует протокол для камер с гибридным API CGIv1 и SDK
        if (typeof(CameraSDK).IsAssignableFrom(iamCameraType) && !support.MotionDetectorProtocol.In(MotionDetectorProtocol.SDK_SDKClear, MotionDetectorProtocol.Unsupported))
        {
            // Any protocol other than SDK_SDKClear and Unsupported becomes SDK_SDK when the camera
            // type is CameraSDK or derives from it. For example, B2710 with null firmware gets
            // SDK_CGIv1r1 above and SDK_SDK here.
            support.MotionDetectorProtocol = MotionDetectorProtocol.SDK_SDK;
        }

        // Runs after the SDK rewrite, so for a type assignable to both, CGIv1 wins. Unlike that
        // rule, this one also rewrites SDK_SDKClear and leaves only Unsupported untouched.
        if (typeof(CameraZenroRelSlim).IsAssignableFrom(iamCameraType) && support.MotionDetectorProtocol != MotionDetectorProtocol.Unsupported)
        {
            support.MotionDetectorProtocol = MotionDetectorProtocol.CGIv1;
        }

        // Defaults for the sensor and alarm properties, set before the third switch so that the
        // models it does not list keep them: sensors on, input detection SDK_CGIv1r1, and output
        // detection and call or lock alarms unsupported. For example, B130 ends with both sensor
        // flags true.
        support.SensorSupported = true;
		support.OutputSensorSupported = true;
		support.OutputSensorSettingsProtocol = OutputSensorSettingsProtocol.Unsupported;
		support.InputDetectorProtocol = InputDetectorProtocol.SDK_CGIv1r1;
		support.OutputDetectorProtocol = OutputDetectorProtocol.Unsupported;
		support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.Unsupported;
		support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.Unsupported;
		switch (deviceModel)
		{
			case "B12CR":
			case "B12CRW":
			case "B1731CR":
			case "B1731CRW":
			case "B2230":
			case "B2230-LP":
			case "B23510Z20":
			case "B4230":
			case "B57-30RW":
			case "B85-20H2":
			case "B89L2-5230Z40":
				// These models get CGIv2r1 input detection only; output detection and the call and
				// lock alarms stay Unsupported.
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv2r1;
				break;

			case "B55-5H":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;
				break;

			case "AD103IPP":
			case "AD209IP":
			case "ADDI06P-3L":
			case "BVA1306MPA":			
			case "DS05M(P)":
			case "DS06":
			case "DS06A(P)":
			case "DS07P-LP":
			case "DS06M":
			case "DS85006MP":
			case "DSN23215P":
			case "DSN23215PS":
			case "DP303M":
			case "S06A":
			case "S06P":
			case "S06M":
			case "S06N":
				// Full CGIv1r2 alarm set with ControllerCGI output sensor settings, independent of
				// firmware.
				support.OutputSensorSettingsProtocol = OutputSensorSettingsProtocol.ControllerCGI;
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv1r2;
				support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv1r2;
				support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv1r2;
				break;

			case "DSN06PS":
				// DSN06PS turns off output sensors and has no output detector or lock alarm, but
				// it does report call alarms.
				support.OutputSensorSupported = false;
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;				
				support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv1r2;
				break;

			case "DK103(P)":
				// ControllerCGI output settings need a known firmware at or above
				// FirmwareVersion3_1_0_0_2_18; null firmware leaves them Unsupported.
				if (firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_2_18)
					support.OutputSensorSettingsProtocol = OutputSensorSettingsProtocol.ControllerCGI;
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv1r2;
				break;

			case "DK103M":
				// With null firmware the output sensor settings stay Unsupported. API17 firmware
				// gets ControllerCGI at any version, and other platforms get it only from
				// FirmwareVersion3_1_0_0_2_18.
				if (firmwareVersion != null)
				{
					if (firmwareVersion.Platform == FirmwarePlatform.API17)
					{						
						support.OutputSensorSettingsProtocol = OutputSensorSettingsProtocol.ControllerCGI;
					}
					else if (firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_2_18)
					{						
						support.OutputSensorSettingsProtocol = OutputSensorSettingsProtocol.ControllerCGI;
					}
				}
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv1r2;
				break;

			case "DS03M(P)":
			case "S03M":
				// Unlike DK103, null firmware counts as new here and gets ControllerCGI.
				if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3Gen)
					support.OutputSensorSettingsProtocol = OutputSensorSettingsProtocol.ControllerCGI;
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv1r2;
				break;

			case "DKS15100":
			case "DKS15120":
			case "DKS15121":
				// Input sensors off and input detection Unsupported, while output sensors stay on;
				// the output detector keeps the Unsupported default.
				support.SensorSupported = false;
				support.OutputSensorSupported = true;
				support.InputDetectorProtocol = InputDetectorProtocol.Unsupported;
				break;

			case "DKS15374":
			case "DKS1510x_rev2.2":
			case "DKS1512x_rev2.2":
			case "DKS1510x_rev2.2.1":
			case "DKS1512x_rev2.2.1":
			case "DKS1510x_rev3.2.1":
			case "DKS1512x_rev3.2.1":
			case "DKS15374_rev4.3.0":
			case "DKS15104_rev5.2.6.8.1":
			case "DKS15124_rev5.2.6.8.1":
			case "DKS15124_rev5.2.6.8.3":
			case "DKS15134_rev5.2.6.8.1":
			case "DKS15134_rev5.2.6.8.3":
			case "DKS15103_rev5.2.7.0.1":
			case "DKS15123_rev5.2.7.0.1":
			case "DKS15123_rev5.2.7.0.3":
			case "DKS15133_rev5.2.7.0.1":
			case "DKS15133_rev5.2.7.0.3":
			case "DKS15103E_rev5.2.9.0.1":
			case "DKS15123E_rev5.2.9.0.1":
			case "DKS15123E_rev5.2.9.0.3":
			case "DKS15133E_rev5.2.9.0.1":
			case "DKS15133E_rev5.2.9.0.3":
			case "DKS15103_rev5.3.1.0.1":
			case "DKS15123_rev5.3.1.0.1":
			case "DKS15123_rev5.3.1.0.2":
			case "DKS15133_rev5.3.1.0.1":
			case "DKS15133_rev5.3.1.0.2":
			case "DKS15103E_rev5.3.3.0.1":
			case "DKS15123E_rev5.3.3.0.1":
			case "DKS15123E_rev5.3.3.0.2":
			case "DKS15133E_rev5.3.3.0.1":
			case "DKS15133E_rev5.3.3.0.2":
			case "DKS15103_rev5.3.7.0.1":
			case "DKS15123_rev5.3.7.0.1":
			case "DKS15123_rev5.3.7.0.2":
			case "DKS15133_rev5.3.7.0.1":
			case "DKS15133_rev5.3.7.0.2":
			case "DKS15103E_rev5.3.9.0.1":
			case "DKS15123E_rev5.3.9.0.1":
			case "DKS15123E_rev5.3.9.0.2":
			case "DKS15133E_rev5.3.9.0.1":
			case "DKS15133E_rev5.3.9.0.2":
			case "DKS15105_rev5.5.6.8.5":
			case "DKS15125_rev5.5.6.8.5":
			case "DKS15125_rev5.5.6.8.2":
			case "DKS15135_rev5.5.6.8.5":
			case "DKS15135_rev5.5.6.8.2":
			case "DKS20210_rev5.4.1":
			case "DKS20210_rev5.4.1.0.4":
			case "DKS20210E_rev5.4.3.0.4":
			case "DKS20210_rev5.4.7.0.4":
			case "DKS20210E_rev5.4.9.0.4":
			case "DKS20210-WIG_rev5.4.11.0.4":
			case "DKS20211_rev5.4.3.8.4":
			case "DKS20211_rev5.4.6.8.4":
			case "DKS20211_rev5.6.6.8.4":
			case "DKS850130_rev3.2.1":
			case "DKS850230_rev3.2.1":
			case "DKS850330_rev4.2.0":
			case "DKS850430_rev4.2.0":
			case "DKS850330_rev4.3.0":
			case "DKS850430_rev4.3.0":
			case "DKS910990_rev5.3.2":
			case "DKS978968_rev5.2.8.2.1":
			case "DKS15198_rev5.3.3.1.2":
			case "DKS961981_rev5.3.7.0.2":
			case "DKS977957_rev5.2.3.9.3":
			case "DKS977957_rev5.5.3.9.2":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv2r1;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv2r1;
				// Only a known API17 firmware at or below 3.3.0.0.3.17.18 uses the
				// FilterByAlarmType variants. The bound is inclusive, so exactly that build still
				// filters. Null firmware, other platforms and later API17 builds use plain
				// CGIv2r1.
				if (firmwareVersion != null && (
					firmwareVersion.Platform == FirmwarePlatform.API17 && firmwareVersion <= new BSeriesFirmwareVersion("3.3.0.0.3.17.18")))
				{
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1FilterByAlarmType;
					support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv2r1FilterByAlarmType;
				}
				else
				{
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1;
					support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv2r1;
				}
				break;

			case "DKS85012x_rev1.1":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv2r1;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv2r1;
				// The opposite direction from the block above: null or at least 3.1.1.4.3.18.21
				// gives plain CGIv2r1, and older known firmware filters by alarm type.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.1.4.3.18.21"))
				{
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1;
					support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv2r1;
				}
				else
				{
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1FilterByAlarmType;
					support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv2r1FilterByAlarmType;
				}
				break;

			case "DKS85010x_rev1.2":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv2r1;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv2r1;
				// Same rule with this model's own threshold, 3.1.1.4.3.17.13.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.1.4.3.17.13"))
				{
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1;
					support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv2r1;
				}
				else
				{
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1FilterByAlarmType;
					support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv2r1FilterByAlarmType;
				}
				break;

			case "DKS85010x_rev2.2":
			case "DKS85012x_rev2.2":
			case "DKS85010x_rev2.2.1":
			case "DKS85012x_rev2.2.1":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv2r1;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv2r1;
				// Same rule for the rev2.2 and rev2.2.1 variants, with 3.2.1.4.3.17.35 as the
				// cut-off.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.2.1.4.3.17.35"))
				{
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1;
					support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv2r1;
				}
				else
				{
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1FilterByAlarmType;
					support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.CGIv2r1FilterByAlarmType;
				}
				break;

			case "B102S":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;
				// Null or at least 3.1.0.0.4.18 gets CGIv2r1 call alarms, and older firmware gets
				// CGIv1r2FilterByAlarmIndex. Null counts as new here, while the cloud check in the
				// first switch needs a known version.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.4.18"))
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1;
				else
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv1r2FilterByAlarmIndex;
				// B102S and B850102S are the only models that report multiple sensors.
				support.MultipleSensorSupported = true;
				break;

			case "B850102S":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.1.4.4.18.12"))
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv2r1;
				else
					support.IncomingCallAlarmProtocol = IncomingCallAlarmProtocol.CGIv1r2FilterByAlarmIndex;
				support.MultipleSensorSupported = true;
				break;

			case "B-1014":
				support.InputDetectorProtocol = InputDetectorProtocol.SDK_SDKClear;
				break;

			case "B-1018":
			case "B1114":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r1;
				break;

			case "B-10xx":
				support.InputDetectorProtocol = InputDetectorProtocol.SDK_SDKClear;
				break;

			case "B2530B":
			case "B2530RZQ-LP":
			case "B56-20R":
			case "B56-30R":
			case "LTV-5CNS20-RU":
			case "LTV-5CNSD20-Z20-RU":
			case "LTV-5CNSD20-Z33-RU":
				support.InputDetectorProtocol = InputDetectorProtocol.CGIv1r2;
				support.OutputDetectorProtocol = OutputDetectorProtocol.CGIv1r2;
				break;

			case "B2710":
			case "B2710-4G":
			case "B2710DR":
			case "BV2204DR":
				// Only a known firmware at or above FirmwareVersion3_1_0_0_3_17 moves input
				// detection to CGIv2r1; otherwise the SDK_CGIv1r1 default stays, and an SDK camera
				// type may rewrite it below.
				if (firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_17)
					support.InputDetectorProtocol = InputDetectorProtocol.CGIv2r1;
				break;

			case "TFR50-202":
			case "TFR50-202RB":
			case "TFR70-202":
			case "TFR70-202RB":
			case "TFR70-210":
			case "TFR70-210-W":
			case "TFR80-210T1":
			case "TFR80-210T1Q":
			case "TFR80-210":
			case "TFR80-210-W":
				// TFR devices have no input sensors but report lock-open alarms through the TFR
				// protocol.
				support.SensorSupported = false;
				support.InputDetectorProtocol = InputDetectorProtocol.Unsupported;
				support.LockOpenAlarmProtocol = LockOpenAlarmProtocol.TFR;
				break;

			case "B1210R":
			case "B1210DM":
			case "B12C":
			case "B12CW":
			case "B1510DMR":
			case "B1510DV":
			case "B1510RCVZ":
			case "B1510RV":
			case "B1710DM":
			case "B1710RV":
			case "B1710DV":
			case "B1710DMR":
			case "B1731C":
			case "B1731CW":
			case "B1731DM":
			case "B2230RVZ":
			case "B236518RV":
			case "B236518RVZ":
			case "B2520DVZ":
			case "B2520RV":
			case "B2520RVZ":
			case "B2520RZK":
			case "B2520RZQ":
			case "B2530DMR":
			case "B2530DVZ":
			case "B2530RVZ":
			case "B2530RVZ(2)":
			case "B2530RZK":
			case "B2530RZQ":
			case "B2710DM":
			case "B2710DV":
			case "B2710R":
			case "B2710RV":
			case "B2710DMR":
			case "B2720RV":
			case "B2720DV":
			case "B2710DVZ":
			case "B2710RCVZ":
			case "B2710RVZ":
			case "B2710RZx":
			case "B2710RZK":
			case "B2710RZQ":
			case "B2720RVZ":
			case "B2720DVZ":
			case "B2720RZx":
			case "B28325DV":
			case "B28325R2":
			case "B4230RVZ":
			case "B4230RCVZ":
			case "B5350RVZ(2)":
			case "BV2720RZKE":
			case "CD300":
			case "CD310":
			case "CD320":
			case "CD330":
			case "CD400":
			case "CD630":
			case "CD630-4G":
			case "LTV-5CNB20-M2812-F-RU":
			case "LTV-5CNB50-M2812-RU":
			case "LTV-5CND20-M2812-RU":
			case "LTV-5CNM20-F28-RU":
			case "NK54140R2":
			case "SM700":
			case "SM700-PS":
			case "SM700W":
			case "NK55123B2":
			case "SM710":
				// Models with no alarm inputs or outputs: both sensor flags go off and input
				// detection becomes Unsupported, which also exempts them from the SDK rewrite
				// below.
				support.SensorSupported = false;
				support.OutputSensorSupported = false;
				support.InputDetectorProtocol = InputDetectorProtocol.Unsupported;
				break;
		}

		// Корректирует протокол для камер с гибридным API CGIv1 и SDK
		if (typeof(CameraSDK).IsAssignableFrom(iamCameraType) && !support.InputDetectorProtocol.In(InputDetectorProtocol.SDK_SDKClear, InputDetectorProtocol.Unsupported))
        {
            // Same hybrid rule as for motion, placed after the third switch so that per-model
            // input protocols are rewritten as well; no CameraZenroRelSlim rule follows for input
            // detection.
            support.InputDetectorProtocol = InputDetectorProtocol.SDK_SDK;
        }

        switch (deviceModel)
        {
            case "CD310":
		    case "CD330":
                // The comparison is strict: the firmware must be newer than
                // FirmwareVersionCD1_0_0_0_3_18 to get CGIv2. Null also gets CGIv2, and exactly
                // that version or older gets CGI_CGIv24. Every other model has no PIR detector.
                support.PirDetectorProtocol = (firmwareVersion == null || BCamModels.FirmwareVersionCD1_0_0_0_3_18 < firmwareVersion) ?
                    PirDetectorProtocol.CGIv2 : PirDetectorProtocol.CGI_CGIv24;
                break;

            default:
                support.PirDetectorProtocol = PirDetectorProtocol.Unsupported;
                break;
        }

        switch (deviceModel)
        {
            case "TFR80-210T1":
            case "TFR80-210T1Q":
                // Only TFR80-210T1 and TFR80-210T1Q report high-temperature alarms.
                support.HighTemperatureAlarmProtocol = HighTemperatureAlarmProtocol.TFR;
                break;

            default:
                support.HighTemperatureAlarmProtocol = HighTemperatureAlarmProtocol.Unsupported;
                break;
        }        

		// Needs AudioOutSupported from the first switch; when it is false, AudioOutProtocol is
		// never assigned and keeps its zero enum value. Models with audio output that are not
		// listed fall to SDK.
		if (support.AudioOutSupported)
		{
			switch (deviceModel)
			{				
				case "B56-20R":
				case "B56-30R":
				case "B57-30RW":
				case "DKS15120":
				case "DKS15374":
				case "DKS15104_rev5.2.6.8.1":
				case "DKS15124_rev5.2.6.8.1":
				case "DKS15124_rev5.2.6.8.3":
				case "DKS15134_rev5.2.6.8.1":
				case "DKS15134_rev5.2.6.8.3":
				case "DKS15103_rev5.2.7.0.1":
				case "DKS15123_rev5.2.7.0.1":
				case "DKS15123_rev5.2.7.0.3":
				case "DKS15133_rev5.2.7.0.1":
				case "DKS15133_rev5.2.7.0.3":
				case "DKS15103E_rev5.2.9.0.1":
				case "DKS15123E_rev5.2.9.0.1":
				case "DKS15123E_rev5.2.9.0.3":
				case "DKS15133E_rev5.2.9.0.1":
				case "DKS15133E_rev5.2.9.0.3":				
				case "DKS15103E_rev5.3.3.0.1":
				case "DKS15123E_rev5.3.3.0.1":
				case "DKS15123E_rev5.3.3.0.2":
				case "DKS15133E_rev5.3.3.0.1":
				case "DKS15133E_rev5.3.3.0.2":
				case "DKS15103_rev5.3.7.0.1":
				case "DKS15123_rev5.3.7.0.1":
				case "DKS15123_rev5.3.7.0.2":
				case "DKS15133_rev5.3.7.0.1":
				case "DKS15133_rev5.3.7.0.2":
				case "DKS15103E_rev5.3.9.0.1":
				case "DKS15123E_rev5.3.9.0.1":
				case "DKS15123E_rev5.3.9.0.2":
				case "DKS15133E_rev5.3.9.0.1":
				case "DKS15133E_rev5.3.9.0.2":
				case "DKS15105_rev5.5.6.8.5":
				case "DKS15125_rev5.5.6.8.5":
				case "DKS15125_rev5.5.6.8.2":
				case "DKS15135_rev5.5.6.8.5":
				case "DKS15135_rev5.5.6.8.2":
				case "DKS20210_rev5.4.1":
				case "DKS20210_rev5.4.1.0.4":
				case "DKS20210E_rev5.4.3.0.4":
				case "DKS20210_rev5.4.7.0.4":
				case "DKS20210E_rev5.4.9.0.4":
				case "DKS20210-WIG_rev5.4.11.0.4":
				case "DKS20211_rev5.4.3.8.4":
				case "DKS20211_rev5.4.6.8.4":
				case "DKS85012x_rev1.1":
				case "DKS85010x_rev1.2":
				case "DKS977957_rev5.2.3.9.3":
				case "DKS977957_rev5.5.3.9.2":
				case "DKS20211_rev5.6.6.8.4":
				case "LTV-5CNSD20-Z20-RU":
				case "LTV-5CNSD20-Z33-RU":
					// CGIv2 audio output open to all users, with no firmware condition.
					support.AudioOutProtocol = AudioOutProtocol.CGIv2AllUsers;
					break;

				case "B12CR":
				case "B12CRW":
				case "B1731CR":
				case "B1731CRW":
				case "B2230":
				case "B2230-LP":
				case "B23510Z20":
				case "B85-20H2":
					// CGIv2 audio output restricted to administrators, with no firmware condition.
					support.AudioOutProtocol = AudioOutProtocol.CGIv2AdminOnly;
					break;				

				case "B1510DR":
				case "B1510DMR":
					// Needs a known API18 firmware at or above FirmwareVersion3_1_0_1_5_18; any
					// other platform, an older build or null firmware uses SDK.
					if (firmwareVersion != null && firmwareVersion.Platform == FirmwarePlatform.API18 && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_5_18)
						support.AudioOutProtocol = AudioOutProtocol.CGIv2AdminOnly;
					else
						support.AudioOutProtocol = AudioOutProtocol.SDK;
					break;

				case "B2710":
				case "B2710-4G":
				case "B2710DR":
				case "B2710DMR":
				case "BV2204DR":
					// Same shape, but for API17 firmware at or above FirmwareVersion3_1_0_0_3_17.
					if (firmwareVersion != null && firmwareVersion.Platform == FirmwarePlatform.API17 && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_17)
						support.AudioOutProtocol = AudioOutProtocol.CGIv2AdminOnly;
					else
						support.AudioOutProtocol = AudioOutProtocol.SDK;
					break;

				case "CD310":
				case "CD330":					
					support.AudioOutProtocol = AudioOutProtocol.CGIv1AllUsers;
					break;

				case "DKS15100":
				case "DKS15121":
				case "DKS1510x_rev2.2":
				case "DKS1512x_rev2.2":
				case "DKS1510x_rev2.2.1":
				case "DKS1512x_rev2.2.1":
				case "DKS1510x_rev3.2.1":
				case "DKS1512x_rev3.2.1":
				case "DKS15374_rev4.3.0":
				case "DKS15103_rev5.3.1.0.1":
				case "DKS15123_rev5.3.1.0.1":
				case "DKS15123_rev5.3.1.0.2":
				case "DKS15133_rev5.3.1.0.1":
				case "DKS15133_rev5.3.1.0.2":				
				case "DKS15198_rev5.3.3.1.2":
				case "DKS85010x_rev2.2":
				case "DKS85012x_rev2.2":
				case "DKS85010x_rev2.2.1":
				case "DKS85012x_rev2.2.1":
				case "DKS850130_rev3.2.1":
				case "DKS850230_rev3.2.1":
				case "DKS850330_rev4.2.0":
				case "DKS850430_rev4.2.0":
				case "DKS850330_rev4.3.0":
				case "DKS850430_rev4.3.0":
				case "DKS910990_rev5.3.2":
				case "DKS978968_rev5.2.8.2.1":
				case "DKS961981_rev5.3.7.0.2":
					// CGIv1 audio output limited to administrators for these DKS revisions,
					// whatever the firmware.
					support.AudioOutProtocol = AudioOutProtocol.CGIv1AdminOnly;
					break;

				case "AD103IPP":
				case "ADDI06P-3L":
				case "DS03M(P)":
				case "DS05M(P)":
				case "DS06":
				case "DS06M":				
				case "S06A":					
					// Three tiers on API18: CGIv2AllUsers from FirmwareVersion3_1_0_0_6_18,
					// CGIv1AdminOnly from FirmwareVersion3_1_0_0_4_18 up to that, and SDK below
					// it. Other platforms and null firmware also use SDK.
					if (firmwareVersion != null && firmwareVersion.Platform == FirmwarePlatform.API18 && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_4_18)
					{
						if (firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_6_18)
							support.AudioOutProtocol = AudioOutProtocol.CGIv2AllUsers;
						else
							support.AudioOutProtocol = AudioOutProtocol.CGIv1AdminOnly;
					}
					else
					{
						support.AudioOutProtocol = AudioOutProtocol.SDK;
					}
					break;

				case "DS06A(P)":
					if (firmwareVersion != null)
					{
						// API25 firmware gets CGIv2AllUsers at any version, API18 follows the same
						// three tiers as the group above, and other platforms and null firmware
						// use SDK.
						if (firmwareVersion.Platform == FirmwarePlatform.API25)
						{
							support.AudioOutProtocol = AudioOutProtocol.CGIv2AllUsers;					
						}
						else if (firmwareVersion.Platform == FirmwarePlatform.API18)
						{
							if (firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_4_18)
							{
								if (firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_6_18)
									support.AudioOutProtocol = AudioOutProtocol.CGIv2AllUsers;
								else
									support.AudioOutProtocol = AudioOutProtocol.CGIv1AdminOnly;
							}
							else
							{
								support.AudioOutProtocol = AudioOutProtocol.SDK;
							}
						}
						else
						{
							support.AudioOutProtocol = AudioOutProtocol.SDK;
						}
					}
					else
					{
						support.AudioOutProtocol = AudioOutProtocol.SDK;
					}
					break;

				case "BVA1306MPA":
				case "DS85006MP":
				case "DSN06PS":
				case "DP303M":					
					support.AudioOutProtocol = AudioOutProtocol.CGIv2AllUsers;
					break;

				case "TFR50-202":
				case "TFR50-202RB":
				case "TFR70-202":
				case "TFR70-202RB":
				case "TFR70-210":
				case "TFR70-210-W":
				case "TFR80-210T1":
				case "TFR80-210T1Q":
				case "TFR80-210":
				case "TFR80-210-W":
					support.AudioOutProtocol = AudioOutProtocol.Unsupported;
					break;

				default:
					support.AudioOutProtocol = AudioOutProtocol.SDK;
					break;
			}
		}

		if (deviceModel != null)
        {
            // Model-based starting value, skipped for a null model. B-9xx, B-1014 and SM series
            // get SDK, and every other model gets CGIv1 until the firmware block below may upgrade
            // it.
            support.ImageGettingProtocol = (deviceModel.In("B-9xx", "B-1014") || BCamModels.IsSMSeries(deviceModel)) ?
                ImageGettingProtocol.SDK : ImageGettingProtocol.CGIv1;
        }

		// Firmware can only move the result to CGIv2AdminOnly, and nothing in this block moves it
		// back. API17 and API19 use one threshold for all models, API18 varies by model, and API25
		// and API27 apply only to listed models at any version. Other platforms change nothing.
		if (firmwareVersion != null)
		{
			switch (firmwareVersion.Platform)
			{
				case FirmwarePlatform.API17:
					// Any model on API17 firmware at or above 3.1.0.0.3.17.46 switches to
					// CGIv2AdminOnly.
					if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.3.17.46"))
						support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
					break;

				case FirmwarePlatform.API18:
					switch (deviceModel)
					{
						case "CD300":
						case "CD400":
						case "CD310":
						case "CD320":
						case "CD330":
						case "CD630":
						case "CD630-4G":
							// CD models compare against a CD-prefixed version string rather than
							// the numeric thresholds used elsewhere.
							if (firmwareVersion >= new BSeriesFirmwareVersion("CD1.0.0.0.4.18.7"))
								support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
							break;

						case "DS06M":
						case "DS03M(P)":
						case "DS05M(P)":
						case "DS06A(P)":
						case "DS06":
						case "S06A":
							if (firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_6_18)
								support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
							break;

						case "BVA1306MPA":
						case "DSN06PS":
							// These models get CGIv2AdminOnly on any API18 firmware.
							support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
							break;

						case "DP303M":
							support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
							break;

						default:
							// Other API18 models need at least 3.1.0.1.5.18.99. For example, a
							// B1510DR on that build or later moves from CGIv1 to CGIv2AdminOnly.
							if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.1.5.18.99"))
								support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
							break;
					}
					break;

				case FirmwarePlatform.API19:
					if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.2.19.73"))
						support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
					break;

				case FirmwarePlatform.API25:
					// On API25 only these three models are upgraded; any other model keeps the
					// model-based value.
					switch (deviceModel)
					{
						case "BVA1306MPA":
						case "DS85006MP":
						case "DS06A(P)":
							support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
							break;
					}
					break;

				case FirmwarePlatform.API27:
					if (deviceModel == "DS07P-LP")
						support.ImageGettingProtocol = ImageGettingProtocol.CGIv2AdminOnly;
					break;
			}
		}

		// Placed after the firmware block, so TFR models end up Unsupported whatever their
		// firmware says.
		if (BCamModels.IsTFRSeries(deviceModel))
			support.ImageGettingProtocol = ImageGettingProtocol.Unsupported;

		// The settings-protocol chains below share one order: null model, then TFR series, then
		// SDK devices per BCamModels.IsDeviceSDK, else CGI. The first match wins, so a model
		// matching both TFR and SDK takes the TFR branch.
		if (deviceModel == null)
			support.UserOptionsProtocol = UserOptionsProtocol.Unsupported;
		else if (BCamModels.IsTFRSeries(deviceModel))
			support.UserOptionsProtocol = UserOptionsProtocol.Unsupported;
		else if (BCamModels.IsDeviceSDK(deviceModel))
			support.UserOptionsProtocol = UserOptionsProtocol.SDK;
		else
			support.UserOptionsProtocol = UserOptionsProtocol.CGIv1;

		switch (deviceModel)
		{
			case "DKS20210_rev5.4.1.0.4":
			case "DKS20210_rev5.4.7.0.4":
			case "DKS20211_rev5.4.3.8.4":
			case "DKS20211_rev5.4.6.8.4":
			case "DKS20211_rev5.6.6.8.4":
			case "DKS20210E_rev5.4.3.0.4":
			case "DKS20210E_rev5.4.9.0.4":
			case "DKS20210-WIG_rev5.4.11.0.4":
				// Only these DKS20210 and DKS20211 revisions require strong passwords; every other
				// model keeps false.
				support.StrongPasswordRequired = true;
				break;
		}

		if (deviceModel == null)
			support.DateTimeProtocol = DateTimeProtocol.Unsupported;
		else if (BCamModels.IsTFRSeries(deviceModel))
			support.DateTimeProtocol = DateTimeProtocol.TFR;
		else if (BCamModels.IsDeviceSDK(deviceModel))
			support.DateTimeProtocol = DateTimeProtocol.SDK;
		else
			support.DateTimeProtocol = DateTimeProtocol.CGI;

		// For image options only, SM series is excluded alongside TFR.
		if (deviceModel == null)
			support.ImageOptionsProtocol = ImageOptionsProtocol.Unsupported;
		else if (BCamModels.IsTFRSeries(deviceModel) || BCamModels.IsSMSeries(deviceModel))
			support.ImageOptionsProtocol = ImageOptionsProtocol.Unsupported;
		else if (BCamModels.IsDeviceSDK(deviceModel))
			support.ImageOptionsProtocol = ImageOptionsProtocol.SDK;
		else
			support.ImageOptionsProtocol = ImageOptionsProtocol.CGI;

		if (deviceModel == null)
			support.NetworkOptionsProtocol = NetworkOptionsProtocol.Unsupported;
		else if (BCamModels.IsTFRSeries(deviceModel))
			support.NetworkOptionsProtocol = NetworkOptionsProtocol.TFR;
		else if (BCamModels.IsDeviceSDK(deviceModel))
			support.NetworkOptionsProtocol = NetworkOptionsProtocol.SDK;
		else
			support.NetworkOptionsProtocol = NetworkOptionsProtocol.CGI;

		if (deviceModel == null)
			support.PTZConfigProtocol = PTZConfigProtocol.Unsupported;
		else if (BCamModels.IsTFRSeries(deviceModel))
			support.PTZConfigProtocol = PTZConfigProtocol.Unsupported;
		else if (BCamModels.IsDeviceSDK(deviceModel))
			support.PTZConfigProtocol = PTZConfigProtocol.SDK;
		else
			support.PTZConfigProtocol = PTZConfigProtocol.CGI;

		// The order differs here: SDK devices and SM series become Unsupported before the TFR
		// check, so a model matching both SDK and TFR is Unsupported rather than TFR.
		if (deviceModel == null || BCamModels.IsDeviceSDK(deviceModel) || BCamModels.IsSMSeries(deviceModel))
			support.RTSPConfigProtocol = RTSPConfigProtocol.Unsupported;
		else if (BCamModels.IsTFRSeries(deviceModel))
			support.RTSPConfigProtocol = RTSPConfigProtocol.TFR;
		else
			support.RTSPConfigProtocol = RTSPConfigProtocol.CGI;

		if (deviceModel == null)
			support.VideoConfigProtocol = VideoConfigProtocol.Unsupported;
		else if (BCamModels.IsTFRSeries(deviceModel))
			support.VideoConfigProtocol = VideoConfigProtocol.TFR;
		else if (BCamModels.IsDeviceSDK(deviceModel))
			support.VideoConfigProtocol = VideoConfigProtocol.SDK;
		else
			support.VideoConfigProtocol = VideoConfigProtocol.CGI;

		// Reads AudioInSupported from the first switch, so it must stay after that switch.
		// Short-circuiting means IsTFRSeries only sees a non-null model in this condition.
		if (deviceModel == null || !support.AudioInSupported || BCamModels.IsTFRSeries(deviceModel))
			support.AudioSettingsProtocol = AudioSettingsProtocol.Unsupported;
		else if (BCamModels.IsDeviceSDK(deviceModel))
			support.AudioSettingsProtocol = AudioSettingsProtocol.SDK;
		else
			support.AudioSettingsProtocol = AudioSettingsProtocol.CGIv1;

		if (deviceModel == null)
			support.SystemConfigProtocol = SystemConfigProtocol.Unsupported;
		else if (BCamModels.IsTFRSeries(deviceModel))
			support.SystemConfigProtocol = SystemConfigProtocol.TFR;
		else if (BCamModels.IsDeviceSDK(deviceModel))
			support.SystemConfigProtocol = SystemConfigProtocol.SDK;
		else
			support.SystemConfigProtocol = SystemConfigProtocol.CGI;

		// Export and import protocols are set only when the firmware is known; with null firmware,
		// and for unlisted models, both keep their zero enum values. Every listed model gets
		// export CGIv2 and import CGIv1.
		if (firmwareVersion != null)
		{
			switch (deviceModel)
			{
				case "B2520DVZ":
				case "B2520RVZ":
				case "B2530DVZ":
				case "B2530RVZ":
				case "B2520RZK":
				case "B2520RZQ":
				case "B2530RZK":
				case "B2530RZQ":
				case "B2530DMR":
				case "B2520RV":
				case "B56-30R":
				case "B56-20R":
				case "B2530B":
				case "B2530RVZ(2)":
				case "B2530RZQ-LP":
				case "LTV-5CNB20-M2812-F-RU":
				case "LTV-5CND20-M2812-RU":
				case "LTV-5CNM20-F28-RU":
				case "LTV-5CNS20-RU":
				case "LTV-5CNSD20-Z20-RU":
				case "LTV-5CNSD20-Z33-RU":
					support.DeviceSettingsExportProtocol = DeviceSettingsExportProtocol.CGIv2;
					support.DeviceSettingsImportProtocol = DeviceSettingsImportProtocol.CGIv1;
					break;

				case "BV2204DR":
				case "B2710DR":
					support.DeviceSettingsExportProtocol = DeviceSettingsExportProtocol.CGIv2;
					support.DeviceSettingsImportProtocol = DeviceSettingsImportProtocol.CGIv1;
					break;

				case "BV2720RZKE":
					// BV2720RZKE additionally needs firmware at or above 3.1.0.0.1.25.2.
					if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.1.25.2"))
					{
						support.DeviceSettingsExportProtocol = DeviceSettingsExportProtocol.CGIv2;
						support.DeviceSettingsImportProtocol = DeviceSettingsImportProtocol.CGIv1;
					}
					break;
			}
		}

		// SDK devices and a null model get no HTTP authentication. B2720 series, B1000 server
		// models, and firmware whose Levels[0] is 2 or less use URL authentication, and everything
		// else uses Basic or Digest. For example, a non-SDK model with Levels[0] of 3 gets
		// BasicOrDigest.
		if (deviceModel == null || BCamModels.IsDeviceSDK(deviceModel))
			support.HttpAuthenticationProtocol = HttpAuthenticationProtocol.Unsupported;
		else if (deviceModel.In(BCamModels.B2720Series) ||
					deviceModel.In(BCamModels.B1000Server) ||
					(firmwareVersion != null && firmwareVersion.Levels[0] <= 2))
			support.HttpAuthenticationProtocol = HttpAuthenticationProtocol.Url;
		else
			support.HttpAuthenticationProtocol = HttpAuthenticationProtocol.BasicOrDigest;

		if (deviceModel == "B12CR")
			support.MaxParallelLoadCountSDRecord = 1;
		else
			support.MaxParallelLoadCountSDRecord = 2;

		// Sets the RFID management protocol, the cipher manager flag and the key type list. The
		// Mifare groups differ only in ProtectedModeSupport and in the second RfidKeyTypeSettings
		// argument: 14 for EV1, EV2 and SL3 with 8 for SL1, or 8 for all four in the
		// DKS20210/DKS20211 group.
		switch (deviceModel)
		{
			case "DKS15104_rev5.2.6.8.1":
			case "DKS15124_rev5.2.6.8.1":
			case "DKS15124_rev5.2.6.8.3":
			case "DKS15134_rev5.2.6.8.1":
			case "DKS15134_rev5.2.6.8.3":
			case "DKS15103E_rev5.2.9.0.1":
			case "DKS15123E_rev5.2.9.0.1":
			case "DKS15123E_rev5.2.9.0.3":
			case "DKS15133E_rev5.2.9.0.1":
			case "DKS15133E_rev5.2.9.0.3":
			case "DKS15103E_rev5.3.3.0.1":
			case "DKS15123E_rev5.3.3.0.1":
			case "DKS15123E_rev5.3.3.0.2":
			case "DKS15133E_rev5.3.3.0.1":
			case "DKS15133E_rev5.3.3.0.2":
			case "DKS15103E_rev5.3.9.0.1":
			case "DKS15123E_rev5.3.9.0.1":
			case "DKS15123E_rev5.3.9.0.2":
			case "DKS15133E_rev5.3.9.0.1":
			case "DKS15133E_rev5.3.9.0.2":
			case "DKS15105_rev5.5.6.8.5":
			case "DKS15125_rev5.5.6.8.5":
			case "DKS15125_rev5.5.6.8.2":
			case "DKS15135_rev5.5.6.8.5":
			case "DKS15135_rev5.5.6.8.2":
			case "DKS977957_rev5.5.3.9.2":
				support.RfidManageProtocol = RfidManageProtocol.MifareCgi;
				// Protected mode is on, and the cipher manager is enabled for every Mifare group.
				support.ProtectedModeSupport = true;
				support.SupportedRfidKeyTypes = new RfidKeyTypeSettings[]
				{
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_EV1, 14),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_EV2, 14),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_SL3, 14),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_SL1, 8)
                };
                support.CipherManagerSupported = true;
                break;

			case "DKS20210_rev5.4.1.0.4":
			case "DKS20210E_rev5.4.3.0.4":
			case "DKS20210_rev5.4.7.0.4":
			case "DKS20210E_rev5.4.9.0.4":
			case "DKS20210-WIG_rev5.4.11.0.4":
			case "DKS20211_rev5.4.3.8.4":
			case "DKS20211_rev5.4.6.8.4":
			case "DKS20211_rev5.6.6.8.4":
				support.RfidManageProtocol = RfidManageProtocol.MifareCgi;
				support.ProtectedModeSupport = true;
				support.SupportedRfidKeyTypes = new RfidKeyTypeSettings[]
				{
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_EV1, 8),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_EV2, 8),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_SL3, 8),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_SL1, 8)
                };
                support.CipherManagerSupported = true;
                break;

			case "DKS15103_rev5.2.7.0.1":
			case "DKS15123_rev5.2.7.0.1":
			case "DKS15123_rev5.2.7.0.3":
			case "DKS15133_rev5.2.7.0.1":
			case "DKS15133_rev5.2.7.0.3":
			case "DKS15103_rev5.3.7.0.1":
			case "DKS15123_rev5.3.7.0.1":
			case "DKS15123_rev5.3.7.0.2":
			case "DKS15133_rev5.3.7.0.1":
			case "DKS15133_rev5.3.7.0.2":
			case "DKS977957_rev5.2.3.9.3":
				support.RfidManageProtocol = RfidManageProtocol.MifareCgi;
				// Same key list as the first group, but ProtectedModeSupport is false.
				support.ProtectedModeSupport = false;
				support.SupportedRfidKeyTypes = new RfidKeyTypeSettings[]
				{
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_EV1, 14),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_EV2, 14),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_SL3, 14),
					new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_SL1, 8)
                };
                support.CipherManagerSupported = true;
                break;

            case "DKS15103_rev5.3.1.0.1":
			case "DKS15123_rev5.3.1.0.1":
			case "DKS15123_rev5.3.1.0.2":
			case "DKS15133_rev5.3.1.0.1":
			case "DKS15133_rev5.3.1.0.2":
				// Same firmware threshold as the cloud check in the first switch. Null or at least
				// 3.5.0.0.2.25 gets the Mifare set without protected mode; older firmware falls
				// back to RfidCgi with a single RfidKey624 entry and leaves ProtectedModeSupport
				// null.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.5.0.0.2.25"))
				{
					support.RfidManageProtocol = RfidManageProtocol.MifareCgi;
					support.ProtectedModeSupport = false;
					support.SupportedRfidKeyTypes = new RfidKeyTypeSettings[]
					{
						new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_EV1, 14),
						new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_EV2, 14),
						new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_SL3, 14),
						new RfidKeyTypeSettings(RfidKeyType.Mifare_Plus_SL1, 8)
					};
					support.CipherManagerSupported = true;
				}
				else
				{
					support.RfidManageProtocol = RfidManageProtocol.RfidCgi;
					support.SupportedRfidKeyTypes = new RfidKeyTypeSettings[]
					{
						new RfidKeyTypeSettings(RfidKeyType.RfidKey624, 0)
					};
					support.CipherManagerSupported = false;
				}				
				break;

			default:
				// Any other model accepted by BCamModels.IsDKSSeries gets RfidCgi with one
				// RfidKey624 entry and no cipher manager. Remaining models report Unsupported and
				// keep SupportedRfidKeyTypes null.
				if (BCamModels.IsDKSSeries(deviceModel))
				{
					support.RfidManageProtocol = RfidManageProtocol.RfidCgi;
					support.SupportedRfidKeyTypes = new RfidKeyTypeSettings[]
					{
						new RfidKeyTypeSettings(RfidKeyType.RfidKey624, 0)
					};
					support.CipherManagerSupported = false;
				}				
				else
				{
					support.RfidManageProtocol = RfidManageProtocol.Unsupported;
					support.CipherManagerSupported = false;
				}
				break;
		}

		// RS485 controllers are limited to these rev5.5 DKS models; string equality with a null
		// model is false, so a null model gets false.
		if (deviceModel == "DKS15105_rev5.5.6.8.5" ||
			deviceModel == "DKS15125_rev5.5.6.8.5" ||
			deviceModel == "DKS15125_rev5.5.6.8.2" ||
			deviceModel == "DKS15135_rev5.5.6.8.5" ||
			deviceModel == "DKS15135_rev5.5.6.8.2" ||
			deviceModel == "DKS977957_rev5.5.3.9.2")
		{
			support.RS485ControllerSupported = true;
		}
		else
		{
			support.RS485ControllerSupported = false;
		}

		// Each call builds and returns a new instance; nothing is cached between calls.
		return support;
	}

	#endregion
}
}
