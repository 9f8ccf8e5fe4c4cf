/*
 * Describes what a camera's sensor input supports: on/off state, sensor type, a daily schedule and
 * a program delay, each with a default, allowed values and a support flag, plus an alarm-linkage
 * output block. Distribute builds a fresh instance with an empty schedule and a new linkage
 * object. It then fills values by exact model-string match, and the models in each listed group
 * share one configuration. Unlisted models keep the blank state, with every flag false and every
 * number zero.
 */
using System;
using System.Collections.Generic;
using Peldatro.Camera;

namespace Peldatro.BSeries.Support
{
    public sealed class SensorOptionsStandart
    {
        private bool sensorOnDefault;
        private int sensorTypeDefault;
        /// <summary>
        /// Stored by reference; DailyScheduleDefault hands out this same list, so changes a caller
        /// makes to it show through every later read from this instance.
        /// </summary>
        private List<VideoSource.ScheduleElement> dailyScheduleDefault;
        private int programDelayDefault;

        /// <summary>
        /// Pin-state names joined by semicolons; null until a model branch sets it.
        /// </summary>
        private string sensorTypeAvailable;
        private int programDelayMin;
        private int programDelayMax;

        private bool sensorOnSupported;
        private bool sensorTypeSupported;
        private bool dailyScheduleSupported;
        private bool programDelaySupported;

        /// <summary>
        /// Initialized here so AlarmLinkage is never null, even on an instance built with the plain
        /// constructor rather than Distribute.
        /// </summary>
        private AlarmLinkageParameters alarmLinkage = new AlarmLinkageParameters();


        public bool SensorOnDefault { get => sensorOnDefault; }
        public int SensorTypeDefault { get => sensorTypeDefault; }
        public List<VideoSource.ScheduleElement> DailyScheduleDefault { get => dailyScheduleDefault; }
        public int ProgramDelayDefault { get => programDelayDefault; }

        public string SensorTypeAvailable { get => sensorTypeAvailable; }
        public int ProgramDelayMin { get => programDelayMin; }
        public int ProgramDelayMax { get => programDelayMax; }

        public bool SensorOnSupported { get => sensorOnSupported; }
        public bool SensorTypeSupported { get => sensorTypeSupported; }
        public bool DailyScheduleSupported { get => dailyScheduleSupported; }
        public bool ProgramDelaySupported { get => programDelaySupported; }

        /// <summary>
        /// The property has no setter, but the returned object's duration bounds are publicly
        /// settable, so callers can still change this instance's linkage range.
        /// </summary>
        public AlarmLinkageParameters AlarmLinkage { get => alarmLinkage; }

        /// <summary>
        /// Assigns the caller's list itself, not a copy.
        /// </summary>
        private void SetDefaultValue(bool sensorOn, int sensorType, List<VideoSource.ScheduleElement> dailySchedule, int programDelay)
        {
            sensorOnDefault = sensorOn;
            sensorTypeDefault = sensorType;
            dailyScheduleDefault = dailySchedule;
            programDelayDefault = programDelay;
        }

        /// <summary>
        /// Two parameters share field names, so this. is needed for those writes; the sensorType
        /// parameter goes to the field sensorTypeAvailable.
        /// </summary>
        private void SetAvailableValue(string sensorType, int programDelayMin, int programDelayMax)
        {
            sensorTypeAvailable = sensorType;
            this.programDelayMin = programDelayMin;
            this.programDelayMax = programDelayMax;
        }

        private void SetSupportedValue(bool sensorOn, bool sensorType, bool dailySchedule, bool programDelay)
        {
            sensorOnSupported = sensorOn;
            sensorTypeSupported = sensorType;
            dailyScheduleSupported = dailySchedule;
            programDelaySupported = programDelay;
        }

