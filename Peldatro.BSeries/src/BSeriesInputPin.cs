/*
 * Describes an alarm input pin with a sensor delay, a linkage to an output and a daily schedule,
 * and gives it deep copying and value equality. Clone copies the linkage and the schedule into new
 * objects. Equals compares every field, and compares the schedule element by element in order.
 */
using System.Collections.Generic;
using Peldatro.Camera;
using VideoSource;
using ScheduleElement = VideoSource.ScheduleElement;

namespace Peldatro.BSeries
{
  public class BSeriesInputPin : Pin
  {
    public List<ScheduleElement> DailySchedule { get; set; }

    public int ProgramSensorDelay { get; set; }

    public AlarmLinkage AlarmLinkage { get; set; }

    public BSeriesInputPin()
    {
      this.AlarmLinkage = new AlarmLinkage();
      DailySchedule = new List<ScheduleElement>();
    }

    public override object Clone()
    {
      var clone = new BSeriesInputPin
      {
        Enabled = Enabled,
        NormalState = NormalState,
        ProgramSensorDelay = ProgramSensorDelay
      };

      // Only OutputDuration and OutputSwitch carry over. If the source linkage is null, the copy
      // keeps the fresh linkage made by its constructor.
      if (this.AlarmLinkage != null)
      {
        clone.AlarmLinkage = new AlarmLinkage
        {
          OutputDuration = this.AlarmLinkage.OutputDuration,
          OutputSwitch = this.AlarmLinkage.OutputSwitch
        };
      }

      if (DailySchedule != null)
        clone.DailySchedule = CollectionExtensions.DeepClone(DailySchedule);

      return clone;
    }

    public override bool Equals(object otherObj)
    {
      var other = otherObj as BSeriesInputPin;
      if (other == null)
        return false;

      if (Enabled != other.Enabled || NormalState != other.NormalState ||
        ProgramSensorDelay != other.ProgramSensorDelay)
        return false;

      if (!object.Equals(this.AlarmLinkage, other.AlarmLinkage))
        return false;

      // Two null schedules count as equal. A null schedule against a non-null one, or two
      // schedules of different lengths, do not.
      if (DailySchedule == null && other.DailySchedule == null)
        return true;

      if (DailySchedule == null || other.DailySchedule == null ||
        DailySchedule.Count != other.DailySchedule.Count)
        return false;

      for (var i = 0; i < DailySchedule.Count; ++i)
      {
        if (!DailySchedule[i].Equals(other.DailySchedule[i]))
          return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // Uses only the three scalar fields, which Equals also compares, so equal pins always hash
      // alike.
      return (Enabled.GetHashCode() * 31 + NormalState.GetHashCode()) * 31 + ProgramSensorDelay;
    }
  }
}
