/*
 * Represents one "m=" line plus the attribute and bandwidth lines after it, which SDPMessage.Parse
 * appends to SubFields. Parse reads media type, port, transport and the format list; Media and
 * AudioMedia read Format and look up attributes through FindAttribute. ToString writes the m= line
 * and then each sub-field in list order.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for SDPMedia.
	/// </summary>
	public class SDPMedia : BaseField
	{
		public SDPMedia() : base ( FieldTypes.Media )
		{
		}

		private string media = "";
        /// <summary>
        /// Media
        /// </summary>
		public string Media
		{
			get
			{
				return this.media;
			}
			set
			{
				this.media = value;
			}
		}

        /// <summary>
        /// Format
        /// </summary>
		private List<string> fmtList = new List<string>();
		public List<string> MediaFormats
		{
			get
			{
				return this.fmtList;
			}
		}

        /// <summary>
        /// Port
        /// </summary>
		private string port = "";
		public string Port
		{
			get
			{
				return this.port;
			}
			set
			{
				this.port = value;
			}
		}

        /// <summary>
        /// SubFields
        /// </summary>
		private List<BaseField> subFields = new List<BaseField>();
		public List<BaseField> SubFields
		{
			get
			{
				return this.subFields;
			}
		}

        /// <summary>
        /// Transport
        /// </summary>
		private string transport = "";
		public string Transport
		{
			get
			{
				return this.transport;
			}
			set
			{
				this.transport = value;
			}
		}

        /// <summary>
        /// Format
        /// </summary>
		private string format = "";
        public string Format
        {
            get
            {
                return this.format;
            }
            set
            {
                this.format = value;
            }
        }

        /// <summary>
        /// Find Attribute
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public SDPAttribute FindAttribute(string key)
		{
			// Returns the first attribute whose key matches exactly, or null.
			foreach(BaseField sub in this.subFields)
			{
				if( sub is SDPAttribute )
				{
					SDPAttribute att = (SDPAttribute)sub;
					if( att.KeyValue.Key == key)
					{
						return att;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// Find RtpMap
        /// </summary>
        /// <param name="mediaFormat"></param>
        /// <returns></returns>
        public SDPAttribute FindRtpMap(string mediaFormat)
		{
			foreach(BaseField sub in this.subFields)
			{
				if( sub is SDPAttribute )
				{
					SDPAttribute att = (SDPAttribute)sub;
					// Compares only the payload number at the start of the rtpmap value,
					// such as "96" in "96 H264/90000".
					if(!att.IsProperty && att.KeyValue.Key == "rtpmap" 
						&& att.KeyValue.Value.Split(' ')[0] == mediaFormat)
					{
						return att;
					}
				}
			}
			return null;
		}

		public override bool Parse(string stringToParse)
		{
			int offset = 0;
			string field = ParserHelper.stripStringFromTerminationCharacters(stringToParse);
			// Each step takes one space-separated token and goes on only while text remains:
			// "audio 0 RTP/AVP 0 8" gives media audio, port 0, transport RTP/AVP, Format 0 and
			// MediaFormats 0, 8.
			media = ParserHelper.NextStringByToken(field, ref offset, " ");
            if (offset < field.Length)
            {
                // The port stays a string; Media.Port converts it to int.
                port = ParserHelper.NextStringByToken(field, ref offset, " ");
                if (offset < field.Length)
                {
                    transport = ParserHelper.NextStringByToken(field, ref offset, " ");
                }
                if (offset < field.Length)
                {
                    // The first format goes to Format and also to MediaFormats, followed by
                    // the ones after it. ToString writes only MediaFormats.
                    format = ParserHelper.NextStringByToken(field, ref offset, " ");
                    this.fmtList.Add(format);
                }
                while (offset < field.Length)
                {
                    this.fmtList.Add(ParserHelper.NextStringByToken(field, ref offset, " "));
                }
            }
			return true;
		}

		public override string ToString()
		{
			StringBuilder ret = new StringBuilder("");
			// Written even when port or transport are empty; a NewMessage video line gives
			// "m=video 0 RTP/AVP 96".
			ret.AppendFormat("m={0} {1} {2}", media, port, transport);
			for(int i = 0; i < fmtList.Count; i ++)
			{
				ret.AppendFormat(" {0}", fmtList[i]);
			}
			ret.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);
			// Sub-fields keep their parse order, so attributes are written back where they were
			// read.
			foreach(BaseField sub in subFields)
			{
				ret.Append(sub.ToString());
			}
			return ret.ToString();
		}
	}
}
