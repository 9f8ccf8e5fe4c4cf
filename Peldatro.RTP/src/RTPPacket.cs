namespace Peldatro.RTP {
	using System;
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// Defines a structure for RTP packets
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class defines the RTPPacket as defined in RFC3550
	/// </para>
	/// <para>
	/// The RTP version 2 packet structure is:
	/// </para>
	/// <pre>
	///   0               1               2               3
	///  ------------------------------------------------------
	///  | V |P|X|  CC   |M|     PT      |       sequence       |
	///  | E |A|X|  SRC  | |            TYPE                    |
	///  | R |D|T|  COUNT| |                                    |
	///  | S | | |       | |                                    |
	///  ------------------------------------------------------
	///  |                           timestamp                 |
	///  |                                                     |
	///  ------------------------------------------------------
	///  | synchronization source (SSRC)identifier               |
	///  |                                                     |
	///  ------------------------------------------------------
	///  | contributing source (CSRC)identifiers                 |
	///  | ...                                                 |
	///  ------------------------------------------------------
	///  |     header extension, if the X bit is set           |
	///  |     defined by the defined profile                  |
	///  ------------------------------------------------------
	///  | payload                                             |
	///  ------------------------------------------------------
	///  | RTP payload padding, if the P bit is set            |
	///  ------------------------------------------------------
	/// </pre>
	/// </remarks>
	public class RTPPacket {
		#region Defined RTP Packet Header Extension
#pragma warning disable

		/// <summary>
		/// Length of the HeaderExtension (if it is set)
		/// </summary>
		private int headerExtensionLength;

		/// <summary>
		/// Header Extension
		/// </summary>
		private byte[] headerExtension;

		/// <summary>
		/// Gets the length of the <see cref="HeaderExtension"/> (if set)
		/// </summary>
		/// <value>The length of the header extensions.</value>
		/// <remarks>
		/// This is the length as specified in the RTP packet.
		/// It is not the actual number of bytes read
		/// </remarks>
		public int HeaderExtensionLength {
			// Counted in 32-bit words in the packet and already multiplied by 4 here, so a length
			// field of 3 is stored as 12 bytes.
			get { return headerExtensionLength; }
		}

		/// <summary>
		/// Gets the Header Extension, if it is present
		/// </summary>
		/// <value>The header extension.</value>
		public byte[] HeaderExtension {
			// Stays null when the X bit is clear or the extension length field is zero.
			get { return headerExtension; }
		}
		#endregion

		#region Defined RTP Packet Members

		/// <summary>
		/// RTP Data
		/// </summary>
		private byte[] data;

		/// <summary>
		/// Gets or sets the RTP Data without RTP headers
		/// </summary>
		/// <value>The buffer.</value>
		/// <remarks>This data should not include the RTP Header information and should only be the payload data.</remarks>
		public virtual byte[] Data {
			get { return data; }
			// ToByteArray treats a null array as an empty payload and writes only the header.
			set { data = value; }
		}

		/// <summary>
		/// Gets the Data Size
		/// </summary>
		/// <value>The data size.</value>
		/// <remarks>Returns only the data stored and not the size of the RTP Packet.</remarks>
		public virtual uint DataSize {
			get {
				// ParseData leaves the payload null when nothing follows the header and padding,
				// so an empty payload reads as size 0.
				if (data == null)
					return 0;

				return (uint)data.Length;
			}
		}

		/// <summary>
		/// Marker field
		/// </summary>
		private bool marker;

		/// <summary>
		/// Gets or sets the Marker
		/// </summary>
		/// <value>The marker.</value>
		/// <remarks>
		/// This is a protocol specific value.  Refer to the appropriate specification in what is to be done with this value.
		/// <para>Review section 5.1 of RFC3550 for more details - <see href="http://www.faqs.org/rfcs/rfc3550.html">http://www.faqs.org/rfcs/rfc3550.html</see></para>
		/// </remarks>
		public virtual bool Marker {
			get { return marker; }
			set { marker = value; }
		}

		/// <summary>
		/// Payload type field
		/// </summary>
		private int payloadType;

		/// <summary>
		/// Gets or sets the PayloadType
		/// </summary>
		/// <value>The type of the payload.</value>
		/// <remarks>
		/// This is a protocol specific value.  Refer to the appropriate specification in what is to be done with this value.
		/// <para>Review section 5.1 of RFC3550 for more details - <see href="http://www.faqs.org/rfcs/rfc3550.html">http://www.faqs.org/rfcs/rfc3550.html</see></para>
		/// </remarks>
		public virtual int PayloadType {
			get { return payloadType; }
			set { payloadType = value; }
		}

		/// <summary>
		/// Sequence number field
		/// </summary>
		private uint sequenceNumber;

		/// <summary>
		/// Gets or sets the sequence number
		/// </summary>
		/// <value>The sequence number.</value>
		/// <remarks>
		/// This is a protocol specific value.  Refer to the
		/// appropriate specification in what is to be done with this value.
		/// <para>Review section 5.1 of RFC3550 for more details - <see href="http://www.faqs.org/rfcs/rfc3550.html">http://www.faqs.org/rfcs/rfc3550.html</see></para>
		/// </remarks>
		public virtual uint SequenceNumber {
			get { return sequenceNumber; }
			set { sequenceNumber = value; }
		}

		/// <summary>
		/// Synchronization Source identifier (SSRC)
		/// </summary>
		private uint ssrc;

		/// <summary>
		/// Gets or sets the SSRC
		/// </summary>
		/// <value>The SSRC.</value>
		/// <remarks>
		/// This is a protocol specific value.  Refer to the appropriate specification in what is to be done with this value.
		/// <para>Review section 5.1 of RFC3550 for more details - <see href="http://www.faqs.org/rfcs/rfc3550.html">http://www.faqs.org/rfcs/rfc3550.html</see></para>
		/// </remarks>
		public virtual uint SSRC {
			get { return ssrc; }
			set { ssrc = value; }
		}

		/// <summary>
		/// Timestamp from the RTP Packet
		/// </summary>
		private uint timestamp;

		/// <summary>
		/// Gets or sets the timestamp
		/// </summary>
		/// <value>The timestamp.</value>
		/// <remarks>This is a protocol specific value.  Refer to the appropriate specification in what is to be done with this value.
		/// <para>Review section 5.1 of RFC3550 for more details - <see href="http://www.faqs.org/rfcs/rfc3550.html">http://www.faqs.org/rfcs/rfc3550.html</see></para>
		/// </remarks>
		public virtual uint Timestamp {
			get { return timestamp; }
			set { timestamp = value; }
		}

		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		/// <value>The version.</value>
		/// <remarks>RFC3550 is version 2</remarks>
		public virtual int Version {
			get { return version; }
			set { version = value; }
		}

		#endregion
		#region defined private members

		/// <summary>
		/// Contributing source identifiers list
		/// </summary>
		private List<uint> CSRC = new List<uint>();

		/// <summary>
		/// Hidden RTP Packet Version
		/// </summary>
		private int version = 2;

		#endregion
		#region Constructors

		/// <summary>
		/// Constructs an empty packet
		/// </summary>
		public RTPPacket() { }

		/// <summary>
		/// Construct an RTP packet from a byte array of data
		/// </summary>
		/// <param name="data">The data as a byte array</param>
		public RTPPacket(byte[] data) {
			// Throws NullReferenceException before parsing when data is null, not
			// RTPPacketParseException.
			ParseData(data, 0, data.Length);
		}

		/// <summary>
		/// Contruct an RTP packet from a byte array of data
		/// </summary>
		/// <param name="data">The data as a byte array</param>
		/// <param name="length">The length of the data to parse</param>
		public RTPPacket(byte[] data, int length) {
			ParseData(data, 0, length);
		}

		/// <summary>
		/// Construct an RTP packet from a byte array of data
		/// </summary>
		/// <param name="data">The data as a byte array</param>
		/// <param name="start">The start of the RTP packet in the array</param>
		/// <param name="length">The length of the data to parse</param>
		public RTPPacket(byte[] data, int start, int length) {
			ParseData(data, start, length);
		}

		#endregion
		/// <summary>
		/// Parses the array of data to construct an RTP Packet as specified by RFC3550
		/// </summary>
		/// <param name="buffer">The data from the network</param>
		/// <param name="start">The start of the RTP packet in the array</param>
		/// <param name="length">The length of the data to parse</param>
		/// <remarks>
		/// The buffer should contain a complete RTP packet and should not include any other data, like RTCP or RTSP.
		/// <para>The method also does not attempt to parse the data inside the packet.</para>
		/// </remarks>
		protected virtual void ParseData(byte[] buffer, int start, int length) {
			try {

				//Get the header as specified in section 5.1 of RFC3550

				//The fixed header is 12 bytes and must lie inside the given range of the buffer
				if (start < 0 || length < 12 || length > buffer.Length - start)
					throw new ArgumentOutOfRangeException("length", "The RTP packet range does not fit a fixed RTP header within the buffer.");

				// Exclusive end of the packet; every later bounds check compares against it
				// instead of buffer.Length, so bytes after the packet are never read.
				int end = start + length;

				int index = start;

				//version is in the first 2 bits, shift them down to get the version back
				version = buffer[index] >> 6;

				//Padding is the 3rd bit, look at it to decide what to do next
				bool padding = Convert.ToBoolean(buffer[index] & 32);

				//Extension is 4th bit of this byte.  This bit tells us if the packet contains any extension headers as specified by section 5.3.1 of RFC3550
				bool extension = Convert.ToBoolean(buffer[index] & 16);

				//CC is the last 4 bits
				//CSRC Count contains the number of CSRC identifiers (defined below), 
				//which always follow the fixed header.
				int csrcCount = buffer[index] & 15;

				//Marker is the 1st bit
				marker = Convert.ToBoolean(buffer[++index] >> 7);

				//PT is the last 7 bits
				payloadType = buffer[index] & 127;

				//Sequence number
				this.sequenceNumber = (uint)((((int)buffer[++index]) << 8) | buffer[++index]);

				//The timestamp is a 32-bit unsigned integer that reflects the sampling instant of the first octet in the RTP data packet. 
				//The sampling instant must be derived from a clock that increments monotonically and linearly in time 
				//to allow synchronization and jitter calculations. 
				//The interpretation of the timestamp will depend upon the encoding.
				this.timestamp = (uint)(((((((int)buffer[++index]) << 24) | (((int)buffer[++index]) << 16)) | (((int)buffer[++index]) << 8)) | (((int)buffer[++index]))));

				//The SSRC field identifies the synchronization source.
				//This identifier SHOULD be chosen randomly, with the intent that no two synchronization sources 
				//within the same RTP session will have the same SSRC identifier.
				this.ssrc = (uint)(((((((int)buffer[++index]) << 24) | (((int)buffer[++index]) << 16)) | (((int)buffer[++index]) << 8)) | (((int)buffer[++index]))));

				// The header reads pre-increment the index and leave it on the last SSRC byte, so
				// this moves it to byte 12, the first byte after the fixed header.
				index++;

				//Check to see if we have some CSRCs to parse...
				//Usually this will be the case when there is mixing from different RTP sources
				CSRC.Clear();

				// The CC field is 4 bits, so the list is at most 15 entries, or 60 bytes.
				if (index + csrcCount * 4 > end)
					throw new ArgumentException("The RTP packet is shorter than its CSRC list.", "length");

				for (var i = 0; i < csrcCount; i++) {
					// The first byte is read at index without pre-incrementing; the index already
					// points at it from the step before.
					CSRC.Add((uint)(((((((int)buffer[index]) << 24) | (((int)buffer[++index]) << 16)) | (((int)buffer[++index]) << 8)) | (((int)buffer[++index])))));
					index++;
				}

				// After the CSRCs, these are the rules applied for the extension data:

				// X (header extension): 1 bit
				// If the extension bit is set, the fixed header MUST be followed 
				// by exactly one header extension, with a format defined in Section 5.3.1.

				// If the extension bit is set, then the header extension data should be parsed.
				if (extension) {

					// The extension header is 4 bytes: a 16-bit profile field, then a 16-bit
					// length.
					if (index + 4 > end)
						throw new ArgumentException("The RTP packet is shorter than its header extension.", "length");

					// Moves from the first byte of the extension header onto the second profile
					// byte; the profile value is skipped, and the next pre-increments land on the
					// two length bytes.
					index++;

					//HeaderExtension to access 
					this.headerExtensionLength = ((((int)buffer[++index]) << 8) | (((int)buffer[++index]))) * 4;

					// Steps past the last length byte onto the first extension data byte.
					index++;

					//If there is an extension length to use, then copy that many bytes into the headerExtension array
					//Otherwise, just leave it null
					if (this.headerExtensionLength > 0) {

						//Buffer length check...
						if ((index + headerExtensionLength) > end) {
							// Raised inside the try, so the general catch wraps it in an
							// RTPPacketParseException.
							throw new RTPPacketHeaderExtensionIncorrectLengthException(this.SSRC, this.SequenceNumber, this.Timestamp, this.headerExtensionLength);
						}

						this.headerExtension = new byte[this.headerExtensionLength];
						System.Buffer.BlockCopy(buffer, index, this.headerExtension, 0, this.headerExtensionLength);

						index += this.headerExtensionLength;
					}
				}

				// Bytes left between the current index and end; with start 10, length 100 and
				// index 32 that is 78.
				var packetLength = (length - index) + start;

				//If there is padding, then last byte in the buffer is number of bytes to ignore for padding
				if (padding) {
					// The last byte of the packet counts itself among the padding bytes, so a
					// value equal to the remaining length gives an empty payload.
					if (packetLength <= 0 || buffer[end - 1] > packetLength)
						throw new ArgumentException("The RTP packet padding exceeds the packet payload.", "length");

					// With 78 bytes left and a final byte of 4, the payload is 74 bytes.
					packetLength = packetLength - buffer[end - 1];
				}

				//If we have data to set, then copy it to the byte array
				//Otherwise, just leave it null
				if (packetLength > 0) {
					//Create the array to hold the data
					this.data = new byte[packetLength];
					// Starts right after the CSRCs and header extension and stops before the
					// padding.
					System.Buffer.BlockCopy(buffer, index, data, 0, data.Length);
				}
			}
			catch(System.Threading.ThreadAbortException) {
				// The abort is rethrown by the runtime at the end of this catch, so the return
				// only ends parsing early.
				return;
			}
			catch(Exception generalException) {
				// Fields not parsed yet still hold their earlier values, 0 on a new packet, when
				// they go into the wrapping exception.
				throw new RTPPacketParseException(this.SSRC, this.SequenceNumber, this.Timestamp, generalException);
			}
		}

		/// <summary>
		/// Contructs an array of bytes to work against the network.
		/// </summary>
		/// <remarks>Converts all data into network order.</remarks>
		public virtual void ToByteArray(ref byte[] buffer, ref uint offset) {
			// Only the low 4 bits fit the CC field, so more than 15 CSRCs would write a wrong
			// count.
			var CC = CSRC.Count;

			// Padding and extension bits are always written as 0, so a parsed header extension or
			// padding is not reproduced.
			buffer[offset] = (byte)((version << 6) | (CC & 15));
			buffer[++offset] = (byte)((Convert.ToInt32(marker) << 7) | (payloadType & 127));

			// Only the low 16 bits of the sequence number are written.
			buffer[++offset] = (byte)(sequenceNumber >> 8);
			buffer[++offset] = (byte)(sequenceNumber & 0xFF);

			buffer[++offset] = (byte)((timestamp >> 24) & 0xFF);
			buffer[++offset] = (byte)((timestamp >> 16) & 0xFF);
			buffer[++offset] = (byte)((timestamp >> 8) & 0xFF);
			buffer[++offset] = (byte)(timestamp & 0xFF);

			buffer[++offset] = (byte)((ssrc >> 24) & 0xFF);
			buffer[++offset] = (byte)((ssrc >> 16) & 0xFF);
			buffer[++offset] = (byte)((ssrc >> 8) & 0xFF);
			buffer[++offset] = (byte)(ssrc & 0xFF);

			// Leaves the offset on byte 12 after the fixed header, relative to the offset passed
			// in.
			++offset;

			// If we have CSRC's, add it to the packet structure
			if (CSRC.Count > 0) {

				foreach (var i in CSRC) {
					buffer[offset] = (byte)((i >> 24) & 0xFF);
					buffer[++offset] = (byte)((i >> 16) & 0xFF);
					buffer[++offset] = (byte)((i >> 8) & 0xFF);
					buffer[++offset] = (byte)(i & 0xFF);

					// Each CSRC takes 4 bytes, leaving the offset on the byte after it.
					offset++;
				}
			}

			// This is the total size needed, header plus payload; with a 12-byte header and 100
			// bytes of payload, that is 112.
			var headerSize = (int)DataSize + (int)offset;

			// Grows the caller's array through ref, so the caller may get back a different array
			// from the one it passed in.
			if(buffer.Length < headerSize)
				Array.Resize(ref buffer, headerSize);

			// Copy in the data at the end
			if (data != null)
				Buffer.BlockCopy(data, 0, buffer, (int)offset, data.Length);
			// On return the offset points just past the written packet, ready for the next write.
			offset += DataSize;
		}

		/// <summary>
		/// A string representation of the object
		/// </summary>
		/// <returns>The packet header fields and payload size, one per line</returns>
		public override string ToString() {
			var ret = new StringBuilder();

			ret.AppendLine(string.Format("Version: {0}", version));
			ret.AppendLine(string.Format("Marker: {0}", marker));
			ret.AppendLine(string.Format("PayloadType: {0}", payloadType));
			// Shows only the 16 bits carried on the wire.
			ret.AppendLine(string.Format("SequenceNum: {0}", (ushort)sequenceNumber));
			ret.AppendLine(string.Format("Timestamp: {0}", timestamp));
			ret.AppendLine(string.Format("SSRC: {0}", ssrc));

			if (data != null)
				ret.AppendLine(string.Format("PayloadSize: {0}", DataSize));

			return ret.ToString();
		}
	}
}
