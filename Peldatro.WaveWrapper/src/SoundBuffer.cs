/*
 * Plays PCM frames through a looping DirectSound secondary buffer of about two seconds, split into
 * 64 equal sectors that each raise a notification event once played. A background thread waits on
 * those events and overwrites each played sector with zeros unless lastWriteBufferAreas reports
 * that the sector still holds audio not yet due. PlayFrame keeps its own write offset, and moves
 * it to the device write cursor whenever that offset falls behind or runs too far ahead. Reset
 * zeroes the whole buffer and restarts playback. Dispose stops the thread before releasing the
 * buffer and events.
 */
using log4net;
using System;
using System.Windows.Forms;
using SharpDX.Multimedia;
using SharpDX.DirectSound;
using System.Collections.Generic;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using SharpDX;

namespace Peldatro.WaveWrapper
{
    internal class SoundBuffer : IDisposable
    {

        #region Logger

        private static ILog log = LogManager.GetLogger(typeof(SoundBuffer));

        #endregion

        #region Fields
        private SharpDX.DirectSound.DirectSound device;
        private SharpDX.DirectSound.SecondarySoundBuffer buffer;
        #endregion

        /// <summary>
        /// Reads VolumeMin while no buffer exists. The setter silently ignores values outside
        /// VolumeMin..VolumeMax and does nothing once the buffer is gone.
        /// </summary>
        public int Volume {
            get
            {
                if (buffer == null)
                {
                    return DirectSoundPlayer.VolumeMin;
                }
                else
                {
                    return buffer.Volume;
                }
            }
            set
            {
                if (buffer != null)
                {
                    if ((value >= DirectSoundPlayer.VolumeMin) && (value <= DirectSoundPlayer.VolumeMax))
                    {
                        buffer.Volume = value;
                    }
                }
            }
        }
        private Int32 bufferLength;
        /// <summary>
        /// A value of -1 means nothing has been written since creation or Reset, which makes the
        /// next PlayFrame start at the device write cursor.
        /// </summary>
        private Int32 bufferWritePosition = -1;

        private Int32 samplesPerSecond;

        private Int32 channels = 1;

        private const Int32 numberOfSectorsInBuffer = 64;
        private Int32 sectorSize;

        private NotificationPosition[] notificationPositions;
        private System.Threading.AutoResetEvent[] notificationEvents;
        private System.Threading.Thread silenceWriteThread;

        /// <summary>
        /// Starts signaled, so the first Reset does not block.
        /// </summary>
        private System.Threading.AutoResetEvent bufferAccessible = new System.Threading.AutoResetEvent(true);

        private LastWriteBufferAreas lastWriteBufferAreas;

        /// <summary>
        /// InitBuffer must run first, because it creates the events the silence thread waits on and
        /// the buffer that Play starts. Starting the thread before Play means it is already waiting
        /// when the first notification fires.
        /// </summary>
        public SoundBuffer(SharpDX.DirectSound.DirectSound device, Int32 samplesPerSecond, Int32 channels = 1)
        {
            this.device = device;

            this.samplesPerSecond = samplesPerSecond;
            this.channels = channels;

            this.InitBuffer();

            silenceWriteThread = new System.Threading.Thread(WriteSilence);
            silenceWriteThread.Name = "запись тишины в аудиобуфер";
            silenceWriteThread.Start();

            buffer.Play(0, PlayFlags.Looping);
        }

