/*
 * Plays PCM frames through DirectSound using one shared renderer bound to a window handle.
 * GetInstance creates or rebinds that instance under a static lock. Sound asks GetPlayer for a
 * DirectSoundPlayer keyed by sample rate, channels and device, then plays the frame on it.
 * Changing the window or losing a DirectSound buffer disposes every cached player, so the next
 * Sound call recreates them against the current window. Closing the bound form disposes the
 * renderer, and ResetPlayWnd can rebind it to an earlier window that still exists. Sound, Reset
 * and SetPlayWnd all take the base class's dispose lock.
 */
using log4net;
using SharpDX.DirectSound;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Peldatro.WaveWrapper
{
    /// <summary>
    /// Аудио-воспроизводитель с использованием DirectSound.
    /// </summary>
    public class AudioDirectRenderer : CheckDisposable
    {
        #region Static
        /// <summary>
        /// The shared instance. It is replaced when null or disposed, and is read and written only
        /// under instanceLock.
        /// </summary>
        private static AudioDirectRenderer instance = null;
        private static readonly object instanceLock = new object();
        #endregion

        #region Logger

        private static ILog log = LogManager.GetLogger(typeof(AudioDirectRenderer));

        #endregion

        #region Fields
        private IntPtr hWnd = IntPtr.Zero;
        /// <summary>
        /// Players cached by the key "rate_channels_deviceId", for example "8000_1_" followed by
        /// the device ID. Each player is created for hWnd and dropped whenever hWnd changes.
        /// </summary>
        private Dictionary<string, DirectSoundPlayer> soundPlayers = new Dictionary<string, DirectSoundPlayer>();
        /// <summary>
        /// History of every handle assigned through HWnd, newest on top; ResetPlayWnd pops it to
        /// find a fallback window. A handle is pushed again on each rebinding, so it can appear
        /// more than once.
        /// </summary>
        private Stack<IntPtr> hWnds = new Stack<IntPtr>();
        #endregion

        /// <summary>
        /// Throws on a zero handle before taking the lock. A disposed instance is replaced rather
        /// than rebound, so an old reference keeps pointing at a disposed renderer whose Sound
        /// calls return without playing.
        /// </summary>
        public static AudioDirectRenderer GetInstance(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
            {
                throw new CannotBindAudioDirectRenderToZerroHandlerException();
            }

            lock (instanceLock)
            {
                if (instance == null || instance.IsDisposed)
                {
                    instance = new AudioDirectRenderer(hWnd);
                }
                else if (hWnd != instance.hWnd)
                {
                    // Rebinding clears the cached players, since each one was created against the
                    // previous window.
                    instance.SetPlayWnd(hWnd);
                }

                return instance;
            }
        }

        #region Properties
        /// <summary>
        /// Хэндл окна,к которому будет привязываться данный экземпляр <c>AudioDirectRenderer</c>.
        /// </summary>
        /// <remarks>
        /// При закрытии окна данный экземпляр <c>AudioDirectRenderer</c> удаляется вызовом <c>Dispose()</c>.
        /// </remarks>
        private IntPtr HWnd
        {
            get
            {
                return hWnd;
            }
            // Moves the FormClosed subscription from the old window's form to the new one, so only
            // the currently bound form disposes the renderer when it closes. A handle that is not
            // a Form gets no subscription.
            set
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Выполняется изменение родительского окна: старый хэндл {0}, новый хэндл {1}.", hWnd, value);
                }

                // Если AudioDirectRenderer привязан к окну формы.
                Control c = System.Windows.Forms.Control.FromHandle(hWnd);
                if (c is Form)
                {
                    ((Form)c).FormClosed -= new FormClosedEventHandler(FormClosed);
                }

                Control c2 = System.Windows.Forms.Control.FromHandle(value);
                if (c2 is Form)
                {
                    ((Form)c2).FormClosed += new FormClosedEventHandler(FormClosed);
                }

                hWnd = value;

                // Pushed after assignment so ResetPlayWnd can return to this window later.
                hWnds.Push(hWnd);
            }
        }

        public int VolumeMin { get { return DirectSoundPlayer.VolumeMin; } }

        public int VolumeMax { get { return DirectSoundPlayer.VolumeMax; } }

        /// <summary>
        /// Уровень громкости в контейнере 
        /// </summary>
        public int Volume { get; set; } = DirectSoundPlayer.VolumeMin;
        #endregion

        #region Constructor
        /// <summary>
        /// Аудио-воспроизводил.
        /// </summary>
        /// <param name="hWnd">Хэндл окна, к которому будет привязываться данный экземпляр <c>AudioDirectRenderer</c>.</param>
        /// <remarks>
        /// При закрытии окна данный экземпляр <c>AudioDirectRenderer</c> удаляется вызовом <c>Dispose()</c>.
        /// </remarks>

        private AudioDirectRenderer(IntPtr hWnd)
        {
            // Goes through the HWnd setter so the first window is subscribed to and pushed onto
            // hWnds.
            this.HWnd = hWnd;
        }
        #endregion

        /// <summary>
        /// Pops hWnds until it finds a handle that still maps to a live Control and is not
        /// closingWnd; popped handles that fail the test are discarded. Returns false when none is
        /// left. The chosen handle is pushed back, through SetPlayWnd and the HWnd setter, only if
        /// it differs from the current handle.
        /// </summary>
        public bool ResetPlayWnd(IntPtr closingWnd)
        {
            if (hWnds.Count == 0)
            {
                return false;
            }
            IntPtr wnd = IntPtr.Zero;
            while (hWnds.Count > 0)
            {
                IntPtr candidate = hWnds.Pop();
                Control c = System.Windows.Forms.Control.FromHandle(candidate);
                if (c != null && candidate != closingWnd)
                {
                    wnd = candidate;
                    break;
                }
            }
            if (wnd == IntPtr.Zero)
            {
                return false;
            }
            this.SetPlayWnd(wnd);
            return true;
        }

        public void SetPlayWnd(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
            {
                throw new CannotBindAudioDirectRenderToZerroHandlerException();
            }

            // Held so that a rebinding cannot interleave with Sound or Reset while they use the
            // players.
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }

                if (this.hWnd != hWnd)
                {
                    this.HWnd = hWnd;
                    
                    // The existing players were built for the old window, so they are disposed
                    // here and GetPlayer recreates them lazily.
                    DisposeAndClearSoundPlayers();
                }
            }

        }

        /// <summary>
        /// Проигрывает кадр звука переданный в аудио параметре content.
        /// </summary>
        /// <param name="samplesPerSecond">Количество выборок (семплов) в секунду.</param>
        /// <param name="content">Буфер, содержащий звуковой поток.</param>
        /// <param name="content_length">Длина звукового потока.</param>
        /// <param name="streamId">Id аудиопотока</param>
        public void Sound(Int32 samplesPerSecond, byte[] content, Int32 content_length, short streamId = 0, int channels = 1, AudioDeviceInfo preferredDevice = null)
        {
            // A disposed renderer ignores frames instead of throwing.
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }

                DirectSoundPlayer player = GetPlayer(samplesPerSecond, channels, preferredDevice);
                // Null when no window is bound; the frame is then dropped.
                if (player != null)
                {
                    try
                    {
                        player.PlayFrame(content, content_length, streamId);
                    }
                    catch (SharpDX.SharpDXException e) when (e.ResultCode == DirectSoundResult.BufferLost)
                    {
                        // On a lost DirectSound buffer every player is discarded and this frame is
                        // dropped; the next Sound call builds fresh players.
                        DisposeAndClearSoundPlayers();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the cache key from rate, channels and device ID; for example, 16000 Hz with 2
        /// channels gives "16000_2_" plus the ID. While scanning, players enumerated before the
        /// match are set to VolumeMin and the matched player gets Volume. The loop stops at the
        /// match, so entries enumerated after it keep their volume.
        /// </summary>
        private DirectSoundPlayer GetPlayer(int samplesPerSecond, int channels, AudioDeviceInfo preferredDevice)
        {
            DirectSoundPlayer sp = null;
            if (preferredDevice == null)
                preferredDevice = AudioDeviceEnumerator.Create().GetDefaultRenderDeviceInfo();
                

            string key = samplesPerSecond.ToString() + "_" + channels.ToString() + "_" + preferredDevice.ID;
            foreach (var _key in soundPlayers.Keys)
            {
                if (_key == key)
                {
                    sp = soundPlayers[key];
                    if (sp.Volume != Volume)
                    {
                        sp.Volume = Volume;
                    }
                    break;
                }
                else
                {
                    if (soundPlayers[_key].Volume != this.VolumeMin)
                    {
                        soundPlayers[_key].Volume = this.VolumeMin;
                    }
                }
            }

            if (sp == null)
            {
                if (hWnd != IntPtr.Zero)
                {
                    // A new player starts at the current Volume and is cached under the key. It is
                    // only built when a window is bound.
                    sp = new DirectSoundPlayer(hWnd, samplesPerSecond, channels, preferredDevice);
                    sp.Volume = Volume;
                    soundPlayers.Add(key, sp);
                }
            }

            return sp;
        }

        /// <summary>
        /// Resets each cached player under the dispose lock; a lost buffer drops the whole cache,
        /// as in Sound.
        /// </summary>
        public void Reset()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }

                log.Debug("Выполняется сброс.");

                try
                {
                    foreach (var sp in soundPlayers.Values)
                    {
                        sp.Reset();
                    }
                }
                catch (SharpDX.SharpDXException e) when (e.ResultCode == DirectSoundResult.BufferLost)
                {
                    DisposeAndClearSoundPlayers();
                    return;
                }
            }
        }

        #region Обработчики событий
        /// <summary>
        /// Subscribed only on the bound form, through the HWnd setter.
        /// </summary>
        void FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Dispose();
        }
        #endregion

        #region Dispose Pattern
        /// <summary>
        /// Players are disposed only on the explicit disposing path; a call with disposing false
        /// leaves them alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            log.Debug("Выполняется освобождение ресурсов.");

            base.Dispose(disposing);

            if (disposing)
            {
                DisposeAndClearSoundPlayers();
            }
        }

        /// <summary>
        /// Вызывает метод Dispose() всех аудио-воспроизводителей и очищает переменную <c>soundPlayers</c>.
        /// </summary>
        /// <remarks>
        /// Не необходимо(более того нельзя) вызывать данный метод у закрытого экземпляра <c>AudioDirectRenderer</c>.
        /// </remarks>
        private void DisposeAndClearSoundPlayers()
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("Выполняется удаление {0} аудиоплееров.", soundPlayers?.Count);
            }

            // Each player is disposed before the dictionary is cleared, so none is dropped while
            // still holding DirectSound resources.
            foreach (var sp in soundPlayers.Values)
            {
                sp.Dispose();
            }
            soundPlayers.Clear();
        }
        #endregion
    }
}
