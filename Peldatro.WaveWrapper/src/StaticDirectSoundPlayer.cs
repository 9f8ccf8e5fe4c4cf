using System;
using System.Collections.Generic;
using log4net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;
using Peldatro.ExceptionHandling;

namespace Peldatro.WaveWrapper
{
  /// <summary>
  /// Player implementation, which use single audio buffer
  /// to play all frames for all windows
  /// </summary>
  public class StaticDirectSoundPlayer
  {
    /// <summary>
    /// The buffer is split into this many sectors. Each sector gets one position notification, and
    /// SilenceWrite may blank it.
    /// </summary>
    const int numberOfSectorsInBuffer = 64;
    static Device device = null;
    static SecondaryBuffer buffer = null;

    static bool isInit = false;
    static int linkCounter = 0;
    static int samplesPerSecond = 0;
    static object operationLockObject = new object();

    /// <summary>
    /// Длина буфера в байтах.
    /// Должна быть кратна sectorSize
    /// </summary>
    static int bufferLength = 0;

    /// <summary>
    /// Текущая позиция в аудиобуфере, указывает на первый свободный байт
    /// </summary>
    static int nextBufferPosition = 0; //указывает на первый свободный байт

    /// <summary>
    /// Разрешение на доступ к аудиобуферу
    /// </summary>
    static AutoResetEvent bufferAccessible = new AutoResetEvent(true);

    /// <summary>
    /// Размер сектора при обработке событий аудиобуфера
    /// </summary>
    static int sectorSize = 0;

    /// <summary>
    /// Массив объектов для отслеживания нотификациий.
    /// Номера нотификаций – номера секторов.
    /// Длина массива должна соответствовать длине буфера
    /// </summary>
    static BufferPositionNotify[] notificationPositionArray = null;

    /// <summary>
    /// Массив событий AutoResetEvent.
    /// Длина массива должна соответствовать длине массива нотификаций
    /// </summary>
    static AutoResetEvent[] notificationEvents = null;

    /// <summary>
    /// Объект нотификаций
    /// </summary>
    static Notify notifier = null;

    /// <summary>
    /// One span of buffer bytes written by PlayFrame, with the wall-clock time of that write. The
    /// bounds are byte offsets, and highBound is included in the range check.
    /// </summary>
    class WriteBufferArea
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
    };

    /// <summary>
    /// Разные структуры для хранения информации об областях буфера,
    /// которые автор склонен считать последними записанными
    /// </summary>
    struct LastWriteBufferAreas
    {
      int samplesPerSecond;
      short bitsPerSample;

      List<WriteBufferArea> bufferAreas;

      public LastWriteBufferAreas(int samplesPerSecond, short bitsPerSample)
      {
        this.samplesPerSecond = samplesPerSecond;
        this.bitsPerSample = bitsPerSample;
        bufferAreas = new List<WriteBufferArea>();
      }

      public void Clear()
      {
        bufferAreas.Clear();
      }

      public void AddArea(WriteBufferArea bufferArea)
      {
        bufferAreas.Add(bufferArea);
      }

      /// <summary>
      /// Returns true when the sector starting at position may be overwritten with silence. That is
      /// when no recorded area contains it, or when its playback time has already passed. Playback
      /// time is the area's write time plus the playing time of the bytes between lowBound and
      /// position.
      /// </summary>
      public bool IsAreaDirty(int position, DateTime timeTag)
      {
        WriteBufferArea lastWriteBufferArea=null;
        foreach (WriteBufferArea w in bufferAreas)
        {
          if (position >= w.lowBound && position <= w.highBound)
          {
            lastWriteBufferArea = w;
            break;
          }
        }
        if (lastWriteBufferArea == null)
          return true;

        // Converts a byte offset into milliseconds of audio. For example, with 16-bit samples at
        // 8000 Hz, 1600 bytes is 800 samples, which is 100 ms.
        int millisecondsDelta =
          (int)((int)((position-lastWriteBufferArea.lowBound) * 8f
            / bitsPerSample) * 1000f / samplesPerSecond);

        return (lastWriteBufferArea.timeTag.AddMilliseconds(
          millisecondsDelta) < timeTag);
      }
    }

