/*
 * Holds an ordered list of control report packets that travel together and converts between that
 * list and raw bytes. ParseData reads the type byte of each packet, builds the matching subclass,
 * lets it read its own bytes and advance the shared offset, and appends it to the same list that
 * AddPacket and RemovePacket edit. ToByteArray walks that list in order and has each packet write
 * itself into one buffer at a running offset. Failures in either direction are rethrown as this
 * namespace's own exceptions.
 */
using System;

using System.Collections.Generic;

using System.Linq;



using System.Threading;


using System.Diagnostics;

using log4net;

using System.Reflection;



using System.Runtime;

using System.Runtime.CompilerServices;



namespace Peldatro.RTP

{
	/// <summary>

	/// RTCPCompoundPacket represents a group of RTCP packets sent together in a message.

	/// It must always start with an SR or RR packet followed by at least an SDES packet

	/// </summary>

	public class RTCPCompoundPacket

	{

        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



        /// <summary>

        /// SSRC

        /// </summary>

        private uint ssrc;

		/// <summary>
		/// Within this class the value is only read by the warning for an unrecognized packet;
		/// parsing never sets it.
		/// </summary>
		public uint SSRC

		{

			get { return ssrc; }

			set { ssrc = value; }

		}



        /// <summary>

        /// List of RTCP packets

        /// </summary>

        private List<RTCPPacket> packetList = new List<RTCPPacket>();

		/// <summary>
		/// Returns the live list rather than a copy, so changes made through it show up in
		/// ToByteArray and ToString.
		/// </summary>
		public List<RTCPPacket> Packets { get { return packetList; } }



        /// <summary>

        /// RTCP compound packet constructor

        /// </summary>

        public RTCPCompoundPacket()

		{ }



        /// <summary>

        /// RTCP compound packet constructor

        /// </summary>

        /// <param name="ssrc"></param>

        public RTCPCompoundPacket(uint ssrc)

        {

            this.ssrc = ssrc;

        }



        /// <summary>

        /// Add an RTCP packet

        /// </summary>

        /// <param name="packet"></param>

        public void AddPacket(RTCPPacket packet)

		{

			packetList.Add(packet);

        }



        /// <summary>

        /// Remove rtcp packet by instance

        /// </summary>

        /// <param name="packet"></param>

        /// <returns></returns>

        public bool RemovePacket(RTCPPacket packet)

		{

            return Packets.Remove(packet);

        }



        /// <summary>

        /// Parse Compound packet data

        /// </summary>

        /// <param name="buffer"></param>

        /// <param name="offset"></param>

        /// <param name="length"></param>

        /// <returns></returns>

        public IEnumerable<RTCPPacket> ParseData(byte[] buffer, ref uint offset, int length)

		{

            RTCPPacket packet;

            RTCPType type;

            uint packetBeginPosition;



            try

            {

                if (log.IsDebugEnabled)

                {

                    try

                    {

                        log.Debug(String.Format(LogMessages.Log_RTCPCompoundPacketParsingBegin, length - offset));

                    }

                    catch { }

                }



                // Parsing stops when no type byte is left before length, or when the type byte is
                // zero; length is an end index into buffer, not a count of bytes after offset.
                while (!(offset + 1 >= length || buffer[offset + 1] == 0))

                {

                    packetBeginPosition = offset;

                    // The packet type sits in the second byte of each packet header, so the offset
                    // itself is not moved here.
                    type = (RTCPType)buffer[offset + 1];

                    packet = null;



                    switch (type)

                    {

                        case RTCPType.SR:

                            packet = new RTCPPacketSR();

                            // Each subclass moves offset past the bytes it consumed, so the next
                            // loop pass starts at the following packet.
                            packet.ParseData(buffer, ref offset, length);

                            break;

                        case RTCPType.RR:

                            packet = new RTCPPacketRR();

                            packet.ParseData(buffer, ref offset, length);

                            break;

                        case RTCPType.SDES:

                            packet = new RTCPPacketSDES();

                            packet.ParseData(buffer, ref offset, length);

                            break;

                        case RTCPType.BYE:

                            packet = new RTCPPacketBYE();

                            packet.ParseData(buffer, ref offset, length);

                            break;

                        case RTCPType.APP:

                            packet = new RTCPPacketAPP();

                            packet.ParseData(buffer, ref offset, length);

                            break;

                        default:

                            // An unknown type is logged only when the bytes at offset+1 to
                            // offset+3 satisfy this condition; in every case no packet is built.
                            if (offset + 3 < buffer.Length && buffer[offset + 1] != 0xFA && buffer[offset + 2] != 0xED && buffer[offset + 3] != 0xFE)

                            {

                                log.Warn(String.Format(LogMessages.Log_UnrecognizedRTCPPacket, buffer[offset + 1], SSRC));

                            }

                            break;

                    }



                    // An unknown type ends parsing, leaving offset at the start of that packet and
                    // any later bytes unread.
                    if (packet == null)

                        break;



                    // Appends to the existing list, so calling ParseData again adds to packets
                    // already held.
                    packetList.Add(packet);



                    if (log.IsDebugEnabled)

                    {

                        try

                        {

                            // The difference is the packet's size in bytes, for example 28 when
                            // parsing began at 0 and offset is now 28.
                            log.Debug(String.Format(LogMessages.Log_RecognizedRTCPPacket, packet.PacketType, offset - packetBeginPosition));

                        }

                        catch { }

                    }

                }

            }

            catch (ThreadAbortException)

            {

                return null;

            }

            catch (Exception ex)

            {

                // The offset passed on is wherever the failing subclass left it, which can be
                // inside a packet rather than at its start.
                throw new CompoundRTCPPacketParseException((int)offset, ex);

            }



            // Returns this instance's own list, including any packets added before this call.
            return packetList;

        }



        /// <summary>

        /// Returns parsed byte array from RTCPPacket

        /// </summary>

        /// <returns></returns>

        public byte[] ToByteArray()

        {

            // The output is built in a fixed 4096-byte buffer; every packet writes into it at the
            // running offset.
            byte[] retValue = new byte[4096];

            uint offset = 0;



            try

            {

                foreach (RTCPPacket packet in packetList)

                {

                    packet.ToByteArray(retValue, ref offset);

                }



                #region Set length of RTCP compound packet



                // Trims the buffer to the bytes actually written; for example, a 28-byte packet
                // followed by a 20-byte packet leaves offset at 48 and a 48-byte result.
                Array.Resize<byte>(ref retValue, (int)offset);



                #endregion

            }

            catch (Exception ex)

            {

                // Any exception from a packet writer or the resize is wrapped, so callers see one
                // exception type.
                throw new CompoundRTCPPacketToByteArrayCastException(ex);

            }



            return retValue;

        }



        /// <summary>

        /// For debugging purposes

        /// </summary>

        /// <returns></returns>

        public override string ToString()

        {

            uint i = 1;

            string s = "";



            foreach (RTCPPacket packet in packetList)

            {

                // Packets are numbered from 1 in list order, each header followed by that packet's
                // own text.
                s += String.Format("Packet {0}\n{1}", i++, packet.ToString());

            }



            return s;

        }

    }

}
