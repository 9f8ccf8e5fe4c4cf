/*
 * Answer record of an mDNS response. After base.Parse it reads the TTL and data length, and keeps
 * the data as text with its first character and last two removed. For SRV records it also reads
 * priority, weight and port.
 */
using System;
using System.Text;

namespace Peldatro.mDNS
{
	/// <summary>
	/// Answer Request Class
	/// </summary>
	public class RequestAnswer : BaseRecord
	{

		int ttl;
		Int16 priority;		
		Int16 weight;
		Int16 port;
		string domainName = "";

		public string DomainName
		{
			get { return domainName; }
		}

		public Int16 Port
		{
			get { return port; }
		}

		public override void Parse(byte[] buffer, int inOffset, ref int outOffset)
		{
			try
			{				
				base.Parse(buffer, inOffset, ref outOffset);

				ttl = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, outOffset));
				outOffset += 4;
			
				Int16 resourceDataLength = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, outOffset));
				outOffset += 2;


				// With one data byte or none, domainName keeps its previous value, which is empty
				// on a new instance.
				if (resourceDataLength > 1)
				{
					 domainName = Encoding.UTF8.GetString(buffer, outOffset, resourceDataLength);
					if (domainName.Length > 3)
					{
						// Drops the leading character and the final two. With 10 characters,
						// Substring(1, 7) keeps characters 1 through 7.
						domainName = domainName.Substring(1, domainName.Length - 3);
					}
					else
					{						
						domainName = domainName.Substring(1);
					}
				}


				if ((short)type == (short)mDnsType.SRV) 
				{					
					priority = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, outOffset));
					weight = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, outOffset + 2));
					// SRV data begins with three big-endian 16-bit values at offsets 0, 2 and 4.
					port = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(buffer, outOffset + 4));
				}
			

				outOffset += resourceDataLength;
			}
			catch (Exception ex)
			{
				throw new DataParseException(this.GetType().ToString(), ex);
			}
		}
	}
}
