using System.Text;

namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for Session.
	/// </summary>
	public class SDPSession : BaseField
	{
		public SDPSession() : base( FieldTypes.Session )
		{
		}

		private string name;
        /// <summary>
        /// Name
        /// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public override bool Parse(string stringSession)
		{	
			// Only the session name is kept; the text is cut at the first CR or LF.
			name = ParserHelper.stripStringFromTerminationCharacters(stringSession);
			return true;
		}

		public override string ToString()
		{
			StringBuilder ret = new StringBuilder("");
			ret.AppendFormat("s={0}{1}", this.name, ParserHelper.CarriageReturnLineFeed);
			return ret.ToString();
		}
	}
}
