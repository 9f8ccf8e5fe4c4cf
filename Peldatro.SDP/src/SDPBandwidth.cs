/*
 * Parses a "b=" line into a modifier and a value split at the first colon, so "AS:128" gives
 * modifier AS and value 128; Media.Bandwidth reads that value as kbit/s.
 */
namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for SDPBandwidth.
	/// </summary>
	public class SDPBandwidth : BaseField
	{
		public SDPBandwidth() : base( FieldTypes.Bandwidth )
		{
		}

		protected AttributeKeyValue keyvalue;
		public string Modifier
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
				return keyvalue.Value;
			}
		}

		public override bool Parse(string stringToParse)
		{
			int offset = 0;
			string field = ParserHelper.stripStringFromTerminationCharacters(stringToParse);
			keyvalue = new AttributeKeyValue();
			keyvalue.Key = ParserHelper.NextStringByToken(field, ref offset, ":");
			// Without a colon the whole text becomes the modifier and the value is empty.
			keyvalue.Value = field.Substring(offset);
			return true;
		}
	}
}
