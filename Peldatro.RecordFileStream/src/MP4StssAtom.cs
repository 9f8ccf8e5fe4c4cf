/*
 * Holds the sync sample ("stss") table, a counted list of 1-based sample numbers that mark key
 * frames. It is parsed from a buffer or built empty and grown with AddTableRow, which adds 4 bytes
 * to the size for each entry so ToByteArray can size its body from size.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.RecordFileStream
{
  public class MP4StssAtom : MP4Atom
  {
    public new const string Id = "stss";
    private int number_of_entries;
    private List<int> sync_sample_table;

    public List<int> SyncSampleTable
    {
      get { return sync_sample_table; }
      set { sync_sample_table = value; }
    }

    public MP4StssAtom(string id, long size, long position) : base(id, size, position) { }

    public MP4StssAtom() : base("stss", 0, 0)
    {
      number_of_entries = 0;
      size += 4;
    }

    protected override void Parse(byte[] buffer, string streamName)
    {
      int position = 0;
      Parse(buffer, ref position);

      number_of_entries = (int)ByteController.ReadBytes(buffer, ref position, 4);
      // The count is capped by the 4-byte entries left in the buffer, so a count of 10 with 12
      // bytes left reads 3.
      number_of_entries = Math.Min(number_of_entries, Math.Max(0, buffer.Length - position) / 4);
      if (number_of_entries > 0)
      {
        sync_sample_table = new List<int>();
        for (int i = 0; i < number_of_entries; i++)
          sync_sample_table.Add((int)ByteController.ReadBytes(buffer, ref position, 4));
      }
    }

    public void AddTableRow(int row)
    {
      if (sync_sample_table == null)
        sync_sample_table = new List<int>();

      sync_sample_table.Add(row);

      number_of_entries++;
      size += 4;
    }

    public override byte[] ToByteArray()
    {
      byte[] buffer = base.ToByteArrayWithFlags();
      // The body holds the 4-byte count and one 4-byte entry per sample.
      byte[] nbuffer = new byte[size - buffer.Length];
      int position = 0;

      ByteController.WriteBytes(number_of_entries, nbuffer, ref position, 4);
      if (sync_sample_table != null)
      {
        foreach (var item in sync_sample_table)
          ByteController.WriteBytes(item, nbuffer, ref position, 4);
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