    /// <summary>
    /// Shared by PlayFrame and the silence thread. Access to it goes through bufferAccessible.
    /// </summary>
    static LastWriteBufferAreas lastWriteBufferAreas;

    /// <summary>
    /// Нить для записи тишины взамен устаревших данных
    /// </summary>
    static Thread silenceWriteThread = null;

    /// <summary>
    /// Хэндл родительского окна
    /// </summary>
    static IntPtr parent = IntPtr.Zero;

    internal delegate void SimpleExecuteHandler();

    /// <summary>
    /// Builds the device, a 2-second looping mono 16-bit PCM buffer, and one notification per
    /// sector. It then starts the silence thread and begins playback. The caller runs it on the
    /// thread that owns the parent window.
    /// </summary>
    private static void InitPlayer()
    {
      //--- попытки создать объект
      try
      {
        device = new Device();
      }
      catch (Exception e)
      {
        throw new SoundPlayerInitException(e);
      }

      // Normal cooperative level needs the window handle that AddLink stored in parent.
      device.SetCooperativeLevel(parent, CooperativeLevel.Normal);

      WaveFormat pcmwf = new WaveFormat();
      pcmwf.FormatTag = WaveFormatTag.Pcm;
      pcmwf.Channels = 1;
      pcmwf.SamplesPerSecond = samplesPerSecond;
      pcmwf.BitsPerSample = 16;
      pcmwf.BlockAlign = (short)(pcmwf.Channels * (pcmwf.BitsPerSample / 8));
      pcmwf.AverageBytesPerSecond = pcmwf.SamplesPerSecond * pcmwf.BlockAlign;
      //--- буфер = 2 секундах
      bufferLength = pcmwf.AverageBytesPerSecond * 2;
      //---
      sectorSize = (int)(Math.Ceiling((double)bufferLength / numberOfSectorsInBuffer));
      // Rounds the buffer up so that it divides into whole sectors. At 8000 Hz the buffer is 32000
      // bytes, giving 500-byte sectors with no change. At 11025 Hz it is 44100 bytes, so sectors
      // become 690 bytes and the buffer grows to 44160 bytes.
      if (sectorSize * numberOfSectorsInBuffer != bufferLength)
      {
        //--- выравнивается по сектору
        bufferLength = sectorSize * numberOfSectorsInBuffer;
      }
      //--------- описание
      BufferDescription desc = new BufferDescription(pcmwf);
      desc.BufferBytes = bufferLength;
      desc.CanGetCurrentPosition = true;
      desc.ControlPositionNotify = true;
      desc.ControlVolume = true;
      // GlobalFocus keeps the sound audible when the parent window loses focus.
      desc.GlobalFocus = true;
      //--------- создание объекта
      buffer = new SecondaryBuffer(desc, device);
      //--------- установка нотификаций
      notificationPositionArray =
         new BufferPositionNotify[numberOfSectorsInBuffer];
      notificationEvents = new AutoResetEvent[notificationPositionArray.Length];
      for (int i = 0; i < notificationPositionArray.Length; i++)
      {
        // Each event fires on the last byte of a sector. Event i therefore means that sector i,
        // starting at i * sectorSize, has just been played.
        notificationPositionArray[i].Offset = ((i + 1) * sectorSize) - 1;
        notificationEvents[i] = new AutoResetEvent(false);
        notificationPositionArray[i].EventNotifyHandle =
          notificationEvents[i].SafeWaitHandle.DangerousGetHandle();
      }
      //--- само отслеживание событий буфера
      notifier = new Notify(buffer);
      notifier.SetNotificationPositions(
        notificationPositionArray, notificationPositionArray.Length);
      //---
      lastWriteBufferAreas =
        new LastWriteBufferAreas(pcmwf.SamplesPerSecond, pcmwf.BitsPerSample);
      //---
      silenceWriteThread = new Thread(SilenceWrite);
      // The silence thread is started before playback, so it is already waiting on the events when
      // the first notification arrives.
      silenceWriteThread.Name = "запись тишины в аудиобуфер";
      silenceWriteThread.Start();
      //---
      buffer.Play(0, BufferPlayFlags.Looping);
      //---
      isInit = true;
    }

