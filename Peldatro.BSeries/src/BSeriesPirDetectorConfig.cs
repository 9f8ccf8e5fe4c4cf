/*
 * Holds a PIR detector's on/off state and optional recording limits; each nullable member can be
 * left unset as null.
 */
using Peldatro.DeviceStreamReceptionInterface;
using System.Xml.Serialization;

namespace Peldatro.BSeries
{
  public class BSeriesPirDetectorConfig
  {
    public bool IsDetectorOn { get; set; }
    public int? MaxRecordTime { get; set; }
    public long? MaxRecordSize { get; set; }
    public RecordLimitType? RecordLimitType { get; set; }
    public int? PreRecordTime { get; set; }
    public int? PostRecordTime { get; set; }
  }
}
