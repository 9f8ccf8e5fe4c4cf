/*
 * Reads and writes the MP4 boxes that describe one track's media. The media box holds a media
 * header, a handler and a media-information box, which in turn holds a video or sound header, a
 * data-information box with its data reference table, and a sample table. When a file is parsed,
 * each child box reaches its parent through an AddChild override that keeps a typed reference to
 * known kinds. The parent's properties forward to those references and return 0, MinValue, NONE or
 * null when a child is absent. The writing constructors build a fresh tree and add each child's
 * Size to their own size. ToByteArray joins a box's header with its children's bytes in a fixed
 * order, and leaf boxes size their body as size minus the header length, so size must match what
 * they write.
 */
using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace Peldatro.RecordFileStream
{

    /// <summary>
    /// Track reference box. Of its children, it keeps and writes back only a sync child, which it
    /// captures in AddChild.
    /// </summary>
    public class MP4TrefAtom : MP4Atom
    {
        public new const string Id = "tref";
        /// <summary>
        /// Set by AddChild when a sync child arrives and null otherwise. A later sync child
        /// replaces an earlier one.
        /// </summary>
        private MP4SyncAtom syncAtom;

       
        /// <summary>
        /// Returns the first track id in the sync child, or 0 when there is no sync child or its id
        /// list is null or empty.
        /// </summary>
        public int RelationTrack
        {
            get
            {
                if (syncAtom == null || syncAtom.TrackIds == null || syncAtom.TrackIds.Count <= 0)
                    return 0;
                return syncAtom.TrackIds[0];
            }
        }
        
      /// <summary>
      /// Reading constructor: id, size and position come from the box header found in the stream,
      /// and children are attached afterwards through AddChild.
      /// </summary>
      public MP4TrefAtom(string id, long size, long position)
          : base(id, size, position)
        {
        }

       
        /// <summary>
        /// Empty box for writing. Without a sync child it serializes as its header alone.
        /// </summary>
        public MP4TrefAtom()
          : base("tref")
        {
        }

        
        public override void AddChild(MP4Atom child)
        {
            // The base call runs first so the child is registered as usual before the typed
            // reference is taken.
            base.AddChild(child);
            if (child is MP4SyncAtom)
                syncAtom = (MP4SyncAtom)child;
        }

        
        /// <summary>
        /// Writes the base header followed by the sync child's bytes. Other children that were
        /// added are not written by this method.
        /// </summary>
        public override byte[] ToByteArray()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                byte[] buffer = base.ToByteArray();
                memoryStream.Write(buffer, 0, buffer.Length);
                if (syncAtom != null)
                {
                    buffer = syncAtom.ToByteArray();
                    memoryStream.Write(buffer, 0, buffer.Length);
                }
                return memoryStream.ToArray();
            }
        }
    }
}

namespace Peldatro.RecordFileStream
{
	
	/// <summary>
	/// Track-reference body made of a flat run of 32-bit track ids, shared by reference kinds such
	/// as sync.
	/// </summary>
	public class MP4TrrtBaseAtom : MP4Atom
	{
		/// <summary>
		/// Null until Parse runs. While it is null, ToByteArray writes nothing after the header.
		/// </summary>
		protected List<int> trackIds;

		
		public List<int> TrackIds => trackIds;

		
		public MP4TrrtBaseAtom(string id, long size, long position)
		  : base(id, size, position)
		{
		}

		
		/// <summary>
		/// Reads floor(length / 4) ids, each 4 bytes wide. For example, a 10-byte body yields 2 ids
		/// and its last 2 bytes are ignored.
		/// </summary>
		protected override void Parse(byte[] buffer, string streamName)
		{
			int trackCount = buffer.Length / 4;
			int position = 0;
			this.trackIds = new List<int>(trackCount);
			for (int index = 0; index < trackCount; ++index)
				this.trackIds.Add((int)ByteController.ReadBytes(buffer, ref position, 4));
		}

		
		public override byte[] ToByteArray()
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				byte[] buffer = base.ToByteArray();
				memoryStream.Write(buffer, 0, buffer.Length);
				// Each id is written back as 4 bytes, so a parsed body round-trips to its length
				// rounded down to a multiple of 4.
				if (this.trackIds != null)
					foreach (int trackId in this.trackIds)
						memoryStream.Write(ByteController.WriteBytes(trackId, 4), 0, 4);
				return memoryStream.ToArray();
			}
		}
	}
}

namespace Peldatro.RecordFileStream
{

	/// <summary>
	/// Sync kind of track reference. All parsing and writing comes from MP4TrrtBaseAtom.
	/// </summary>
	public class MP4SyncAtom : MP4TrrtBaseAtom
	{
		public new const string Id = "sync";
		
        public MP4SyncAtom(string id, long size, long position)
			: base(id, size, position)
		{
		}
	}
}

namespace Peldatro.RecordFileStream
{
    


	/// <summary>
	/// Edit list box: header, then a 32-bit entry count, then 12 bytes per row (track duration,
	/// media time, media rate).
	/// </summary>
	public class MP4ElstAtom : MP4Atom
	{
		
