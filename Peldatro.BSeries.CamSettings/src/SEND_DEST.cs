using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// The structure that describes the destination of packet sending
    /// </summary>
    public struct SEND_DEST
    {
        /// <summary>
        /// Indicates whether to send data in the five streams,0 - specified in the main stream,1 - specified on the substream,2 - specified on the third thread,3 - specified on the mobile flow
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] dwSet;
        /// <summary>
        /// Indicates whether enable recipient, not zero turn on
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] dwStreamSend;
        /// <summary>
        /// Recipient IP address
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] dwStreamDestIP;
        /// <summary>
        /// Recipient port
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] dwStreamDestPort;
        /// <summary>
        /// Reserved field
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] res;
    }
}
