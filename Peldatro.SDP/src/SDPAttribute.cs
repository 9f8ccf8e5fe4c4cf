/*
 * Represents one "a=" line. Parse stores it either as a flag such as "recvonly", with the whole
 * text as key and IsProperty true, or as key:value, where the value may be followed by
 * ";"-separated key=value pairs kept as optional attributes. For rtpmap lines it also adds
 * payload-type, encoding-name, clock-rate and encoding-parameters pairs, which Media and
 * AudioMedia fetch through FindOptionalAttribut. ToString writes the line back ending in CRLF.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for SDPAttribute.
	/// </summary>
	public class SDPAttribute : BaseField
	{
		public SDPAttribute( ) : base( FieldTypes.Attribute )
		{
		}

		protected bool isProperty = true;
		public bool IsProperty
		{
			get
			{
				return this.isProperty;
			}
			set
			{
				this.isProperty = value;
			}
		}

		public static SDPAttribute CreateAttribute(string key, string value)
		{
			SDPAttribute ret = new SDPAttribute();
			// Marking it as not a property makes ToString write "a=key:value".
			ret.isProperty = false;
			ret.keyvalue = new AttributeKeyValue(key, value);
			return ret;
		}

		protected AttributeKeyValue keyvalue;
		public AttributeKeyValue KeyValue
		{
			get
			{
				return this.keyvalue;
			}
			set
			{
				this.keyvalue = value;
			}
		}

		public string Key
		{
			get
			{
				if( keyvalue == null)
				{
					return "";
				}
				return keyvalue.Key;
			}
		}
		public string Value
		{
			get
			{
				if( keyvalue == null)
				{
					return "";
				}
				// A flag has no separate value, so its key text is returned as the value.
				if( this.isProperty )
				{
					return keyvalue.Key;
				}
				return keyvalue.Value;
			}
		}

		protected List<AttributeKeyValue> optionalAttributes = new List<AttributeKeyValue>();
		public List<AttributeKeyValue> OptionalAttributes
		{
			get
			{
				return this.optionalAttributes;
			}
		}

		/// <summary>
		/// looks up an optional key/value pair attribute
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public AttributeKeyValue FindOptionalAttribut( string key )
		{
			// Linear search with exact, case-sensitive keys; the first match wins and null means
			// absent.
			foreach(AttributeKeyValue attribute in this.optionalAttributes)
			{
				if( attribute.Key == key)
				{
					return attribute;
				}
			}
			return null;
		}

		public override bool Parse(string stringToParse)
		{
			if( keyvalue == null)
			{
				keyvalue = new AttributeKeyValue();
			}

			int offset = 0;
			string field = ParserHelper.stripStringFromTerminationCharacters(stringToParse);
			isProperty = field.IndexOf(":") == -1;
			if( isProperty )
			{
				// This stores the stripped input, so no trailing CR/LF stays in the key.
				keyvalue.Key = field;
			}
			else
			{
				keyvalue.Key = ParserHelper.NextStringByToken(field, ref offset, ":");
				// The rest is kept whole when it has no ";" and lacks either "=" or a space, as in
				// "control:*" or "rtpmap:96 H264/90000". Otherwise, as in "fmtp:96
				// packetization-mode=1;profile-level-id=42", the first word "96" becomes the value
				// and the remainder is split into key=value pairs.
				if( field.Substring(offset).IndexOf(";") == -1 && (field.Substring(offset).IndexOf("=") == -1 || field.Substring(offset).IndexOf(" ") == -1))
				{
					keyvalue.Value = field.Substring(offset);
				}
				else
				{
					// Keys starting with "x" end their value at a CR; since the text was already
					// cut at the first CR, such a value is the whole rest and no pairs follow.
					string termChar = (keyvalue.Key[0]=='x')?ParserHelper.CarriageReturn:" ";
					keyvalue.Value = ParserHelper.NextStringByToken(field, ref offset, termChar);
					while( offset < field.Length)
					{
						optionalAttributes.Add(
							new AttributeKeyValue( 
							ParserHelper.NextStringByToken(field, ref offset, "=").Trim(),
							ParserHelper.NextStringByToken(field, ref offset, ";")));
					}
				}
			}

            // parse sub-strings by separators ' ' and '/'
			if( keyvalue.Key == "rtpmap" && this.Value.Length > 0 )
			{
				// "97 MPEG4-GENERIC/44100/2" splits into payload-type 97, encoding-name
				// MPEG4-GENERIC, clock-rate 44100 and encoding-parameters 2.
				string[] tmp = Value.Split(new string[]{ " ", "/" }, StringSplitOptions.RemoveEmptyEntries);
				if( tmp.Length != 0)
				{
					if( tmp[0] != null)
					{
						optionalAttributes.Add(new AttributeKeyValue( "payload-type", tmp[0]));
					}
				}
				if( tmp.Length > 1)
				{
					if( tmp[1] != null)
					{
						optionalAttributes.Add(new AttributeKeyValue( "encoding-name", tmp[1]));
					}
					if( tmp.Length > 2)
					{
						if( tmp[2] != null)
						{
							optionalAttributes.Add(new AttributeKeyValue( "clock-rate", tmp[2]));
						}
						if( tmp.Length > 3)
						{
							if( tmp[3] != null)
							{
								optionalAttributes.Add(new AttributeKeyValue( "encoding-parameters", tmp[3]));
							}
						}
					}
				}
			}
			
			return true;
		}
		
		public override string ToString()
		{
			StringBuilder ret = new StringBuilder("a=");
			if( isProperty )
			{
				ret.AppendFormat("{0}{1}", this.Value, ParserHelper.CarriageReturnLineFeed);
			}
			else
			{
				ret.AppendFormat("{0}:{1}", keyvalue.Key, keyvalue.Value);
				// The rtpmap pairs are derived from the value, so they are not written a second
				// time.
				if( optionalAttributes.Count > 0 && keyvalue.Key != "rtpmap" )
				{ 
					ret.Append(" "); // der Trenner vor den optionalen Attributen
				}
				int i = 0;
				if( keyvalue.Key != "rtpmap" )
				foreach( AttributeKeyValue akv in optionalAttributes )
				{
					ret.AppendFormat("{0}", akv.Key);
					// A pair with an empty value is written as its key alone.
					if( akv.Value != null && akv.Value.Length > 0)
					{
						ret.AppendFormat("={0}", akv.Value);
					}
					i ++;
					if( i < optionalAttributes.Count )
					{
						ret.Append(";");
					}
				}
                ret.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);
            };
			return ret.ToString();
		}
	}
}