		/// <summary>
		/// ToByteArray writes this value as the count, not the list's Count. Parse sets it from the
		/// stream and AddTableRow increments it, but assigning EditListTable leaves it and size
		/// unchanged.
		/// </summary>
		private int number_of_entries;
		private List<MP4ElstAtom.EditListTableRow> edit_list_table = null;

		
		/// <summary>
		/// Replacing the list here does not update number_of_entries or size, and the written count
		/// and buffer length follow those fields. AddTableRow is the path that keeps all three in
		/// step.
		/// </summary>
		public List<MP4ElstAtom.EditListTableRow> EditListTable
		{
			get => edit_list_table;
            set => edit_list_table = value;
        }

		
		public MP4ElstAtom(string id, long size, long position)
		  : base(id, size, position)
		{
		}

		
		/// <summary>
		/// New empty list for writing. Size grows by 4 for the entry count, and each row added
		/// through AddTableRow adds 12 more.
		/// </summary>
		public MP4ElstAtom()
		  : base("elst", (byte)0, 0)
		{
			number_of_entries = 0;
			size += 4L;
		}

		
		protected override void Parse(byte[] buffer, string streamName)
		{
			int position = 0;
			// The base overload runs first and leaves position where the entry count begins.
			Parse(buffer, ref position);
			number_of_entries = (int)ByteController.ReadBytes(buffer, ref position, 4);
			// A zero or negative count leaves edit_list_table null, so a later ToByteArray writes
			// only the count.
			if (number_of_entries <= 0)
				return;
			// Each row takes 12 bytes. For example, 28 bytes left after the count allow at most 2
			// rows, so a count of 3 is rejected before any row is read.
			if (number_of_entries > (buffer.Length - position) / 12)
				throw new InvalidDataException("elst entry count exceeds the atom size");
			edit_list_table = new List<MP4ElstAtom.EditListTableRow>();
			for (int index = 0; index < number_of_entries; ++index)
				edit_list_table.Add(new MP4ElstAtom.EditListTableRow((int)ByteController.ReadBytes(buffer, ref position, 4), (int)ByteController.ReadBytes(buffer, ref position, 4), (int)ByteController.ReadBytes(buffer, ref position, 4)));
		}

		
		/// <summary>
		/// Creates the list on first use, then keeps list, count and size together: one row adds 12
		/// bytes to size.
		/// </summary>
		public void AddTableRow(MP4ElstAtom.EditListTableRow row)
		{
			if (edit_list_table == null)
				edit_list_table = new List<MP4ElstAtom.EditListTableRow>();
			edit_list_table.Add(row);
			++number_of_entries;
			size += 12L;
		}

		
		public override byte[] ToByteArray()
		{
			byte[] buffer = ToByteArrayWithFlags();
			// The body length comes from size minus the header. With two rows it is 4 + 2 × 12 =
			// 28 bytes, so size has to equal the header plus 4 plus 12 per row in the list.
			byte[] destination = new byte[size - (long)buffer.Length];
			int dstIndex = 0;
			ByteController.WriteBytes(number_of_entries, destination, ref dstIndex, 4);
			if (edit_list_table != null)
			{
				foreach (MP4ElstAtom.EditListTableRow editListTableRow in edit_list_table)
				{
					ByteController.WriteBytes(editListTableRow.track_duration, destination, ref dstIndex, 4);
					ByteController.WriteBytes(editListTableRow.media_time, destination, ref dstIndex, 4);
					ByteController.WriteBytes(editListTableRow.media_rate, destination, ref dstIndex, 4);
				}
			}
			using (MemoryStream memoryStream = new MemoryStream())
			{
				memoryStream.Write(buffer, 0, buffer.Length);
				memoryStream.Write(destination, 0, destination.Length);
				return memoryStream.ToArray();
			}
		}

		
		/// <summary>
		/// One 12-byte edit row. ToByteArray writes its public fields in declaration order.
		/// </summary>
		public class EditListTableRow
		{
			public int track_duration;
			public int media_time;
			public int media_rate;

			
			public EditListTableRow(int track_duration, int media_time, int media_rate)
			{
				this.track_duration = track_duration;
				this.media_time = media_time;
				this.media_rate = media_rate;
			}
		}
	}
}

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Media box for one track. It exposes the timing, kind and format of its children and writes
    /// them in a fixed order.
    /// </summary>
    public class MP4MdiaAtom : MP4Atom
    {
        public new const string Id = "mdia";
        /// <summary>
        /// Typed child references, filled by AddChild or by the writing constructor. Each property
        /// below forwards to one of them.
        /// </summary>
        private MP4MdhdAtom mdhdAtom;
        private MP4MinfAtom minfAtom;
        private MP4HdlrAtom hdlrAtom;

        
        public DateTime CreationTime
        {
            get
            {
                return mdhdAtom != null ? mdhdAtom.CreationTime : DateTime.MinValue;
            }
            set
            {
                // With no media header the value is dropped silently, as in the other setters of
                // this class.
                if (mdhdAtom == null)
                    return;
                mdhdAtom.CreationTime = value;
            }
        }

        
        public DateTime ModificationTime
        {
            get
            {
                return mdhdAtom != null ? mdhdAtom.ModificationTime : DateTime.MinValue;
            }
            set
            {
                if (mdhdAtom == null)
                    return;
                mdhdAtom.ModificationTime = value;
            }
        }

        
        public int TimeScale
        {
            get
            {
                return mdhdAtom != null ? mdhdAtom.TimeScale : 0;
            }
            set
            {
                if (mdhdAtom == null)
                    return;
                mdhdAtom.TimeScale = value;
            }
        }

        
        /// <summary>
        /// True when the handler subtype contains the video tag, and false when there is no
        /// handler.
        /// </summary>
        public bool IsVideo
        {
            get
            {
                return hdlrAtom != null && hdlrAtom.IsVideo;
            }
        }

        
        public bool IsAudio
        {
            get
            {
                return hdlrAtom != null && hdlrAtom.IsAudio;
            }
        }

        
        public AudioVideoFormats.StreamFormat Format
        {
            get
            {
                // Falls back to StreamFormat.NONE when there is no media-information child.
                return minfAtom != null ? minfAtom.Format : AudioVideoFormats.StreamFormat.NONE;
            }
            set
            {
                if (minfAtom == null)
                    return;
                minfAtom.Format = value;
            }
        }

        
        public uint Bitrate
        {
            get
            {
                return minfAtom != null ? minfAtom.Bitrate : 0U;
            }
            set
            {
                if (minfAtom == null)
                    return;
                minfAtom.Bitrate = value;
            }
        }

        
        public int Duration
        {
            get
            {
                return mdhdAtom != null ? mdhdAtom.Duration : 0;
            }
            set
            {
                if (mdhdAtom == null)
                    return;
                mdhdAtom.Duration = value;
            }
        }

        
        public int LastFrameDuration
        {
            get
            {
                return minfAtom != null ? minfAtom.LastFrameDuration : 0;
            }
        }

        
        public AudioVideoFormats.WaveFormatEx WaveFormat
        {
            get
            {
                return minfAtom != null ? minfAtom.WaveFormat : (AudioVideoFormats.WaveFormatEx)null;
            }
        }

        
        public byte[] DecoderSpecificInfo
        {
            get
            {
                return minfAtom == null ? null : minfAtom.DecoderSpecificInfo;
            }
            // Decoder info can change the child's length, so minf's old Size is removed and its
            // new Size added. For example, if minf grows from 500 to 520 bytes, this box's size
            // also grows by 20.
            set
            {
                if (minfAtom == null)
                    return;
                size -= minfAtom.Size;
                minfAtom.DecoderSpecificInfo = value;
                size += minfAtom.Size;
            }
        }

        
        public int NalSizeFieldLength
        {
            get
            {
                return minfAtom != null ? minfAtom.NalSizeFieldLength : 0;
            }
        }

        
        public AudioVideoFormats.VideoResolution Resolution
        {
            get
            {
                // Null unless the handler marks the track as video, even when minf holds a
                // resolution. The setter below ignores values for the same reason.
                return !IsVideo || minfAtom == null ? (AudioVideoFormats.VideoResolution)null : minfAtom.Resolution;
            }
            set
            {
                if (!IsVideo || minfAtom == null)
                    return;
                minfAtom.Resolution = value;
            }
        }

        
        public int SampleCount
        {
            get
            {
                return minfAtom != null ? minfAtom.SampleCount : 0;
            }
        }

       
        /// <summary>
        /// Duration is in milliseconds, so 250 samples over 10000 ms give 250 / 10 = 25. The result
        /// is 0 when the duration is not positive, which avoids dividing by zero.
        /// </summary>
        public float AverageFrameRate
        {
            get
            {
                return Duration > 0 ? SampleCount / (Duration / 1000f) : 0.0f;
            }
        }

        
        /// <summary>
        /// Reading constructor; children arrive through AddChild.
        /// </summary>
        public MP4MdiaAtom(string id, long size, long position)
          : base(id, size, position)
        {
        }

       
        public MP4MdiaAtom(AudioVideoFormats.StreamFormat format)
          : this(format, null)
        {
        }

        
        /// <summary>
        /// Builds the media header, media information and handler in that order, adding each Size
        /// to this box's size. The AddChild calls also set the typed fields. The handler throws for
        /// formats it does not support.
        /// </summary>
        public MP4MdiaAtom(AudioVideoFormats.StreamFormat format, AudioVideoFormats.WaveFormatEx waveFormatEx)
          : base("mdia")
        {
            mdhdAtom = new MP4MdhdAtom();
            AddChild(mdhdAtom);
            size += mdhdAtom.Size;
            minfAtom = new MP4MinfAtom(format, waveFormatEx);
            AddChild(minfAtom);
            size += minfAtom.Size;
            hdlrAtom = new MP4HdlrAtom(format);
            AddChild(hdlrAtom);
            size += hdlrAtom.Size;
        }

        
        public override void AddChild(MP4Atom child)
        {
            base.AddChild(child);
            // A later child of the same kind replaces the stored reference. Other kinds are only
            // registered with the base.
            if (child is MP4MinfAtom)
                minfAtom = (MP4MinfAtom)child;
            else if (child is MP4MdhdAtom)
                mdhdAtom = (MP4MdhdAtom)child;
            else if (child is MP4HdlrAtom)
                hdlrAtom = (MP4HdlrAtom)child;
        }

        
        public List<KeyFrameTableRow> KeyFrameTableLoad(int timeScale)
        {
            // Returns null when there is no media-information child. Otherwise the time scale is
            // passed through unchanged.
            return minfAtom == null ? null : minfAtom.KeyFrameTableLoad(timeScale);
        }

        
        public List<FrameTableRow> FrameTableLoad(int timeScale, AudioVideoFormats.FrameType frameType)
        {
            return minfAtom?.FrameTableLoad(timeScale, frameType);
        }

        
        /// <summary>
        /// Uses the same size-delta pattern as DecoderSpecificInfo, because a new frame table can
        /// change the sample table's length. The offset is passed through unchanged.
        /// </summary>
        public void FrameTableSet(List<FrameTableRow> frameTableRow, AudioVideoFormats.FrameType frameType, int offset)
        {
            if (minfAtom == null)
                return;
            size -= minfAtom.Size;
            minfAtom.FrameTableSet(frameTableRow, frameType, offset);
            size += minfAtom.Size;
        }

        
        /// <summary>
        /// Children are serialized first, then written after this box's header in the order media
        /// header, handler, media information, whatever order they were added in.
        /// </summary>
        public override byte[] ToByteArray()
        {
            byte[] mdhdBytes = null;
            if (mdhdAtom != null)
                mdhdBytes = mdhdAtom.ToByteArray();
            byte[] hdlrBytes = null;
            if (hdlrAtom != null)
                hdlrBytes = hdlrAtom.ToByteArray();
            byte[] minfBytes = null;
            if (minfAtom != null)
                minfBytes = minfAtom.ToByteArray();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                byte[] headerBytes = base.ToByteArray();
                memoryStream.Write(headerBytes, 0, headerBytes.Length);
                if (mdhdBytes != null)
                    memoryStream.Write(mdhdBytes, 0, mdhdBytes.Length);
                if (hdlrBytes != null)
                    memoryStream.Write(hdlrBytes, 0, hdlrBytes.Length);
                if (minfBytes != null)
                    memoryStream.Write(minfBytes, 0, minfBytes.Length);
                return memoryStream.ToArray();
            }
        }
    }
}

