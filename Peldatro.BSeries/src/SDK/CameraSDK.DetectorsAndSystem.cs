/*
 * Reads and writes a camera channel's motion-detector, alarm-input, system, clock and NTP settings
 * through DirectSDK. It chooses between two device structure layouts by IsNewModel. Getters either
 * fetch the device parameter block (getDVSParameter or getDVSParameterNew) or issue a direct get
 * command, then map the fields onto library option objects. Setters build the device structure and
 * send it with SetServerConfig. After writing, the detector setters store a program-side delay and
 * pass the options to the base class, whose listeners come from the two factory methods here. Most
 * getters and setters wrap failures as CameraParamsSetException or CameraParamsReceptionException,
 * while ThreadAbortException is caught without wrapping.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Threading;
using System.Reflection;

#region "BSeries classes alias"
using Definitions = Peldatro.BSeries.SDK.Definitions;
using Support = Peldatro.BSeries.Support;
#endregion

namespace Peldatro.BSeries.SDK
{
    /// <summary>Класс доступа к видеокамерам Peldatro B-series (Windows SDK v3.х.х).</summary>
    public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
    {
        #region Motion Detection


        /// <summary>Установка конфигурации детектора движения прибора.</summary>
        /// <param name="motionConfig">Параметры детектора движения.</param>
        public override void SetMotionDetectorConfig(MotionDetection.MotionDetectorConfig motionConfig)
        {
            if (motionConfig == null) throw new ArgumentNullException(nameof(motionConfig));
            // The predicate accepts only a level equal to 2047, and it is evaluated before the
            // channel test below.
            CheckSecurityLevel(sl => (long)sl == 2047L, true);
            // Only channels 0 to 3 are configured; for any higher channel the call returns quietly
            // without touching the device, the stored delay or the listeners.
            if (_conString.channel >= 4) return;

            try
            {
                if (IsNewModel)
                {
                        // Starts from the block returned by getDVSParameterNew, so fields not
                        // written below keep their fetched values, while the schedule table and
                        // detection areas are replaced by fresh zeroed arrays of 8 segments and 9
                        // rectangles.
                        Definitions.VIDEOMOTION_CONFIG_NEW vmCfg = getDVSParameterNew().sysVideoMotion[_conString.channel];
                        vmCfg.tSchTable1 = new Definitions.TIME_SEGMENT_NEW[8];
                        vmCfg.DetectArea = new Definitions.AREA_RECT[9];                       

                        // With no areas the level is set to 0 and all 9 rectangles stay zeroed.
                        if (motionConfig.MonitoredAreas.Count == 0) vmCfg.DetectLevel = 0;
                        else
                        {
                            int i = -1;
                            foreach (MotionDetection.MonitoredArea mArea in motionConfig.MonitoredAreas)
                            {                                
                                // Areas fill rectangles in list order; a tenth area indexes past
                                // the 9-element array, and that exception is rethrown as
                                // CameraParamsSetException. Coordinates are cast to short without
                                // range checks.
                                i++;
                                vmCfg.DetectArea[i].X = (short)mArea.Bounds.X;
                                vmCfg.DetectArea[i].Y = (short)mArea.Bounds.Y;
                                vmCfg.DetectArea[i].W = (short)mArea.Bounds.Width;
                                vmCfg.DetectArea[i].H = (short)mArea.Bounds.Height;
                                // The level is reassigned on every pass, so the last area's
                                // sensitivity wins. It is divided by 25 and rounded with
                                // Math.Round's default to-even rule: 60 gives 2, 62.5 gives 2, 100
                                // gives 4, and a negative result becomes 0.
                                vmCfg.DetectLevel = (int)Math.Round(mArea.Sensitivity / 25f, 0) > 0
                                    ? (int)Math.Round(mArea.Sensitivity / 25f, 0)
                                    : 0;

                            }
                        }
                        // Only the WeeklySchedule entry keyed 7 is used, and only the first of the
                        // 8 segments is written; without that key a default ScheduleTask is sent.
                        Schedule.ScheduleTask task = new Schedule.ScheduleTask();
                        if (motionConfig.WeeklySchedule.ContainsKey(7)) task = motionConfig.WeeklySchedule[7];
                        vmCfg.tSchTable1[0].bDetectOpen = Convert.ToInt32(task.IsUsed);
                        vmCfg.tSchTable1[0].nBgnHour = Convert.ToByte(task.StartTime.Hour);
                        vmCfg.tSchTable1[0].nBgnMinute = Convert.ToByte(task.StartTime.Minute);
                        vmCfg.tSchTable1[0].nEndHour = Convert.ToByte(task.EndTime.Hour);
                        vmCfg.tSchTable1[0].nEndMinute = Convert.ToByte(task.EndTime.Minute);
                        vmCfg.DetectOpen = Convert.ToInt32(motionConfig.IsDetectorOn);
                        DirectSDK.SetServerConfig(_conString, Definitions.HHCMD_NET.HHCMD_SET_VMOTION_CONFIG_NEW, vmCfg, _conString.channel);
                }
                else
                {
                    // The old layout stores a bit grid of 18 ints, one per row, where bit j of row
                    // i marks cell (j, i) as monitored.
                    Definitions.VIDEO_MOTION_CONFIG vmCfg = getDVSParameter().sysVideoMotion[_conString.channel];
                    vmCfg.tSchTable = new Definitions.TIME_SEGMENT[8];
                    vmCfg.DetectArea = new int[18];
                    for (int i = 0; i < vmCfg.DetectArea.Length; i++)
                    {
                        vmCfg.DetectArea[i] = 0;
                    }

                    // Schedule handling mirrors the new-model branch, except that the flag is
                    // stored as a byte.
                    Schedule.ScheduleTask task = new Schedule.ScheduleTask();
                    if (motionConfig.WeeklySchedule.ContainsKey(7)) task = motionConfig.WeeklySchedule[7];
                    vmCfg.tSchTable[0].bDetectOpen = Convert.ToByte(task.IsUsed);
                    vmCfg.tSchTable[0].nBgnHour = Convert.ToByte(task.StartTime.Hour);
                    vmCfg.tSchTable[0].nBgnMinute = Convert.ToByte(task.StartTime.Minute);
                    vmCfg.tSchTable[0].nEndHour = Convert.ToByte(task.EndTime.Hour);
                    vmCfg.tSchTable[0].nEndMinute = Convert.ToByte(task.EndTime.Minute);

                    if (motionConfig.MonitoredAreas.Count == 0) vmCfg.DetectLevel = 0;
                    else
                    {
                        foreach (MotionDetection.MonitoredArea mArea in motionConfig.MonitoredAreas)
                        {
                            // Rows run from Top to Bottom - 1, and each must be below 18 or the
                            // indexing fails. Each row starts from its current value, so bits from
                            // several areas are OR-ed together.
                            for (int i = mArea.Bounds.Top; i < mArea.Bounds.Bottom; i++)
                            {
                                BitVector32 area = new BitVector32(vmCfg.DetectArea[i]);
                                // CreateMask() yields bit 0 and each CreateMask(mask) shifts one
                                // bit left, so mask follows bit j. BitVector32 throws when asked
                                // for a mask after bit 31, so an area whose Right is 32 or more
                                // fails.
                                int mask = BitVector32.CreateMask();
                                for (int j = 0; j < mArea.Bounds.Right; j++)
                                {
                                    // Columns 0 to Right - 1 are tested, and only those at or past
                                    // Left intersect. For example, bounds X=2, Y=1, W=3, H=2 set
                                    // bits 2, 3 and 4 in rows 1 and 2, giving each of those rows
                                    // the value 28.
                                    if (mArea.Bounds.IntersectsWith(new Rectangle(j, i, 1, 1))) area[mask] = true;
                                    mask = BitVector32.CreateMask(mask);
                                }
                                vmCfg.DetectArea[i] = area.Data;
                            }
                            // Unlike the new-model branch, the sensitivity is stored unscaled.
                            // Again the last area wins, and a value that does not fit a byte makes
                            // Convert.ToByte throw.
                            vmCfg.DetectLevel = Convert.ToByte(mArea.Sensitivity);
                            
                        }
                    }
                    vmCfg.DetectOpen = Convert.ToByte(motionConfig.IsDetectorOn);
                    DirectSDK.SetServerConfig(_conString, Definitions.HHCMD_NET.HHCMD_SET_VMOTION_CONFIG, vmCfg, _conString.channel);
                }
                // The program-side delay comes from the first area only and is left unchanged when
                // the list is empty; the ushort cast does no range check.
                if (motionConfig.MonitoredAreas.Count != 0)
                    ProgramMotionDetectionDelay = (ushort)motionConfig.MonitoredAreas[0].AlarmDelay;

                // Runs after the device write and the delay update, and is skipped if anything
                // before it throws.
                base.MotionAlarmReconnect(motionConfig);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }

        }

        /// <summary>Получить конфигурацию детектора остояния датчика прибора.</summary>
        /// <returns>Конфигурация детектора движения.</returns>
        public override Camera.PinOptions GetSensorConfig()
        {
            // Channels 4 and up get an empty PinOptions rather than an error, whereas
            // SetSensorConfig returns WRONG_CHANNEL for them.
            if (_conString.channel >= 4) return new Camera.PinOptions();
            // The result holds at most one pin, built from this channel's sensor entry.
            System.Collections.Generic.List<Camera.Pin> pinsList = new System.Collections.Generic.List<Camera.Pin>();
            try
            {
                BSeriesInputPin pin = new BSeriesInputPin();
                // The model-specific defaults give the schedule its shape: the pin's DailySchedule
                // is a deep copy of them, and their element count alone decides how many device
                // segments are read.
                Support.SensorOptionsStandart inStandartOptions = Support.SensorOptionsStandart.Distribute(_camModel);

                if (IsNewModel)
                {
                    Definitions.SENSOR_CONFIG_NEW cfg = getDVSParameterNew().sysSensor[_conString.channel];
                    pin.Enabled = Convert.ToBoolean(cfg.DetectOpen);
                    // SensorType 1 means normally open; 0 and every other value map to normally
                    // closed.
                    switch (cfg.SensorType)
                    {
                        case 0:
                        default:
                            pin.NormalState = Camera.PinNormalState.NormalClosed;
                            break;
                        case 1:
                            pin.NormalState = Camera.PinNormalState.NormalOpen;
                            break;
                    }

                    #region External Alarm Linkage
                    pin.AlarmLinkage.OutputDuration = cfg.stAlarmLink.AutoClearTime;
                    // Output is a bit mask of alarm outputs. Only its low 8 bits fit the one-byte
                    // BitArray, and the bit at this channel's index sets OutputSwitch; for
                    // example, Output 4 on channel 2 gives true.
                    BitArray outputs = new BitArray(new byte[] { (byte)cfg.stAlarmLink.Output });
                    pin.AlarmLinkage.OutputSwitch = outputs[(int)_conString.channel];
                    #endregion

                    // copying standart schedule 
                    pin.DailySchedule = inStandartOptions.DailyScheduleDefault.DeepClone();

                    for (int i = 0; i < inStandartOptions.DailyScheduleDefault.Count; i++)
                    {
                        // Element 0 reads tSchTable1[0] and every later element reads
                        // tSchTable2[0], so defaults with more than two elements get copies of the
                        // second segment. Only the time of day is carried, and an hour above 23 or
                        // a minute above 59 makes the DateTime constructor throw.
                        Definitions.TIME_SEGMENT_NEW tSch = (i == 0) ? cfg.tSchTable1[0] : cfg.tSchTable2[0];
                        pin.DailySchedule[i].Active = Convert.ToBoolean(tSch.bDetectOpen);
                        pin.DailySchedule[i].Start = new DateTime(2000, 01, 01, tSch.nBgnHour, tSch.nBgnMinute, 0);
                        pin.DailySchedule[i].Finish = new DateTime(2000, 01, 01, tSch.nEndHour, tSch.nEndMinute, 0);
                    }

                    // This value is not read from the device; it is whatever SetSensorConfig last
                    // stored in ProgramInputDetectionDelay.
                    pin.ProgramSensorDelay = ProgramInputDetectionDelay;
                }
                else
                {
                    Definitions.SENSOR_CONFIG cfg = getDVSParameter().sysSensor[_conString.channel];
                    pin.Enabled = Convert.ToBoolean(cfg.DetectOpen);
                    switch (cfg.SensorType)
                    {
                        case 0:
                        default:
                            pin.NormalState = Camera.PinNormalState.NormalClosed;
                            break;
                        case 1:
                            pin.NormalState = Camera.PinNormalState.NormalOpen;
                            break;
                    }

                    #region External Alarm Linkage
                    // Same mapping as the new-model branch, except that AutoClearTime and Output
                    // sit directly in the sensor entry.
                    pin.AlarmLinkage.OutputDuration = cfg.AutoClearTime;
                    BitArray outputs = new BitArray(new byte[] { cfg.Output });
                    pin.AlarmLinkage.OutputSwitch = outputs[(int)_conString.channel];
                    #endregion 

                    // copying standart schedule 
                    pin.DailySchedule = inStandartOptions.DailyScheduleDefault.DeepClone();
                    // The old layout yields one schedule segment, so only element 0 of the copied
                    // defaults is overwritten and any others keep their default values.
                    if (inStandartOptions.DailyScheduleDefault.Count > 0)
                    {
                        Definitions.TIME_SEGMENT scheduleStart = cfg.tSchTable[0];
                        pin.DailySchedule[0].Active = Convert.ToBoolean(scheduleStart.bDetectOpen);
                        pin.DailySchedule[0].Start = new DateTime(2000, 01, 01, scheduleStart.nBgnHour, scheduleStart.nBgnMinute, 0);
                        pin.DailySchedule[0].Finish = new DateTime(2000, 01, 01, scheduleStart.nEndHour, scheduleStart.nEndMinute, 0);
                    }

                    pin.ProgramSensorDelay = ProgramInputDetectionDelay;
                }

                pinsList.Add(pin);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsReceptionException(_conString, "GetSensorConfig", ex);
            }

            return new Camera.PinOptions(pinsList);
        }

        /// <summary>Установка конфигурации состояния датчика.</summary>
        /// <param name="sensorConfig">Параметры детектора состояния.</param>
        public override VideoSource.HHERR_CODE SetSensorConfig(Camera.PinOptions sensorConfig)
        {
            if (sensorConfig == null) throw new ArgumentNullException("sensorConfig");
            // Only the first pin is used. This cast and index run before the security and channel
            // checks and outside the try, so an empty list or another pin type throws directly
            // rather than as CameraParamsSetException.
            BSeriesInputPin pin = (BSeriesInputPin)sensorConfig.Pins[0];
            CheckSecurityLevel(sl => (long)sl == 2047L, true);
            if (_conString.channel >= 4) return VideoSource.HHERR_CODE.WRONG_CHANNEL;

            try
            {
                if (IsNewModel)
                {
                    // The entry is built from scratch rather than read back, so every field not
                    // set here is sent as zero; dwSize is fixed at 220 and reseved holds 32 zero
                    // bytes.
                    Definitions.SENSOR_CONFIG_NEW cfg = new Definitions.SENSOR_CONFIG_NEW();
                    cfg.tSchTable1 = new Definitions.TIME_SEGMENT_NEW[8];
                    cfg.tSchTable2 = new Definitions.TIME_SEGMENT_NEW[8];
                    cfg.stAlarmLink = new Definitions.ALARM_LINKAGE();
                    cfg.reseved = new byte[32];
                    cfg.dwSize = 220;
                    cfg.DetectOpen = Convert.ToByte(pin.Enabled);
                    // A NormalState other than the two listed leaves SensorType at 0, the same as
                    // normally closed.
                    switch (pin.NormalState)
                    {
                        case Camera.PinNormalState.NormalClosed:
                            cfg.SensorType = 0;
                            break;
                        case Camera.PinNormalState.NormalOpen:
                            cfg.SensorType = 1;
                            break;
                    }

                    for (int i = 0; i < pin.DailySchedule.Count; i++)
                    {
                        VideoSource.ScheduleElement se = pin.DailySchedule[i];
                        Definitions.TIME_SEGMENT_NEW tSch = new Definitions.TIME_SEGMENT_NEW();
                        tSch.bDetectOpen = Convert.ToByte(se.Active);
                        tSch.nBgnHour = (byte)se.Start.Hour;
                        tSch.nBgnMinute = (byte)se.Start.Minute;
                        tSch.nEndHour = (byte)se.Finish.Hour;
                        tSch.nEndMinute = (byte)se.Finish.Minute;
                        // Element 0 goes to tSchTable1[0] and every later element overwrites
                        // tSchTable2[0]. With three or more elements, only the last one survives
                        // there, which matches how GetSensorConfig reads them back.
                        if (i == 0)
                            cfg.tSchTable1[0] = tSch;
                        else
                            cfg.tSchTable2[0] = tSch;
                    }

                    #region External Alarm Linkage
                    cfg.stAlarmLink.AutoClearTime = Convert.ToInt16(pin.AlarmLinkage.OutputDuration);
                    // Output gets only this channel's bit, 2 raised to the channel number, so
                    // channel 2 gives 4; when the switch is off, Output stays 0.
                    if (pin.AlarmLinkage.OutputSwitch)
                        cfg.stAlarmLink.Output = Convert.ToInt32(Math.Pow(2, _conString.channel));
                    #endregion

                    DirectSDK.SetServerConfig(_conString, Definitions.HHCMD_NET.HHCMD_SET_SENSOR_ALARM_NEW, cfg, _conString.channel);
                }
                else
                {
                    // The old entry is also built fresh, and at most the first schedule element is
                    // sent.
                    Definitions.SENSOR_CONFIG cfg = new Definitions.SENSOR_CONFIG();
                    cfg.tSchTable = new Definitions.TIME_SEGMENT[8];
                    cfg.DetectOpen = Convert.ToByte(pin.Enabled);
                    switch (pin.NormalState)
                    {
                        case Camera.PinNormalState.NormalClosed:
                            cfg.SensorType = 0;
                            break;
                        case Camera.PinNormalState.NormalOpen:
                            cfg.SensorType = 1;
                            break;
                    }

                    #region External Alarm Linkage
                    cfg.AutoClearTime = Convert.ToInt16(pin.AlarmLinkage.OutputDuration);
                    if (pin.AlarmLinkage.OutputSwitch)
                        cfg.Output = Convert.ToByte(Math.Pow(2, _conString.channel));
                    #endregion

                    if (pin.DailySchedule.Count > 0)
                    {
                        VideoSource.ScheduleElement se = pin.DailySchedule[0];
                        Definitions.TIME_SEGMENT tSch = new Definitions.TIME_SEGMENT();
                        tSch.bDetectOpen = Convert.ToByte(se.Active);
                        tSch.nBgnHour = (byte)se.Start.Hour;
                        tSch.nBgnMinute = (byte)se.Start.Minute;
                        tSch.nEndHour = (byte)se.Finish.Hour;
                        tSch.nEndMinute = (byte)se.Finish.Minute;
                        cfg.tSchTable[0] = tSch;
                    };

                    DirectSDK.SetServerConfig(_conString, Definitions.HHCMD_NET.HHCMD_SET_SENSOR_ALARM, cfg, _conString.channel);
                }
                // The delay is stored only after the device write succeeds; GetSensorConfig
                // reports it back as ProgramSensorDelay.
                ProgramInputDetectionDelay = (ushort)pin.ProgramSensorDelay;

                base.SensorAlarmReconnect(sensorConfig);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }

            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }

        #endregion

        
        #region Alarm Listener

        /// <summary>Фабричный метод создания слушателя событий тревоги детектора движения, предназначенный для переопределения в дочерних классах с целью создания агрегации слушателей.</summary>
        /// <param name="protocol">Протокол детектора движения.</param>
        /// <param name="motionDetectorConfig">Параметры детектора движения.</param>
        /// <returns>Слушатель событий детектора движения.</returns>
        protected override AlarmListeners.BaseAlarmListener GetMotionAlarmListener(Support.MotionDetectorProtocol protocol, MotionDetection.MotionDetectorConfig motionDetectorConfig)
        {
            AlarmListeners.BaseAlarmListener _motionAlarmListener = null;

            // Unsupported yields null. SDK_SDK and any value not listed get the SDK_SDK listener,
            // and SDK_SDKClear gets its own listener. The third constructor argument is true for
            // the former and false for the latter.
            switch (protocol)
            {
                case Support.MotionDetectorProtocol.Unsupported:
                    break;
                case Support.MotionDetectorProtocol.SDK_SDK:
                default:
                    _motionAlarmListener = new AlarmListeners.BSeries.AlarmListenerSDK_SDK(_conString, Camera.AlarmType.Motion, true);
                    break;
                case Support.MotionDetectorProtocol.SDK_SDKClear:
                    _motionAlarmListener = new AlarmListeners.BSeries.AlarmListenerSDK_SDKClear(_conString, Camera.AlarmType.Motion, false);
                    break;
            }

            return _motionAlarmListener;
        }

        /// <summary>Фабричный метод создания слушателя событий тревоги датчика состояния, предназначенный для переопределения в дочерних классах с целью создания агрегации слушателей.</summary>
        /// <param name="protocol">Протокол детектора состояния датчика.</param>
        /// <param name="sensorConfig">Параметры детектора состояния датчика.</param>
        /// <returns>Слушатель событий детектора состояния датчика.</returns>
        protected override AlarmListeners.BaseAlarmListener GetInputAlarmListener(Support.InputDetectorProtocol protocol, Camera.PinOptions sensorConfig, bool allowMerging = true)
        {
            AlarmListeners.BaseAlarmListener _baseInputListener = null;

            switch (protocol)
            {
                case Support.InputDetectorProtocol.Unsupported:
                    break;
                case Support.InputDetectorProtocol.SDK_SDK:
                default:
                    _baseInputListener = new AlarmListeners.BSeries.AlarmListenerSDK_SDK(_conString, Camera.AlarmType.Input, true);
                    break;
                case Support.InputDetectorProtocol.SDK_SDKClear:
                    _baseInputListener =  new AlarmListeners.BSeries.AlarmListenerSDK_SDKClear(_conString, Camera.AlarmType.Input, false);
                    break;
            }

            // Merging wraps whatever was chosen, including null for Unsupported; passing false
            // returns the bare listener.
            if (allowMerging)
                return new AlarmListeners.MergingAlarmListener(_baseInputListener);
            else
                return _baseInputListener;
        }

        #endregion

        #region OSD
        /// <summary>
        /// Halves the reported percent, rounding down, and only ever raises _uploadPercent, so a
        /// lower report after a higher one changes nothing. updateInProgress is cleared only when
        /// the stored value is exactly 50, reached from inputs 100 or 101; for example, 99 gives 49
        /// and leaves it set.
        /// </summary>
        protected virtual void UpdateSavePercent(int percent)
        {
            int tmpPer = (int)Math.Floor(percent / 2f);
            if(_uploadPercent < tmpPer)
            {
                _uploadPercent = tmpPer;
            }

            if(_uploadPercent == 50)
            {
                updateInProgress = false;
            }
        }
        #endregion

        #region BCamera

        #region Sys Options 

        /// <summary>Получение системной конфигурации.</summary>
        /// <returns>Конфигурация системных параметров.</returns>
        public override VideoSource.IAMSysOptions GetSysConfig()
        {
            BSeriesSystemOptions sysCfg = new BSeriesSystemOptions();

            try
            {
                if (IsNewModel)
                {
                    Definitions.DVS_Parameter_New cfg = getDVSParameterNew();
                    // The name is decoded as ASCII and cut at the first zero character, so any
                    // padding after it is dropped.
                    sysCfg.SysName = VideoSource.ToolsClass.ByteToStr(cfg.sysName, System.Text.Encoding.ASCII).Split('\0')[0];
                    sysCfg.SysID = Convert.ToUInt32(cfg.sysID);
                    sysCfg.SysInputNum = cfg.sysInputNum;
                    sysCfg.SysLanguage = cfg.sysLanguage;
                    sysCfg.SysModel = _camModel;
                    // 0 maps to PAL, 1 to NTSC and anything else to NONE; the old-model branch
                    // uses the same table.
                    switch (cfg.sysStandard)
                    {
                        case 0:
                            sysCfg.SysStandart = AudioVideoFormats.TVSystem.PAL;
                            break;
                        case 1:
                            sysCfg.SysStandart = AudioVideoFormats.TVSystem.NTSC;
                            break;
                        default:
                            sysCfg.SysStandart = AudioVideoFormats.TVSystem.NONE;
                            break;
                    }
                    sysCfg.SysType = cfg.sysType;

                    // The firmware version is first requested through the web interface, and any
                    // exception from that request is ignored.
                    BSeriesFirmwareVersion fv = BCamModels.FirmwareEmpty;
                    BSeriesFirmwareVersion fwWebVer = BCamModels.FirmwareEmpty;
                    try
                    {
                        BSeriesBaseCamera.GetFirmwareVersionByWeb(_conString, out fv, out fwWebVer);
                    }
                    catch { }
                    // When the web result leaves the main version empty, the version decoded from
                    // the parameter block is used instead; SysWebVer is taken from the web result
                    // either way.
                    if (fv == BCamModels.FirmwareEmpty)
                        sysCfg.SysVer = cfg.GetDecodedFirmwareVersion();
                    else
                        sysCfg.SysVer = fv.ToString();
                    sysCfg.SysWebVer = fwWebVer.ToString();

                }
                else
                {
                    Definitions.DVS_Parameter cfg = getDVSParameter();
                    sysCfg.SysName = VideoSource.ToolsClass.ByteToStr(cfg.sysName, System.Text.Encoding.ASCII).Split('\0')[0];
                    sysCfg.SysID = cfg.sysID;
                    sysCfg.SysInputNum = cfg.sysInputNum;
                    sysCfg.SysLanguage = cfg.sysLanguage;
                    sysCfg.SysModel = _camModel;
                    switch (cfg.sysStandard)
                    {
                        case 0:
                            sysCfg.SysStandart = AudioVideoFormats.TVSystem.PAL;
                            break;
                        case 1:
                            sysCfg.SysStandart = AudioVideoFormats.TVSystem.NTSC;
                            break;
                        default:
                            sysCfg.SysStandart = AudioVideoFormats.TVSystem.NONE;
                            break;
                    }
                    sysCfg.SysType = cfg.sysType;
                    // Old models report the version only from the parameter block, and they also
                    // fill SysVideoFormat, which the new-model branch leaves unset.
                    sysCfg.SysVer = cfg.GetDecodedFirmwareVersion();
                    sysCfg.SysVideoFormat = cfg.sysVideoFormat;

                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsReceptionException(_conString, "GetSysConfig", ex);
            }
            return sysCfg;
        }

        /// <summary>Установка системной конфигурации.</summary>
        /// <param name="value">Системная конфигурация.</param>
        public override void SetSysConfig(VideoSource.IAMSysOptions value)
        {
            if (value == null) throw new ArgumentNullException("value");
            CheckSecurityLevel(sl => (long)sl == 2047L, true);

            try
            {
                // The cast is inside the try, so any other IAMSysOptions type ends up as
                // CameraParamsSetException.
                VideoSource.SysOptions _cfg = (VideoSource.SysOptions)value;
                Definitions.DVS_CONFIG conf = new Definitions.DVS_CONFIG();

                // The truncated name is the one sent to the device, given to UpdateParams and
                // reported in the change notification.
                if (_cfg.SysName.Length > 32) _cfg.SysName = _cfg.SysName.Substring(0, 32);
                // The 33-byte buffer leaves room for a zero byte after 32 bytes of name; if
                // StrToByte returns more than 33 bytes, Array.Copy throws.
                conf.sysName = new byte[33];
                byte[] nameArr = VideoSource.ToolsClass.StrToByte(_cfg.SysName);
                Array.Copy(nameArr, conf.sysName, nameArr.Length);                
                conf.sysID = _cfg.SysID;
                conf.sysInputNum = _cfg.SysInputNum;
                conf.sysLanguage = _cfg.SysLanguage;
                conf.sysStandard = (byte)_cfg.SysStandart;
                conf.sysType = _cfg.SysType;
                conf.sysVideoFormat = _cfg.SysVideoFormat;

                // Local parameters and the change notification are updated only after this write,
                // and both are skipped if it throws.
                DirectSDK.SetServerConfig(_conString, Definitions.HHCMD_NET.HHCMD_SET_SYS_CONFIG, conf);
                UpdateParams(_cfg.Clone());
                base.SendCameraSettingsChanged(_cfg);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        #endregion Sys Options
        #region Date Time

        /// <summary>Получить дату и время устройства.</summary>
        public override DateTime GetDateTime()
        {
            // DateTime.MinValue is returned when the device date fails the month and day test. The
            // device keeps a two-digit year, so the century comes from the local clock: Now.Year /
            // 100 * 100 plus the device year.
            DateTime dt = DateTime.MinValue;

            try
            {
                Definitions.DVS_DATE ddt;

                DirectSDK.GetServerConfig(_conString, Definitions.HHCMD_NET.HHCMD_GET_TIME, _conString.channel, out ddt);
                // Only a month above 12 or a day above 31 is filtered here; a zero month or day,
                // or an invalid hour, still reaches the DateTime constructor and throws, which
                // surfaces as CameraParamsReceptionException.
                if (ddt.month < 13 && ddt.day < 32)
                    dt = new DateTime(ddt.year + (DateTime.Now.Year / 100 * 100), ddt.month, ddt.day, ddt.hour, ddt.minute, ddt.second);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsReceptionException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }

            return dt;
        }
        
        #region DateTime Laicense Settings

        /// <summary>Retrieve DateTimeSettings specific fields.</summary>
        /// <param name="settings">Base device settings info.</param>
        protected override void FillDateTimeSettings(BSettingsContainer settings)
        {
            BSeriesDateTimeSettings dts = settings.BDateTimeSettings;

            // Reads the device twice, once for the clock and once for the NTP block;
            // DeviceDateTimeFilledAt records in UTC when the clock value was taken.
            dts.DeviceDateTime.Value = GetDateTime();
            dts.DeviceDateTimeFilledAt = DateTime.UtcNow;

            NTPConfig ntpCfg = GetNTPConfig();
            // The device stores a time-zone index, converted here with TimeZoneFromIndex;
            // SendDateTimeSettingsToDevice uses IndexFromTimeZone for the reverse.
            dts.TimeZone.Value = dts.TimeZoneFromIndex(ntpCfg.TimeZone);
            dts.NtpServerAddress.Value = ntpCfg.ServerURL;
            dts.SyncMode.Value = ntpCfg.Enabled 
                ? Camera.DeviceDateTimeSyncMode.NTP
                : Camera.DeviceDateTimeSyncMode.Manual;

            
        }

        /// <summary>Действия, необходимые для отправки данных камере.</summary>
        /// <param name="settings">Параметры, которые хотим отправить.</param>
        protected override void SendDateTimeSettingsToDevice(BSettingsContainer settings)
        {
            BSeriesDateTimeSettings dts = settings.BDateTimeSettings;

            // Only changed values are sent, the clock first and the NTP block second.
            if (dts.DeviceDateTime.IsValueChanged)
            {
                SetDateTime(dts.DeviceDateTime.Value);
            }
            
            // The NTP block is written whole, so a change to any one of zone, server or mode
            // resends all three from the current settings.
            if (dts.TimeZone.IsValueChanged || dts.NtpServerAddress.IsValueChanged || dts.SyncMode.IsValueChanged)
            {
                SetNTPConfig(new NTPConfig()
                {
                    TimeZone = dts.IndexFromTimeZone(dts.TimeZone.Value),
                    ServerURL = dts.NtpServerAddress.Value,
                    Enabled = (dts.SyncMode.Value == Camera.DeviceDateTimeSyncMode.NTP)
                });
            }
        }

        #endregion DateTime Laicense Settings

        /// <summary>Установка даты и времени устройства.</summary>
        /// <param name="value">Дата и время, которую необходимо установить.</param>
        public override VideoSource.HHERR_CODE SetDateTime(DateTime value)
        {
            try
            {
                Definitions.DVS_DATE ddt = new Definitions.DVS_DATE();
                // Only the last two digits of the year are sent, and GetDateTime restores the
                // century from the local clock. week takes DayOfWeek, where Sunday is 0. Unlike
                // SetNTPConfig, this method makes no security-level check.
                ddt.year = (byte)(value.Year % 100);
                ddt.month = (byte)value.Month;
                ddt.day = (byte)value.Day;
                ddt.week = (byte)value.DayOfWeek;
                ddt.hour = (byte)value.Hour;
                ddt.minute = (byte)value.Minute;
                ddt.second = (byte)value.Second;
                DirectSDK.SetServerConfig<Definitions.DVS_DATE>(_conString, Definitions.HHCMD_NET.HHCMD_SET_TIME, ddt);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }
            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }
        #endregion Date Time
        #region NTP Settings
        /// <summary>Получение конфигурации NTP-синхронизации.</summary>
        public NTPConfig GetNTPConfig()
        {
            NTPConfig ncfg = new NTPConfig();
            try
            {
                // New models keep the NTP settings in the extended section of the full parameter
                // block; old models need a separate HHCMD_GET_NTP request.
                Definitions.NTP_CONFIG cfg = new Definitions.NTP_CONFIG();
                if (IsNewModel)
                {
                    cfg = getDVSParameterNew().sysExtConfig.ntpConfig;
                }
                else
                {
                    cfg = getNTPConfigByStructOld();
                }
                ncfg = new NTPConfig(cfg);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsReceptionException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }
            return ncfg;
        }

        /// <summary>
        /// Has no exception wrapping of its own; GetNTPConfig wraps its failures.
        /// </summary>
        Definitions.NTP_CONFIG getNTPConfigByStructOld()
        {
            Definitions.NTP_CONFIG cfg;
            DirectSDK.GetServerConfig(_conString, Definitions.HHCMD_NET.HHCMD_GET_NTP, _conString.channel, out cfg);
            return cfg;
        }

        /// <summary>Установка конфигурации NTP-синхронизации.</summary>
        /// <param name="value">Конфигурация NTP-синхронизации.</param>
        public VideoSource.HHERR_CODE SetNTPConfig(NTPConfig value)
        {
            if (value == null) throw new ArgumentNullException("value");
            CheckSecurityLevel(sl => (long)sl == 2047L, true);

            try
            {
                // Sends the device structure held in InternalData for this channel.
                DirectSDK.SetServerConfig(_conString, Definitions.HHCMD_NET.HHCMD_SET_NTP, value.InternalData, _conString.channel);
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new Camera.CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name, ex);
            }
            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }
        #endregion NTP Settings

        /// <summary>Возвращает уровень безопасности, который соответствует интерфейсу, соответствующие полномочиям текущего пользователя.</summary>
        public override Camera.UserSecurityLevelType GetUserSecurityLevel()
        {
            // Server info is read only while the model name is empty or the channel count is 0,
            // and the results are cached in channelNum and ChineseDeviceType. Any exception from
            // ReadServerInfo is not wrapped here.
            if (string.IsNullOrEmpty(_camModel) || channelNum == 0)
            {
                Definitions.LOGON_SERVER_INFO ldc;
                uint chNum;
                DirectSDK.ReadServerInfo(_conString, out ldc, out chNum);
                channelNum = chNum;
                ChineseDeviceType = ldc.nMachineType;
            }

            return base.GetUserSecurityLevel();
        }
        #endregion
    }
}
