/*
 * Models the bytes written before each FLV tag body: the 4-byte size of the previous tag, followed
 * by an 11-byte tag header of type, data size, timestamp, extended timestamp and stream ID.
 * FLV_FRAME_HEAD is a reference wrapper that FLVFrame fills and shares; it holds an
 * FLV_FRAME_HEAD_STORED struct, which in turn holds an FLV_TAG_STORED struct. Multi-byte fields
 * are fixed byte arrays allocated on first set, and their getters return zero while the arrays are
 * null. Serialization marshals a struct to unmanaged memory and copies the bytes back, so field
 * order defines the byte layout.
 */
using System;
using System.Runtime.InteropServices;
using VideoSource;

namespace Peldatro.RecordFileStream
{
    ///http://download.macromedia.com/f4v/video_file_format_spec_v10_1.pdf
    ///The FLVTAG struct
    ///FLV header: 9 + PreviousTagSize 4 bytes

    public class FLV_FRAME_HEAD
    {
        public FLV_FRAME_HEAD() { }

        /// <summary>
        /// Wraps a struct parsed elsewhere; being a struct, it is copied in.
        /// </summary>
        public FLV_FRAME_HEAD(FLV_FRAME_HEAD_STORED storedFrameHead) { this.storedFrameHead = storedFrameHead; }

        FLV_FRAME_HEAD_STORED storedFrameHead;

        /// <summary>
        /// Returns a copy of the struct, so setting fields on that copy does not change this
        /// header, although the byte arrays inside are shared.
        /// </summary>
        public FLV_FRAME_HEAD_STORED StoredFrameHead { get { return storedFrameHead; } }

        public bool IsAudio { get { return this.TagType == (byte)FLVTagTypes.Audio; } }
        public bool IsVideo { get { return this.TagType == (byte)FLVTagTypes.Video; } }

        public int PreviousTagSize
        {
            get { return storedFrameHead.PreviousTagSize; }
            set { storedFrameHead.PreviousTagSize = value; }
        }

        public short TagType { get { return Convert.ToInt16(storedFrameHead.TagType); } }

        public int DataSize { get { return storedFrameHead.DataSize; } }
        public int Timestamp { get { return storedFrameHead.Timestamp; } }
        public short TimestampExtended { get { return Convert.ToInt16(storedFrameHead.TimestampExtended); } }
        public int StreamID { get { return storedFrameHead.StreamID; } }

        /// <summary>
        /// dataSize is the body size after the tag header; FLVFrame passes its body length plus one
        /// for the descriptor byte.
        /// </summary>
        public void Fill(int streamID, int dataSize, int previousTagSize, FLVTagTypes tagType,
            int timestamp, int timestampExtended)
        {
            storedFrameHead.PreviousTagSize = previousTagSize;
            storedFrameHead.TagType = (byte)tagType;
            storedFrameHead.DataSize = dataSize;
            storedFrameHead.Timestamp = timestamp;
            // Only the low 8 bits of timestampExtended are kept, so 0x1FF is stored as 0xFF.
            storedFrameHead.TimestampExtended = (byte)timestampExtended;
            storedFrameHead.StreamID = streamID;
        }