namespace Peldatro.RecordFileStream
{

    /// <summary>
    /// Media header: creation and modification seconds, time scale, duration in time-scale units,
    /// language and quality.
    /// </summary>
    public class MP4MdhdAtom : MP4Atom
    {
        public new const string Id = "mdhd";
        private uint creation_time;
        private uint modification_time;
        private int time_scale;
        private int duration;
        private short language;
        private short quality;

        
        /// <summary>
        /// Stored as whole seconds after initDate. The setter truncates fractional seconds.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                return initDate.AddSeconds(creation_time);
            }
            set
            {
                creation_time = (uint)(value - initDate).TotalSeconds;
            }
        }

        
        public DateTime ModificationTime
        {
            get
            {
                return initDate.AddSeconds(modification_time);
            }
            set
            {
                modification_time = (uint)(value - initDate).TotalSeconds;
            }
        }

        
        public int TimeScale
        {
            get
            {
                return time_scale;
            }
            set
            {
                time_scale = value;
            }
        }

        
        /// <summary>
        /// Exposed in milliseconds. For example, a duration of 90000 at time_scale 9000 gives 10000
        /// ms, and a time_scale that is not positive gives 0.
        /// </summary>
        public int Duration
        {
            get
            {
                return time_scale > 0 ? (int)((double)duration / time_scale * 1000.0) : 0;
            }
            set
            {
                // Reverse conversion: 10000 ms at time_scale 9000 stores 90000. If time_scale is
                // still 0, the stored duration becomes 0, so TimeScale has to be set before
                // Duration.
                duration = value > 0 ? (int)(value / 1000.0 * time_scale) : 0;
            }
        }

        
        public MP4MdhdAtom(string id, long size, long position)
          : base(id, size, position)
        {
        }

       
        /// <summary>
        /// Fresh header with a 4 + 4 + 4 + 4 + 2 + 2 = 20-byte body, matching the 32-bit widths
        /// that ToByteArray uses for version 0.
        /// </summary>
        public MP4MdhdAtom()
          : base("mdhd", (byte)0, 0)
        {
            creation_time = 0U;
            size += 4L;
            modification_time = 0U;
            size += 4L;
            time_scale = 0;
            size += 4L;
            duration = 0;
            size += 4L;
            // Fixed language value, written unchanged. Quality starts at 0.
            language = 21956;
            size += 2L;
            quality = 0;
            size += 2L;
        }

        
        protected override void Parse(byte[] buffer, string streamName)
        {
            int position = 0;
            Parse(buffer, ref position);
            // Version 0 stores 32-bit times and duration, and other versions store 64-bit ones.
            // The values are narrowed to uint/int here, and ToByteArray writes them back with the
            // field widths of the same version.
            creation_time = (uint)ByteController.ReadBytes(buffer, ref position, Version == 0 ? 4 : 8);
            modification_time = (uint)ByteController.ReadBytes(buffer, ref position, Version == 0 ? 4 : 8);
            time_scale = (int)ByteController.ReadBytes(buffer, ref position, 4);
            duration = (int)ByteController.ReadBytes(buffer, ref position, Version == 0 ? 4 : 8);
            language = (short)ByteController.ReadBytes(buffer, ref position, 2);
            quality = (short)ByteController.ReadBytes(buffer, ref position, 2);
        }

        
        /// <summary>
        /// The body is sized from size while the field widths follow Version, so size must have
        /// been computed for that same version.
        /// </summary>
        public override byte[] ToByteArray()
        {
            byte[] buffer = ToByteArrayWithFlags();
            byte[] destination = new byte[size - (long)buffer.Length];
            int dstIndex = 0;
            ByteController.WriteBytes(creation_time, destination, ref dstIndex, Version == 0 ? 4 : 8);
            ByteController.WriteBytes(modification_time, destination, ref dstIndex, Version == 0 ? 4 : 8);
            ByteController.WriteBytes(time_scale, destination, ref dstIndex, 4);
            ByteController.WriteBytes(duration, destination, ref dstIndex, Version == 0 ? 4 : 8);
            ByteController.WriteBytes(language, destination, ref dstIndex, 2);
            ByteController.WriteBytes(quality, destination, ref dstIndex, 2);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(buffer, 0, buffer.Length);
                memoryStream.Write(destination, 0, destination.Length);
                return memoryStream.ToArray();
            }
        }
    }
}

