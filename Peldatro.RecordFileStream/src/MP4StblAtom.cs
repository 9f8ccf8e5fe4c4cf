/*
 * Holds one track's sample table ("stbl") and ties its child atoms together: sample description,
 * time-to-sample, sample sizes, sample-to-chunk, 32- or 64-bit chunk offsets and sync samples.
 * AddChild files each child into a typed field, and the format constructor creates empty children
 * for writing. KeyFrameTableLoad and FrameTableLoad walk these tables to produce times in
 * milliseconds and byte offsets, while FrameTableSet fills the empty tables from a frame list. The
 * inherited size field must equal the header plus all child sizes, so each change to a child
 * subtracts the child's old size and adds its new one before ToByteArray writes them.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.MPEG4;
using Peldatro.RecordStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.RecordFileStream
{
  public class MP4StblAtom : MP4Atom
  {
    public new const string Id = "stbl";
    private MP4StsdAtom stsdAtom;
    private MP4SttsAtom sttsAtom;
    private MP4StszAtom stszAtom;
    private MP4StssAtom stssAtom;
    private MP4StscAtom stscAtom;
    private MP4StcoAtom stcoAtom;
    private MP4Co64Atom co64Atom;

    /// <summary>
    /// When no description atom is attached, reads return NONE and writes are ignored.
    /// </summary>
    public StreamFormat Format
    {
      get
      {
        return stsdAtom?.Format ?? StreamFormat.NONE;
      }
      set
      {
        if (stsdAtom != null)
          stsdAtom.Format = value;
      }
    }

    public int LastFrameDuration
    {
      get
      {
        return sttsAtom?.LastFrameDuration ?? 0;
      }
    }

    public WaveFormatEx WaveFormat
    {
      get
      {
        return stsdAtom?.WaveFormat;
      }
    }

    public uint Bitrate
    {
      get
      {
        return stsdAtom?.Bitrate ?? 0;
      }
      set
      {
        if (stsdAtom != null)
          stsdAtom.Bitrate = value;
      }
    }

    public byte[] DecoderSpecificInfo
    {
      get
      {
        return stsdAtom?.DecoderSpecificInfo;
      }
      set
      {
        if (stsdAtom != null)
        {
          // The child's size is taken out before the change and added back after it, so this
          // atom's size stays correct when the length of the decoder info changes.
          size -= stsdAtom.Size;
          stsdAtom.DecoderSpecificInfo = value;
          size += stsdAtom.Size;
        }
      }
    }

    public int NalSizeFieldLength
    {
      get
      {
        return stsdAtom?.NalSizeFieldLength ?? 0;
      }
    }

    public VideoResolution Resolution
    {
      get
      {
        return stsdAtom.Resolution;
      }
      set
      {
        if (stsdAtom != null)
          stsdAtom.Resolution = value;
      }
    }

    public int SampleCount
    {
      get
      {
        return stszAtom?.SampleSizeTable.Count ?? 0;
      }
    }

    public MP4StblAtom(string id, long size, long position) : base(id, size, position) { }

    public MP4StblAtom(StreamFormat format) : this(format, null)
    {
      // пусто
    }

    /// <summary>
    /// Builds an empty sample table for writing: each child starts with only its header and entry
    /// count, and each child's size is added to this atom's size as the child is attached.
    /// </summary>
    public MP4StblAtom(StreamFormat format, WaveFormatEx waveFormatEx) : base("stbl")
    {
      // sample description table
      stsdAtom = new MP4StsdAtom(format, waveFormatEx);
      AddChild(stsdAtom);
      size += stsdAtom.Size;

      // time to sample table
      sttsAtom = new MP4SttsAtom();
      AddChild(sttsAtom);
      size += sttsAtom.Size;

      // sample size table
      stszAtom = new MP4StszAtom();
      AddChild(stszAtom);
      size += stszAtom.Size;

      // sample to chunk table
      stscAtom = new MP4StscAtom();
      AddChild(stscAtom);
      size += stscAtom.Size;

      // chunk offset table
      stcoAtom = new MP4StcoAtom();
      AddChild(stcoAtom);
      size += stcoAtom.Size;

      // sync sample table
      if (format == StreamFormat.MPEG4 ||
          format == StreamFormat.H264)
      {
        stssAtom = new MP4StssAtom();
        AddChild(stssAtom);
        size += stssAtom.Size;
      }
    }

    /// <summary>
    /// After the base class records the child, a typed reference is kept for each recognised kind;
    /// a later child of the same kind replaces the earlier reference, and other kinds get no typed
    /// field.
    /// </summary>
    public override void AddChild(MP4Atom child)
    {
      base.AddChild(child);

      if (child is MP4StsdAtom)
        stsdAtom = (MP4StsdAtom)child;
      else if (child is MP4SttsAtom)
        sttsAtom = (MP4SttsAtom)child;
      else if (child is MP4StszAtom)
        stszAtom = (MP4StszAtom)child;
      else if (child is MP4StssAtom)
        stssAtom = (MP4StssAtom)child;
      else if (child is MP4StscAtom)
        stscAtom = (MP4StscAtom)child;
      else if (child is MP4StcoAtom)
        stcoAtom = (MP4StcoAtom)child;
      else if (child is MP4Co64Atom)
        co64Atom = (MP4Co64Atom)child;
    }

    /// <summary>
    /// Builds one row per sync table entry, holding the key frame's time in milliseconds and its
    /// byte offset, and returns an empty list unless the sync, time, sample-to-chunk and size
    /// tables and one of the chunk offset tables are present. Entries in the sync table are 1-based
    /// sample numbers. The time scan carries its row and position over from the previous key frame,
    /// so it relies on the sync entries being in ascending order.
    /// </summary>
    public List<KeyFrameTableRow> KeyFrameTableLoad(int timeScale)
    {
      var keyFrameTable = new List<KeyFrameTableRow>();

      if (stssAtom != null &&
          stssAtom.SyncSampleTable.Count > 0 &&
          sttsAtom != null &&
          stscAtom != null &&
          (stcoAtom != null || co64Atom != null) &&
          stszAtom != null)
      {
        // ttsrow_num, time_index and time hold the time-to-sample row in which the previous key
        // frame was found, together with the 1-based sample number and the time at that row's
        // start, so the next search resumes there instead of from zero.
        int ttsrow_num = 0;

        int time_index = 1;

        long time = 0;

        // key frame
        foreach (int key_index in stssAtom.SyncSampleTable)
        {
          // time

          // пока не станет известно очередное выржение времени
          int curr_time_index = time_index;
          long curr_time = time;

          for (int i = ttsrow_num; i < sttsAtom.TimeToSampleTable.Count; i++)
          {
            // если такой индекс найден - прекратить пошук
            if (curr_time_index == key_index)
              break;

            // запомнить значения на предыдущей итерации
            time = curr_time;
            time_index = curr_time_index;

            // запомнить номер строки
            ttsrow_num = i;

            // время ключевого кадра
            for (int j = 0; j < sttsAtom.TimeToSampleTable[i].count; j++)
            {
              // если такой индекс найден - прекратить пошук
              if (curr_time_index == key_index)
                break;

              // With rows (3 samples, 100) and (2, 50) and key sample 5, row 0 advances to sample
              // 4 at time 300, and row 1 advances once to sample 5 at time 350, where the check
              // stops the walk.
              curr_time += sttsAtom.TimeToSampleTable[i].duration;
              curr_time_index++;
            }
          }



          // размер и смещение

          // находим чинк, в котором находится искомый индекс
          int index = 0, first_sample_number = 0, end_sample_number = 0, chunk_index = 0;
          // Walks the sample-to-chunk runs to find the chunk that holds the key sample; a run
          // covers the chunks from its first_chunk up to the next run's first_chunk, and
          // first_sample_number counts the samples before the current run. The last run has no
          // end, so its length is set to reach the key sample exactly.
          for (index = 0; index < stscAtom.SampleToChunkTable.Count; index++)
          {
            if (index < (stscAtom.SampleToChunkTable.Count - 1))
              end_sample_number = (stscAtom.SampleToChunkTable[index + 1].first_chunk - stscAtom.SampleToChunkTable[index].first_chunk) * stscAtom.SampleToChunkTable[index].samples_per_chunk;
            else
              end_sample_number = key_index - first_sample_number;

            if (first_sample_number + end_sample_number >= key_index)
            {
              // With runs (first chunk 1, 2 per chunk) and (first chunk 3, 1 per chunk) and key
              // sample 6, run 0 covers 4 samples and run 1 is given length 2 and matches;
              // chunk_offset = (6-1-4)/1 = 1, so chunk_index = 3-1+1 = 3 (0-based) and
              // first_sample_number becomes 5.
              int chunk_offset = (key_index - 1 - first_sample_number) / stscAtom.SampleToChunkTable[index].samples_per_chunk;
              chunk_index = stscAtom.SampleToChunkTable[index].first_chunk - 1 + chunk_offset;
              first_sample_number += chunk_offset * stscAtom.SampleToChunkTable[index].samples_per_chunk;
              break;
            }
            first_sample_number = first_sample_number + end_sample_number;
          }


          // The chunk start comes from the 64-bit offsets when they are present and otherwise from
          // the 32-bit ones; chunk_index is 0-based.
          long nextsamplepos = co64Atom != null ? co64Atom[chunk_index] : stcoAtom[chunk_index];

          // Adds the sizes of the samples that come before the key sample in the same chunk, by
          // 0-based index; with first_sample_number 4 and key sample 7, the sizes at indices 4 and
          // 5 are added.
          while (first_sample_number < key_index - 1)
            nextsamplepos += stszAtom[first_sample_number++];

          // The time is converted from track timescale units to milliseconds: 350 units at
          // timescale 1000 gives 350 ms, and at 90000 it gives 3 ms after truncation.
          keyFrameTable.Add(new KeyFrameTableRow((long)(curr_time / (double)timeScale * 1000), nextsamplepos));
        }
      }
      return keyFrameTable;
    }

    /// <summary>
    /// Builds one row per sample counted in the time-to-sample table, holding its type, start time
    /// in milliseconds, size and byte offset; the result is empty when any required table is
    /// missing. current_frame is the 1-based sample number, and time_stamp adds up durations, so
    /// each row gets the time from before its own duration is added.
    /// </summary>
    public List<FrameTableRow> FrameTableLoad(int timeScale, FrameType frameType)
    {
      var frameTable = new List<FrameTableRow>();

      if (sttsAtom != null &&
          sttsAtom.TimeToSampleTable != null &&
          sttsAtom.TimeToSampleTable.Count > 0 &&
          stscAtom != null &&
          (stcoAtom != null || co64Atom != null) &&
          stszAtom != null)
      {
        // содержит позицию во времени и размер кадра порции запрашиваемых данных
        long time_stamp = 0;
        int current_frame = 0;
        int chunk_number = 0;
        int first_sample_number = 0;
        FrameType curr_frame_type = FrameType.Unknown;


        for (int i = 0; i < sttsAtom.TimeToSampleTable.Count; i++)
        {
          for (int j = 0; j < sttsAtom.TimeToSampleTable[i].count; j++)  // count - количество итераций одного временного шага
          {
            current_frame++;  // номер текущего кадра
            long frame_offset = 0; // смещение кадра от индекса

            // если в нашем mp4 - только аудио
            if (stscAtom.SampleToChunkTable.Count == 1 &&
                stscAtom.SampleToChunkTable[0].samples_per_chunk == 1)
            {
              first_sample_number = current_frame - 1;
              frame_offset += co64Atom != null ? co64Atom[first_sample_number] : stcoAtom[first_sample_number];
            }
            else
            {
              // GetChunkNumber returns 1-based chunk and first-sample numbers, or -1 when no run
              // matches; both are made 0-based before they index the offset and size tables.
              chunk_number = stscAtom.GetChunkNumber(current_frame, ref first_sample_number);
              if (chunk_number != -1)
              {
                chunk_number--;
                first_sample_number--;
              }
              frame_offset += co64Atom != null ? co64Atom[chunk_number] : stcoAtom[chunk_number];
              // Adds the sizes of the earlier samples in the same chunk; for sample 6 in a chunk
              // that starts at 0-based sample 4, only the size at index 4 is added.
              while (first_sample_number < current_frame - 1)
              {
                frame_offset += stszAtom[first_sample_number++];
              }
            }

            // When NEXT is requested, every row is tagged NEXT; otherwise a sample listed in the
            // sync table gets type 10 (key frame), any other sample gets 11, and a track without
            // sync entries is tagged Audio.
            if (frameType == FrameType.NEXT)
              curr_frame_type = frameType;
            else
            {
              if (stssAtom != null && stssAtom.SyncSampleTable.Count > 0)
                curr_frame_type = (FrameType)(stssAtom.SyncSampleTable.Contains(current_frame) ? 10 : 11); // 10 - key frame
              else
                curr_frame_type = FrameType.Audio;
            }

            frameTable.Add(new FrameTableRow(curr_frame_type, (long)(time_stamp / (double)timeScale * 1000), stszAtom[current_frame - 1], frame_offset));

            time_stamp += sttsAtom.TimeToSampleTable[i].duration;
          }
        }
      }

      return frameTable;
    }

    /// <summary>
    /// Appends the given frames to the size, chunk offset, sync, sample-to-chunk and time tables,
    /// laying them out as one sample per chunk starting at offset bytes. Frames that do not belong
    /// to this track (NEXT rows for an Audio track, non-NEXT rows for a NEXT track) are skipped,
    /// but their sizes still advance the running offset, so the stored offsets match a data area
    /// that holds both kinds.
    /// </summary>
    public void FrameTableSet(List<FrameTableRow> frameTableRow, FrameType frameType, int offset)
    {
      // Child sizes are taken out before the tables grow and added back at the end, so this atom's
      // size reflects the enlarged children.
      size -= (stscAtom.Size + (stssAtom != null ? stssAtom.Size : 0) + stszAtom.Size + stcoAtom.Size + sttsAtom.Size);

      int frame_offset = offset;
      int frame_number = 0;
      int time_stamp = -1;
      int time_stamp_group_size = 0;

      foreach (FrameTableRow row in frameTableRow)
      {
        if ((row.type == FrameType.NEXT && frameType == FrameType.Audio) ||
            (row.type != FrameType.NEXT && frameType == FrameType.NEXT))
        {
          frame_offset += row.size;
          continue;
        }

        // A single run (first chunk 1, one sample per chunk, description 1) makes each sample its
        // own chunk, which matches the one chunk offset added per frame.
        if (stscAtom.SampleToChunkTable == null || stscAtom.SampleToChunkTable.Count == 0)
          stscAtom.AddTableRow(new MP4StscAtom.SampleToChunkTableRow(1, 1, 1));

        frame_number++;

        // frame_number is 1-based, like sync table entries, and Video rows are recorded as sync
        // samples.
        if (row.type == FrameType.Video)
          stssAtom.AddTableRow(frame_number);

        stszAtom.AddTableRow(row.size);
        stcoAtom.AddTableRow(frame_offset);
        frame_offset += row.size;

        // если кадр из новой группы - добавляем строку в таблицу время-кадр
        if (row.timestamp != time_stamp)
        {
          if (time_stamp != -1)
            sttsAtom.AddTableRow(new MP4SttsAtom.TimeToSampleTableRow(time_stamp_group_size, time_stamp));

          // Values below 1 are stored as 1, which keeps the closing check after the loop above
          // zero.
          time_stamp = Math.Max(1, (int)row.timestamp);
          time_stamp_group_size = 0;
        }
        time_stamp_group_size++;
      }

      // последняя строка
      if (time_stamp_group_size > 0 && time_stamp > 0)
        sttsAtom.AddTableRow(new MP4SttsAtom.TimeToSampleTableRow(time_stamp_group_size, time_stamp));

      size += (stscAtom.Size + (stssAtom?.Size ?? 0) + stszAtom.Size + (stcoAtom?.Size ?? 0) + sttsAtom.Size + (co64Atom?.Size ?? 0));
    }

    /// <summary>
    /// Writes this atom's header and then the bytes of each present child in a fixed order (stsd,
    /// stts, stss, stsc, stsz, stco, co64), skipping any child that returns no bytes.
    /// </summary>
    public override byte[] ToByteArray()
    {
      using (var ms = new System.IO.MemoryStream())
      {
        byte[] buffer = base.ToByteArray();
        ms.Write(buffer, 0, buffer.Length);

        if (stsdAtom != null)
        {
          buffer = stsdAtom.ToByteArray();
          if (buffer != null)
            ms.Write(buffer, 0, buffer.Length);
        }

        if (sttsAtom != null)
        {
          buffer = sttsAtom.ToByteArray();
          if (buffer != null)
            ms.Write(buffer, 0, buffer.Length);
        }

        if (stssAtom != null)
        {
          buffer = stssAtom.ToByteArray();
          if (buffer != null)
            ms.Write(buffer, 0, buffer.Length);
        }

        if (stscAtom != null)
        {
          buffer = stscAtom.ToByteArray();
          if (buffer != null)
            ms.Write(buffer, 0, buffer.Length);
        }

        if (stszAtom != null)
        {
          buffer = stszAtom.ToByteArray();
          if (buffer != null)
            ms.Write(buffer, 0, buffer.Length);
        }

        if (stcoAtom != null)
        {
          buffer = stcoAtom.ToByteArray();
          if (buffer != null)
            ms.Write(buffer, 0, buffer.Length);
        }

        if (co64Atom != null)
        {
          buffer = co64Atom.ToByteArray();
          if (buffer != null)
            ms.Write(buffer, 0, buffer.Length);
        }

        return ms.ToArray();
      }
    }
  }
}
