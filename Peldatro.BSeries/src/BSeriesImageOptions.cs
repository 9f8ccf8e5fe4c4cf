/*
 * Hold image-adjustment values for two camera families on top of the shared ImageOptions fields.
 * BSeriesImageOptions builds up through a chain of constructors, each adding fields to the one
 * before, and copies itself shallowly. B130ImageOptions copies itself field by field into a new
 * object.
 */
using System;
using System.Xml.Serialization;
using VideoSource;

namespace Peldatro.BSeries
{
  [Serializable]
  public class BSeriesImageOptions : VideoSource.ImageOptions
  {
    protected byte acutance;
    protected byte gamma;
    protected byte wbRed;
    protected byte wbGreen;
    protected byte wbBlue;
    protected bool mirror;
    protected bool flip;
    protected PowerFrequency powerFreq;
    protected byte irLightingType;

    public virtual byte Acutance
    {
      get { return acutance; }
      set { acutance = value; }
    }

    public virtual byte Gamma
    {
      get { return gamma; }
      set { gamma = value; }
    }

    public virtual byte WBRed
    {
      get { return wbRed; }
      set { wbRed = value; }
    }

    public virtual byte WBGreen
    {
      get { return wbGreen; }
      set { wbGreen = value; }
    }

    public virtual byte WBBlue
    {
      get { return wbBlue; }
      set { wbBlue = value; }
    }

    public virtual bool Mirror
    {
      get { return mirror; }
      set { mirror = value; }
    }

    public virtual bool Flip
    {
      get { return flip; }
      set { flip = value; }
    }

    public virtual PowerFrequency PowerFreq
    {
      get { return powerFreq; }
      set { powerFreq = value; }
    }

    public virtual byte IrLightingType
    {
      get { return irLightingType; }
      set { irLightingType = value; }
    }

    public BSeriesImageOptions(): base()
    {
    }

    /// <summary>
    /// Sets only the four shared values; every field declared in this class stays 0 or false.
    /// </summary>
    public BSeriesImageOptions(byte brightness, byte hue, byte saturation, byte contrast)
      : base(brightness, hue, saturation, contrast)
    {
    }

    public BSeriesImageOptions(byte brightness, byte hue, byte saturation, byte contrast,
      byte acutance, byte gamma) :
      this(brightness, hue, saturation, contrast)
    {
      this.acutance = acutance;
      this.gamma = gamma;
    }

    /// <summary>
    /// Passes acutance and gamma on to the six-argument constructor and sets only red and blue
    /// here, so wbGreen stays 0 unless the nine-argument form is used.
    /// </summary>
    public BSeriesImageOptions(byte brightness, byte hue, byte saturation, byte contrast,
      byte acutance, byte wbRed, byte wbBlue, byte gamma) :
      this(brightness, hue, saturation, contrast, acutance, gamma)
    {
      this.wbRed = wbRed;
      this.wbBlue = wbBlue;
    }

    /// <summary>
    /// Mind the parameter order: wbGreen sits between wbRed and wbBlue, and gamma comes last,
    /// unlike the six-argument form where gamma follows acutance.
    /// </summary>
    public BSeriesImageOptions(byte brightness, byte hue, byte saturation, byte contrast,
      byte acutance, byte wbRed, byte wbGreen, byte wbBlue, byte gamma) :
      this(brightness, hue, saturation, contrast, acutance, wbRed, wbBlue, gamma)
    {
      this.wbGreen = wbGreen;
    }

    /// <summary>
    /// MemberwiseClone copies every field, base ones included, into a new object of the same
    /// runtime type, so a subclass also gets a copy of its own type.
    /// </summary>
    public override object Clone()
    {
      return base.MemberwiseClone();
    }
  }

  public class B130ImageOptions : VideoSource.ImageOptions
  {
    private byte red, blue, blc;
    private bool blcFlag, wdrFlag, awbFlag;

    public B130ImageOptions() { }

    public B130ImageOptions(byte Brightness, byte Hue, byte Saturation, byte Contrast)
      : base(Brightness, Hue, Saturation, Contrast)
    {
    }

    public byte Red
    {
      get { return red; }
      set { red = value; }
    }

    public byte Blue
    {
      get { return blue; }
      set { blue = value; }
    }

    public byte BLC
    {
      get { return blc; }
      set { blc = value; }
    }

    public bool BLCFlag
    {
      get { return blcFlag; }
      set { blcFlag = value; }
    }

    public bool WDRFlag
    {
      get { return wdrFlag; }
      set { wdrFlag = value; }
    }

    public bool AWBFlag
    {
      get { return awbFlag; }
      set { awbFlag = value; }
    }

    /// <summary>
    /// Copies brightness, contrast, hue and saturation from the base plus all six of its own
    /// fields. Any field not listed here keeps its default in the copy.
    /// </summary>
    public override object Clone()
    {
      return new B130ImageOptions
      {
        brightness = brightness,
        contrast = contrast,
        hue = hue,
        saturation = saturation,
        blc = blc,
        blcFlag = blcFlag,
        blue = blue,
        red = red,
        wdrFlag = wdrFlag,
        awbFlag = awbFlag
      };
    }
  }
}