namespace Peldatro.RecordFileStream
{
    
    /// <summary>
    /// Handler box: 4-byte type, subtype and manufacturer, two 32-bit flag fields, then a
    /// zero-terminated name.
    /// </summary>
    public class MP4HdlrAtom : MP4Atom
    {
        public new const string Id = "hdlr";
        private byte[] component_type = new byte[4];
        private byte[] component_subtype = new byte[4];
        private byte[] component_manufacturer = new byte[4];
        private int component_flags;
        private int component_flags_mask;
        private string component_name;

        
        public string ComponentType
        {
            get
            {
                // Decoded with Encoding.Default, so any bytes outside ASCII depend on the
                // runtime's default encoding.
                return Encoding.Default.GetString(component_type);
            }
        }

        
        public string ComponentSubtype
        {
            get
            {
                return Encoding.Default.GetString(component_subtype);
            }
        }

        public bool IsVideo
        {
            get
            {
                // Case-insensitive substring test on the subtype. IsAudio below does the same with
                // the sound tag.
                return ComponentSubtype.ToLower().IndexOf("vide") > -1;
            }
        }

        
        public bool IsAudio
        {
            get
            {
                return ComponentSubtype.ToLower().IndexOf("soun") > -1;
            }
        }

        
        public MP4HdlrAtom(string id, long size, long position)
          : base(id, size, position)
        {
        }

        
        /// <summary>
        /// Picks subtype and name from the format. Unsupported formats throw before size is
        /// touched, and component_type stays four zero bytes.
        /// </summary>
        public MP4HdlrAtom(StreamFormat format)
          : base("hdlr", (byte)0, 0)
        {
            switch (format)
            {
                case StreamFormat.MJPEG:
                case StreamFormat.H264:
                    component_subtype = Encoding.Default.GetBytes("vide");
                    component_name = "VideoHandler";
                    break;
                case StreamFormat.PCMA:
                case StreamFormat.PCMU:
                case StreamFormat.G726:
                case StreamFormat.AAC:
                    component_subtype = Encoding.Default.GetBytes("soun");
                    component_name = "AudioHandler";
                    break;
                default:
                    throw new UnsupportedStreamFormatException(format);
            }
            size += component_type.Length;
            size += component_subtype.Length;
            size += component_manufacturer.Length;
            component_flags = 0;
            size += 4L;
            component_flags_mask = 0;
            size += 4L;
            // Name plus terminator. With "VideoHandler" the body is 4 + 4 + 4 + 4 + 4 + 13 = 33
            // bytes.
            size += component_name.Length + 1;
        }

        
        protected override void Parse(byte[] buffer, string streamName)
        {
            int position = 0;
            Parse(buffer, ref position);
            ByteController.ReadBlock(buffer, ref position, component_type);
            ByteController.ReadBlock(buffer, ref position, component_subtype);
            ByteController.ReadBlock(buffer, ref position, component_manufacturer);
            component_flags = (int)ByteController.ReadBytes(buffer, ref position, 4);
            component_flags_mask = (int)ByteController.ReadBytes(buffer, ref position, 4);
            // Needs at least 2 bytes left: one name character plus the terminator. Otherwise the
            // name stays null and ToByteArray writes it as an empty string.
            if (position >= buffer.Length - 1)
                return;
            // The last byte is treated as the terminator and left out of the name.
            component_name = Encoding.Default.GetString(buffer, position, buffer.Length - position - 1);
        }

        
        public override byte[] ToByteArray()
        {
            byte[] buffer = ToByteArrayWithFlags();
            // The body length comes from size. The names set in the constructor are ASCII, so
            // their byte count equals the character count that the constructor added.
            byte[] destination = new byte[size - (long)buffer.Length];
            int dstOffset = 0;
            Buffer.BlockCopy(component_type, 0, destination, dstOffset, component_type.Length);
            int subtypeOffset = dstOffset + component_type.Length;
            Buffer.BlockCopy(component_subtype, 0, destination, subtypeOffset, component_subtype.Length);
            int manufacturerOffset = subtypeOffset + component_subtype.Length;
            Buffer.BlockCopy(component_manufacturer, 0, destination, manufacturerOffset, component_manufacturer.Length);
            int dstIndex = manufacturerOffset + component_manufacturer.Length;
            ByteController.WriteBytes(component_flags, destination, ref dstIndex, 4);
            ByteController.WriteBytes(component_flags_mask, destination, ref dstIndex, 4);
            byte[] bytes = Encoding.Default.GetBytes(component_name ?? string.Empty);
            Buffer.BlockCopy(bytes, 0, destination, dstIndex, bytes.Length);
            int nameEnd = dstIndex + bytes.Length;
            // Zero terminator after the name, at the position counted by the + 1 in the
            // constructor.
            destination[nameEnd] = 0;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(buffer, 0, buffer.Length);
                memoryStream.Write(destination, 0, destination.Length);
                return memoryStream.ToArray();
            }
        }
    }
}