        private void InitBuffer()
        {
            int bits = 16;
            // Bytes per sample frame. For example, two 16-bit channels give 4.
            short blockAlign = (short)(channels * (bits / 8));
            WaveFormat wavFormat = WaveFormat.CreateCustomFormat(WaveFormatEncoding.Pcm, this.samplesPerSecond, channels, samplesPerSecond * blockAlign, blockAlign, bits);

            // Two seconds of audio, later rounded up to whole sectors. At 8000 Hz mono this is
            // 32000 bytes with 500-byte sectors and no change. At 11025 Hz mono it is 44100 bytes,
            // so the sectors become 690 bytes and the buffer grows to 44160.
            bufferLength = (wavFormat.AverageBytesPerSecond * 2);


            sectorSize = (int)Math.Ceiling(bufferLength / (double)numberOfSectorsInBuffer);
            if (sectorSize * numberOfSectorsInBuffer != bufferLength)
            {
                bufferLength = sectorSize * numberOfSectorsInBuffer;
            }

            SharpDX.DirectSound.SoundBufferDescription desc = new SharpDX.DirectSound.SoundBufferDescription();
            desc.Format = wavFormat;
            desc.BufferBytes = bufferLength;

            desc.Flags = BufferFlags.ControlVolume
                       | BufferFlags.GetCurrentPosition2
                       | BufferFlags.ControlPositionNotify;
            desc.Flags |= BufferFlags.GlobalFocus;

            buffer = new SecondarySoundBuffer(device, desc);

            notificationPositions = new NotificationPosition[numberOfSectorsInBuffer];
            notificationEvents = new System.Threading.AutoResetEvent[numberOfSectorsInBuffer];

            for (int i = 0; i < numberOfSectorsInBuffer; ++i)
            {
                notificationPositions[i] = new NotificationPosition();
                // Each notification sits on the last byte of its sector, so event i means that
                // sector i, starting at i * sectorSize, has just played. With 500-byte sectors,
                // event 0 fires at offset 499.
                notificationPositions[i].Offset = ((i + 1) * sectorSize) - 1;
                notificationEvents[i] = new System.Threading.AutoResetEvent(false);
                notificationPositions[i].WaitHandle = notificationEvents[i];
            }
            buffer.SetNotificationPositions(notificationPositions);

            // Timing here uses the sample rate and bits per sample, but not the channel count.
            lastWriteBufferAreas = new LastWriteBufferAreas(wavFormat.SampleRate, (short)wavFormat.BitsPerSample);
        }

        public void Reset()
        {
            try
            {
                // The result of the wait is not checked, so after 5000 ms the reset runs anyway.
                bufferAccessible.WaitOne(5000, true);

                if (((BufferStatus)buffer.Status).HasFlag(BufferStatus.BufferLost))
                {
                    buffer.Restore();
                }
                buffer.Stop();
                // Zeroes the full device buffer. The -1 set below then makes the next frame
                // resynchronize to the write cursor.
                buffer.Write<byte>(new byte[buffer.Capabilities.BufferBytes], 0, LockFlags.None);
                bufferWritePosition = -1;
                buffer.Play(0, PlayFlags.Looping);
            }
            finally
            {
                bufferAccessible.Set();
            }
        }

        public void PlayFrame(byte[] frame, int frameLength)
        {
            if (((BufferStatus)buffer.Status).HasFlag(BufferStatus.BufferLost))
            {
                buffer.Restore();
            }
            lastWriteBufferAreas.Clear();
            int playPosition;
            int writePosition;
            buffer.GetCurrentPosition(out playPosition, out writePosition);

            // aheadOfPlay is how far the own write offset lies past the play cursor, and
            // playToWrite is how far the device write cursor lies past it. With a 32000-byte
            // buffer, play 1000 and device write 2000, an offset of 1500 gives 500 <= 1000 and
            // jumps to 2000. An offset of 3000 gives 2000, which is above 1000 and below 16000, so
            // it is kept.
            int aheadOfPlay = (bufferWritePosition - playPosition + bufferLength) % bufferLength;
            int playToWrite = (writePosition - playPosition + bufferLength) % bufferLength;
            if ((bufferWritePosition == -1) || (aheadOfPlay <= playToWrite) || (aheadOfPlay > bufferLength / 2))
            {
                bufferWritePosition = writePosition;
            }
            // frameLength must not exceed frame.Length. When it is smaller, only the leading
            // frameLength bytes are copied and written.
            if (frame.Length == frameLength)
            {

                buffer.Write<byte>(frame, bufferWritePosition, LockFlags.None);
            }
            else
            {
                byte[] sendFrame = new byte[frameLength];
                Buffer.BlockCopy(frame, 0, sendFrame, 0, frameLength);
                buffer.Write<byte>(sendFrame, bufferWritePosition, LockFlags.None);
            }
            // Advances past the frame and wraps modulo the buffer length.
            bufferWritePosition += frameLength;
            bufferWritePosition %= bufferLength;
        }

