/*
 * Wraps an AVI audio stream header. It exposes the wave format, converts sample counts into
 * milliseconds and times, and moves the read position by samples. Once the recorded data runs out,
 * it can hand out a set number of silence frames, each the size of the first audio frame. While
 * that happens, the CurrentSamples setter keeps moving the time forward past the end.
 * RepairHeaders rewrites inconsistent byte-rate, scale, rate and length fields on the header in
 * place. Each guarded member checks disposal before and after taking the shared lock.
 */
using System;
using System.Linq;
using log4net;
using Peldatro.AudioVideoFormats;
using Peldatro.AviWrapper;
using DirectShowLib;
using VideoSource;
using Messages = Peldatro.RecordStorage.Messages;
using System.Reflection;

namespace Peldatro.RecordFileStream
{
  /// <summary>
  /// The audio stream.
  /// </summary>
  public class SharpAviReaderAudioStream : SharpAviReaderStream
  {
    public WaveFormatEx WaveFormat
    {
      get
      {
        // Null when no header chunk is attached.
        return AviChunk == null ? null : AviChunk.WaveFormatEx;
      }
    }

    /// <summary>
    /// Gets frame playing duration in milliseconds.
    /// </summary>
    public override int FrameDuration
    {
      get
      {
        // Counts samples per frame from FrameSize alone, with no buffer, then uses integer
        // milliseconds. For example, a 320-byte frame with nBlockAlign 2 gives 160 samples, and at
        // 8000 Hz that is 20 ms.
        return WaveFormat.nSamplesPerSec == 0 ? 0 : GetSamplesPerFrame(null, FrameSize) * 1000 / WaveFormat.nSamplesPerSec;
      }
    }
    
    /// <summary>
    /// Gets or sets the current position (in samples).
    /// </summary>
    public override int CurrentSamples
    {
      get
      {
        return base.CurrentSamples;
      }

      set
      {
        if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
        lock (DisposeLockObject)
        {
          if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
          // Setting the value the position already has does nothing.
          if (currentSamples != value)
          {
            currentSamples = value;
            if (AviChunk == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk"));

            // For PCMU the range check is in milliseconds against Duration. For other formats the
            // sample count must lie between 0 and the chunk Length.
            if ((Format == StreamFormat.PCMU && SamplesToMilliseconds(currentSamples) <= Duration)
              || (Format != StreamFormat.PCMU && currentSamples > -1 && currentSamples <= AviChunk.Length))

            {
              SetCurrentPositionBySample(currentSamples);
              currentTime = SamplesToTime(currentSamples);
            }
            else 
              if (nextCompensatingFrameCount < CompensatingAudioFramesTotal)
              {
                // An out-of-range position with silence frames still left marks the index as
                // unset. Time then keeps advancing instead of stopping; when no silence frames are
                // left, the time becomes DateTime.MaxValue.
                currentIndexEntryNumber = -1;
                switch (Format)
                {
                  case StreamFormat.PCMU:
                    currentTime = SamplesToTime(currentSamples);
                    break;
                  default:
                    // The time is the end of the data plus the silence frames already served. For
                    // example, 3 frames at 20 ms add 60 ms.
                    currentTime = SamplesToTime(AviChunk.Length).AddMilliseconds(nextCompensatingFrameCount * FrameDuration);
                    break;
                }
              }
              else
                currentTime = DateTime.MaxValue;
          }
        }
      }
    }

    /// <summary>
    /// Gets samples per second.
    /// </summary>
    public override int SamplesPerSecond
    {
      get
      {
        return AviChunk == null ? 0 : AviChunk.WaveFormatEx.nSamplesPerSec;
      }
    }

    /// <summary>
    /// Gets size of frame in stream.
    /// </summary>
    public int FrameSize { get; private set; }

    /// <summary>
    /// Gets or sets count of audio frames that need compensate for an end of a stream
    /// </summary>
    public int CompensatingAudioFramesTotal { get; set; }
  
    /// <summary>
    /// The log.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// The count of compensating frames already returned.
    /// </summary>
    private int nextCompensatingFrameCount;

    /// <summary>
    /// The silence data.
    /// </summary>
    private byte[] silenceBuffer;

    /// <summary>
    /// Initializes a new instance of the <see cref="SharpAviReaderAudioStream"/> class.
    /// </summary>
    public SharpAviReaderAudioStream(SharpAviReader aviReader, Peldatro.AviWrapper.StrlCHUNK aviChunk, int streamNumber)
      : base(aviReader, aviChunk, streamNumber)
    {
      // The format has to exist before FrameSize and the later duration math can read it.
      if (WaveFormat == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "WaveFormat")); 
      FrameSize = aviReader.GetFirstAudioFrameSize(streamNumber);
    }