        /// <summary>
        /// Each call builds its own instance, schedule lists and linkage object, so results from
        /// separate calls share no mutable state.
        /// </summary>
        public static SensorOptionsStandart Distribute(string camModel)
        {
            SensorOptionsStandart options = new SensorOptionsStandart();
            // Starting with an empty list keeps DailyScheduleDefault non-null for models whose
            // branch sets no schedule.
            options.dailyScheduleDefault = new List<VideoSource.ScheduleElement>();
            // Replaces the linkage object the field initializer made with another fresh one before
            // any branch configures it.
            options.alarmLinkage = new AlarmLinkageParameters();
            // Matching is exact and case-sensitive; a model string differing in any character,
            // including case or a suffix, lands in default.
            switch (camModel)
            {
                case "B-10xx":
                case "B-1011":
                case "B-1012":
                case "B-1014":
                case "B-1018":
                case "B101S(P)":
                case "B102S":
                case "B850102S":
                case "B1114":
                case "B1510":
                case "B1510-4G":
                case "B1510DR":
                case "B1710":
                case "B1710DR":
                case "B1720":
                case "B2230":
                case "B2230-LP":
                case "B2250":
                case "B23510Z20":
                case "B2530B":
                case "B2530RZQ-LP":
                case "B2710":
                case "B2710DR":
                case "B2710-4G":
                case "B2720":
                case "B4230":
                case "B55-3":
                case "B55-3H":
                case "B55-5H":
                case "B56-20R":
                case "B56-30R":
                case "B57-30RW":
                case "B5650":
                case "B85-20":
                case "B85-20H":
                case "B85-20H2":
                case "B89L2-5230Z40":
                case "B96-30":
                case "B96-30H":
                case "B2.920":
                case "B2.970":
                case "B2.970F":
                case "B2.980F":
                case "BV2204DR":
                case "LTV-5CNS20-RU":
                case "LTV-5CNSD20-Z20-RU":
                case "LTV-5CNSD20-Z33-RU":
                    {
                        // Flag order is sensor on, sensor type, daily schedule, program delay; all
                        // four are supported in this group.
                        options.SetSupportedValue(true, true, true, true);
                        // Both pin states are offered, normal-closed first, joined with a
                        // semicolon into one string.
                        options.sensorTypeAvailable = PinNormalState.NormalClosed.GetName() + ";" + PinNormalState.NormalOpen.GetName();
                        var dailySchedule1 = new List<VideoSource.ScheduleElement>(2);
                        // Two schedule entries, each spanning the whole day from 00:00:00 to
                        // 23:59:59 on the same fixed date, one per Messages label; unlike the
                        // B85(54)-x-IP2 branch, neither has Active set here.
                        dailySchedule1.Add(new VideoSource.ScheduleElement(new System.DateTime(2000, 1, 1, 0, 0, 0), new System.DateTime(2000, 1, 1, 23, 59, 59), Messages.EverydayOne));
                        dailySchedule1.Add(new VideoSource.ScheduleElement(new System.DateTime(2000, 1, 1, 0, 0, 0), new System.DateTime(2000, 1, 1, 23, 59, 59), Messages.EverydayTwo));
                        // Written directly rather than through SetAvailableValue, which would also
                        // overwrite sensorTypeAvailable; 32767 equals short.MaxValue.
                        options.programDelayMin = 2;
                        options.programDelayMax = 32767;
                        // Sensor off by default, type 0, and a program delay of 2, equal to the
                        // minimum just set.
                        options.SetDefaultValue(false, 0, dailySchedule1, 2);
                        // Linkage: switch and duration both supported, duration 0 to 32767, output
                        // off by default with a duration of 10.
                        options.AlarmLinkage.SetSupportedValue(true, true);
                        options.AlarmLinkage.SetAvailableValue(0, 32767);
                        options.AlarmLinkage.SetDefaultValue(false, 10);
                        break;
                    }
                // Same as the group above except that the sensor defaults to on and the first
                // schedule entry gets Active set to true through an object initializer after
                // construction.
                case "B85(54)-x-IP2":
                    {
                        options.SetSupportedValue(true, true, true, true);
                        options.sensorTypeAvailable = PinNormalState.NormalClosed.GetName() + ";" + PinNormalState.NormalOpen.GetName();
                        var dailySchedule1 = new List<VideoSource.ScheduleElement>(2);
                        dailySchedule1.Add(new VideoSource.ScheduleElement(new System.DateTime(2000, 1, 1, 0, 0, 0), new System.DateTime(2000, 1, 1, 23, 59, 59), Messages.EverydayOne) { Active = true });
                        dailySchedule1.Add(new VideoSource.ScheduleElement(new System.DateTime(2000, 1, 1, 0, 0, 0), new System.DateTime(2000, 1, 1, 23, 59, 59), Messages.EverydayTwo));
                        options.programDelayMin = 2;
                        options.programDelayMax = 32767;
                        options.SetDefaultValue(true, 0, dailySchedule1, 2);
                        options.AlarmLinkage.SetSupportedValue(true, true);
                        options.AlarmLinkage.SetAvailableValue(0, 32767);
                        options.AlarmLinkage.SetDefaultValue(false, 10);
                        break;
                    }
                // Differs from the first group in three ways: one schedule entry, a program delay
                // ceiling of int.MaxValue, and a default linkage duration of 15.
                case "B-9xx":
                    {
                        options.SetSupportedValue(true, true, true, true);
                        options.sensorTypeAvailable = PinNormalState.NormalClosed.GetName() + ";" + PinNormalState.NormalOpen.GetName();
                        var dailySchedule1 = new List<VideoSource.ScheduleElement>(1);
                        dailySchedule1.Add(new VideoSource.ScheduleElement(new System.DateTime(2000, 1, 1, 0, 0, 0), new System.DateTime(2000, 1, 1, 23, 59, 59), Messages.EverydayOne));
                        options.programDelayMin = 2;
                        // int.MaxValue rather than 32767, so the allowed delay here is far wider
                        // than in the first two groups.
                        options.programDelayMax = int.MaxValue;
                        options.SetDefaultValue(true, 0, dailySchedule1, 2);
                        options.AlarmLinkage.SetSupportedValue(true, true);
                        options.AlarmLinkage.SetAvailableValue(0, 32767);
                        options.AlarmLinkage.SetDefaultValue(false, 15);
                        break;
                    }
                // Stacked case labels, the blank lines between them included, all share the single
                // body ending at the break below.
                case "DS03M(P)":
                case "DS05M(P)":
                case "DS06":
                case "DS06A(P)":
                case "DS07P-LP":
                case "DS06M":
                case "DS85006MP":

                case "DSN06PS":

                case "DK103(P)":
                case "DK103M":

                case "DP303M":
                case "S03M":
                case "S06A":
                case "S06P":
                case "S06M":
                case "S06N":
                case "BVA1306MPA":

                case "AD103IPP":
                case "AD209IP":
                case "ADDI06P-3L":

                case "DKS15100":
                case "DKS15120":
                case "DKS15121":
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
                case "DKS15133E_rev5.2.9.0.3":
                case "DKS15133E_rev5.2.9.0.1":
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
                case "DKS977957_rev5.2.3.9.3":
                case "DKS977957_rev5.5.3.9.2":
                case "DKS978968_rev5.2.8.2.1":
                case "DKS15198_rev5.3.3.1.2":
                case "DKS961981_rev5.3.7.0.2":
                    // Only the program delay is configured for these models: supported, range 2 to
                    // 32767, default 2. Every other flag stays false, the schedule stays the empty
                    // list, the sensor type list stays null, and the linkage object keeps all
                    // zeros and false.
                    options.programDelaySupported = true;
                    options.programDelayMin = 2;
                    options.programDelayMax = 32767;
                    options.programDelayDefault = 2;
                    break;
                case "B12CR":
                case "B12CRW":
                case "B1731CR":
                case "B1731CRW":
                    {
                        // Sensor type is flagged unsupported in this group, yet the available list
                        // is still filled, so SensorTypeAvailable alone would still show both
                        // states.
                        options.SetSupportedValue(true, false, true, true);
                        options.sensorTypeAvailable = PinNormalState.NormalClosed.GetName() + ";" + PinNormalState.NormalOpen.GetName();
                        List<VideoSource.ScheduleElement> dailySchedule1 = new List<VideoSource.ScheduleElement>(2);
                        dailySchedule1.Add(new VideoSource.ScheduleElement(new DateTime(2000, 1, 1, 0, 0, 0), new DateTime(2000, 1, 1, 23, 59, 59), Messages.EverydayOne));
                        dailySchedule1.Add(new VideoSource.ScheduleElement(new DateTime(2000, 1, 1, 0, 0, 0), new DateTime(2000, 1, 1, 23, 59, 59), Messages.EverydayTwo));
                        // Delay ceiling int.MaxValue and linkage default duration 15, as in the
                        // B-9xx branch, but with two schedule entries and the sensor off by
                        // default.
                        options.programDelayMin = 2;
                        options.programDelayMax = int.MaxValue;
                        options.SetDefaultValue(false, 0, dailySchedule1, 2);
                        options.AlarmLinkage.SetSupportedValue(true, true);
                        options.AlarmLinkage.SetAvailableValue(0, 32767);
                        options.AlarmLinkage.SetDefaultValue(false, 15);
                        break;
                    }
                // These models, and every unlisted one through default, share the empty body: the
                // returned instance keeps an empty schedule, a null sensor type list, all support
                // flags false, all ranges and defaults zero, and an unconfigured linkage object.
                case "B1210R":
                case "B1210DM":
                case "B12C":
                case "B12CW":
                case "B1510DMR":
                case "B1510DV":
                case "B1510RCVZ":
                case "B1510RV":
                case "B1710DV":
                case "B1710DM":
                case "B1710DMR":
                case "B1710RV":
                case "B1731C":
                case "B1731CW":
                case "B1731DM":
                case "B2230RVZ":
                case "B236518RV":
                case "B236518RVZ":
                case "B2710DM":
                case "B2710DMR":
                case "B2710DV":
                case "B2710DVZ":
                case "B2710R":
                case "B2710RCVZ":
                case "B2710RV":
                case "B2710RVZ":
                case "B2710RZx":
                case "B2710RZK":
                case "B2710RZQ":
                case "B2720DV":
                case "B2720DVZ":
                case "B2720RV":
                case "B2720RVZ":
                case "B2720RZx":
                case "B28325DV":
                case "B28325R2":
                case "B4230RVZ":
                case "B4230RCVZ":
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
                case "BV2720RZKE":

                case "CD300":
                case "CD310":
                case "CD320":
                case "CD330":
                case "CD400":
                case "CD630":
                case "CD630-4G":

                case "LTV-5CNB20-M2812-F-RU":
                case "LTV-5CND20-M2812-RU":
                case "LTV-5CNM20-F28-RU":
                case "NK54140R2":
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
                // The default label sits among these case labels, so any unmatched model string
                // takes the same empty break.
                default:
                    break;
            }
            return options;
        }
    }
}