        /// <summary>
        /// Runs until Dispose aborts the thread, or until a write fails after the buffer has been
        /// cleared.
        /// </summary>
        private void WriteSilence()
        {
            byte[] silence = new byte[sectorSize];

            while (true)
            {
                System.Threading.WaitHandle[] notify = notificationEvents;

                // WaitAny returns the index of the signaled sector, which is turned into its start
                // offset. For example, index 3 with 500-byte sectors gives 1500.
                int sectorIndex = System.Threading.WaitHandle.WaitAny(notify) * sectorSize;
                DateTime timeStamp = DateTime.Now;

                try
                {
                    // Only sectors the area list treats as stale are blanked, so pending audio is
                    // not erased.
                    if (lastWriteBufferAreas.IsAreaDirty(sectorIndex, timeStamp))
                    {
                        buffer.Write<byte>(silence, sectorIndex, LockFlags.None);
                    }
                }
                catch
                {
                    // Other write failures are ignored, and the loop waits for the next
                    // notification.
                    if (buffer == null)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Being a struct, copies of this value share one list, and every access locks on that
        /// list.
        /// </summary>
        struct LastWriteBufferAreas
        {
            private int samplesPerSecond;
            private short bitsPerSample;
            private List<WriteBufferArea> bufferAreas;
            public LastWriteBufferAreas(int samplesPerSecond, short bitsPerSample)
            {
                this.samplesPerSecond = samplesPerSecond;
                this.bitsPerSample = bitsPerSample;
                this.bufferAreas = new List<WriteBufferArea>();
            }

            public void Clear()
            {

                lock (bufferAreas)
                {
                    bufferAreas.Clear();
                }
            }

            public void AddArea(WriteBufferArea bufferArea)
            {
                lock (bufferAreas)
                {
                    bufferAreas.Add(bufferArea);
                }
            }

            /// <summary>
            /// Finds the first recorded area whose inclusive bounds contain position. With no match
            /// it returns true. Otherwise the sector is dirty once the area's write time plus the
            /// play time of the bytes from lowBound to position is earlier than timeTag. For
            /// example, at 22050 Hz with 16 bits, 4410 bytes is 2205 samples, which is 100 ms.
            /// </summary>
            public bool IsAreaDirty(int position, DateTime timeTag)
            {
                WriteBufferArea area = null;

                lock (bufferAreas)
                {
                    for (int i = 0; i < bufferAreas.Count; ++i)
                    {
                        if (position >= bufferAreas[i].lowBound && position <= bufferAreas[i].highBound)
                        {
                            area = bufferAreas[i];
                            break;
                        }
                    }
                }

                if (area == null)
                {
                    return true;
                }

                int timeDifferenceInMs = (int)((int)((position - area.lowBound) * 8f / bitsPerSample) * 1000f / samplesPerSecond);

                return (area.timeTag.AddMilliseconds(timeDifferenceInMs) < timeTag);
            }
        }

        /// <summary>
        /// Byte offsets into the buffer, with the wall-clock time they were written.
        /// </summary>
        private class WriteBufferArea
        {
            public int lowBound;
            public int highBound;
            public DateTime timeTag;

            public WriteBufferArea(int lowBound, int highBound, DateTime timeTag)
            {
                this.lowBound = lowBound;
                this.highBound = highBound;
                this.timeTag = timeTag;
            }
        }

        /// <summary>
        /// The thread is aborted first, so it cannot write into a released buffer. Each step sets
        /// its field to null even if it throws. The device passed to the constructor is not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            if (silenceWriteThread != null)
            {
                try
                {
                    silenceWriteThread.Abort();
                }
                finally
                {
                    silenceWriteThread = null;
                }
            }

            if (buffer != null)
            {
                try
                {
                    buffer.Stop();
                    buffer.Dispose();
                }
                catch { }
                finally
                {
                    buffer = null;
                }
            }

            if (notificationPositions != null)
            {
                try
                {
                    for (int i = 0; i < notificationPositions.Length; i++)
                    {
                        notificationPositions[i].WaitHandle = null;
                    }
                }
                catch { }
                finally
                {
                    notificationPositions = null;
                }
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
                }
                catch { }
                finally
                {
                    notificationEvents = null;
                }
            }

            lastWriteBufferAreas.Clear();
            bufferAccessible.Dispose();
        }
    }

    /// <summary>
    /// Перечисление кодов возврата.
    /// </summary>
    /// <remarks>
    /// Перечисление необходимо объявить в связи с отсутствием в SharpDX Adapter.EnumModes.ResultCode.
    /// </remarks>
    public static class DirectSoundResult
    {
        /// <summary>
        /// The buffer was lost. Call Restore.
        /// </summary>        
        public static readonly Result BufferLost = new Result(unchecked((int)0x88780096));
    }
}
