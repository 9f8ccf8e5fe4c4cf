/*
 * Extends the shared system options with one extra on/off flag.
 */
using System.Xml.Serialization;

namespace Peldatro.BSeries
{
  public class BSeriesSystemOptions : VideoSource.SysOptions
  {
    public bool ZenroRelEnabled { get; set; }
  }
}