    /// <summary>
    /// Registers one more user of the shared player. Only a call made while parent is unset
    /// initializes the player. A different sample rate disposes and rebuilds it, while the same
    /// rate reuses an existing buffer. Every call increments linkCounter.
    /// </summary>
    public static void AddLink(IntPtr mainFormHandle, int samplesPerSecond)
    {
      lock (operationLockObject)
      {
        if (parent == IntPtr.Zero)
        {
          parent = mainFormHandle;
          Control mainForm = Control.FromHandle(mainFormHandle);
          if (samplesPerSecond != StaticDirectSoundPlayer.samplesPerSecond)
          {
            if (isInit)
            {
              // Dispose and InitPlayer are marshalled onto the main form's thread, so the
              // DirectSound objects are created and released there.
              if (mainForm.InvokeRequired)
                mainForm.Invoke(new SimpleExecuteHandler(Dispose));
              else
                Dispose();
            }
            StaticDirectSoundPlayer.samplesPerSecond = samplesPerSecond;
            if (mainForm.InvokeRequired)
              mainForm.Invoke(new SimpleExecuteHandler(InitPlayer));
            else
              InitPlayer();
          }
          else if (!isInit)
          {
            if (mainForm.InvokeRequired)
              mainForm.Invoke(new SimpleExecuteHandler(InitPlayer));
            else
              InitPlayer();
          }
        }
        linkCounter++;
      }
    }

    /// <summary>
    /// Drops one user. When the count reaches zero it disposes the player on the parent window's
    /// thread. The count never goes below zero. The method throws SoundDeviceParentMissingException
    /// if the stored handle no longer maps to a control.
    /// </summary>
    public static void RemoveLink()
    {
      linkCounter--;
      if (linkCounter <= 0)
      {
        linkCounter = 0;
        if (isInit)
        {
          Control parentControl = Control.FromHandle(parent);
          if (parentControl == null)
            throw new SoundDeviceParentMissingException();
          if (parentControl.InvokeRequired)
          {
            parentControl.Invoke(new SimpleExecuteHandler(Dispose));
          }
          else
            Dispose();
        }
      }
    }

