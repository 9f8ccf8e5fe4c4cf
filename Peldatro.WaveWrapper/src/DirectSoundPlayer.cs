/*
 * Opens a DirectSound output device, preferring the caller's device and falling back to the system
 * default, and keeps one SoundBuffer per stream id on it. PlayFrame sends each fragment to its
 * stream's buffer. Volume and Reset act on every buffer. All three take the same lock and check
 * IsDisposed again inside it, so none of them touches buffers once disposal has finished. Failures
 * are wrapped in the player exceptions, except a lost buffer, which passes through unchanged.
 */
using System;
using System.Collections.Generic;
using log4net;
using SharpDX.DirectSound;

namespace Peldatro.WaveWrapper
{
    public class DirectSoundPlayer : CheckDisposable
    {
        /// <summary>
        /// Created once in the constructor and shared by every SoundBuffer; set to null on
        /// disposal.
        /// </summary>
        private DirectSound device = null;

        private readonly int samplesPerSecond;
        private readonly int channels = 1;

        /// <summary>
        /// Громкость.
        /// </summary>
        private int volume = VolumeMin;

        /// <summary>
        /// Громкость.
        /// </summary>
        public int Volume
        {
            get => volume;
            set
            {
                // The unlocked check skips the lock after disposal. The check inside the lock is
                // the one that counts, since disposal may finish between the two.
                if (IsDisposed != true)
                {
                    lock (InternalDisposeLockObject)
                    {
                        if (IsDisposed != true)
                        {
                            volume = value;

                            foreach (var soundBuffer in soundBuffers.Values)
                            {
                                soundBuffer.Volume = volume;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These values are in DirectSound's hundredths of a decibel, so -3000 is 30 dB of
        /// attenuation; VolumeMin is also the starting volume, and the setter passes values through
        /// unchanged.
        /// </summary>
        public static int VolumeMin => -3000;

        public static int VolumeMax => 0;

        /// <summary>
        /// Keyed by a stream id the caller chooses. The constructor fills ids 0 and 1, and any
        /// other id gets a buffer on its first PlayFrame, so several streams play side by side on
        /// one device.
        /// </summary>
        private Dictionary<short, SoundBuffer> soundBuffers = new Dictionary<short, SoundBuffer>();

        private static readonly ILog log = LogManager.GetLogger(typeof(DirectSoundPlayer));

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="parent">Handle основного окна.</param>
        /// <param name="samplesPerSecond">Количество образцов в секунду.</param>
        public DirectSoundPlayer(IntPtr parent, int samplesPerSecond, int channels = 1, AudioDeviceInfo preferredDeviceInfo = null)
        {
            try
            {
                this.samplesPerSecond = samplesPerSecond;
                this.channels = channels;

                // Guid.Empty means the default renderer; the value stays empty when no device was
                // preferred or its ID is not a valid GUID.
                Guid rendererGuid = Guid.Empty;
                if (preferredDeviceInfo != null) 
                {
                    try
                    {
                        rendererGuid = new Guid(preferredDeviceInfo.ID);
                    }
                    catch (FormatException toGuidEx) // тут мы должны откатиться на default renderer
                    {
                        try
                        {
                            // Logging errors are swallowed so that a failed message format cannot
                            // stop the fallback to the default renderer.
                            log.Warn(string.Format(Messages.Log_InvalidGuidFallbackToDefaultRenderer, preferredDeviceInfo.ID), toGuidEx);
                        }
                        catch
                        {
                        }
                    }
                }

                try
                {
                    if (rendererGuid != Guid.Empty)
                    {
                        device = new DirectSound(rendererGuid);

                    }
                    else
                    {
                        device = new DirectSound();
                    }
                }
                catch // если не получилось создать девайс по полученному Guid, то откатываемся на default renderer
                {
                    // Only a failed preferred device falls back; if the default device itself
                    // fails there is nothing left to try, so the error goes to the outer catch.
                    if (rendererGuid != Guid.Empty)
                    {
                        log.WarnFormat(Messages.Log_InvalidDeviceFallbackToDefaultRenderer, preferredDeviceInfo.FriendlyName, preferredDeviceInfo.ID);

                        device = new DirectSound();
                    }
                    else
                    {
                        throw;
                    }
                }

                // Must come before buffers are created; the window handle ties the device's
                // cooperative level to the application window.
                device.SetCooperativeLevel(parent, CooperativeLevel.Normal);

                soundBuffers.Add(0, new SoundBuffer(device, samplesPerSecond, channels));
                soundBuffers.Add(1, new SoundBuffer(device, samplesPerSecond, channels));

                foreach (var soundBuffer in soundBuffers.Values)
                {
                    soundBuffer.Volume = volume;
                }
            }
            catch (Exception ex)
            {
                // Releases whatever was already created, such as the device when buffer creation
                // fails, before the failure is reported as SoundPlayerInitException.
                Dispose(); // что бы очистить выделенные ресурсы

                throw new SoundPlayerInitException(ex);
            }
        }

        public void Reset()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed != true)
                {
                    try
                    {
                        foreach (var soundBuffer in soundBuffers.Values)
                        {
                            soundBuffer.Reset();
                        }
                    }
                    catch (SharpDX.SharpDXException ex) when (ex.ResultCode == DirectSoundResult.BufferLost)
                    {
                        // A lost buffer is rethrown as is, so callers can tell it apart from other
                        // reset errors and handle it separately.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new SoundPlayerResetException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Воспроизвести звуковой фрагмент.
        /// </summary>
        /// <param name="frame">Аудио данные.</param>
        /// <param name="frameLength">Длина фрагмента.</param>
        public void PlayFrame(byte[] frame, int frameLength, short streamId = 0)
        {
            try
            {
                if (IsDisposed != true)
                {
                    lock (InternalDisposeLockObject)
                    {
                        if (IsDisposed != true)
                        {
                            SoundBuffer soundBuffer = null;
                            
                            // For example, the first PlayFrame with streamId 5 creates a buffer
                            // and stores it under 5, and later frames for 5 reuse it.
                            if (soundBuffers.ContainsKey(streamId))
                            {
                                soundBuffer = soundBuffers[streamId];
                            }
                            else
                            {
                                soundBuffer = new SoundBuffer(device, samplesPerSecond, channels);
                                soundBuffers.Add(streamId, soundBuffer);
                                soundBuffer.Volume = volume;
                            }

                            soundBuffer?.PlayFrame(frame, frameLength);
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Rethrown before the general catch so that a thread abort is not wrapped into
                // SoundPlayerPlayException.
                throw;
            }
            catch (SharpDX.SharpDXException ex) when (ex.ResultCode == DirectSoundResult.BufferLost)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SoundPlayerPlayException(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Each buffer is disposed in its own try, so a failure is published instead of
                // thrown, and the remaining buffers and the device are still released.
                foreach (var soundBuffer in soundBuffers.Values)
                {
                    try
                    {
                        soundBuffer.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new DisposeException(soundBuffer.GetType().FullName, ex));
                    }
                }
                soundBuffers.Clear();
                soundBuffers = null;

                if (device != null)
                {
                    try
                    {
                        device.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new DisposeException(device.GetType().FullName, ex));
                    }
                    finally
                    {
                        device = null;
                    }
                }
            }
        }
    }
}
