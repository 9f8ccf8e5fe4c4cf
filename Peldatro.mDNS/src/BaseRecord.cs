/*
 * Holds the name, type and class shared by mDNS records; Parse reads them from a packet and
 * ToByteArray writes them back as a length-prefixed name followed by two-byte type and class. The
 * class field's top bit is the mDNS unicast-response flag, shown through Status, while RecordClass
 * shows the lower 15 bits.
 */
using System;
using System.Text;

namespace Peldatro.mDNS
{
    /// <summary>
    /// Запись стандарта mDNS
    /// Базовая для всех
    /// </summary>
    public class BaseRecord
    {
        protected string name = "";
        protected mDnsType type = mDnsType.ANY;
        protected UInt16 queryClass = 1;

        public mDnsType RecordType { get { return type; } }
        /// <summary>
        /// The getter masks off bit 15, so 0x8001 reads as 1; the setter replaces the whole field,
        /// so setting a class clears the QU flag.
        /// </summary>
        public UInt16 RecordClass { get { return Convert.ToUInt16(queryClass & 0x7FFF); } set { queryClass = Convert.ToUInt16((int)value); } }
        public QueryStatus Status
        {
            get
            {
                // Shifting by 15 leaves only the top bit, the QU flag.
                if ((queryClass >> 15) != 0) return QueryStatus.QU;
                else return QueryStatus.QM;
            }
            set
            {
                if (value == QueryStatus.QU)
                {
                    queryClass = Convert.ToUInt16(queryClass | 0x8000);
                }
                else
                {
                    queryClass = Convert.ToUInt16(queryClass & 0x7FFF);
                }
            }
        }

        protected void BuildDomainName(string prefix)
        {
            // No dot is inserted, so a prefix "cam." gives "cam._http._tcp.local".
            name = prefix + "_http._tcp.local";
        }

        public virtual void Parse(byte[] buffer, int inOffset, ref int outOffset)
        {
            try
            {
                name = Api.BuildDomainName(buffer, inOffset, ref outOffset);
                // BitConverter reads in machine order and NetworkToHostOrder turns the big-endian
                // packet value into it; any failure is rethrown as DataParseException carrying
                // this record's type name.
                type = (mDnsType)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, outOffset));
                outOffset += 2;
                queryClass = (UInt16)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, outOffset));
                outOffset += 2;
            }
            catch (Exception ex)
            {
                throw new DataParseException(this.GetType().ToString(), ex);
            }
        }

        public virtual byte[] ToByteArray()
        {
            byte[] result = new byte[4096];
            int offset = 0;

            DomainNameToByteArray(result, ref offset);
            offset--;

            Api.AddToByteArrayWithReorder(BitConverter.GetBytes((Int16)type), ref result, ref offset);
            Api.AddToByteArrayWithReorder(BitConverter.GetBytes(queryClass), ref result, ref offset);
            // The 4096-byte scratch buffer is cut to the bytes written.
            Array.Resize(ref result, ++offset);

            return result;
        }

        protected void DomainNameToByteArray(byte[] buffer, ref int offset)
        {
            int start = 0;
            int i = 0;
            while (i < name.Length)
            {
                if (name[i] == '.')
                {
                    // Each dot-separated part is written as a length byte then its characters,
                    // keeping only the low byte of each char; "a.bc" becomes 1,'a',2,'b','c',0,
                    // and a trailing dot adds no extra part.
                    buffer[offset++] = (byte)(i - start);
                    while (start < i)
                    {
                        buffer[offset++] = (byte)name[start++];
                    }
                    i++;
                    start = i;
                }
                else i++;

            }

            if (start < i)
            {
                buffer[offset++] = (byte)(i - start);
                while (start < i)
                {
                    buffer[offset++] = (byte)name[start++];
                }
            }

            // The zero-length part ends the name.
            buffer[offset++] = 0; //Окончание   
        }

    }
}
