/*
 * Defines the byte-packed file header: a begin part, an end part and 22 reserved bytes, laid out
 * in sequence so it can be marshalled straight into file bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.Dravinia
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DRAVINIA_FILE_HEAD_STORE
    {
        public DRAVINIA_FILE_HEAD_STORE_BEG beg_head;
        public DRAVINIA_FILE_HEAD_STORE_END end_head;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
        public byte[] reserve;

        public DRAVINIA_FILE_HEAD_STORE(bool dummy, int versionMajor = 1, int versionMinor = 0)
        {
            // Version numbers are clamped: major to 0..1 and minor to 0, so versionMajor 5 gives
            // 1, versionMajor -3 gives 0, and any versionMinor gives 0.
            beg_head = new DRAVINIA_FILE_HEAD_STORE_BEG()
            {
                VersionMajor = (byte)Math.Min(Math.Max(versionMajor, 0), 1),
                VersionMinor = (byte)Math.Min(Math.Max(versionMinor, 0), 0),
                reserve = new byte[DraviniaRecordConstant.DRAVINIA_FILE_HEAD_STORE_BEG_RESERVE_LENGTH]
            };

            end_head = new DRAVINIA_FILE_HEAD_STORE_END();

            // The length 22 matches SizeConst above; ByValArray marshalling needs the array at its
            // declared length.
            reserve = new byte[DraviniaRecordConstant.DRAVINIA_FILE_HEAD_STORE_END_RESERVE_LENGTH];
        }
    }
}
