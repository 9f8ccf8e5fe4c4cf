/*
 * Holds the sample-to-chunk ("stsc") table, whose runs tell how many samples each chunk holds from
 * a given first chunk onward. Parse reads the runs and works out, for each one, its last chunk and
 * its 1-based first and last sample numbers, which GetChunkNumber uses to map a sample to its
 * chunk. AddTableRow appends runs for writing without filling those derived fields, and the size
 * field grows by 12 bytes per run so ToByteArray can allocate the body exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.RecordFileStream
{
  public class MP4StscAtom : MP4Atom
  {
    public new const string Id = "stsc";
    public class SampleToChunkTableRow
    {
      public int first_chunk;
      public int samples_per_chunk;
      public int sample_description_ID;
      public int first_sample;
      public int last_chunk;
      public int last_sample;

      public SampleToChunkTableRow(int first_chunk, int samples_per_chunk, int sample_description_ID)
      {
        this.first_chunk = first_chunk;
        this.samples_per_chunk = samples_per_chunk;
        this.sample_description_ID = sample_description_ID;
      }
    }


    private int number_of_entries;
    private List<SampleToChunkTableRow> sample_to_chunk_table;

    public List<SampleToChunkTableRow> SampleToChunkTable
    {
      get { return sample_to_chunk_table; }
      set { sample_to_chunk_table = value; }
    }

    public MP4StscAtom(string id, long size, long position) : base(id, size, position) { }

    public MP4StscAtom() : base("stsc", 0, 0)
    {
      number_of_entries = 0;
      size += 4;
    }

    protected override void Parse(byte[] buffer, string streamName)
    {
      int position = 0;
      Parse(buffer, ref position);

      number_of_entries = (int)ByteController.ReadBytes(buffer, ref position, 4);
      // The count is capped by the number of 12-byte rows left in the buffer.
      number_of_entries = Math.Min(number_of_entries, Math.Max(0, buffer.Length - position) / 12);
      if (number_of_entries > 0)
      {
        sample_to_chunk_table = new List<SampleToChunkTableRow>();
        for (int i = 0; i < number_of_entries; i++)
        {
          sample_to_chunk_table.Add(new SampleToChunkTableRow((int)ByteController.ReadBytes(buffer, ref position, 4), (int)ByteController.ReadBytes(buffer, ref position, 4), (int)ByteController.ReadBytes(buffer, ref position, 4)));
          // Each run starts open-ended at Int32.MaxValue, and when the next run is read, the
          // previous run is closed at the chunk before it. Runs (1, 2 per chunk) and (4, 1 per
          // chunk) give run 0 chunks 1-3 and samples 1-6, and run 1 starts at sample 7.
          sample_to_chunk_table[i].last_chunk = sample_to_chunk_table[i].last_sample = Int32.MaxValue;
          if (i > 0)
          {
            sample_to_chunk_table[i - 1].last_chunk = sample_to_chunk_table[i].first_chunk - 1;
            sample_to_chunk_table[i - 1].last_sample = sample_to_chunk_table[i - 1].first_sample + (sample_to_chunk_table[i - 1].last_chunk - sample_to_chunk_table[i - 1].first_chunk + 1) * sample_to_chunk_table[i - 1].samples_per_chunk - 1;
            sample_to_chunk_table[i].first_sample = sample_to_chunk_table[i - 1].last_sample + 1;
          }
          else
            sample_to_chunk_table[i].first_sample = 1;
        }
      }
    }

    public void AddTableRow(SampleToChunkTableRow row)
    {
      if (sample_to_chunk_table == null)
        sample_to_chunk_table = new List<SampleToChunkTableRow>();

      sample_to_chunk_table.Add(row);

      number_of_entries++;
      size += 12;
    }

    /// <summary>
    /// Returns the 1-based chunk that holds sampleNumber and sets first_sample_number to the first
    /// sample of that chunk, or sets both to -1 when no run covers it. With the runs above, sample
    /// 5 starts at chunk 1, sample 1, and steps by 2 to chunk 3, sample 5.
    /// </summary>
    public int GetChunkNumber(int sampleNumber, ref int first_sample_number)
    {
      int result = -1;
      first_sample_number = -1;

      if (sample_to_chunk_table != null)
      {
        var groups = sample_to_chunk_table.Where(group => sampleNumber >= group.first_sample && sampleNumber <= group.last_sample);

        if (groups.Count() > 0)
        {
          var firstGroup = groups.First();
          result = firstGroup.first_chunk;
          first_sample_number = firstGroup.first_sample;
          // The samples_per_chunk > 0 test stops a run with zero samples per chunk from looping
          // forever.
          while (firstGroup.samples_per_chunk > 0 && (first_sample_number + firstGroup.samples_per_chunk) <= sampleNumber)
          {
            result++;
            first_sample_number = first_sample_number + firstGroup.samples_per_chunk;
          }
        }
      }

      return result;
    }

    public override byte[] ToByteArray()
    {
      byte[] buffer = base.ToByteArrayWithFlags();
      // The body is sized from size, so it holds the count plus one 12-byte row for each run
      // added.
      byte[] nbuffer = new byte[size - buffer.Length];
      int position = 0;

      ByteController.WriteBytes(number_of_entries, nbuffer, ref position, 4);
      if (sample_to_chunk_table != null)
      {
        foreach (var item in sample_to_chunk_table)
        {
          ByteController.WriteBytes(item.first_chunk, nbuffer, ref position, 4);
          ByteController.WriteBytes(item.samples_per_chunk, nbuffer, ref position, 4);
          ByteController.WriteBytes(item.sample_description_ID, nbuffer, ref position, 4);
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
