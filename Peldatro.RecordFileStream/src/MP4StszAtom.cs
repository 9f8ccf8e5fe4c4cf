/*
 * Holds the sample size ("stsz") table. A non-zero sample_size means every sample has that size
 * and no per-sample list is stored; otherwise the list holds one size per sample. The indexer
 * hides this difference by returning the common size or the listed size for a 0-based sample
 * index, and it throws when the index is out of range.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.RecordFileStream
{
  public class MP4StszAtom : MP4Atom
  {
    public new const string Id = "stsz";
    private int sample_size;
    private int number_of_entries;
    private List<int> sample_size_table;

    public List<int> SampleSizeTable
    {
      get { return sample_size_table; }
      set { sample_size_table = value; }
    }

    public int this[int count]
    {
      get
      {
        if (sample_size > 0)
        {
          if (count >= 0 && count < number_of_entries)
            return sample_size;
        }
        else if (sample_size_table != null &&
                 count >= 0 &&
                 count < sample_size_table.Count)
          return sample_size_table[count];

        throw new Exception("Выход за пределы массива");
      }
    }

    public MP4StszAtom(string id, long size, long position) : base(id, size, position) { }

    /// <summary>
    /// An empty table takes 8 bytes, one for the common size (0, so sizes come from the list) and
    /// one for the count.
    /// </summary>
    public MP4StszAtom() : base("stsz", 0, 0)
    {
      sample_size = 0;
      size += 4;
      number_of_entries = 0;
      size += 4;
    }

    protected override void Parse(byte[] buffer, string streamName)
    {
      int position = 0;
      Parse(buffer, ref position);

      sample_size = (int)ByteController.ReadBytes(buffer, ref position, 4);
      number_of_entries = (int)ByteController.ReadBytes(buffer, ref position, 4);
      // Only the per-sample case is capped by the buffer, since a common size stores no entries;
      // with a common size the list keeps one value while number_of_entries keeps the full count.
      if (sample_size <= 0)
        number_of_entries = Math.Min(number_of_entries, Math.Max(0, buffer.Length - position) / 4);
      if (number_of_entries > 0)
      {
        sample_size_table = new List<int>();
        if (sample_size > 0)
          sample_size_table.Add(sample_size);
        else
          for (int i = 0; i < number_of_entries; i++)
            sample_size_table.Add((int)ByteController.ReadBytes(buffer, ref position, 4));
      }
    }

    public void AddTableRow(int row)
    {
      if (sample_size_table == null)
        sample_size_table = new List<int>();

      sample_size_table.Add(row);

      number_of_entries++;
      size += 4;
    }

    public override byte[] ToByteArray()
    {
      byte[] buffer = base.ToByteArrayWithFlags();
      byte[] nbuffer = new byte[size - buffer.Length];
      int position = 0;
      ByteController.WriteBytes(sample_size, nbuffer, ref position, 4);
      ByteController.WriteBytes(number_of_entries, nbuffer, ref position, 4);
      // Per-sample sizes are written only when no common size is set.
      if (sample_size_table != null && sample_size <= 0)
      {
        foreach (var item in sample_size_table)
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
