/*
 * Represents the 9-byte FLV file header as a marshalable struct holding signature, version, flags
 * and data offset, plus a read-only class that wraps one for parsed headers. The struct
 * constructor builds a header for writing and ToByteArray marshals it to bytes, while the class
 * decodes the offset and presence flags from its stored copy.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Peldatro.RecordFileStream
{
    public class FLV_FILE_HEAD
    {
        FLV_FILE_HEAD_STORED storedHead;
        public string Signature { get { return System.Text.Encoding.ASCII.GetString(storedHead.signature); } }
        public int Version { get { return this.storedHead.version; } }
        /// <summary>
        /// The data offset is stored big-endian, so the bytes 00 00 00 09 read as 9.
        /// </summary>
        public int Data_Offset { get { return this.storedHead.data_offset[0] << 24 | this.storedHead.data_offset[1] << 16 | this.storedHead.data_offset[2] << 8 | this.storedHead.data_offset[3]; } }
        public bool IsVideoPresent { get { return this.storedHead.IsVideoPresent; } }
        public bool IsAudioPresent { get { return this.storedHead.IsAudioPresent; } }

        public FLV_FILE_HEAD(FLV_FILE_HEAD_STORED storedHead)
        {
            this.storedHead = storedHead;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FLV_FILE_HEAD_STORED
    {
        const int SIGNATURE_LENGTH = 3, DATA_OFFSET_LENGTH = 4;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SIGNATURE_LENGTH)]
        public byte[] signature;
        public byte version;
        public byte type_flags;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = DATA_OFFSET_LENGTH)]
        public byte[] data_offset;

        /// <summary>
        /// Flag bit 0 marks video and bit 2 marks audio, so type flags 5 report both.
        /// </summary>
        public bool IsVideoPresent { get { return (type_flags & 0x1) == 0x1; } }
        public bool IsAudioPresent { get { return ((type_flags & 0x4) >> 2) == 0x1; } }

        public FLV_FILE_HEAD_STORED(byte typeFlags)
        {
            signature = new byte[SIGNATURE_LENGTH];

            signature[0] = Convert.ToByte('F');
            signature[1] = Convert.ToByte('L');
            signature[2] = Convert.ToByte('V');

            version = 1;
            type_flags = typeFlags;

            data_offset = new byte[DATA_OFFSET_LENGTH];

            // The data offset is the header's own length, 3 + 1 + 1 + 4 = 9, so tags start
            // directly after it.
            ByteController.WriteBytes(signature.Length + 1 + 1 + data_offset.Length, data_offset, DATA_OFFSET_LENGTH);
        }

        public byte[] ToByteArray()
        {
            // Marshals the fields in declaration order; since every field is a byte or a byte
            // array, the result is 9 bytes.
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
