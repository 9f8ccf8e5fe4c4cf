/*
 * Holds audio capture settings as plain read/write properties, starting from fixed defaults and
 * copied field by field by Clone. No setter checks its value, so any sampling frequency or flag
 * combination is stored as given.
 */
using System;
using Peldatro.AudioVideoFormats;

namespace VideoSource
{
  public class AudioOptions : IAMAudioOptions, ICloneable
  {
    protected AudioSource source;
    protected bool audioOn;
    protected int samplingFreq;
    protected bool canSamplingFreqSet;
    protected StreamFormat audioFormat;

    public virtual AudioSource Source
    {
      get { return source; }
      set { source = value; }
    }
    public virtual bool AudioOn
    {
      get { return audioOn; }
      set { audioOn = value; }
    }
    public virtual int SamplingFreq
    {
      get { return samplingFreq; }
      set { samplingFreq = value; }
    }
    public virtual bool CanSamplingFreqSet
    {
      get { return canSamplingFreqSet; }
      set { canSamplingFreqSet = value; }
    }
    public virtual StreamFormat AudioFormat
    {
      get { return audioFormat; }
      set { audioFormat = value; }

    }

    /// <summary>
    /// Copies every field from the given instance; it is protected so derived option classes can
    /// chain to it from their own copy constructors.
    /// </summary>
    protected AudioOptions( AudioOptions clone )
    {
      source = clone.source;
      audioOn = clone.audioOn;
      samplingFreq = clone.samplingFreq;
      canSamplingFreqSet = clone.canSamplingFreqSet;
      audioFormat = clone.audioFormat;
    }

    public AudioOptions()
    {
      source = AudioSource.Unknown;
      audioOn = false;
      samplingFreq = 8000;
      canSamplingFreqSet = false;
      audioFormat = StreamFormat.NONE;
    }

    /// <summary>
    /// Always builds a base AudioOptions, so a derived class must override Clone to keep its own
    /// type and fields.
    /// </summary>
    public virtual object Clone()
    {
      return new AudioOptions( this );
    }
  }
}
