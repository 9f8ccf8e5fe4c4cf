/*
 * Holds lens and exposure flags plus three numeric shutter and speed values as a mutable settings
 * object. Every property reads and writes its backing field directly, with no checks. Clone copies
 * all fields into a new instance, so changes to the copy leave the original untouched.
 */
using System;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;

namespace Peldatro.BSeries
{
  public class LensConfig: ICloneable
  {
    bool autoIrisConfig;
    bool awb;
    bool agc;
    bool blc;
    bool isAGCSupport;
    bool me;
    bool slowShutter;
    bool autoShutter;
    bool colorConvertion;
    /// <summary>
    /// The three numeric settings start at -1 rather than 0, so a fresh instance carries -1 for
    /// each until it is set.
    /// </summary>
    int meSpeed = -1;
    int slowShutterSpeed = -1;
    int fixedShutterValue = -1;
    public bool ColorConvertion { get => colorConvertion; set => colorConvertion = value; }
    public bool ME { get => me; set => me = value; }
    public bool SlowShutter
    {
      get => slowShutter;
      set => slowShutter = value;
    }
    public bool AutoShutter
    {
      get => autoShutter;
      set => autoShutter = value;
    }
    public int MESpeed  { get => meSpeed; set => meSpeed = value; }
    public int SlowShutterSpeed { get => slowShutterSpeed; set => slowShutterSpeed = value; }
    public int FixedShutterValue { get => fixedShutterValue; set => fixedShutterValue = value; }
    public bool AutoIrisConfig
    {
      get => autoIrisConfig;
      set => autoIrisConfig = value;
    }
    public bool AWB
    {
      get => awb;
      set => awb = value;
    }
    public bool AGC
    {
      get => agc;
      set => agc = value;
    }
    public bool BLC
    {
      get => blc;
      set => blc = value;
    }
    public bool IsAGCSupport
    {
      get => isAGCSupport;
      set => isAGCSupport = value;
    }

    /// <summary>
    /// All twelve fields are copied, and all are value types, so the clone shares no state with the
    /// original. A field added to the class must also be listed here, or the clone gets its default
    /// instead.
    /// </summary>
    public object Clone() => new LensConfig()
    {
      agc = agc,
      awb = awb,
      blc = blc,
      isAGCSupport = isAGCSupport,
      me = me,
      meSpeed = meSpeed,
      autoShutter = autoShutter,
      fixedShutterValue = fixedShutterValue,
      slowShutter = slowShutter,
      slowShutterSpeed = slowShutterSpeed,
      autoIrisConfig = autoIrisConfig,
      colorConvertion = colorConvertion
    };
  }
}
