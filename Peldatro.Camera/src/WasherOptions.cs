/*
 * Models washer settings and the limits that apply to them. WasherConfigurationOptions carries,
 * for each of seven parameters, a Specified flag plus a minimum, maximum, step and default.
 * WasherConfiguration holds the actual values together with an identifier, a MAC address and a
 * channel. A configuration is built in one of three ways: from option defaults, from a data row
 * with values below the minimum raised to it, or value by value. Clone copies through the
 * value-by-value constructor.
 */
using System;

namespace Peldatro.Camera
{
  public class WasherConfiguration : ICloneable
  {
    /// <summary>
    /// No constructor sets these two flags and Clone does not copy them, so a new or cloned
    /// configuration has both false.
    /// </summary>
    public bool isActive;
    public bool isChanged;

    public int WID { set; get; }
    public int NumP { set; get; }
    public int WasherDelay { set; get; }
    public int WasherDuration { set; get; }
    public int WasherQuanto { set; get; }
    public int WasherInterval { set; get; }
    public int BrushDelay { set; get; }
    public int BrushDuration { set; get; }
    public string MACADDRESS { set; get; }
    public int CHANNEL { set; get; }

    /// <summary>
    /// Stores every value as given, with no range check against WasherConfigurationOptions.
    /// </summary>
    public WasherConfiguration(int WID, int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay, int BrushDuration, string MACADDRESS, int CHANNEL)
    {
      this.WID = WID;
      this.NumP = NumP;
      this.WasherDelay = WasherDelay;
      this.WasherDuration = WasherDuration;
      this.WasherQuanto = WasherQuanto;
      this.WasherInterval = WasherInterval;
      this.BrushDelay = BrushDelay;
      this.BrushDuration = BrushDuration;
      this.MACADDRESS = MACADDRESS;
      this.CHANNEL = CHANNEL;
    }

    /// <summary>
    /// Fills in each option's default and gives WID the value -1. MACADDRESS stays null and CHANNEL
    /// stays 0. A null options object throws ArgumentNullException.
    /// </summary>
    public WasherConfiguration(WasherConfigurationOptions value)
    {
      if (value == null)
        throw new ArgumentNullException("value");

      WID = -1;
      NumP = value.NumPDefault;
      WasherDelay = value.WasherDelayDefault;
      WasherDuration = value.WasherDurationDefault;
      WasherQuanto = value.WasherQuantoDefault;
      WasherInterval = value.WasherIntervalDefault;
      BrushDelay = value.BrushDelayDefault;
      BrushDuration = value.BrushDurationDefault;
    }

    /// <summary>
    /// Each numeric column that is DBNull or below its minimum in options is replaced by that
    /// minimum, and no maximum is applied. For example, washerDelay 2 with WasherDelayMin 5 gives
    /// 5, and 8 stays 8. CHANNEL falls back to 0 when null or negative. WID and MACADDRESS are cast
    /// with no DBNull check, so a null in either throws InvalidCastException, as does any numeric
    /// column not stored as Int32.
    /// </summary>
    public static WasherConfiguration CreateWasherOptionsFromRow(System.Data.DataRow row, WasherConfigurationOptions options)
    {

      return new WasherConfiguration((int)row["WID"], 
        (row["NumP"] != DBNull.Value) && ((int)row["NumP"] >= options.NumPMin)? (int)row["NumP"]: options.NumPMin, 
        (row["washerDelay"] != DBNull.Value) && ((int)row["washerDelay"] >= options.WasherDelayMin) ? (int)row["washerDelay"] : options.WasherDelayMin,
        (row["washerDuration"] != DBNull.Value) && ((int)row["washerDuration"] >= options.WasherDurationMin) ? (int)row["washerDuration"] : options.WasherDurationMin,
        (row["washerQuanto"] != DBNull.Value) && ((int)row["washerQuanto"] >= options.WasherQuantoMin) ? (int)row["washerQuanto"] : options.WasherQuantoMin,
        (row["washerInterval"] != DBNull.Value) && ((int)row["washerInterval"] >= options.WasherIntervalMin) ? (int)row["washerInterval"] : options.WasherIntervalMin,
        (row["brushDelay"] != DBNull.Value) && ((int)row["brushDelay"] >= options.BrushDelayMin) ? (int)row["brushDelay"] : options.BrushDelayMin,
        (row["brushDuration"] != DBNull.Value) && ((int)row["brushDuration"] >= options.BrushDurationMin) ? (int)row["brushDuration"] : options.BrushDurationMin, 
        (string)row["MACADDRESS"], 
        (row["CHANNEL"] != DBNull.Value) && ((int)row["CHANNEL"] >= 0) ?(int)row["CHANNEL"] : 0
        );
    }

    public object Clone()
    {
      // The values are ints and a string, and strings are immutable, so the copy shares nothing
      // mutable with the original.
      return new WasherConfiguration(this.WID, this.NumP, this.WasherDelay, this.WasherDuration, this.WasherQuanto, this.WasherInterval, this.BrushDelay, this.BrushDuration, this.MACADDRESS, this.CHANNEL);
    }

  }


  /// <summary>
  /// For each of seven parameters, five values belong together: a Specified flag, Min, Max,
  /// Increment and Default. The setters are protected, so outside a derived class only the
  /// constructor sets them. WasherConfiguration reads only the Min and Default values.
  /// </summary>
  public class WasherConfigurationOptions
  {
    /// <summary>
    /// The NumP group comes first; the six groups after it follow the same five-value layout.
    /// </summary>
    public bool NumPSpecified { get; protected set; }
    public int NumPMin { get; protected set; }
    public int NumPMax { get; protected set; }
    public int NumPIncrement { get; protected set; }
    public int NumPDefault { get; protected set; }

