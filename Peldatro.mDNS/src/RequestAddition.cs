/*
 * Additional record of an mDNS response. After the common fields read by base.Parse, it reads the
 * 32-bit TTL and the 16-bit data length, and keeps an IP address only for type A records.
 */
using System;

namespace Peldatro.mDNS
{
    /// <summary>
    /// Дополнительная запись стандарта mDNS
    /// </summary>
    public class RequestAddition : BaseRecord
    {

        int ttl;
        System.Net.IPAddress address;

        public System.Net.IPAddress Address
        {
            get { return address; }
        }

        public override void Parse(byte[] buffer, int inOffset,ref int outOffset)
        {
            try
            {
                base.Parse(buffer, inOffset, ref outOffset);

                ttl = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, outOffset));
                outOffset += 4;

                Int16 resourceDataLength = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, outOffset));
                outOffset += 2;

                // Four data bytes make an IPv4 address. Other lengths either give an IPv6 address
                // or throw, and the throw is wrapped below. Address stays null for other record
                // types.
                if ((short)type == (short)mDnsType.A) //В этом запросе нас интересуют адреса
                {
                    //Всегда 4 байта на адрес

                    byte[] tmpBuf = new byte[resourceDataLength];
                    Array.Copy(buffer, outOffset, tmpBuf, 0, resourceDataLength);
                    address = new System.Net.IPAddress(tmpBuf);
                }

                // The data is skipped by its declared length whatever the type, so the next record
                // starts right after it.
                outOffset += resourceDataLength;
            }
            catch (Exception ex)
            {
                throw new DataParseException(this.GetType().ToString(), ex);
            }
        }

    }
}
