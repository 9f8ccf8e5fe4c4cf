/*
 * Holds one video stream's encoding settings: format, resolution, rate control, quality, bitrate,
 * frame rate and key interval. The width, height and representation properties read and write
 * straight through to the stored resolution. Clone gives the copy its own resolution.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.BSeries
{
  [Serializable]
  public class BSeriesVideoOptions : IAMVideoOptions, ICloneable
  {
    protected StreamFormat videoFormat;
    protected VideoResolution resolution;
    protected string possibleResolution;
    protected RateControl rateControl;
    protected byte quality;
    protected uint bitrate;
    protected float framerate;
    protected uint keyInterval;

    protected byte bitflowType;

    public virtual StreamFormat VideoFormat
    {
      get { return videoFormat; }
      set { videoFormat = value; }
    }

    public virtual VideoResolution Resolution
    {
      get { return resolution; }
      set { resolution = value; }
    }

    public virtual int ResolutionWidth
    {
      get { return resolution.Width; }
      set { resolution.Width = value; }
    }

    public virtual int ResolutionHeight
    {
      get { return resolution.Height; }
      set { resolution.Height = value; }
    }

    public virtual string ResolutionRepresentation
    {
      get { return resolution.Representation; }
      set { resolution.Representation = value; }
    }

    public virtual string PossibleResolution
    {
      get { return possibleResolution; }
      set { possibleResolution = value; }
    }

    public IList<IEnumerable<VideoResolution>> AlternativePossibleResolutions { get; set; }

    public virtual RateControl RateControl
    {
      get { return rateControl; }
      set { rateControl = value; }
    }

    public virtual byte Quality
    {
      get { return quality; }
      set { quality = value; }
    }

    public virtual uint Bitrate
    {
      get { return bitrate; }
      set { bitrate = value; }
    }

    public virtual float FrameRate
    {
      get { return framerate; }
      set { framerate = value; }
    }

    public virtual uint KeyInterval
    {
      get { return keyInterval; }
      set { keyInterval = value; }
    }

    public virtual byte BitflowType
    {
      get { return bitflowType; }
      set { bitflowType = value; }
    }

    /// <summary>
    /// Defaults to H.264 with VBR and a new resolution, so the pass-through properties work on a
    /// fresh object. Quality, bitrate, frame rate and key interval stay 0.
    /// </summary>
    public BSeriesVideoOptions()
    {
      videoFormat = StreamFormat.H264;
      resolution = new VideoResolution();
      rateControl = RateControl.VBR;
    }

    /// <summary>
    /// The frame rate arrives as a whole number and is stored as a float. BitflowType,
    /// PossibleResolution and AlternativePossibleResolutions are not set here.
    /// </summary>
    public BSeriesVideoOptions(StreamFormat videoFormat, VideoResolution resolution,
      RateControl rateControl, byte quality, uint bitrate, uint frameRate, uint keyInterval)
    {
      this.videoFormat = videoFormat;
      this.resolution = resolution;
      this.rateControl = rateControl;
      this.quality = quality;
      this.bitrate = bitrate;
      this.framerate = frameRate;
      this.keyInterval = keyInterval;
    }

    public virtual object Clone()
    {
      // MemberwiseClone copies every field. The resolution is then replaced with its own clone, so
      // changing the width on one object leaves the other alone, while the
      // AlternativePossibleResolutions list is still shared.
      var result = (BSeriesVideoOptions) MemberwiseClone();
      result.resolution = (VideoResolution) resolution.Clone();
      return result;
    }
  }
}