    public bool WasherDelaySpecified { get; protected set; }
    public int WasherDelayMin { get; protected set; }
    public int WasherDelayMax { get; protected set; }
    public int WasherDelayIncrement { get; protected set; }
    public int WasherDelayDefault { get; protected set; }

    public bool WasherDurationSpecified { get; protected set; }
    public int WasherDurationMin { get; protected set; }
    public int WasherDurationMax { get; protected set; }
    public int WasherDurationIncrement { get; protected set; }
    public int WasherDurationDefault { get; protected set; }


    /// <summary>
    /// The Quanto group sits between Duration and Interval, both here and in the constructor's
    /// argument list. That order matters because every argument is positional.
    /// </summary>
    public bool WasherQuantoSpecified { get; protected set; }
    public int WasherQuantoMin { get; protected set; }
    public int WasherQuantoMax { get; protected set; }
    public int WasherQuantoIncrement { get; protected set; }
    public int WasherQuantoDefault { get; protected set; }

    public bool WasherIntervalSpecified { get; protected set; }
    public int WasherIntervalMin { get; protected set; }
    public int WasherIntervalMax { get; protected set; }
    public int WasherIntervalIncrement { get; protected set; }
    public int WasherIntervalDefault { get; protected set; }

    public bool BrushDelaySpecified { get; protected set; }
    public int BrushDelayMin { get; protected set; }
    public int BrushDelayMax { get; protected set; }
    public int BrushDelayIncrement { get; protected set; }
    public int BrushDelayDefault { get; protected set; }

    public bool BrushDurationSpecified { get; protected set; }
    public int BrushDurationMin { get; protected set; }
    public int BrushDurationMax { get; protected set; }
    public int BrushDurationIncrement { get; protected set; }
    public int BrushDurationDefault { get; protected set; }

    /// <summary>
    /// Takes the seven groups in declaration order, five arguments each, 35 in all. It does not
    /// check that Min ≤ Default ≤ Max or that Increment is positive.
    /// </summary>
    public WasherConfigurationOptions(
      bool NumPSpecified,
      int NumPMin,
      int NumPMax,
      int NumPIncrement,
      int NumPDefault,

      bool WasherDelaySpecified,
      int WasherDelayMin,
      int WasherDelayMax,
      int WasherDelayIncrement,
      int WasherDelayDefault,

      bool WasherDurationSpecified,
      int WasherDurationMin,
      int WasherDurationMax,
      int WasherDurationIncrement,
      int WasherDurationDefault,


      bool WasherQuantoSpecified,
      int WasherQuantoMin,
      int WasherQuantoMax,
      int WasherQuantoIncrement,
      int WasherQuantoDefault,

      bool WasherIntervalSpecified,
      int WasherIntervalMin,
      int WasherIntervalMax,
      int WasherIntervalIncrement,
      int WasherIntervalDefault,

      bool BrushDelaySpecified,
      int BrushDelayMin,
      int BrushDelayMax,
      int BrushDelayIncrement,
      int BrushDelayDefault,

      bool BrushDurationSpecified,
      int BrushDurationMin,
      int BrushDurationMax,
      int BrushDurationIncrement,
      int BrushDurationDefault
)
    {
      // Each argument is copied to the property of the same name. All bounds are int, so a call
      // site that swaps two arguments still compiles and goes unnoticed.
      this.NumPSpecified = NumPSpecified;
      this.NumPMin = NumPMin;
      this.NumPMax = NumPMax;
      this.NumPIncrement = NumPIncrement;
      this.NumPDefault = NumPDefault;

      this.WasherDelaySpecified = WasherDelaySpecified;
      this.WasherDelayMin = WasherDelayMin;
      this.WasherDelayMax = WasherDelayMax;
      this.WasherDelayIncrement = WasherDelayIncrement;
      this.WasherDelayDefault = WasherDelayDefault;

      this.WasherDurationSpecified = WasherDurationSpecified;
      this.WasherDurationMin = WasherDurationMin;
      this.WasherDurationMax = WasherDurationMax;
      this.WasherDurationIncrement = WasherDurationIncrement;
      this.WasherDurationDefault = WasherDurationDefault;


      this.WasherQuantoSpecified = WasherQuantoSpecified;
      this.WasherQuantoMin = WasherQuantoMin;
      this.WasherQuantoMax = WasherQuantoMax;
      this.WasherQuantoIncrement = WasherQuantoIncrement;
      this.WasherQuantoDefault = WasherQuantoDefault;

      this.WasherIntervalSpecified = WasherIntervalSpecified;
      this.WasherIntervalMin = WasherIntervalMin;
      this.WasherIntervalMax = WasherIntervalMax;
      this.WasherIntervalIncrement = WasherIntervalIncrement;
      this.WasherIntervalDefault = WasherIntervalDefault;

      this.BrushDelaySpecified = BrushDelaySpecified;
      this.BrushDelayMin = BrushDelayMin;
      this.BrushDelayMax = BrushDelayMax;
      this.BrushDelayIncrement = BrushDelayIncrement;
      this.BrushDelayDefault = BrushDelayDefault;

      this.BrushDurationSpecified = BrushDurationSpecified;
      this.BrushDurationMin = BrushDurationMin;
      this.BrushDurationMax = BrushDurationMax;
      this.BrushDurationIncrement = BrushDurationIncrement;
      this.BrushDurationDefault = BrushDurationDefault;
    }

  }


}
