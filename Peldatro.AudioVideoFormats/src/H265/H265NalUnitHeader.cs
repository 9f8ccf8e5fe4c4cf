namespace Peldatro.AudioVideoFormats.H265
{
    /// <summary>
    /// The two-byte NAL unit header of H.265.
    /// </summary>
    public class H265NalUnitHeader
    {
        public const int Size = 2;

        /// <param name="offset">Start of the NAL unit in data.</param>
        /// <param name="position">Bytes already read from offset; moves past the header.</param>
        public H265NalUnitHeader(byte[] data, int offset, ref int position, int length)
        {
            TryGetNalUnitType(data, offset + position, out H265_Unit_Types type);
            NalUnitType = type;
            position += Size;
        }

        public H265_Unit_Types NalUnitType { get; private set; }

        /// <summary>
        /// BLA, IDR, CRA or reserved IRAP types (16..23).
        /// </summary>
        public bool IsIRAPPicture
        {
            get { return NalUnitType >= H265_Unit_Types.BLA_W_LP && (int)NalUnitType <= 23; }
        }

        /// <returns>false when offset is past data or the forbidden zero bit is set.</returns>
        public static bool TryGetNalUnitType(byte[] data, int offset, out H265_Unit_Types nalUnitType)
        {
            nalUnitType = 0;
            if (data == null || offset >= data.Length || (data[offset] & 0x80) != 0)
            {
                return false;
            }

            nalUnitType = (H265_Unit_Types)((data[offset] >> 1) & 0x3F);
            return true;
        }

        /// <summary>
        /// Copies the payload after the header without emulation prevention bytes (00 00 03).
        /// </summary>
        internal static byte[] GetRbsp(byte[] data, int offset, int length)
        {
            int end = System.Math.Min(data.Length, offset + length);
            var rbsp = new System.Collections.Generic.List<byte>(end - offset);
            for (int i = offset + Size; i < end; i++)
            {
                if (data[i] == 0x03 && rbsp.Count >= 2 && rbsp[rbsp.Count - 1] == 0 && rbsp[rbsp.Count - 2] == 0)
                {
                    continue;
                }
                rbsp.Add(data[i]);
            }
            return rbsp.ToArray();
        }
    }
}