namespace Peldatro.RecordFileStream
{	
	/// <summary>
	/// Media information box: a video or sound header, data information and the sample table, with
	/// properties forwarding to the sample table.
	/// </summary>
	public class MP4MinfAtom : MP4Atom
	{
		public new const string Id = "minf";
		private MP4VmhdAtom vmhdAtom;
		private MP4DinfAtom dinfAtom;
		private MP4StblAtom stblAtom;
		private MP4SmhdAtom smhdAtom;

		
		public StreamFormat Format
		{
			get
			{
				return stblAtom != null ? stblAtom.Format : StreamFormat.NONE;
			}
			set
			{
				if (stblAtom == null)
					return;
				stblAtom.Format = value;
			}
		}

		
		public int LastFrameDuration
		{
			get
			{
				return stblAtom != null ? stblAtom.LastFrameDuration : 0;
			}
		}

		
		public WaveFormatEx WaveFormat
		{
			get
			{
				// Null when there is no sample table, through the null-conditional access.
				return stblAtom?.WaveFormat;
			}
		}

		
		public uint Bitrate
		{
			get
			{
				return stblAtom != null ? stblAtom.Bitrate : 0U;
			}
			set
			{
				if (stblAtom == null)
					return;
				stblAtom.Bitrate = value;
			}
		}

		
		public byte[] DecoderSpecificInfo
		{
			get
			{
				return stblAtom?.DecoderSpecificInfo;
			}
			set
			{
				if (stblAtom == null)
					return;
				// Same size-delta pattern as in the media box: the sample table's length change is
				// carried into this box's size.
				size -= stblAtom.Size;
				stblAtom.DecoderSpecificInfo = value;
				size += stblAtom.Size;
			}
		}

		
		public int NalSizeFieldLength
		{
			get
			{
				return stblAtom != null ? stblAtom.NalSizeFieldLength : 0;
			}
		}

		
		public VideoResolution Resolution
		{
			get
			{
				return stblAtom == null ? null : stblAtom.Resolution;
			}
			set
			{
				if (stblAtom == null)
					return;
				stblAtom.Resolution = value;
			}
		}

		
		public int SampleCount
		{
			get
			{
				return stblAtom == null ? 0 : stblAtom.SampleCount;
			}
		}

		
		public MP4MinfAtom(string id, long size, long position)
		  : base(id, size, position)
		{
		}

		
		public MP4MinfAtom(StreamFormat format)
		  : this(format, null)
		{
		}

		
		/// <summary>
		/// A non-null waveFormatEx selects a sound header and null selects a video header, whatever
		/// the format. Data information and the sample table follow, each Size added to this box's
		/// size.
		/// </summary>
		public MP4MinfAtom(StreamFormat format, WaveFormatEx waveFormatEx)
		  : base("minf")
		{
			if (waveFormatEx != null)
			{
				smhdAtom = new MP4SmhdAtom();
				AddChild(smhdAtom);
				size += smhdAtom.Size;
			}
			else
			{
				vmhdAtom = new MP4VmhdAtom();
				AddChild(vmhdAtom);
				size += vmhdAtom.Size;
			}
			dinfAtom = new MP4DinfAtom();
			AddChild(dinfAtom);
			size += dinfAtom.Size;
			stblAtom = new MP4StblAtom(format, waveFormatEx);
			AddChild(stblAtom);
			size += stblAtom.Size;
		}

		
		public override void AddChild(MP4Atom child)
		{
			base.AddChild(child);
			// Captures each known child kind. A later child of the same kind replaces the stored
			// reference.
			if (child is MP4VmhdAtom)
				vmhdAtom = (MP4VmhdAtom)child;
			else if (child is MP4SmhdAtom)
				smhdAtom = (MP4SmhdAtom)child;
			else if (child is MP4DinfAtom)
				dinfAtom = (MP4DinfAtom)child;
			else if (child is MP4StblAtom)
				stblAtom = (MP4StblAtom)child;
		}

		
		public List<KeyFrameTableRow> KeyFrameTableLoad(int timeScale)
		{
			return stblAtom?.KeyFrameTableLoad(timeScale);
		}

		
		public List<FrameTableRow> FrameTableLoad(int timeScale, FrameType frameType)
		{
			return stblAtom?.FrameTableLoad(timeScale, frameType);
		}

		
		public void FrameTableSet(List<FrameTableRow> frameTableRow, FrameType frameType, int offset)
		{
			if (stblAtom == null)
				return;
			// The sample table's old Size is removed before the frame table changes and its new
			// Size added after, so this box's size follows the change.
			size -= stblAtom.Size;
			stblAtom.FrameTableSet(frameTableRow, frameType, offset);
			size += stblAtom.Size;
		}

		
		/// <summary>
		/// Writes the header, then the video header, sound header, data information and sample
		/// table in that order. Missing children and null buffers are skipped.
		/// </summary>
		public override byte[] ToByteArray()
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				byte[] buffer = base.ToByteArray();
				if (buffer != null)
					memoryStream.Write(buffer, 0, buffer.Length);
				if (vmhdAtom != null)
				{
					buffer = vmhdAtom.ToByteArray();
					if (buffer != null)
						memoryStream.Write(buffer, 0, buffer.Length);
				}
				if (smhdAtom != null)
				{
					buffer = smhdAtom.ToByteArray();
					if (buffer != null)
						memoryStream.Write(buffer, 0, buffer.Length);
				}
				if (dinfAtom != null)
				{
					buffer = dinfAtom.ToByteArray();
					if (buffer != null)
						memoryStream.Write(buffer, 0, buffer.Length);
				}
				if (stblAtom != null)
				{
					buffer = stblAtom.ToByteArray();
					if (buffer != null)
						memoryStream.Write(buffer, 0, buffer.Length);
				}
				return memoryStream.ToArray();
			}
		}
	}
}

