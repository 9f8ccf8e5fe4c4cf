/*
 * Base type for a single control report packet: it keeps the header fields every kind shares and
 * leaves reading and writing of the wire form to subclasses through the two abstract methods. Both
 * take a buffer and a ref offset that each implementation moves past the bytes it handles, which
 * lets a caller chain several packets in one buffer. The protected helpers read and write 32-bit
 * values most significant byte first and move the offset by four.
 */
using System;


using System.Linq;

using System.Text;


using log4net;




using System.Runtime;

using System.Runtime.CompilerServices;



namespace Peldatro.RTP

{
    /// <summary>

    /// Represents RTCP packet:

    /// SR(RTCPPacketSR), RR(RTCPPacketRR), SDES(RTCPPacketSDES), BYE(RTCPPacketBYE), APP(RTCPPacketAPP)

    /// </summary>

    public abstract class RTCPPacket

    {

        /// <summary>
        /// New packets start at version 2; the Version property can change it.
        /// </summary>
        protected uint version = 2;

        protected RTCPType type;

        protected bool isPadding;



        protected uint ssrc = 0;



        protected RTCPPacket()

        { }



        public abstract void ToByteArray(byte[] buffer, ref uint offset);

        /// <summary>
        /// length is an end index into buffer, so reading must stop before it rather than after
        /// length bytes from offset.
        /// </summary>
        public abstract void ParseData(byte[] buffer, ref uint offset, int length);



        /// <summary>

        /// RTCP packet type

        /// </summary>

        public RTCPType PacketType

        {

            get { return type; }

            set { type = value; }

        }



        /// <summary>

        /// Indicates that the RTCP packet is padded to the end

        /// </summary>

        public bool Padding

        {

            get { return isPadding; }

            set { isPadding = value; }

        }



        /// <summary>

        /// RTP version

        /// </summary>

        public uint Version

        {

            get { return version; }

            set { version = value; }

        }



        /// <summary>

        /// Synchronization source identifier of the RTCP packet’s originator

        /// </summary>

        public uint SSRC

        {

            get { return ssrc; }

            set { ssrc = value; }

        }



        /// <summary>

        /// Parse RTCP packet

        /// </summary>

        /// <param name="buffer"></param>

        /// <param name="offset"></param>

        /// <returns></returns>

        public virtual void ParseData(byte[] buffer, ref uint offset)

        {

            // Uses the whole array as the limit, so parsing may run up to the array's last byte.
            ParseData(buffer, ref offset, buffer.Length);

        }



        /// <summary>

        /// For debugging purposes

        /// </summary>

        /// <returns></returns>

        public override string ToString()

        {

            return ToStringWithOffset();

        }



        /// <summary>

        /// For debugging purposes

        /// </summary>

        /// <param name="offset"></param>

        /// <returns></returns>

        public virtual string ToStringWithOffset(int offset = 0)

        {

            // The offset here is a count of leading spaces used to indent each line, for example 2
            // gives "  Version: 2".
            string offStr = "";

            for (int i = 0; i < offset; i++)

                offStr += " ";



            StringBuilder retValue = new StringBuilder();

            retValue.AppendLine(String.Format("{0}Version: {1}", offStr, version));

            retValue.AppendLine(String.Format("{0}Padding: {1}", offStr, isPadding));

            retValue.AppendLine(String.Format("{0}Type: {1}", offStr, type));



            return retValue.ToString();

        }



        /// <summary>

        /// Get 32-bit uint from byte array

        /// Increases offset

        /// </summary>

        /// <param name="buffer"></param>

        /// <param name="offset"></param>

        /// <returns></returns>

        protected uint FromByteArrayToUInt(byte[] buffer, ref uint offset)

        {

            // Reads big-endian: bytes 00 00 01 02 give 258 and offset advances by four; the
            // leftmost byte is shifted as an int, and the cast to uint keeps its bits even when it
            // is 0x80 or above.
            uint retValue = (uint)((buffer[offset] << 24) | buffer[++offset] << 16 | buffer[++offset] << 8 | buffer[++offset]);

            offset++;

            return retValue;

        }



        /// <summary>

        /// Write 32-bit uint to byte array

        /// Increases offset

        /// </summary>

        /// <param name="buffer"></param>

        /// <param name="offset"></param>

        /// <param name="value"></param>

        protected void ToByteArrayFromUInt(byte[] buffer, ref uint offset, uint value)

        {

            // Writes the most significant byte first, so 258 becomes 00 00 01 02 and offset ends
            // four past where it began.
            buffer[offset] = (byte)(value >> 24);

            buffer[++offset] = (byte)(value >> 16);

            buffer[++offset] = (byte)(value >> 8);

            buffer[++offset] = ((byte)value);

            offset++;

        }

    }

}
