/*
 * Sets EnabledAll only when every pin is a BSeriesInputPin. It then activates the first entry of
 * any pin's daily schedule that has no active entry. An empty pin list or mixed pin types leave
 * the options untouched.
 */
using System.Linq;
using System.Xml.Serialization;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.BSeries
{
  public static class PinOptionsExtensions
  {
    public static void EnsureEnabledAll(this PinOptions opts)
    {
      if(opts.Pins.Count == 0)
        return;

      if (opts.Pins.Any(p => !(p is BSeriesInputPin)))
        return;

      opts.EnabledAll = true;
      foreach (BSeriesInputPin pin in opts.Pins)
      {
        if (pin.DailySchedule.Count > 0)
        {
          if(!pin.DailySchedule.Any(sh => sh.Active))
            pin.DailySchedule[0].Active = true;
        }
      }
    }
  }
}