namespace Peldatro.RecordFileStream
{
	
	/// <summary>
	/// Video media header: graphics mode and three colour components, 2 bytes each.
	/// </summary>
	public class MP4VmhdAtom : MP4Atom
	{
		public new const string Id = "vmhd";
		private short graphics_mode;
		private short opcolor_red;
		private short opcolor_green;
		private short opcolor_blue;

		
		public MP4VmhdAtom(string id, long size, long position)
		  : base(id, size, position)
		{
		}

		
		/// <summary>
		/// Passes 1 as the last base-constructor argument where the other leaf boxes here pass 0.
		/// The body is 8 bytes.
		/// </summary>
		public MP4VmhdAtom()
		  : base("vmhd", (byte)0, 1)
		{
			graphics_mode = 0;
			size += 2L;
			opcolor_red = 0;
			size += 2L;
			opcolor_green = 0;
			size += 2L;
			opcolor_blue = 0;
			size += 2L;
		}

		
		protected override void Parse(byte[] buffer, string streamName)
		{
			int position = 0;
			Parse(buffer, ref position);
			graphics_mode = (short)ByteController.ReadBytes(buffer, ref position, 2);
			opcolor_red = (short)ByteController.ReadBytes(buffer, ref position, 2);
			opcolor_green = (short)ByteController.ReadBytes(buffer, ref position, 2);
			opcolor_blue = (short)ByteController.ReadBytes(buffer, ref position, 2);
		}

		
		public override byte[] ToByteArray()
		{
			// The body length is size minus the header, which for the writing constructor is
			// exactly the four 2-byte fields.
			byte[] buffer = ToByteArrayWithFlags();
			byte[] destination = new byte[size - (long)buffer.Length];
			int dstIndex = 0;
			ByteController.WriteBytes(graphics_mode, destination, ref dstIndex, 2);
			ByteController.WriteBytes(opcolor_red, destination, ref dstIndex, 2);
			ByteController.WriteBytes(opcolor_green, destination, ref dstIndex, 2);
			ByteController.WriteBytes(opcolor_blue, destination, ref dstIndex, 2);
			using (MemoryStream memoryStream = new MemoryStream())
			{
				memoryStream.Write(buffer, 0, buffer.Length);
				memoryStream.Write(destination, 0, destination.Length);
				return memoryStream.ToArray();
			}
		}
	}
}

