/*
 * Manages the RTSP video source of the camera, forwards its frames, and applies video settings.
 * cameraSourceDelete stops and disposes the source under a lock so it is torn down once.
 * newFrameReceived filters audio, passes each frame on through OnFrameRecived, and fills
 * pictureBuffer from the last key frame when picture capturing is on. ConfigureVideo requires the
 * administrator level and applies each changed section of BSeriesOptions in turn, wrapping any
 * failure in ConfigureVideoException.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Peldatro.WebSourceView;
using Peldatro.CameraStream;
using Peldatro.Camera;
using Peldatro.AudioFilter;
using Peldatro.MotionDetection;
using Newtonsoft.Json;

namespace Peldatro.BSeries.API
{
    /// <summary>Предоставляет возможность управления IP-камерой и потоком видео. Осуществляет захват кадров в синхронном режиме.</summary>    
    public partial class CameraAPI : BSeriesBaseCamera, IAPITransmittedParameters, ITransmittedParameters 
    {
        /// <summary>
        /// Видеоиcточник для формата RTSP 
        /// </summary>
        [NonSerialized]
        private RTSPSourceAPI cameraSource;

        /// <summary>
        /// Состояние кода - идет ли отсоединение видеопотока из камеры
        /// </summary>
        [NonSerialized]
        private bool isSourceDisconnected = false;

        /// <summary>
        /// Объект для синхронизации доступа к видеопотоку при отсоединении
        /// </summary>
        [NonSerialized]
        private readonly object cameraSourceDiscLockObj = new object();
        
        /// <summary>Функция удаления камеры и ее режима захвата видеопотока </summary>
        private void cameraSourceDelete()
        {
            // The lock makes concurrent calls tear the source down once; the second caller finds
            // it null and returns.
            lock (cameraSourceDiscLockObj)
            {                
                if (cameraSource == null) return;
                //установка состояния - идет отсоединение видеопотока
                isSourceDisconnected = true;
                //закрытие видеопотока
                cameraSource.NewFrame -= new CameraEventHandler(newFrameReceived);
                // The frame handler is already detached before the stop signal, so no new frames
                // reach newFrameReceived during shutdown.
                cameraSource.SignalToStop();
                cameraSource.CameraStreamStateChanged -= CameraStreamStateChanged;
                // A fixed 250 ms pause separates the stop signal from Dispose.
                System.Threading.Thread.Sleep(250);
                cameraSource.Dispose();
                // Clearing the field makes later calls return at once, until a new source is
                // assigned.
                cameraSource = null;
                //установка состояния - окончено отсоединение видеопотока
                isSourceDisconnected = false;                
            }
        }

        /// <summary>Функция уведомления о получении видеоданных</summary>
        private void newFrameReceived(Object sender, StreamFrame frame)
        {
            // Audio frames are dropped unless audio or talk is enabled; video frames always pass.
            if (frame.IsAudio && !isAudioEnabled && !isTalkEnabled) return;

            try
            {
                // Every frame that passes the filter is raised to subscribers before it is
                // considered for the picture buffer.
                OnFrameRecived(this, frame);

                if (isPictureCapturingOn && frame.IsVideo)
                {
                    lock (pictureBuffer)
                    {
                        //delete all previous frames only if the current one is a key frame (better transfer quality)
                        if (frame.Type == Peldatro.AudioVideoFormats.FrameType.VideoI && pictureBuffer.Count > 0)
                        {
                            pictureBuffer.Clear();
                        }

                        // Copies exactly frame.Length bytes into a new array owned by
                        // pictureBuffer.
                        byte[] buffer = new byte[frame.Length];
                        System.Array.Copy(frame.Content, buffer, frame.Length);

                        pictureBuffer.Add(buffer);
                    }
                }                        
            }
            catch (ThreadAbortException)
            { }
            catch (Exception ex)
            {           
                // A thread abort is swallowed, but any other error is rethrown with the connection
                // string attached.
                throw new FrameReceivingException(_conString, ex);            
            }
        }
                
       
        /// <summary> Настройка видеопотока камеры. </summary>
        /// <param name="settings">Задаваемые настройки</param>
        public override void ConfigureVideo(object settings)
        {           
            //check security
            CheckSecurityLevel(new Predicate<UserSecurityLevelType>(sl => sl == UserSecurityLevelType.Administrator), true);

            // The base configuration runs after the security check and before the type test, so
            // settings of any type reach it.
            base.ConfigureVideo(settings);

            // Settings that are not BSeriesOptions stop here without error.
            if (!(settings is BSeriesOptions)) return;

            BSeriesOptions options = (BSeriesOptions)settings;

            try
            {
                //----------------------set washers options-------------------------
                if (options.WasherOptionsChanged)
                {
                    //set the washer settings
                    WasherConfiguration = options.WasherConfiguration;                
                    // Inactive washer options are deleted. When active, new options are created if
                    // WasherIsCreate is set, and otherwise the existing ones are saved.
                    if (options.WasherIsActive)
                        if (options.WasherIsCreate)
                            //create the washer options
                            CreateNewWasherOptions(
                                WasherConfiguration.NumP,
                                WasherConfiguration.WasherDelay,
                                WasherConfiguration.WasherDuration,
                                WasherConfiguration.WasherQuanto,
                                WasherConfiguration.WasherInterval,
                                WasherConfiguration.BrushDelay,
                                WasherConfiguration.BrushDuration);
                        else
                            //save the changes in washer
                            SaveWasherOptions();
                    else
                        //delete the washer options
                        DellWasherOptions();
                }
                
                // set output contact programs list
                if (options.OutputContactProgramListChanged)
                {
                    // Stores the options' list reference itself, not a copy.
                    outputContactProgramList = options.OutputContactProgramList;
                }

                // set system options
                if (options.SystemOptionsChanged)
                {
                    SetTVSystem(options.SystemOptions.SysStandart);
                }

                //----------------------set profiles-------------------------------  
                if (options.ProfilesChanged)
                {
                    profiles = options.Profiles;
                    // The current profile is the one matching the connection string's profile key.
                    profiles.Current = (BSeriesProfile)profiles.GetProfileByKey(_conString.ProfileKey);

                    // While connected, the call waits for the reconnect event before sending
                    // profiles to the camera; when disconnected it proceeds at once.
                    if (status != VideoSource.ConStatus.Disconnected) awaitReconnectEvent.Wait(); 
                    SetVideoConfigAll(options.Profiles);                   
                }

                //----------------------set audio options-------------------------------    
                if (Capabilities.Audio.AudioSettingsSupported)
                {
                    if (options.AudioSettings.HasChanges)
                    {
                        // Same wait as for profiles. The audio settings are then applied with the
                        // false flag and no cancellation token.
                        if (status != VideoSource.ConStatus.Disconnected) awaitReconnectEvent.Wait();
                        AudioSettings.Set(options.AudioSettings, false, default(CancellationToken));
                    }
                }

                if (options.VideoStreamDisplayStateChanged)
                {
                    SpecialParams.StreamDisplayState = options.VideoStreamDisplayState;
                }

                if (options.ImageCropChanged)
                {
                    SpecialParams.IsImageCropEnabled = options.ImageCrop;
                }
            }
            catch (ThreadAbortException)
            { }
            catch (Exception  ex)
            {
                // Errors from any section are wrapped with the connection string. Sections applied
                // before the failure stay applied.
                throw new ConfigureVideoException(_conString, ex);
            }

        }

    }
}
