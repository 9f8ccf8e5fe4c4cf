/*
 * Captures 16-bit PCM audio from a DirectSound capture device and hands each filled segment to
 * ProcessCapturedBuffer subscribers on a background thread. The constructor checks that a capture
 * device exists, builds the format and runs Init with the preferred device, falling back to the
 * default one, then starts WorkMethod. Init divides a looping capture buffer into
 * bufferNotifyPositions segments of bufferSize bytes, each with an event that is signalled at its
 * last byte. WorkMethod waits on those events, copies the signalled segment and raises the event.
 * Dispose only clears isCapturing; the worker thread stops capture and releases the DirectSound
 * objects itself.
 */
using System;
using SharpDX.Multimedia;
using SharpDX.DirectSound;
using log4net;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using SharpDX;
using System.Collections.Generic;

namespace Peldatro.WaveWrapper
{
    public class DirectSoundCapturer : IDisposable
    {
        #region Logger

        private static ILog log = LogManager.GetLogger(typeof(DirectSoundCapturer));

        #endregion

        #region Locals

        private WaveFormat format;

        #endregion

        #region Components

        /// <summary>
        /// Runs WorkMethod; it is a background thread, so it does not keep the process alive.
        /// </summary>
        System.Threading.Thread workThread;

        private DirectSoundCapture captureDevice = null;

        private CaptureBuffer captureBuffer;

        /// <summary>
        /// Bytes per segment and per raised buffer; set to 1024 when the constructor is given zero
        /// or less.
        /// </summary>
        private Int32 bufferSize;

        /// <summary>
        /// Number of segments in the looping buffer; set to 4 when the constructor is given zero or
        /// less.
        /// </summary>
        private Int32 bufferNotifyPositions;

        /// <summary>
        /// One event per segment, matched by index with notificationPositions, so the index
        /// returned by WaitAny is the segment number.
        /// </summary>
        System.Threading.AutoResetEvent[] notificationEvents;

        NotificationPosition[] notificationPositions;

        /// <summary>
        /// Loop flag read by WorkMethod and cleared by Dispose.
        /// </summary>
        private bool isCapturing;

        #endregion

        /// <summary>
        /// Raised on the worker thread with a new array of bufferSize bytes for each segment, so
        /// handlers may keep the array.
        /// </summary>
        public event EventHandler<byte[]> ProcessCapturedBuffer;


        public DirectSoundCapturer(short audioChannels, Int32 samplesPerSec, Int32 bufferSize, Int32 bufferNotifyPositions, AudioDeviceInfo preferredDeviceInfo = null)
        {
            ControlCaptureDevicesIsExist();

            int bits = 16;
            // Bytes per sample frame. For example, 2 channels × 2 bytes = 4, which gives 44100 × 4
            // = 176400 bytes per second at 44100 Hz.
            short blockAlign = (short)(audioChannels * (bits / 8));

            format = WaveFormat.CreateCustomFormat(WaveFormatEncoding.Pcm, samplesPerSec, (int)audioChannels, samplesPerSec * blockAlign, blockAlign, bits);

            this.bufferSize = bufferSize <= 0 ? 1024 : bufferSize;
            this.bufferNotifyPositions = bufferNotifyPositions <= 0 ? 4 : bufferNotifyPositions;
            Guid preferredDeviceGuid = Guid.Empty;
            if (preferredDeviceInfo != null)
            {
                // An ID that is not a GUID is logged and left as Guid.Empty, which selects the
                // default device.
                try
                {
                    preferredDeviceGuid = new Guid(preferredDeviceInfo.ID);
                }
                catch (FormatException fe)
                {
                    log.Warn(string.Format(Messages.Log_InvalidGuidFallbackToDefaultCapture, preferredDeviceInfo.ID), fe);
                }
            }
            // A failed preferred device is retried once as the default. A failure with the
            // default, or a failure of the retry, propagates out of the constructor before any
            // thread starts.
            try
            {
                Init(preferredDeviceGuid);
            }
            catch (SoundCapturerInitException)
            {
                if (preferredDeviceGuid != Guid.Empty)
                {
                    log.WarnFormat(Messages.Log_InvalidDeviceFallbackToDefaultCapture, preferredDeviceInfo.FriendlyName, preferredDeviceInfo.ID);
                    Init(Guid.Empty);
                }
                else
                {
                    throw;
                }
            }
            isCapturing = true;
            workThread = new System.Threading.Thread(WorkMethod);
            workThread.IsBackground = true;
            workThread.Start();
        }

