/*
 * Holds the time-to-sample ("stts") table, made of (count, duration) runs that give consecutive
 * samples the same duration in timescale units. It is parsed from a buffer or built empty and
 * filled by AddTableRow, which adds 8 bytes per run so ToByteArray can size its body from size.
 * MP4StblAtom walks these runs to work out frame times.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.RecordFileStream
{
  public class MP4SttsAtom : MP4Atom
  {
    public new const string Id = "stts";
    public class TimeToSampleTableRow
    {
      public int count;
      public int duration;
      public TimeToSampleTableRow(int count, int duration)
      {
        this.count = count;
        this.duration = duration;
      }
    }

    private int number_of_entries;
    private List<TimeToSampleTableRow> time_to_sample_table;

    public List<TimeToSampleTableRow> TimeToSampleTable
    {
      get { return time_to_sample_table; }
      set { time_to_sample_table = value; }
    }

    public int LastFrameDuration
    {
      get
      {
        // Returns the duration of the last run, or 0 when the table was never created.
        return time_to_sample_table?.Last().duration ?? 0;
      }
    }

    public MP4SttsAtom(string id, long size, long position) : base(id, size, position) { }

    public MP4SttsAtom() : base("stts", 0, 0)
    {
      number_of_entries = 0;
      size += 4;
    }

    protected override void Parse(byte[] buffer, string streamName)
    {
      int position = 0;
      Parse(buffer, ref position);

      number_of_entries = (int)ByteController.ReadBytes(buffer, ref position, 4);
      // The count is capped by the number of 8-byte rows left in the buffer.
      number_of_entries = Math.Min(number_of_entries, Math.Max(0, buffer.Length - position) / 8);
      if (number_of_entries > 0)
      {
        time_to_sample_table = new List<TimeToSampleTableRow>();
        for (int i = 0; i < number_of_entries; i++)
          time_to_sample_table.Add(new TimeToSampleTableRow((int)ByteController.ReadBytes(buffer, ref position, 4), (int)ByteController.ReadBytes(buffer, ref position, 4)));
      }
    }

    public void AddTableRow(TimeToSampleTableRow row)
    {
      if (time_to_sample_table == null)
        time_to_sample_table = new List<TimeToSampleTableRow>();

      time_to_sample_table.Add(row);

      number_of_entries++;
      size += 8;
    }

    public override byte[] ToByteArray()
    {
      byte[] buffer = base.ToByteArrayWithFlags();
      // The body is sized as size minus the header and holds the 4-byte count followed by 8 bytes
      // per run.
      byte[] nbuffer = new byte[size - buffer.Length];
      int position = 0;

      ByteController.WriteBytes(number_of_entries, nbuffer, ref position, 4);
      if (time_to_sample_table != null)
      {
        foreach (var item in time_to_sample_table)
        {
          ByteController.WriteBytes(item.count, nbuffer, ref position, 4);
          ByteController.WriteBytes(item.duration, nbuffer, ref position, 4);
        }
      }

      using (var ms = new System.IO.MemoryStream())
      {
        ms.Write(buffer, 0, buffer.Length);
        ms.Write(nbuffer, 0, nbuffer.Length);
        return ms.ToArray();
      }
    }
  }
}