namespace Peldatro.RecordFileStream
{

	/// <summary>
	/// Sound media header: a 2-byte balance followed by 2 reserved bytes.
	/// </summary>
	public class MP4SmhdAtom : MP4Atom
	{
		public new const string Id = "smhd";
		private short balance;
		private byte[] reserved = new byte[2];

		
		public MP4SmhdAtom(string id, long size, long position)
		  : base(id, size, position)
		{
		}

		
		public MP4SmhdAtom()
		  : base("smhd", (byte)0, 0)
		{
			balance = 0;
			size += 2L;
			// Reserved bytes are counted in size and written as zeros. Parse reads only the
			// balance, so they stay zero after parsing.
			size += reserved.Length;
		}

		
		protected override void Parse(byte[] buffer, string streamName)
		{
			int position = 0;
			Parse(buffer, ref position);
			balance = (short)ByteController.ReadBytes(buffer, ref position, 2);
		}

		
		public override byte[] ToByteArray()
		{
			byte[] buffer = ToByteArrayWithFlags();
			byte[] destination = new byte[size - (long)buffer.Length];
			int dstIndex = 0;
			ByteController.WriteBytes(balance, destination, ref dstIndex, 2);
			System.Buffer.BlockCopy(reserved, 0, destination, dstIndex, reserved.Length);
			dstIndex += reserved.Length;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				memoryStream.Write(buffer, 0, buffer.Length);
				memoryStream.Write(destination, 0, destination.Length);
				return memoryStream.ToArray();
			}
		}
	}
}

namespace Peldatro.RecordFileStream
{