        /// <summary>
        /// The whole buffer is bufferNotifyPositions × bufferSize bytes. For example, 4 × 1024 =
        /// 4096 bytes, with notify offsets 1023, 2047, 3071 and 4095, one at the last byte of each
        /// segment. On any failure Init releases what it built and wraps the error, and the
        /// constructor uses that exception to decide on the fallback.
        /// </summary>
        private void Init(Guid preferredDeviceGuid)
        {
            try
            {
                // The arrays are recreated on each call, so a retry after a failed Init starts
                // from new arrays.
                this.notificationEvents = new System.Threading.AutoResetEvent[bufferNotifyPositions];
                this.notificationPositions = new NotificationPosition[bufferNotifyPositions];

                if (preferredDeviceGuid != Guid.Empty)
                {
                    captureDevice = new DirectSoundCapture(preferredDeviceGuid);
                }
                else
                {
                    captureDevice = new DirectSoundCapture();
                }
                CaptureBufferDescription desBuffer = new CaptureBufferDescription();
                desBuffer.BufferBytes = bufferNotifyPositions * bufferSize;
                desBuffer.Format = this.format;
                captureBuffer = new CaptureBuffer(captureDevice, desBuffer);
                for (int i = 0; i < bufferNotifyPositions; ++i)
                {
                    notificationPositions[i] = new NotificationPosition();
                    notificationPositions[i].Offset = bufferSize * (i + 1) - 1;
                    notificationEvents[i] = new System.Threading.AutoResetEvent(false);
                    notificationPositions[i].WaitHandle = notificationEvents[i];
                }
                captureBuffer.SetNotificationPositions(notificationPositions);
            }
            catch (Exception e)
            {
                // Releases the partly built objects before rethrowing, so a fallback Init does not
                // leave the first device open.
                DisposeInternal();
                throw new SoundCapturerInitException(e);
            }
        }

        private void WorkMethod()
        {
            // Looping capture: the buffer wraps around and the segments are overwritten in turn.
            captureBuffer.Start(true);

            int index;
            bool isNotifyReceiveExceptionPublished = false;
            while (isCapturing)
            {
                // Blocks until a segment fills. Index i is that segment, read at offset i ×
                // bufferSize; for example, index 2 with 1024-byte segments reads bytes 2048 to
                // 3071.
                index = System.Threading.WaitHandle.WaitAny(notificationEvents);

                // Dispose takes effect only when the next notification wakes the thread; this
                // check stops data from being handed out after it.
                if (!isCapturing)
                {
                    break;
                }
                try
                {
                    byte[] capturedBuffer = new byte[bufferSize];
                    captureBuffer.Read(capturedBuffer, 0, bufferSize, index * bufferSize, LockFlags.None);
                    if (ProcessCapturedBuffer != null)
                    {
                        try
                        {
                            ProcessCapturedBuffer(this, capturedBuffer);
                        }
                        catch (Exception e)
                        {
                            // A handler error is published once per capture run and is otherwise
                            // swallowed, so capture keeps going.
                            if (!isNotifyReceiveExceptionPublished)
                            {
                                ExceptionManager.Publish(new ProcessCapturedSoundBufferException(e));
                                isNotifyReceiveExceptionPublished = true;
                            }
                        }
                    }
                }
                catch
                {
                    // Что-то пошло не так.
                    // Ожидаем следующую пачку данных.
                }
            }
            // Cleanup runs on the worker thread after the loop, so resources are freed here and
            // not in Dispose.
            try
            {
                captureBuffer.Stop();
            }
            catch { }
            DisposeInternal();
        }

        /// <summary>
        /// Only signals the worker; it returns without waiting for the thread and releases nothing
        /// itself.
        /// </summary>
        public void Dispose()
        {
            isCapturing = false;
        }

        /// <summary>
        /// Each release is guarded on its own and nulls its field, so this can run after a partial
        /// Init, and a second call skips whatever is already released.
        /// </summary>
        private void DisposeInternal()
        {
            if (captureBuffer != null)
            {
                try
                {
                    captureBuffer.Dispose();
                    captureBuffer = null;
                }
                catch { }
            }

            if (captureDevice != null)
            {
                try
                {
                    captureDevice.Dispose();
                    captureDevice = null;
                }
                catch { }
            }

            // The WaitHandle links are cut before the events they point to are disposed.
            if (notificationPositions != null)
            {
                try
                {
                    for (int i = 0; i < notificationPositions.Length; i++)
                    {
                        notificationPositions[i].WaitHandle = null;
                    }
                    notificationPositions = null;
                }
                catch { }
            }

            if (notificationEvents != null)
            {
                try
                {
                    for (int i = 0; i < notificationEvents.Length; i++)
                    {
                        if (notificationEvents[i] != null)
                            notificationEvents[i].Dispose();
                    }
                    notificationEvents = null;
                }
                catch { }
            }
        }

        /// <summary>
        /// Throws AudioInputDevicesNotFoundException when the list is empty or when every entry has
        /// an empty driver GUID; returns at the first device with a non-empty GUID.
        /// </summary>
        public static void ControlCaptureDevicesIsExist()
        {
            List<DeviceInformation> devices = DirectSoundCapture.GetDevices();
            if (devices.Count < 1)
            {
                throw new AudioInputDevicesNotFoundException();
            }
            foreach (DeviceInformation di in devices)
            {
                if (!di.DriverGuid.Equals(Guid.Empty))
                {
                    return;
                }
            }
            throw new AudioInputDevicesNotFoundException();
        }
    }
}