    /// <summary>
    /// Appends one frame at nextBufferPosition and wraps at the end of the buffer. The call returns
    /// without writing if the player is not initialized, or if the buffer cannot be reserved within
    /// 500 ms. Any exception is swallowed, so a failed frame is simply lost.
    /// </summary>
    public static void PlayFrame(byte[] frame, int frameLength)
    {
      if (!isInit)
        return;
      try
      {
        lock (operationLockObject)
        {
          // A lost buffer must be restored before it can be written to again.
          if (buffer.Status.BufferLost)
          {
            buffer.Restore();
          }
          if (bufferAccessible.WaitOne(500, false))
          {
            //--- все предыдущие записи не актуальны
            lastWriteBufferAreas.Clear();
            try
            {
              int playPosition = buffer.PlayPosition;
              int playGap = playPosition - nextBufferPosition;
              //---
              if ((playGap > 0) && (nextBufferPosition + frameLength >= buffer.PlayPosition))
              {
                //--- текущая позиция записи располагается перед позицией проигрывателя,
                //--- и не выходит за ее пределы. Нужно сдвинуть текущую позицию
                //--- записи на величину, соответствующую проигранным отсчетам
                byte[] outFrame = new byte[playGap];
                Array.Copy(frame, outFrame, playGap);
                buffer.Write(nextBufferPosition, outFrame, LockFlag.None);
                nextBufferPosition += playGap;
                //--- при такой записи область не стираем,
                //--- а пишем ее в особый реестр
                lastWriteBufferAreas.AddArea(new WriteBufferArea(
                  nextBufferPosition - playGap, nextBufferPosition, DateTime.Now));
              }
              else if (nextBufferPosition + frameLength <= bufferLength)
              {
                //--- все нормально, кадр укладывается в буфер
                buffer.Write(nextBufferPosition, frame, LockFlag.None);
                nextBufferPosition += frameLength;
                //--- при такой записи область не стираем,
                //--- а пишем ее в особый реестр
                lastWriteBufferAreas.AddArea(new WriteBufferArea(
                  nextBufferPosition - frameLength, nextBufferPosition, DateTime.Now));
              }
              else
              {
                byte[] outFrame;
                //--- кадр не уложился. его нужно разделить
                int secondAreaLength = nextBufferPosition + frameLength - bufferLength;
                // When secondAreaLength equals frameLength the write position is already at the
                // end of the buffer. In that case there is no first part and the whole frame goes
                // to offset 0.
                if (secondAreaLength < frameLength)
                {
                  //--- первая часть кадра
                  outFrame = new byte[frameLength - secondAreaLength];
                  Array.Copy(frame, outFrame, outFrame.Length);
                  buffer.Write(nextBufferPosition, outFrame, LockFlag.None);
                  //--- при такой записи область не стираем,
                  //--- а пишем ее в особый реестр
                  lastWriteBufferAreas.AddArea(new WriteBufferArea(
                    nextBufferPosition, nextBufferPosition + outFrame.Length, DateTime.Now));
                }
                //--- вторая часть кадра
                nextBufferPosition = 0;
                outFrame = new byte[secondAreaLength];
                Array.Copy(frame, frameLength - secondAreaLength, outFrame, 0, outFrame.Length);
                buffer.Write(nextBufferPosition, outFrame, LockFlag.None);
                nextBufferPosition += secondAreaLength;
                //--- при такой записи область не стираем,
                //--- а пишем ее в особый реестр
                lastWriteBufferAreas.AddArea(new WriteBufferArea(
                  nextBufferPosition - secondAreaLength, nextBufferPosition, DateTime.Now));
              }
            }
            finally
            {
              bufferAccessible.Set();
            }
          }
        }
      }
      catch
      {}
    }

    /// <summary>
    /// Нить для записи в аудиобуфер тишины вместо устаревших данных
    /// </summary>
    static void SilenceWrite()
    {
      //--- очищаемый сектор аудиобуфера
      byte[] silenceFill = new byte[sectorSize];
      for (int i = 0; i < silenceFill.Length; i++)
        silenceFill[i] = 0;
      //--- поехали
      while (true)
      {
        //--- ожидание события в буфере (нотификация)
        int index = WaitHandle.WaitAny(notificationEvents);
        int position = index * sectorSize;
        DateTime timeTag = DateTime.Now;
        // The zero timeout skips this notification instead of waiting while PlayFrame holds the
        // buffer.
        if (bufferAccessible.WaitOne(0, false))
        {
          //--- доступ разрешен
          try
          {
            if (lastWriteBufferAreas.IsAreaDirty(position, timeTag))
            {
              buffer.Write(position, silenceFill, LockFlag.None);
            }
          }
          catch
          {
            if (buffer == null)
            {
              break;
            }
          }
          finally
          {
            bufferAccessible.Set();
          }
        }
      }
    }

    /// <summary>
    /// Stops the silence thread before the buffer it writes to is released. It also clears parent,
    /// so the next AddLink initializes the player again.
    /// </summary>
    public static void Dispose()
    {
      lock (operationLockObject)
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
          catch {}
          finally
          {
            buffer = null;
          }
        }
        if (device != null)
        {
          try
          {
            device.Dispose();
          }
          catch {}
          finally
          {
            device = null;
          }
        }
        if (notifier != null)
        {
          try
          {
            notifier.Dispose();
          }
          finally
          {
            notifier = null;
          }
        }

        isInit = false;
        // parent is cleared last so that AddLink can tell the player needs building again.
        parent = IntPtr.Zero;
      }
    }
  }
}
