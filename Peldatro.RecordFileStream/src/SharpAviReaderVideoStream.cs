/*
 * Wraps an AVI video stream header. Width and height come from the chunk's resolution and are 0
 * when it is absent, and every frame counts as one sample. GetNearIntraPosition walks the reader's
 * index in file order and keeps only this stream's entries. It adds up a sample count to get each
 * key frame's time. It returns a chunk offset plus the reader's correction offset, or -1 when no
 * key frame fits.
 */
using log4net;
using System;
using System.Reflection;
using VideoSource;

namespace Peldatro.RecordFileStream
{
  /// <summary>
  /// The video stream.
  /// </summary>
  public class SharpAviReaderVideoStream : SharpAviReaderStream
  {
    /// <summary>
    /// Gets the video width.
    /// </summary>
    public int Width
    {
      get
      {
        return AviChunk == null || AviChunk.Resolution == null ? 0 : AviChunk.Resolution.Width;
      }
    }

    /// <summary>
    /// Gets the video height.
    /// </summary>
    public int Height
    {
      get
      {
        return AviChunk == null || AviChunk.Resolution == null ? 0 : AviChunk.Resolution.Height;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SharpAviReaderVideoStream"/> class.
    /// </summary>
    public SharpAviReaderVideoStream(SharpAviReader sharpAviReader, Peldatro.AviWrapper.StrlCHUNK aviChunk, int streamSequenceNumber)
      : base(sharpAviReader, aviChunk, streamSequenceNumber)
    {
    }

    /// <summary>
    /// Gets count of samples in frame.
    /// </summary>
    public override int GetSamplesPerFrame(byte[] frameBuffer, int frameLength)
    {
      // Because each chunk is one sample, a running sample count equals the frame index.
      return 1;
    }

    /// <summary>
    /// Gets next little intra frame position near by wanted time.
    /// </summary>
    /// <param name="wantedTime">The wanted time.</param>
    /// <param name="direct">The direct.</param>
    /// <returns>Position to current stream.</returns>
    public long GetNearIntraPosition(DateTime wantedTime, PositionSeekType direct)
    {
      if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
      lock (DisposeLockObject)
      {
        if (IsDisposed) throw new ObjectDisposedException(MethodBase.GetCurrentMethod().DeclaringType.Name);
        string streamName = StreamIdToStrig();
        int sampleCount = 0;
        long prevKeyPos = 0;
        DateTime prevKeyRealTime = DateTime.MinValue;
        if (aviReader == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader"));
        if (aviReader.IndexEntries == null) throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader.IndexEntries"));
        for (int sampleNumber = 0; sampleNumber < aviReader.IndexEntries.Count; sampleNumber++)
        {
          // Entries of other streams are skipped and add nothing to the sample count.
          if (!aviReader.IndexEntries[sampleNumber].id.StartsWith(streamName)) continue;
          if ((aviReader.IndexEntries[sampleNumber].flags & AviWrapper.WinDefines.AVIIF_KEYFRAME) == AviWrapper.WinDefines.AVIIF_KEYFRAME)
          {
            // The time comes from the samples before this frame, so the first frame is at sample
            // 0.
            DateTime sampleTime = SamplesToTime(sampleCount);
            if (sampleTime == wantedTime)
              return aviReader.IndexEntries[sampleNumber].chunkOffset + aviReader.DataChunkCorrectionOffset;

            // At the first key frame past the target, Previous returns the last earlier key frame,
            // or -1 if there was none. After returns this key frame. Any other mode picks the
            // nearer key frame, with ties going to this one. For example, with key frames at 10 s
            // and 14 s and a target of 11 s, it picks the 10 s frame.
            if (sampleTime > wantedTime)
              return direct == PositionSeekType.Previous
                         ? prevKeyRealTime != DateTime.MinValue ? prevKeyPos + aviReader.DataChunkCorrectionOffset : -1
                         : direct == PositionSeekType.After
                             ? aviReader.IndexEntries[sampleNumber].chunkOffset + aviReader.DataChunkCorrectionOffset
                               : 
                               (wantedTime - prevKeyRealTime < sampleTime - wantedTime ? prevKeyPos : aviReader.IndexEntries[sampleNumber].chunkOffset) + aviReader.DataChunkCorrectionOffset;

            prevKeyRealTime = sampleTime;
            prevKeyPos = aviReader.IndexEntries[sampleNumber].chunkOffset;
          }
          // Every frame of this stream is counted, not only key frames.
          sampleCount += GetSamplesPerFrame(null, aviReader.IndexEntries[sampleNumber].chunkLength);
        }

        // When no key frame lies past the target, Previous and KeyFrame return the last key frame,
        // or -1 if there is none. Every other mode returns -1.
        return direct == PositionSeekType.Previous || direct == PositionSeekType.KeyFrame
                  ? prevKeyRealTime != DateTime.MinValue ? prevKeyPos + aviReader.DataChunkCorrectionOffset : -1
                  : direct == PositionSeekType.After
                  ? -1
                  : -1;

      }
    }

    /// <summary>
    /// The log.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
  }
}
