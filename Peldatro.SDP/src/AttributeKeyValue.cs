/*
 * Holds one key and its value as plain strings; SDPAttribute and SDPBandwidth use it for a line's
 * main pair and for the optional key=value pairs after it.
 */
namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for AttributeKeyValue.
	/// </summary>
	public class AttributeKeyValue
	{
		public AttributeKeyValue()
		{
		}

		public AttributeKeyValue( string key, string value )
		{
			this.key = key;
			this.value = value;
		}

		/// <summary>
		/// Both start empty, so a pair made with the parameterless constructor reads as empty
		/// strings rather than null.
		/// </summary>
		string key = "";
		string value = "";
		public string Key
		{
			get
			{
				return this.key;
			}
			set
			{
				this.key = value;
			}
		}
		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}
	}

}
