/*
 * Records intercom calls from each camera, either as a video with audio or as a timed series of
 * snapshots, as chosen by the call-log settings or by an explicit type. One lazily created
 * instance keeps two maps: camera to RecorderContext, filled by Register or on first recording,
 * and RecorderContext to RecordContext, which holds the active record and its timer. Camera frame
 * events feed the recorder mapped to that camera, while StartRecording adds an active record and
 * starts its timer. Timer expiry, a user stop, Unregister and attribute changes all end in the
 * four-argument StopRecording, which removes the entry, finishes files and metadata, and rebuilds
 * any recorder whose reinitialization was postponed. Initialize must run first so the recording
 * type and prebuffer length are set, and Reinitialize must run after the settings change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Camera;
using System.Drawing;
using Peldatro.Intercom.Settings;
using Peldatro.Intercom.Components;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Timers;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.Intercom.Forms;
using log4net;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using System.IO;

namespace Peldatro.Intercom.Recording
{
    using Intercom = Peldatro.Intercom.Components.Intercom;

    /// <summary>
    /// Управление записью вызовов с камер домофонов: видеозапись или серия снимков
    /// в соответствии с настройками журнала вызовов.
    /// </summary>
    public class RecordingManager
    {
        #region Instance

        /// <summary>
        /// Created on first access to Instance; the getter does not call Initialize, so that has to
        /// be called separately.
        /// </summary>
        private static RecordingManager instance = null;
        public static RecordingManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RecordingManager();
                }

                return instance;
            }
        }
        #endregion

        #region Vars
        /// <summary>
        /// Maps each registered camera to its recorder context; entries are added only by
        /// CreateRecorder and removed by DestroyRecorder or Deinitialize, and Dictionary.Add
        /// rejects a second entry for the same camera.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(RecordingManager));
        private Dictionary<IAMCamera, RecorderContext> _recorders = new Dictionary<IAMCamera, RecorderContext>();
        /// <summary>
        /// Guards _recorders; GetRecorder and the delayed-reinit pass take _reinitializeLock first
        /// and this lock second, in the same order.
        /// </summary>
        private object _recordersLock = new object();
        /// <summary>
        /// Активные записи
        /// </summary>
        private Dictionary<RecorderContext, RecordContext> _curRecords = new Dictionary<RecorderContext, RecordContext>();
        /// <summary>
        /// Guards _curRecords, which holds at most one active record per recorder because it is
        /// keyed by RecorderContext.
        /// </summary>
        private object _curRecordsLock = new object();
        /// <summary>
        /// Cameras whose recorder had an active record when the settings changed; the four-argument
        /// StopRecording rebuilds each one when that record ends, under _reinitializeLock.
        /// </summary>
        private List<IAMCamera> _delayedReinitRecorders = new List<IAMCamera>();

        /// <summary>
        /// Prebuffer length in seconds, passed to every new RecorderContext through
        /// TimeSpan.FromSeconds; it is -1 when the recording type is not Video.
        /// </summary>
        private double _prebufferDuration = -1;
        /// <summary>
        /// Recording type derived from the settings, used wherever a caller asks for
        /// SameAsInCallLogSettings.
        /// </summary>
        private RecordingType _recordingType;
        /// <summary>
        /// Serializes Reinitialize, GetRecorder and the delayed-reinit pass, so a recorder is not
        /// created for a camera while recorders are being rebuilt.
        /// </summary>
        private object _reinitializeLock = new object();
        #endregion



        #region Initialize \ Deinitialize
        /// <summary>
        /// Инициализация службы.
        /// </summary>
        public void Initialize()
        {
            // Errors are published, not thrown; if the cast below fails, _recordingType keeps the
            // value it was just given and the prebuffer stays -1.
            try
            {
                AppSettings appSet = MainSettingsForm.Instance.AppSettings;

                _prebufferDuration = -1;
                _recordingType = GetCallLogRecordingType(appSet);
                if (_recordingType == RecordingType.Video)
                {
                    // The as-cast cannot yield null here, because GetCallLogRecordingType returns
                    // Video only for CallLogVideoSettings.
                    _prebufferDuration = (appSet.CallLogActionSettings as CallLogVideoSettings).PrebufferLength;
                }

                // PreviewFactory is used later by EnsureCallSnapshotExists to turn an AVI key
                // frame into a bitmap.
                PreviewFactory.Initialize();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.RManInitializeError, ex));
            }
        }
        /// <summary>
        /// Прерывание работы службы.
        /// </summary>
        public void Deinitialize()
        {
            try
            {
                // Frame handlers are removed first, so no new frames are written while the active
                // records are being finished.
                lock (_recordersLock)
                {
                    foreach (IAMCamera cam in _recorders.Keys)
                    {
                        cam.FrameRecived -= new Peldatro.Camera.FrameRecivedHandler(SourceCamera_FrameRecived);
                    }
                }

                // Each pass finishes the first active record with the reverse audio forced off, so
                // the forced branch never returns false and the entry keyed by pair.Key is
                // removed, which lowers the count by one.
                while (_curRecords.Count > 0)
                {
                    var pair = _curRecords.First();

                    StopRecording(pair.Key, pair.Value, true, true);
                }

                lock (_recordersLock)
                {
                    // Recorders are disposed only after their records are stopped, because
                    // stopping still calls StopRecording and CleanUp on these contexts.
                    foreach (RecorderContext recorder in _recorders.Values)
                    {
                        if (recorder != null) recorder.Dispose();
                    }

                    _recorders.Clear();
                }

                PreviewFactory.DeInitialize();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.RManDeinitializeError, ex));
            }
        }
        /// <summary>
        /// Переинициализация регистраторов при изменении настроек записи
        /// </summary>
        public void Reinitialize()
        {
            try
            {
                lock (_reinitializeLock)
                {
                    bool settingsChanged = false;
                    AppSettings appSet = MainSettingsForm.Instance.AppSettings;

                    RecordingType recordingType = GetCallLogRecordingType(appSet);
                    // -1 matches what Initialize stores for non-video types, so a change between
                    // two non-video types is detected by the type alone.
                    int prebufferDuration = -1;
                    if (recordingType == RecordingType.Video)
                    {
                        prebufferDuration = (appSet.CallLogActionSettings as CallLogVideoSettings).PrebufferLength;
                    }

                    // Example: Video with a prebuffer of 5 changed to Video with 10 counts as
                    // changed, and so does SnapshotSeries changed to None; Video 5 to Video 5
                    // leaves every recorder as it is.
                    if (_recordingType != recordingType || _prebufferDuration != prebufferDuration)
                    {
                        settingsChanged = true;
                    }

                    if (settingsChanged)
                    {
                        _recordingType = recordingType;
                        _prebufferDuration = prebufferDuration;

                        // Recorders with an active record are not torn down now; they are queued
                        // in _delayedReinitRecorders and rebuilt when their record stops. All
                        // others are collected and rebuilt below.
                        List<IAMCamera> recorders = new List<IAMCamera>();
                        lock (_recordersLock)
                        {
                            foreach (var pair in _recorders)
                            {
                                if (pair.Value != null && _curRecords.ContainsKey(pair.Value))
                                {
                                    _delayedReinitRecorders.Add(pair.Key);
                                }
                                else
                                {
                                    recorders.Add(pair.Key);
                                }
                            }
                        }

                        // Each ReinitRecorder call takes _recordersLock itself; when the new type
                        // is None, CreateRecorder adds nothing, so the camera drops out of
                        // _recorders until a recording creates it again.
                        foreach (IAMCamera cam in recorders)
                        {
                            ReinitRecorder(cam);
                        }

                        recorders.Clear();

                    }
                }
                
            }
            catch (Exception ex)
            {
                // Unlike Initialize, failures here are wrapped and rethrown to the caller.
                throw new Exception(ErrorMessages.RManReinitializeError, ex);
            }
        }
      

        /// <summary>
        /// Returns None unless recording of missed or answered calls is on; the concrete settings
        /// class then decides the type. Example: missed calls on with CallLogSnapshotSettings gives
        /// SnapshotSeries, and both flags off gives None whatever the settings class is.
        /// </summary>
        private RecordingType GetCallLogRecordingType(AppSettings appSet)
        {

            try
            {
                RecordingType result = RecordingType.None;

                if (appSet.CallLogRecordMissedCalls || appSet.CallLogRecordAnsweredCalls)
                {
                    if (appSet.CallLogActionSettings is CallLogSnapshotSettings)
                    {
                        result = RecordingType.SnapshotSeries;
                    }
                    else if (appSet.CallLogActionSettings is CallLogVideoSettings)
                    {
                        result = RecordingType.Video;
                    }
                    else result = RecordingType.None;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.RManGetRecordingTypeError, ex);
            }
        }
        #endregion

        #region Record management
        public void Register(Intercom source)
        {
            try
            {
                //проверка, чтоб повторно не регистровать
                lock (_recordersLock)
                {
                    // A camera that is already registered keeps its existing recorder.
                    if (_recorders.ContainsKey(source.Camera))
                    {
                        return;
                    }
                    
                }

                // Uses the call-log type; when that is None no recorder is created, and a later
                // StartRecording with an explicit type creates one through GetRecorder.
                CreateRecorder(source.Camera, RecordingType.SameAsInCallLogSettings);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManRegisterError, source.ToString()), ex);
            }
        }
        public void Unregister(Intercom source)
        {
            try
            {
                RecorderContext recorder = null;
                RecordContext record = null;

                lock (_recordersLock)
                {
                    if (_recorders.ContainsKey(source.Camera))
                    {
                        recorder = _recorders[source.Camera];
                    }
                }

                if (recorder != null)
                {

                    // record stays null when the recorder has no active entry; StopRecording then
                    // skips the finishing steps but still runs its delayed-reinit pass.
                    lock (_curRecordsLock)
                    {
                        if (_curRecords.ContainsKey(recorder))
                        {
                            record = _curRecords[recorder];
                        }
                    }

                    // Finishes the active record with metadata and forces any talk audio off, so
                    // nothing is left writing into a recorder that is about to be disposed.
                    StopRecording(recorder, record, true, true);

                    // If this camera was queued for delayed reinit, the StopRecording above has
                    // already rebuilt its recorder; DestroyRecorder removes whatever recorder is
                    // mapped now.
                    DestroyRecorder(source.Camera);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManUnegisterError, source.ToString()), ex);
            }
        }

        public bool IsRecording(Intercom inter)
        {
            // True only while the camera's recorder has an entry in _curRecords; finished records
            // are removed from it.
            return GetCurrentRecord(inter) != null;
        }

        public BaseRecord GetCurrentRecord(Intercom inter)
        {
            BaseRecord result;
            try
            {
                // A null intercom or a camera without a stream yields null instead of an error.
                if (inter == null || inter.Camera == null)
                {
                    return null;
                }

                RecorderContext recorder = null;

                // The camera-to-recorder and recorder-to-record lookups take their locks one after
                // the other, so the result reflects one moment and the record may stop right after
                // it is returned.
                lock (_recordersLock)
                {
                    if (_recorders.ContainsKey(inter.Camera))
                    {
                        recorder = _recorders[inter.Camera];
                    }
                }

                if (recorder != null)
                {
                    lock (_curRecordsLock)
                    {
                        if (_curRecords.ContainsKey(recorder))
                        {
                            result = _curRecords[recorder].Record;
                        }
                        else result = null;
                    }
                }
                else result = null;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManGetIsRecordingError, inter.ToString()), ex);
            }

            return result;
        }
        public List<BaseRecord> GetCurrentRecords()
        {
            // Copies the records into a new list under the lock, so callers can iterate while
            // records start and stop.
            List<BaseRecord> result = new List<BaseRecord>();
            lock (_curRecordsLock)
            {
                foreach (RecordContext rec in _curRecords.Values)
                {
                    result.Add(rec.Record);
                }
            }

            return result;
        }
        #endregion

        


        #region Recording management

        /// <summary>
        /// Запись, начатая по инициативе пользователя
        /// </summary>
        /// <param name="source"></param>
        public void StartUserRecord(Intercom source, RecordingType userRecType)
        {
            // StartRecording first finishes any record already active on this camera.
            BaseRecord record = StartRecording(DateTime.Now, source, userRecType);
            // ByUser is neither MissedCall nor AnsweredCall, so SetRecordAttribute deletes
            // nothing, and the record is still WriteStarted, so no metadata is written yet.
            SetRecordAttribute(record, RecordAttributes.ByUser);

            // For video a snapshot is requested at once and reaches the record through the
            // GotSnapshot handler that StartRecording subscribed.
            if (userRecType == RecordingType.Video)
            {
                source.BeginGetSnapshot();
            }
        }
        public BaseRecord StartRecording(DateTime eventTime, Intercom source, RecordingType requiredType = RecordingType.SameAsInCallLogSettings)
        {
            // An explicit type overrides the call-log type; user recordings pass an explicit type,
            // and the manual-recording checks below test for exactly that.
            RecordingType rectype = requiredType == RecordingType.SameAsInCallLogSettings ? _recordingType : requiredType;
            BaseRecord newrecord = null;
            Timer timer = null;

            AppSettings appSet = MainSettingsForm.Instance.AppSettings;

            try
            {
                #region configuration
                if (rectype == RecordingType.SnapshotSeries)
                {
                    // Defaults of one snapshot at a one-second interval apply when the settings
                    // are not snapshot settings, for example when the user asks for snapshots
                    // while the call log is set up for video.
                    int snapshotNum = 1, snapshotInterval = 1;

                    CallLogSnapshotSettings settings = appSet.CallLogActionSettings as CallLogSnapshotSettings;
                    if (settings != null)
                    {
                        snapshotNum = settings.SnapshotNum;
                        snapshotInterval = settings.SnapshotInterval;
                    }

                    if (requiredType != RecordingType.SameAsInCallLogSettings) // manual call recording
                    {
                        // A manual snapshot recording takes a single snapshot, with a one-second
                        // timer.
                        snapshotInterval = snapshotNum = 1;
                    }

                    newrecord = new SnapshotRecord(eventTime, source)
                    {
                        SnapshotTotalCount = snapshotNum,
                    };

                    // A repeating timer; each tick asks for another snapshot until the count is
                    // reached. Example: SnapshotNum 5 and SnapshotInterval 2 give a 2000 ms tick
                    // and a total count of 5.
                    timer = new Timer(snapshotInterval * 1000);
                    timer.Elapsed += new ElapsedEventHandler(SnapshotRecordTimer_Elapsed);
                    timer.AutoReset = true;
                }

                else if (rectype == RecordingType.Video)
                {
                    // 30 seconds is used when the settings are not video settings.
                    int videoDuration = 30;

                    CallLogVideoSettings settings = appSet.CallLogActionSettings as CallLogVideoSettings;
                    if (settings != null)
                    {
                        videoDuration = settings.VideoLength;
                    }

                    if (requiredType != RecordingType.SameAsInCallLogSettings) // manual call recording
                    {
                        // A manual video runs for the full MaxRecordDuration instead of the
                        // configured length.
                        videoDuration = VideoRecord.MaxRecordDuration;
                    }

                    newrecord = new VideoRecord(eventTime, source);

                    // A one-shot timer. Example: VideoLength 20 gives 20000 ms, after which
                    // VideoRecordTimer_Elapsed tries to stop the record.
                    timer = new Timer(videoDuration * 1000);
                    timer.Elapsed += new ElapsedEventHandler(VideoRecordTimer_Elapsed);
                    timer.AutoReset = false;
                }
                #endregion

                // For None no record or timer was built, so nothing is registered and the method
                // returns null.
                if (rectype != RecordingType.None)
                {
                    // Reuses the camera's recorder if one exists, whatever type it was built for;
                    // otherwise creates one for rectype.
                    RecorderContext rec = GetRecorder(source, rectype);

                    RecordContext reccontext = null;

                    lock (_curRecordsLock)
                    {
                        if (_curRecords.ContainsKey(rec))
                        {
                            reccontext = _curRecords[rec];
                        }
                    }

                    // Only one record may be active per recorder, so the earlier record is
                    // finished with metadata and with the talk audio forced off.
                    if (reccontext != null)
                    {
                        StopRecording(rec, reccontext, true, true);//stop record

                        reccontext = null;
                    }

                    if (rectype == RecordingType.Video)
                    {
                        source.DisplayREC();

                        reccontext = new RecordContext(newrecord, timer);
                        source.GotSnapshot += new GotSnapshotHandler(reccontext.GotSnapshotHandler);

                        // A stream reporting 0 bits per sample is treated as 8-bit audio; talk
                        // audio is always taken as 16-bit.
                        reccontext.AudioBitsPerSample = source.Camera.StreamInfo.AudioBitsPerSample == 0 ? 8 : source.Camera.StreamInfo.AudioBitsPerSample;
                        reccontext.ReverseAudioBitsPerSample = 16;
                        reccontext.AudioSamplesPerSec = source.Camera.StreamInfo.AudioSamplesPerSec;

                        // The recorder is started with the talk-audio format: 16 bits, one
                        // channel, PCM at the camera's sample rate.
                        AudioVideoStreamParameters audioparams = new AudioVideoStreamParameters
                        {
                            audioBitsPerSample = reccontext.ReverseAudioBitsPerSample,
                            audioChannels = 1,
                            audioFormatTag = AudioFormatTag.WAVE_FORMAT_PCM,
                            audioSamplesPerSec = reccontext.AudioSamplesPerSec
                        };
                        rec.StartRecording(reccontext, audioparams);

                        // If a talk is already running, capture of its audio starts now; otherwise
                        // the public StartRecordingReverseAudio starts it when the talk begins.
                        if (source.IsTalkOn)
                        {
                            StartRecordingReverseAudio(source, rec, reccontext);
                        }
                    }
                    else if (rectype == RecordingType.SnapshotSeries)
                    {
                        // A snapshot series needs no recorder start; its images come in only
                        // through GotSnapshot.
                        reccontext = new RecordContext(newrecord, timer);
                        source.GotSnapshot += new GotSnapshotHandler(reccontext.GotSnapshotHandler);
                    }

                    lock (_curRecordsLock)
                    {
                        // Add would throw on a duplicate key; any earlier entry for this recorder
                        // was removed by the StopRecording above.
                        _curRecords.Add(rec, reccontext);
                    }

                    // The status is set before the timer starts, so a stop on an early tick finds
                    // WriteStarted and moves it to WriteFinished.
                    newrecord.Status = RecordStatus.WriteStarted;

                    // Выполнять только после записи в активные записи, т.к. возможно мгновенное
                    // завершение записи.

                    if (timer != null) timer.Start();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManStartRecordingError, source.ToString()), ex);
            }

            // null when the resolved type is None.
            return newrecord;
        }
        public bool StopRecording(Intercom source)
        {
            try
            {
                RecorderContext recorder = null;
                RecordContext record = null;

                lock (_recordersLock)
                {
                    if (_recorders.ContainsKey(source.Camera))
                    {
                        recorder = _recorders[source.Camera];
                    }
                }

                if (recorder != null)
                {
                    lock (_curRecordsLock)
                    {
                        if (_curRecords.ContainsKey(recorder))
                        {
                            record = _curRecords[recorder];
                        }
                    }

                    // With the talk audio forced off the core overload returns true; a camera with
                    // no recorder also counts as stopped.
                    return StopRecording(recorder, record, true, true);
                }
                else return true;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManStopRecordingError, source.ToString(), Messages.RManByUserRequest), ex);
            }
        }
        /// <summary>
        /// Called from the timer handlers; it finds the active record by the identity of its timer.
        /// </summary>
        private bool StopRecording(object timer)
        {
            string name = "(not defined)";

            try
            {
                RecorderContext recorder = null;
                RecordContext record = null;

                lock (_curRecordsLock)
                {
                    foreach (var pair in _curRecords)
                    {
                        if (pair.Value.Timer == timer)
                        {
                            recorder = pair.Key;
                            record = pair.Value;
                            break;
                        }
                    }
                }

                bool needForceStopReverseAudio = false;
                if (record != null && record.Record is VideoRecord)
                {
                    if (record.Record != null && record.Record.Source != null)
                        name = record.Record.Source.ToString();

                    // Marks that the time is up, so StopRecordingReverseAudio finishes the record
                    // when the talk ends.
                    record.RecordTimeElapsed = true;

                    // remaining = MaxRecordDuration minus the seconds since BeginDate; below 5 the
                    // talk audio is cut off, otherwise a running talk makes the core overload
                    // return false and the record keeps going.
                    needForceStopReverseAudio = (VideoRecord.MaxRecordDuration - DateTime.Now.Subtract(record.Record.BeginDate).TotalSeconds) < 5;
                }

                // For snapshot records, or when no record matches, needForceStopReverseAudio stays
                // false; with a null context the core overload only runs its delayed-reinit pass.
                return StopRecording(recorder, record, true, needForceStopReverseAudio);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManStopRecordingError, name, Messages.RManByTimeout), ex);
            }
        }
        /// <summary>
        /// Finds the active record by object identity; SetRecordAttribute calls it with
        /// writeMetadata false before deleting the record.
        /// </summary>
        private bool StopRecording(BaseRecord record, bool writeMetadata = true)
        {
            string name = "(not defined)";

            try
            {
                RecorderContext recorder = null;
                RecordContext ctx = null;

                lock (_curRecordsLock)
                {
                    foreach (var pair in _curRecords)
                    {
                        if (pair.Value.Record == record)
                        {
                            recorder = pair.Key;
                            ctx = pair.Value;
                            break;
                        }
                    }
                }

                if (ctx != null && ctx.Record != null && ctx.Record.Source != null)
                        name = ctx.Record.Source.ToString();

                // This path forces reverse audio off, so the record is finished even while a talk
                // is running.
                return StopRecording(recorder, ctx, writeMetadata, true);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManStopRecordingError, name, ""), ex);
            }
        }
        /// <summary>
        /// Returns false only when talk audio is still being recorded and the caller did not force
        /// it off; the record is then left untouched for a later retry.
        /// </summary>
        private bool StopRecording(RecorderContext recorderCtx, RecordContext recordCtx, bool writeMetadata = true, bool stopRecordingReverseAudio = false)
        {
            string name = "(not defined)";

            try
            {
                if (recordCtx != null && recordCtx.IsRecordingReverseAudio)
                {
                    if (recordCtx.Record != null && recordCtx.Record.Source != null) 
                        name = recordCtx.Record.Source.ToString();

                    // Stopping the talk audio clears IsRecordingReverseAudio, and if
                    // RecordTimeElapsed is set it also finishes the record; the Remove below then
                    // returns false and the finishing steps are skipped.
                    if (stopRecordingReverseAudio) StopRecordingReverseAudio(recordCtx.Record.Source);
                    else return false;
                }

                bool actRecordCtxRemoved = false;

                if (recorderCtx != null)
                {
                    lock (_curRecordsLock)
                    {
                        // Removal under the lock decides which caller finishes the record: a
                        // second caller gets false and skips the steps below, so each record is
                        // finished only once.
                        actRecordCtxRemoved = _curRecords.Remove(recorderCtx);
                    }
                }

                if (actRecordCtxRemoved)
                {
                    // Stops further timer ticks for this record.
                    recordCtx.Timer.Stop();

                    // File is non-null only where the recorder has started writing, as it does for
                    // video; snapshot records skip this step.
                    if (recordCtx.File != null)
                    {
                        recorderCtx.StopRecording(recordCtx);
                    }

                    recordCtx.Record.Source.HideREC();

                    // Runs before the metadata is written, so a video without a call snapshot gets
                    // one decoded from its AVI.
                    EnsureCallSnapshotExists(recordCtx.Record);

                    // writeMetadata is false only for a record about to be deleted; its status is
                    // then left as it is.
                    if (writeMetadata)
                    {
                        recordCtx.Record.WriteMetadata();
                        // Only WriteStarted moves to WriteFinished; any other status, such as
                        // Deleted, is kept.
                        if (recordCtx.Record.Status == RecordStatus.WriteStarted)
                            recordCtx.Record.Status = RecordStatus.WriteFinished;
                    }

                    recorderCtx.CleanUp(recordCtx);
                }

                // Runs even when nothing was removed. It rebuilds at most one queued camera, the
                // one whose mapped recorder is the context just stopped, and the break also keeps
                // the foreach from going on over a list it has just changed.
                lock (_reinitializeLock)
                {
                    foreach (IAMCamera cam in _delayedReinitRecorders)
                    {
                        lock (_recordersLock)
                        {
                            if (_recorders.ContainsKey(cam) && _recorders[cam] == recorderCtx)
                            {
                                ReinitRecorder(cam);

                                _delayedReinitRecorders.Remove(cam);
                                break;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManStopRecordingError, name, ""), ex);
            }
        }


        /// <summary>
        /// When the record's first file is missing and its first child file is an existing AVI,
        /// decodes the first key frame and writes it as the call snapshot; if there is no key frame
        /// nothing is written.
        /// </summary>
        private void EnsureCallSnapshotExists(BaseRecord rec)
        {
            try
            {
                if (!File.Exists(rec.FirstFileFullName))
                {
                    List<string> childPaths = rec.ChildFilePaths;

                    if (childPaths.Count > 0 && File.Exists(childPaths[0]))
                    {
                        string fileExt = Path.GetExtension(childPaths[0]);

                        // The extension is compared in lower case, so ".AVI" also matches.
                        if (fileExt.ToLower() == ".avi")
                        {
                            FileInfo finfo = new FileInfo(childPaths[0]);

                            FrameStream stream = null;
                            RawFrame frame = null;

                            try
                            {
                                stream = SourceStream.CreateFrameStream(finfo, finfo.CreationTime, true, false, false, false);

                                frame = stream.GetFrameBlank();

                                if (stream.GetFirstIntraFrame(frame))
                                {
                                    Bitmap Image = PreviewFactory.CreateBitmapFromFrame(frame);
                                    rec.WriteCallSnapshot(Image);
                                    Image.Dispose();

                                    // force create preview, it is needed when main forms is inactive
                                    // and tile records before created on TryShow preview that
                                    // may cause StackOverFlow
                                    rec.GetThumbnail();
                                }
                            }
                            finally
                            {
                                // The frame and the stream are disposed even when decoding or
                                // writing throws.
                                if (frame != null) frame.Dispose();
                                if (stream != null) stream.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("EnsureCallSnapshotExists", ex);
            }
        }
        /// <summary>
        /// Extends a record that is still active; a deleted record or one not in _curRecords is
        /// left alone.
        /// </summary>
        public void ResumeRecording(BaseRecord record)
        {
            string name = "(not defined)";

            try
            {
                lock (_curRecordsLock)
                {
                    foreach (RecordContext reccontext in _curRecords.Values)
                    {
                        if (reccontext.Record == record)
                        {
                            if(record.Status == RecordStatus.Deleted) return;

                            if (record.Source != null) 
                                name = record.Source.ToString();

                            // A record whose status was set back to WriteStarted is later moved to
                            // WriteFinished by the stop.
                            record.Status = RecordStatus.WriteStarted;

                            if (record is SnapshotRecord)
                            {
                                SnapshotRecord ssrecord = record as SnapshotRecord;
                                // Example: SnapshotCurNum 4 and SnapshotCountPerCall 3 give a
                                // total of 7, so the repeating timer keeps asking for snapshots
                                // until the count passes 7.
                                ssrecord.SnapshotTotalCount = ssrecord.SnapshotCurNum + ssrecord.SnapshotCountPerCall;
                            }
                            else if (record is VideoRecord)
                            {
                                // Stop followed by Start restarts the current interval from now,
                                // so the video runs for one more full interval.
                                reccontext.Timer.Stop();
                                reccontext.Timer.Start();
                            }

                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManResumeRecordingError, name), ex);
            }
        }
        #endregion

        #region Reverse audio
        /// <summary>
        /// Called when a talk starts; does nothing unless the camera has a recorder with an active
        /// record.
        /// </summary>
        public void StartRecordingReverseAudio(Intercom source)
        {
            if (source == null) return;

            try
            {
                RecorderContext recorder;
                lock (_recordersLock)
                {
                    if (_recorders.ContainsKey(source.Camera))
                    {
                        recorder = _recorders[source.Camera];
                    }
                    else return;
                }

                RecordContext recordCtx;

                lock (_curRecordsLock)
                {
                    if (_curRecords.ContainsKey(recorder))
                    {
                        recordCtx = _curRecords[recorder];
                    }
                    else return;
                }

                StartRecordingReverseAudio(source, recorder, recordCtx);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManStartRecordingReverseAudioError, source.ToString()), ex);
            }
        }
        /// <summary>
        /// Only video records take talk audio; setting the flag makes later non-forced stops return
        /// false until the talk ends.
        /// </summary>
        private void StartRecordingReverseAudio(Intercom source, RecorderContext recorderCtx, RecordContext recordCtx)
        {
            if (source == null) return;

            try
            {
                if (recorderCtx != null && recordCtx != null)
                {
                    if (!(recordCtx.Record is VideoRecord)) return;

                    recordCtx.IsRecordingReverseAudio = true;
                    // Talk audio frames arrive on CapitureAudioFrameRecived and are written by
                    // SourceCamera_CapturedAudioFrameRecived.
                    source.Camera.CapitureAudioFrameRecived += new Peldatro.Camera.FrameRecivedHandler(SourceCamera_CapturedAudioFrameRecived);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManStartRecordingReverseAudioError, source.ToString()), ex);
            }
        }
        public void StopRecordingReverseAudio(Intercom source)
        {
            if (source == null) return;

            try
            {
                RecorderContext recorder;
                lock (_recordersLock)
                {
                    if (_recorders.ContainsKey(source.Camera))
                    {
                        recorder = _recorders[source.Camera];
                    }
                    else return;
                }

                RecordContext recordCtx;

                lock (_curRecordsLock)
                {
                    if (_curRecords.ContainsKey(recorder))
                    {
                        recordCtx = _curRecords[recorder];
                    }
                    else return;
                }

                if (recorder != null && recordCtx != null)
                {
                    if (!(recordCtx.Record is VideoRecord)) return;

                    // A new delegate for the same method and target compares equal, so this
                    // removes the subscription added in StartRecordingReverseAudio.
                    source.Camera.CapitureAudioFrameRecived -= new Peldatro.Camera.FrameRecivedHandler(SourceCamera_CapturedAudioFrameRecived);
                    recordCtx.IsRecordingReverseAudio = false;

                    // If the timer already expired during the talk, the stop it tried then
                    // returned false, so the record is finished here; force is not needed because
                    // the flag was just cleared.
                    if (recordCtx.RecordTimeElapsed)
                    {
                        StopRecording(recorder, recordCtx, true, false);	// video write metadata
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManStopRecordingReverseAudioError, source.ToString()), ex);
            }
        }
        #endregion


        #region Recorders management
        private RecorderContext GetRecorder(Intercom source, RecordingType requiredType)
        {
            if (source == null) return null;

            try
            {
                // Holding the reinit lock keeps a recorder from being created here while
                // Reinitialize is rebuilding recorders.
                lock (_reinitializeLock)
                {
                    lock (_recordersLock)
                    {
                        if (_recorders.ContainsKey(source.Camera))
                        {
                            // CreateRecorder takes _recordersLock again; Monitor locks are
                            // re-entrant on the same thread, so the nested lock does not block.
                            return _recorders[source.Camera];
                        }
                        else return CreateRecorder(source.Camera, requiredType);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManGetRecorderError, source.ToString()), ex);
            }
        }
        private RecorderContext CreateRecorder(IAMCamera cam, RecordingType requiredType = RecordingType.SameAsInCallLogSettings)
        {
            // With a None type no recorder is made and null is returned, so StartRecording never
            // calls this with None.
            RecordingType rectype = requiredType == RecordingType.SameAsInCallLogSettings ? _recordingType : requiredType;

            try
            {
                IAMRecorder wrapperRec = null;

                if (rectype != RecordingType.None)
                {
                    wrapperRec = cam.GetRecorder();

                    // Both video and audio are enabled on every recorder, including those built
                    // for snapshot series.
                    wrapperRec.IsVideoEnabled = wrapperRec.IsAudioEnabled = true;

                    // One frame subscription per created recorder; DestroyRecorder and
                    // Deinitialize remove it again.
                    cam.FrameRecived += new Peldatro.Camera.FrameRecivedHandler(SourceCamera_FrameRecived);
                    
                    // Uses the prebuffer stored for the current settings; for non-video types that
                    // is -1, passed as it is.
                    RecorderContext result = new RecorderContext(wrapperRec, TimeSpan.FromSeconds(_prebufferDuration), log);
                    lock (_recordersLock)
                    {
                        // Add throws if the camera is already mapped; Register and GetRecorder
                        // check for it first.
                        _recorders.Add(cam, result);
                    }

                    return result;
                }
                else return null;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManCreateRecorderError, rectype.ToString()), ex);
            }
        }
        /// <summary>
        /// Rebuilds the camera's recorder with the current call-log type; the IP address is read
        /// only for the error message.
        /// </summary>
        private void ReinitRecorder(IAMCamera cam)
        {
            if (cam == null) return;

            string name = "(not defined)";

            try
            {
                if (cam.conString != null) name = cam.conString.ip;

                DestroyRecorder(cam);
                CreateRecorder(cam, RecordingType.SameAsInCallLogSettings);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManReinitRecorderError, name), ex);
            }
        }
        private void DestroyRecorder(IAMCamera cam)
        {
            if (cam == null) return;

            string name = "(not defined)";
            try
            {
                if (cam.conString != null) name = cam.conString.ip;

                lock (_recordersLock)
                {
                    if (_recorders.ContainsKey(cam))
                    {
                        // Unsubscribing before Dispose stops this camera's later frames from
                        // reaching the disposed recorder.
                        cam.FrameRecived -= new Peldatro.Camera.FrameRecivedHandler(SourceCamera_FrameRecived);
                        if (_recorders[cam] != null) _recorders[cam].Dispose();
                        _recorders.Remove(cam);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManDestroyRecorderError, name), ex);
            }
        }
        #endregion


        #region Timers, Delegates
        /// <summary>
        /// Runs on every tick of a snapshot-series timer and finds its record by the sender's
        /// identity.
        /// </summary>
        void SnapshotRecordTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string name = "(not defined)";

            try
            {
                #region get context
                RecordContext ctx = null;

                lock (_curRecordsLock)
                {
                    foreach (var pair in _curRecords)
                    {
                        if (pair.Value.Timer == sender)
                        {
                            ctx = pair.Value;
                            break;
                        }
                    }
                } 
                #endregion

                if (ctx != null)
                {
                    SnapshotRecord record = ctx.Record as SnapshotRecord;

                    if (record != null)
                    {
                        name = record.Source.ToString();
                        // Another snapshot is requested while SnapshotCurNum ≤ SnapshotTotalCount;
                        // the first tick that finds it larger stops the record through the
                        // timer-keyed overload.
                        if (record.SnapshotCurNum <= record.SnapshotTotalCount)
                        {
                            record.Source.BeginGetSnapshot();
                        }
                        else
                        {
                            StopRecording(sender);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Published rather than thrown, because this handler runs on a timer thread with
                // no caller to catch it.
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.RManNextSnapshotRequestHandlerError, name), ex));
            }
        }

        /// <summary>
        /// Every frame from a registered camera is handed to its recorder; when no record is
        /// active, WriteFrame gets a null record.
        /// </summary>
        private void SourceCamera_FrameRecived(object sender, object frameData)
        {
            string name = "(not defined)";

            try
            {
                IAMCamera cam = sender as IAMCamera;

                if (cam == null) return;
                if (cam.conString != null) name = cam.conString.ip;

                #region get context
                RecorderContext rec;
                RecordContext record;

                bool recordtype_exists = false;

                lock (_recordersLock)
                {
                    recordtype_exists = _recorders.ContainsKey(cam);
                }

                // Cameras without a recorder, such as those registered while the type was None,
                // are ignored.
                if (recordtype_exists)
                {
                    lock (_recordersLock)
                    {
                        rec = _recorders[cam];
                    }

                    record = null;
                    lock (_curRecordsLock)
                    {
                        if (_curRecords.ContainsKey(rec))
                        {
                            record = _curRecords[rec];
                        }
                    }

                    #region write frame
                    rec.WriteFrame(record, frameData); 
                    #endregion
                } 
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.RManVideoFrameRecivedError, name), ex));
            }
        }
        /// <summary>
        /// Talk audio is written only while the camera's recorder has an active record, unlike
        /// video frames.
        /// </summary>
        private void SourceCamera_CapturedAudioFrameRecived(object sender, object frameData)
        {
            try
            {
                IAMCamera cam = sender as IAMCamera;

                #region get context                
                RecorderContext rec;
                RecordContext record;

                bool recordtype_exists = false;
                lock (_recordersLock)
                {
                    recordtype_exists = _recorders.ContainsKey(cam);
                }

                if (recordtype_exists)
                {

                    lock (_recordersLock)
                    {
                        rec = _recorders[cam];
                    }

                    record = null;
                    lock (_curRecordsLock)
                    {
                        if (_curRecords.ContainsKey(rec))
                        {
                            record = _curRecords[rec];
                        }
                    }

                    if (record != null)
                    {
                        #region write frame
                        rec.WriteOptionalAudioFrame(record, frameData); 
                        #endregion
                    }
                } 
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.RManCapturedAudioFrameRecivedError, ex));
            }
        }
        /// <summary>
        /// A one-shot timer ends the video; a false result means talk audio is still running and
        /// the record is kept open.
        /// </summary>
        void VideoRecordTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!StopRecording(sender))
                {
                    Timer timer = sender as Timer;
                    // Re-arms the timer so the next expiry comes at MaxRecordDuration from the
                    // start. Example: a 30 s interval gives MaxRecordDuration·1000 − 30000 ms, and
                    // at that expiry under 5 s remain, so the talk audio is forced off.
                    double elapsedTime = VideoRecord.MaxRecordDuration * 1000 - timer.Interval;

                    // When the interval already equals MaxRecordDuration, as for manual records,
                    // the first expiry forced the stop and nothing is re-armed.
                    if (elapsedTime > 0)
                    {
                        timer.Interval = elapsedTime;
                        timer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.RManVideoRecordTimerElapsedError, ex));
            }
        }
        #endregion

        #region Attributes

        public void SetRecordAttribute(BaseRecord record, RecordAttributes attribute)
        {
            // Setting the same attribute again does nothing.
            if (record.Attribute == attribute) return;

            // The attribute is set before the checks, so metadata written below or at the stop
            // includes it.
            record.Attribute = attribute;

            try
            {
                // Example: MissedCall while CallLogRecordMissedCalls is off, so the record is
                // stopped without writing metadata and removed from the archive.
                if (attribute == RecordAttributes.MissedCall && !MainSettingsForm.Instance.AppSettings.CallLogRecordMissedCalls
                    ||
                    attribute == RecordAttributes.AnsweredCall && !MainSettingsForm.Instance.AppSettings.CallLogRecordAnsweredCalls
                    )
                {
                    StopRecording(record, false);
                    record.DeleteFromArchive();
                }
                else if (record.Status == RecordStatus.WriteFinished)
                {
                    record.WriteMetadata();

                    // The call-log form is updated only while it is visible.
                    if (CallLogForm.Instance.Visible)
                    {
                        CallLogForm.Instance.AddRecordToBegin(record);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.RManSetAttributeError, attribute.ToString(), record.Source.Settings.Name + "\\" + Path.GetFileName(record.FirstFileFullName)), ex);
            }
        }


        #endregion
    }
}
