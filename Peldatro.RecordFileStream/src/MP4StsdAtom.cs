/*
 * Holds the sample description ("stsd") atom, a counted list of SampleDescription entries that
 * carry the track's format, wave format, bitrate, decoder specific info, NAL size field length and
 * resolution. Each getter returns the first entry with a non-empty value, while setters change
 * only the first entry. The atom is either parsed from a buffer or built with one description for
 * a given format, and its size follows the entries' sizes so that ToByteArray and the parent stbl
 * size stay consistent.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.MPEG4;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;

namespace Peldatro.RecordFileStream
{
  public class MP4StsdAtom : MP4Atom
  {
    public new const string Id = "stsd";
    private int number_of_entries;
    private List<SampleDescription> sampleDescriptions;

    public StreamFormat Format
    {
      get
      {
        if (sampleDescriptions != null)
          foreach (var item in sampleDescriptions)
            if (item.Format != StreamFormat.NONE)
              return item.Format;

        return StreamFormat.NONE;
      }
      set
      {
        if (sampleDescriptions != null && sampleDescriptions.Count > 0)
          sampleDescriptions[0].Format = value;
      }
    }

    private WaveFormatEx waveFormat;
    public WaveFormatEx WaveFormat
    {
      get
      {
        // The wave format is looked up once and cached, so later changes to the entries are not
        // seen once a value is held.
        if (waveFormat == null && sampleDescriptions != null)
        {
          foreach (var item in sampleDescriptions)
          {
            if (item.WaveFormat != null)
            {
              waveFormat = item.WaveFormat;
              break;
            }
          }
        }
        return waveFormat;
      }
    }

    public uint Bitrate
    {
      get
      {
        if (sampleDescriptions != null)
          foreach (var item in sampleDescriptions)
            if (item.Bitrate != 0)
              return item.Bitrate;

        return 0;
      }
      set
      {
        if (sampleDescriptions != null && sampleDescriptions.Count > 0)
          sampleDescriptions[0].Bitrate = value;
      }
    }

    public byte[] DecoderSpecificInfo
    {
      get
      {
        if (sampleDescriptions != null)
          foreach (var item in sampleDescriptions)
            if (item.DecoderSpecificInfo != null)
              return item.DecoderSpecificInfo;

        return null;
      }
      set
      {
        // The first entry's size is taken out and added back around the change, because new
        // decoder info can change the entry's length.
        if (sampleDescriptions != null && sampleDescriptions.Count > 0)
        {
          size -= sampleDescriptions[0].Size;
          sampleDescriptions[0].DecoderSpecificInfo = value;
          size += sampleDescriptions[0].Size;
        }
      }
    }

    public int NalSizeFieldLength
    {
      get
      {
        if (sampleDescriptions != null)
          foreach (var item in sampleDescriptions)
            if (item.NalSizeFieldLength != 0)
              return item.NalSizeFieldLength;

        return 0;
      }
    }

    public VideoResolution Resolution
    {
      get
      {
        if (sampleDescriptions != null)
          foreach (var item in sampleDescriptions)
            if (item.Resolution != null)
              return item.Resolution;

        return null;
      }
      set
      {
        if (sampleDescriptions != null && sampleDescriptions.Count > 0)
          sampleDescriptions[0].Resolution = value;
      }
    }

    public MP4StsdAtom(string id, long size, long position) : base(id, size, position) { }

    public MP4StsdAtom(StreamFormat format) : this(format, null)
    {
      // пусто
    }

    /// <summary>
    /// Starts with one description, adding 4 bytes for the count plus the description's own size to
    /// the header size.
    /// </summary>
    public MP4StsdAtom(StreamFormat format, WaveFormatEx waveFormatEx) : base("stsd", 0, 0)
    {
      number_of_entries = 1;
      size += 4;

      SampleDescription sampleDescription = new SampleDescription(format, waveFormatEx);
      size += sampleDescription.Size;

      sampleDescriptions = new List<SampleDescription>();
      sampleDescriptions.Add(sampleDescription);
    }

    protected override void Parse(byte[] buffer, string streamName)
    {
      int position = 0;
      Parse(buffer, ref position);

      number_of_entries = (int)ByteController.ReadBytes(buffer, ref position, 4);
      // A count of zero or less leaves sampleDescriptions null, and the getters then return their
      // empty values.
      if (number_of_entries > 0)
      {
        sampleDescriptions = new List<SampleDescription>();
        for (int i = 0; i < number_of_entries; i++)
        {
          // A description that fails to parse is published through the exception manager and ends
          // the loop; the count is cut to the entries already read, so a later write matches the
          // list.
          try
          {
            sampleDescriptions.Add(new SampleDescription(buffer, ref position));
          }
          catch (Exception ex)
          {
            ExceptionManager.Publish(new MP4SubatomParsingException("SampleDescription", this.id, streamName, ex));
            number_of_entries = sampleDescriptions.Count;
            break;
          }
        }
      }
    }

    public override byte[] ToByteArray()
    {
      byte[] buffer = base.ToByteArrayWithFlags();

      byte[] nbuffer = new byte[4];
      int position = 0;
      ByteController.WriteBytes(number_of_entries, nbuffer, ref position, 4);

      using (var ms = new System.IO.MemoryStream())
      {
        ms.Write(buffer, 0, buffer.Length);
        ms.Write(nbuffer, 0, nbuffer.Length);

        // Entries follow the count in list order, and each one is written by its own ToByteArray.
        foreach (var item in sampleDescriptions)
        {
          nbuffer = item.ToByteArray();
          ms.Write(nbuffer, 0, nbuffer.Length);
        }

        return ms.ToArray();
      }
    }
  }
}