    protected override void RepairHeaders()
    {
      if (Format == StreamFormat.PCMU) return;
      // Expected byte rate is bits / 8 × sample rate × channels. For example, 16-bit mono at 8000
      // Hz gives 16000.
      int correctAvgBytesPerSec = (int) (WaveFormat.wBitsPerSample/8.0*WaveFormat.nSamplesPerSec * WaveFormat.nChannels);
      if (correctAvgBytesPerSec > 0 && correctAvgBytesPerSec != WaveFormat.nAvgBytesPerSec)
      {
        try
        {
          log.DebugFormat(Messages.Log_FileHeadersRepair, aviReader.FileName, "nAvgBytesPerSec", WaveFormat.nAvgBytesPerSec, correctAvgBytesPerSec);
        }
        catch { }
        WaveFormat.nAvgBytesPerSec = correctAvgBytesPerSec;
      }

      // Scale < 1 is tested first, so the division only runs with a positive scale.
      if (AviChunk.Scale < 1 || AviChunk.Rate/AviChunk.Scale != WaveFormat.nSamplesPerSec)
      {
        // For example, Rate 8000000 with 8000 Hz gives scale 1000. A result of 0 falls through to
        // adjusting the rate instead.
        int newScale = WaveFormat.nSamplesPerSec > 0
                         ? AviChunk.Rate/WaveFormat.nSamplesPerSec
                         : 0;
        if(newScale > 0)
        {
          try
          {
            log.DebugFormat(Messages.Log_FileHeadersRepair, aviReader.FileName, "dwScale", AviChunk.Scale, newScale);
          }
          catch { }
          AviChunk.Scale = newScale;
        }
        else
        {
          // Forces scale to at least 1 and then sets the rate to sample rate × scale.
          if(AviChunk.Scale < 1)
          {
            newScale = 1;
            try
            {
              log.DebugFormat(Messages.Log_FileHeadersRepair, aviReader.FileName, "dwScale", AviChunk.Scale, newScale);
            }
            catch { }
            AviChunk.Scale = newScale;
          }
          int newRate = WaveFormat.nSamplesPerSec * AviChunk.Scale;
          if(newRate > 0)
          {
            try
            {
              log.DebugFormat(Messages.Log_FileHeadersRepair, aviReader.FileName, "dwRate", AviChunk.Rate, newRate);
            }
            catch { }
            AviChunk.Rate = newRate;
          }
        }
      }

      string streamName = StreamIdToStrig();
      // Runs only when Length equals this stream's index-entry count. That means Length is counted
      // in chunks, and it is rescaled into samples.
      if (aviReader.IndexEntries != null 
          && (AviChunk.Length <= aviReader.IndexEntries.Count) 
          && (AviChunk.Length == aviReader.IndexEntries.Count(e => e.id.StartsWith(streamName))))
      {
        int nSamplesPerSec = WaveFormat.nSamplesPerSec;
        if (nSamplesPerSec > 0)
        {
          // The byte rate over the sample rate is bytes per sample. Dividing the first frame's
          // size by it gives samples per frame. For example, 16000 / 8000 = 2, a 320-byte frame
          // gives 160, and Length 50 becomes 8000.
          double avgBytesPerMS = WaveFormat.nAvgBytesPerSec/(double)nSamplesPerSec;
          if (avgBytesPerMS > 0)
          {
            int frameDurationMS = (int)(aviReader.GetFirstAudioFrameSize(StreamSequenceNumber)/avgBytesPerMS);
            if (frameDurationMS > 0)
            {
              int newLength = AviChunk.Length * frameDurationMS;
              try
              {
                log.DebugFormat(Messages.Log_FileHeadersRepair, aviReader.FileName, "dwLength", AviChunk.Length, newLength);
              }
              catch { }
              AviChunk.Length = newLength;
            }
          }
        }
      }
    }

    public override void InitCurrentPosition()
    {
      base.InitCurrentPosition();
      // Resets the silence counter so silence frames can be served again after the position is
      // reinitialised.
      nextCompensatingFrameCount = 0;
    }

    /// <summary>
    /// Gets count of samples in frame.
    /// </summary>
    public override int GetSamplesPerFrame(byte[] frameBuffer, int frameLength)
    {
      if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
      lock (DisposeLockObject)
      {
        if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
        // Asks for the codec-specific count first. If that returns 0, it uses length /
        // nBlockAlign, then length × 8 / bits per sample. For example, 320 bytes at 8 bits gives
        // 320; if every source is zero, the result stays 0.
        int result = Audio.UnitSamples(Format, frameBuffer, frameLength, 0, ExtraData);
        if (result == 0)
        {
          if (WaveFormat.nBlockAlign > 0)
            result = frameLength/WaveFormat.nBlockAlign;
          else 
            if (WaveFormat.wBitsPerSample > 0)
              result = frameLength * 8 / WaveFormat.wBitsPerSample;
        }
        return result;
      }
    }

    /// <summary>
    /// Converts samples to milliseconds.
    /// </summary>
    protected override int SamplesToMilliseconds(int samples)
    {
      switch (Format)
      {
        case StreamFormat.PCMA:
          // PCMA divides by the byte rate, not the sample rate. For example, 8000 at 8000 bytes/s
          // gives 1000 ms.
          return AviChunk == null || AviChunk.WaveFormatEx == null || AviChunk.WaveFormatEx.nAvgBytesPerSec == 0
                   ? 0
                   : (int)(samples * 1000f / AviChunk.WaveFormatEx.nAvgBytesPerSec);
        default:
          return SamplesPerSecond == 0 ? 0 : (int)(samples * 1000f / SamplesPerSecond);
      }
    }

    /// <summary>
    /// Returns the same shared array on every call. It returns null once the total is reached, and
    /// also returns null while FrameSize is 0, because then no buffer is created.
    /// </summary>
    public byte[] GetNextCompensatingAudioFrame()
    {
      if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
      lock (DisposeLockObject)
      {
        if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
        if (nextCompensatingFrameCount < CompensatingAudioFramesTotal)
        {
          if (silenceBuffer == null && FrameSize > 0)
          {
            silenceBuffer = new byte[FrameSize];
            // The silence buffer is built lazily on the first call and reused after that.
            Audio.FillEmptyFrame(Format, silenceBuffer, silenceBuffer.Length, 0);
          }
          nextCompensatingFrameCount++;

          return silenceBuffer;
        }
        return null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      // Drops the silence buffer after the base class has disposed.
      silenceBuffer = null;
    }

  }
}