        public byte[] ToByteArray()
        {
            return storedFrameHead.ToByteArray();
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FLV_FRAME_HEAD_STORED
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        byte[] previousTagSize;

        FLV_TAG_STORED storedTag;

        public int PreviousTagSize
        {
            get {
                // A header whose PreviousTagSize was never set reads as 0.
                if (previousTagSize == null)
                    return 0;

                int offset = 0;
                return (int)ByteController.ReadBytes(previousTagSize, ref offset, 4); 
            }
            set
            {
                if (previousTagSize == null)
                    previousTagSize = new byte[4];

                ByteController.WriteBytes(value, previousTagSize,4);
            }
        }

        public FLV_TAG_STORED StoredTag { get { return storedTag; } }

        public byte TagType { get { return storedTag.TagType; } set { storedTag.TagType = value; } }
        public int DataSize { get { return storedTag.DataSize; } set { storedTag.DataSize = value; } }
        public int Timestamp { get { return storedTag.Timestamp; } set { storedTag.Timestamp = value; } }
        public byte TimestampExtended { get { return storedTag.TimestampExtended; } set { storedTag.TimestampExtended = value; } }
        public int StreamID { get { return storedTag.StreamID; } set { storedTag.StreamID = value; } }

        /// <summary>
        /// Computed once from the marshaled layout: 4 bytes of previous tag size plus the 11-byte
        /// tag, 15 bytes in all.
        /// </summary>
        static int length = Marshal.SizeOf(typeof(FLV_FRAME_HEAD_STORED));

        public static int StaticLength { get { return FLV_FRAME_HEAD_STORED.length; } }

        public int Length { get { return FLV_FRAME_HEAD_STORED.length; } }

        /// <summary>
        /// Converts struct to byte array
        /// </summary>
        public byte[] ToByteArray()
        {
            byte[] array = new byte[this.Length];
            int offset = 0;

            this.ToByteArray(array, ref offset);

            return array;
        }

        public void ToByteArray(byte[] buffer, ref int offset)
        {
            // Checks room for all 15 bytes before allocating, and offset advances only on success.
            if (offset + this.Length > buffer.Length)
                throw new NotEnoughBufferLengthException(buffer.Length, offset + this.Length);

            IntPtr ptr = Marshal.AllocHGlobal(this.Length);

            try
            {
                // StructureToPtr copies the byte arrays in field order, so the previous tag size
                // is written before the tag header.
                Marshal.StructureToPtr(this, ptr, true);

                Marshal.Copy(ptr, buffer, offset, this.Length);
                offset += this.Length;                                  
            }
            finally
            {
                if (ptr != IntPtr.Zero) Marshal.FreeHGlobal(ptr);
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FLV_TAG_STORED
    {
        public byte tagType;
        /// <summary>
        /// Data size, timestamp and stream ID are three bytes each, so each holds at most 0xFFFFFF
        /// (16777215); timestamps beyond that need TimestampExtended.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        byte[] dataSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        byte[] timestamp;
        byte timestampExtended;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        byte[] streamID;

        public byte TagType { get { return tagType; } set { tagType = value; } }

        public int DataSize 
        { 
            // A null array means the field was never set, and it reads as 0.
            get { return dataSize != null ? (int)ByteController.ReadBytes(dataSize, 3) : 0; }
            set
            {
                if (dataSize == null)
                    dataSize = new byte[3];
                ByteController.WriteBytes(value, dataSize, 3);
            }
        }

        public int Timestamp
        {
            get { return timestamp != null ? (int)ByteController.ReadBytes(timestamp, 3) : 0; }
            set
            {
                if (timestamp == null)
                    timestamp = new byte[3];
                ByteController.WriteBytes(value, timestamp, 3);
            }
        }

        public byte TimestampExtended { get { return timestampExtended; } set { timestampExtended = value; } }

        public int StreamID
        {
            get { return streamID != null ? (int)ByteController.ReadBytes(streamID, 3) : 0; }
            set
            {
                if (streamID == null)
                    streamID = new byte[3];
                ByteController.WriteBytes(value, streamID, 3);
            }
        }

        /// <summary>
        /// Converts struct to byte array
        /// </summary>
        public byte[] ToByteArray()
        {
            // Marshals only the 11-byte tag, without the previous tag size.
            int rawSize = Marshal.SizeOf(this);
            IntPtr buffer = Marshal.AllocHGlobal(rawSize);
            try
            {
                Marshal.StructureToPtr(this, buffer, true);
                byte[] rawDatas = new byte[rawSize];
                Marshal.Copy(buffer, rawDatas, 0, rawDatas.Length);

                return rawDatas;
            }
            finally
            {
                if (buffer != IntPtr.Zero) Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
