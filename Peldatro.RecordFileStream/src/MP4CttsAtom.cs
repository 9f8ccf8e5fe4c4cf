/*
 * Reads the composition offset table of a "ctts" atom: after the base header come a 4-byte entry
 * count and then pairs of 4-byte count and offset values, which are kept in a private list.
 */
namespace Peldatro.RecordFileStream
{
  public class MP4CttsAtom : MP4Atom
  {
    public new const string Id = "ctts";
    private int number_of_entries;
    private System.Collections.Generic.List<composition_offset_table_row> composition_offset_table;

    public MP4CttsAtom(string id, long size, long position) : base(id, size, position) { }

    private class composition_offset_table_row
    {
      private readonly int count;
      private readonly int offset;

      public composition_offset_table_row(int count, int offset)
      {
        this.count = count;
        this.offset = offset;
      }
    }

    protected override void Parse(byte[] buffer, string streamName)
    {
      int position = 0;
      Parse(buffer, ref position);

      number_of_entries = (int)ByteController.ReadBytes(buffer, ref position, 4);
      // The declared count is capped by the number of 8-byte rows that fit in the rest of the
      // buffer, so a count of 100 with 40 bytes left reads only 5 rows.
      number_of_entries = System.Math.Min(number_of_entries, System.Math.Max(0, buffer.Length - position) / 8);
      if (number_of_entries > 0)
      {
        composition_offset_table = new System.Collections.Generic.List<composition_offset_table_row>();
        for (int i = 0; i < number_of_entries; i++)
          composition_offset_table.Add(new composition_offset_table_row((int)ByteController.ReadBytes(buffer, ref position, 4), (int)ByteController.ReadBytes(buffer, ref position, 4)));
      }
    }
  }
}
