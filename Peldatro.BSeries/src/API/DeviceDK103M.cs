/*
 * A camera API device that tracks a multi-user mode and limits outgoing talk in that mode. An
 * incoming-call alarm sets the mode from its alarm index, and Connect clears it. In multi-user
 * mode, StartOutAudio restarts a one-shot timer. When the timer expires, it reports a talk timeout
 * through the async exception channel rather than stopping audio itself. StopOutAudio stops the
 * timer, and StartOutAudioSilent starts talk with an empty frame provider.
 */
using System;
using System.Runtime.Serialization;
using System.Timers;
using Peldatro.AlarmListeners;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using Peldatro.NetworkDeviceInfo;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.BSeries.API
{
    [Serializable]
    public class DeviceDK103M : CameraAPI
    {
        #region Constants
        /// <summary>
        /// 90000 ms is 90 seconds. It serves as the timer interval and is also reported in both
        /// timeout exceptions.
        /// </summary>
        private const int multiUserMaxTalkDurationMs = 90000;
        #endregion

        #region Fields
        private bool _isMultiUserMode = false;

        /// <summary>
        /// Excluded from serialization; StartOutAudio creates it again whenever the field is null.
        /// </summary>
        [NonSerialized]
        private System.Timers.Timer _multiUserTalkModeTimeoutTimer;
        #endregion

        #region Properties
        public bool IsMultiUserMode
        {
            get { return _isMultiUserMode; }
            set
            {
                _isMultiUserMode = value;
            }
        }
        #endregion

        #region Methods
        protected override IIOControllerManager CreateIOControllerManagerImpl()
        {
            if (!Capabilities.IOControllerManagerSupported) return null;
            return new IOControllerManagerDK103M(this);
        }

        /// <summary>
        /// Clears the mode before connecting, so a flag from an earlier session does not carry
        /// over.
        /// </summary>
        public override HHERR_CODE Connect(ConString connectingParams)
        {
            _isMultiUserMode = false;
            return base.Connect(connectingParams);
        }

        /// <summary>
        /// Ignores the caller's allowMerging and always passes false, so input alarm listeners for
        /// this device are never merged.
        /// </summary>
        protected override BaseAlarmListener GetInputAlarmListener(InputDetectorProtocol protocol, PinOptions sensorConfig, bool allowMerging = true)
        {
            return base.GetInputAlarmListener(protocol, sensorConfig, false);
        }

        /// <summary>
        /// Only IncomingCall alarms change the mode: index 0 means single-user and any other index
        /// means multi-user, so index 2 sets it true. The base handler runs afterwards and sees the
        /// updated mode.
        /// </summary>
        protected override void AlarmOnOff(object sender, AlarmStatusChangedArgs args)
        {
            if (args.AlarmType == AlarmType.IncomingCall)
            {
                _isMultiUserMode = args.AlarmIndex != 0;
            }
            base.AlarmOnOff(sender, args);
        }

        public override int StartOutAudio(IFrameProviderFactory frameProviderFactory = null)
        {
            var res = base.StartOutAudio(frameProviderFactory);

            if (_isMultiUserMode)
            {
                // Created once and then reused; with AutoReset false it fires at most once per
                // Start.
                if (_multiUserTalkModeTimeoutTimer == null)
                {
                    _multiUserTalkModeTimeoutTimer = new System.Timers.Timer(multiUserMaxTalkDurationMs);
                    _multiUserTalkModeTimeoutTimer.AutoReset = false;
                    _multiUserTalkModeTimeoutTimer.Elapsed += multiUserTalkModeTimeoutTimer_Elapsed;
                }

                // Stop followed by Start restarts the countdown, so every call grants a fresh 90
                // seconds.
                _multiUserTalkModeTimeoutTimer.Stop();
                _multiUserTalkModeTimeoutTimer.Start();
            }

            return res;
        }

        public override int StopOutAudio()
        {
            // Returns 0 without touching the timer or audio while a multidoor output contact is
            // closing.
            if (((IOControllerManagerDK103M)IOControllerManager).IsClosingMultidoorOutputContact)
            {
                return 0;
            }

            if (_multiUserTalkModeTimeoutTimer != null)
            {
                _multiUserTalkModeTimeoutTimer.Stop();
            }

            // The value read before the base call is written back after it, so isAudioEnabled ends
            // up as it was.
            bool wasInAudio = isAudioEnabled;
            var res = base.StopOutAudio();
            isAudioEnabled = wasInAudio;
            return res;
        }

        /// <summary>
        /// Runs under audioLockObject. Returns -1 when not connected, and 0 without starting when a
        /// reboot is pending or in progress. Otherwise it starts talk and returns 0. Unlike
        /// StartOutAudio, it never arms the multi-user timer.
        /// </summary>
        public int StartOutAudioSilent()
        {
            lock (audioLockObject)
            {
                if (status != ConStatus.Connected) return -1;
                RegulateAudioOnState();
                if (_needReboot || status == ConStatus.Rebooting) return 0;

                // The handler is created once with an empty frame provider factory; later calls
                // reuse it as it stands.
                if (talkHandler == null)
                {
                    talkHandler = new TalkHandlerSDK(conString);
                    talkHandler.SetFrameProviderFactory(new EmptyFrameProviderFactory());
                    talkHandler.AsyncError += talkHandler_AsyncError;
                }

                talkHandler.Start(streamInfo);
                isTalkEnabled = true;
                return 0;
            }
        }

        /// <summary>
        /// Runs on the timer's thread and reports a TalkTimedOutException to subscribers. If
        /// reporting throws, it publishes a TalkStopByTimeoutException wrapping that error instead.
        /// </summary>
        private void multiUserTalkModeTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (_multiUserTalkModeTimeoutTimer != null)
                {
                    _multiUserTalkModeTimeoutTimer.Stop();
                }
                OnAsyncCallException(this, new ExceptionDescription("multiUserTalkModeTimeoutTimer_Elapsed",
                    new TalkTimedOutException(conString, multiUserMaxTalkDurationMs)));
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new TalkStopByTimeoutException(conString, multiUserMaxTalkDurationMs, ex));
            }
        }

        /// <summary>
        /// Forwards talk handler errors to the same async exception channel, wrapped in a
        /// TalkProcessException.
        /// </summary>
        private void talkHandler_AsyncError(object sender, TalkHandlerErrorEventArgs e)
        {
            OnAsyncCallException(this, new ExceptionDescription("talkHandler_AsyncError",
                new TalkProcessException(conString, e.Error)));
        }

        public override object Clone()
        {
            return new DeviceDK103M(this);
        }
        #endregion

        #region Constructors
        public DeviceDK103M(ConString connectionString)
            : base(connectionString)
        {
        }

        protected DeviceDK103M(BSeriesBaseCamera value)
            : base(value)
        {
        }

        public DeviceDK103M(DeviceInfo deviceInfo, uint channel)
            : base(deviceInfo, channel)
        {
        }

        public DeviceDK103M(ConString connectionString, uint channelNum, DVS_MACHINE_TYPE deviceType, CameraNetworkSettings networkSettings, int deviceID)
            : base(connectionString, channelNum, deviceType, networkSettings, deviceID)
        {
        }

#pragma warning disable CS3009 // Отсутствует CLS-совместимость
        /// <summary>
        /// Deserialization constructor; the mode flag comes from the base, and the timer is left
        /// null.
        /// </summary>
        public DeviceDK103M(SerializationInfo info, StreamingContext context)
#pragma warning restore CS3009 // Отсутствует CLS-совместимость
            : base(info, context)
        {
        }
        #endregion

        #region IDisposable overriden
        /// <summary>
        /// Stops and disposes the timer, ignoring any errors, and clears the field before base
        /// disposal, whatever the disposing flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_multiUserTalkModeTimeoutTimer != null)
            {
                try
                {
                    _multiUserTalkModeTimeoutTimer.Stop();
                    _multiUserTalkModeTimeoutTimer.Dispose();
                }
                catch
                {
                    //skip
                }

                _multiUserTalkModeTimeoutTimer = null;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