	/// <summary>
	/// Data information box wrapping a single data reference child.
	/// </summary>
	public class MP4DinfAtom : MP4Atom
	{
		public new const string Id = "dinf";
		private MP4DrefAtom drefAtom;

		
		public MP4DinfAtom(string id, long size, long position)
		  : base(id, size, position)
		{
		}

		
		/// <summary>
		/// Creates a default data reference with one entry and adds its size.
		/// </summary>
		public MP4DinfAtom()
		  : base("dinf")
		{
			drefAtom = new MP4DrefAtom();
			AddChild(drefAtom);
			size += drefAtom.Size;
		}

		
		public override void AddChild(MP4Atom child)
		{
			base.AddChild(child);
			if (!(child is MP4DrefAtom))
				return;
			drefAtom = (MP4DrefAtom)child;
		}

		
		/// <summary>
		/// The child is serialized first, then written after this box's header.
		/// </summary>
		public override byte[] ToByteArray()
		{
			byte[] drefBytes = null;
			if (drefAtom != null)
				drefBytes = drefAtom.ToByteArray();
			using (MemoryStream memoryStream = new MemoryStream())
			{
				byte[] headerBytes = base.ToByteArray();
				memoryStream.Write(headerBytes, 0, headerBytes.Length);
				if (drefBytes != null)
					memoryStream.Write(drefBytes, 0, drefBytes.Length);
				return memoryStream.ToArray();
			}
		}
	}
}

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Data reference box: header, 32-bit entry count, then entries that each carry their own size
    /// and type.
    /// </summary>
    public class MP4DrefAtom : MP4Atom
    {
        public new const string Id = "dref";
        private int number_of_entries;
        private MP4DrefInfo[] drefInfos;

        
        public MP4DrefAtom(string id, long size, long position)
          : base(id, size, position)
        {
        }

        
        /// <summary>
        /// One entry of type "url " with no data. Size adds 4 for the count plus the entry's own
        /// Size.
        /// </summary>
        public MP4DrefAtom()
          : base("dref", (byte)0, 0)
        {
            number_of_entries = 1;
            size += 4L;
            drefInfos = new MP4DrefInfo[1]
            {
        new MP4DrefInfo("url ")
            };
            // The entry's Size covers its header, since it is built without data.
            size += drefInfos[0].Size;
        }

        
        protected override void Parse(byte[] buffer, string streamName)
        {
            int position = 0;
            Parse(buffer, ref position);
            number_of_entries = (int)ByteController.ReadBytes(buffer, ref position, 4);
            if (number_of_entries <= 0)
                return;
            // Each entry needs at least 8 bytes, so a count larger than the remaining bytes
            // divided by 8 cannot fit.
            if (number_of_entries > (buffer.Length - position) / 8)
                throw new InvalidDataException("dref entry count exceeds the atom size");
            drefInfos = new MP4DrefInfo[number_of_entries];
            for (int index = 0; index < number_of_entries; ++index)
            {
                int entrySize = (int)ByteController.ReadBytes(buffer, ref position, 4);
                // The entry size counts its own 4-byte size field and 4-byte type, so it must be
                // at least 8, and after the size field is read, entrySize - 4 bytes must still remain
                // in the buffer.
                if (entrySize < 8 || entrySize - 4 > buffer.Length - position)
                    throw new InvalidDataException("dref entry size is out of range");
                // The 4-character entry type is read as ASCII.
                string type = Encoding.ASCII.GetString(buffer, position, 4);
                position += 4;
                // The payload is the entry size minus its size and type fields. For example, an
                // entry size of 12 leaves 4 bytes, which MP4DrefInfo then parses.
                byte[] destination = new byte[entrySize - 8];
                System.Buffer.BlockCopy(buffer, position, destination, 0, destination.Length);
                // Passes 0 as the entry's position.
                drefInfos[index] = new MP4DrefInfo(type, entrySize, 0L, destination, streamName);
                position += destination.Length;
            }
        }

       
        /// <summary>
        /// Writes number_of_entries followed by each entry's own bytes, so the output length
        /// follows the entries rather than this box's size.
        /// </summary>
        public override byte[] ToByteArray()
        {
            byte[] headerBytes = ToByteArrayWithFlags();
            byte[] destination = new byte[4];
            int dstIndex = 0;
            ByteController.WriteBytes(number_of_entries, destination, ref dstIndex, 4);
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.Write(headerBytes, 0, headerBytes.Length);
                memoryStream.Write(destination, 0, destination.Length);
                if (drefInfos != null)
                {
                    for (int index = 0; index < drefInfos.Length; ++index)
                    {
                        byte[] entryBytes = drefInfos[index].ToByteArray();
                        if (entryBytes != null)
                            memoryStream.Write(entryBytes, 0, entryBytes.Length);
                    }
                }
                return memoryStream.ToArray();
            }
        }
    }
}

namespace Peldatro.RecordFileStream
{
	
	/// <summary>
	/// One data reference entry: the header fields read by the base, followed by optional raw data.
	/// </summary>
	public class MP4DrefInfo : MP4Atom
	{
		private byte[] data;

		
		/// <summary>
		/// The setter keeps size in step by removing the old length and adding the new one. For
		/// example, swapping 4 bytes of data for 10 grows size by 6.
		/// </summary>
		public byte[] Data
		{
			get => data;
            set
			{
				if (data != null)
					size -= data.Length;
				data = value;
				if (data == null)
					return;
				size += data.Length;
			}
		}

		
		/// <summary>
		/// Parsing constructor. buffer is the entry payload after its size and type fields, and it
		/// is parsed right away.
		/// </summary>
		public MP4DrefInfo(string id, long size, long position, byte[] buffer, string streamName)
		  : base(id, size, position)
		{
			Parse(buffer, streamName);
		}

		
		/// <summary>
		/// Writing constructor; the entry type becomes the box id.
		/// </summary>
		public MP4DrefInfo(string type)
		  : base(type, (byte)0, 1)
		{
		}

		
		protected override void Parse(byte[] buffer, string streamName)
		{
			int position = 0;
			Parse(buffer, ref position);
			// With nothing left after the header fields, data stays null.
			if (position >= buffer.Length)
				return;
			this.data = new byte[buffer.Length - position];
			Buffer.BlockCopy(buffer, position, data, 0, this.data.Length);
			position += this.data.Length;
		}

		
		public override byte[] ToByteArray()
		{
			byte[] destination = ToByteArrayWithFlags();
			byte[] array = null;
			// Any size beyond the header becomes the body. Data is copied to its start and the
			// remaining bytes stay zero. When size is not larger than the header, only the header
			// is written.
			if (size > destination.Length)
			{
				array = new byte[size - destination.Length];
				int dstOffset = 0;
				if (data != null)
				{
					Buffer.BlockCopy(data, 0, array, dstOffset, data.Length);
					dstOffset += data.Length;
				}
			}
			using (MemoryStream memoryStream = new MemoryStream())
			{
				memoryStream.Write(destination, 0, destination.Length);
				if (array != null)
					memoryStream.Write(array, 0, array.Length);
				return memoryStream.ToArray();
			}
		}
	}
}
