using System;

namespace Peldatro.SDP
{
	/// <summary>
	/// Summary description for ParserHelper.
	/// </summary>
	public class ParserHelper
	{
		public ParserHelper()
		{
		}

		public static string CarriageReturn
		{
			get
			{
				return "\r";
			}
		}
		public static char CarriageReturnChar
		{
			get
			{
				return (char)13;
			}
		}

		public static string CarriageReturnLineFeed
		{
			get
			{
				return "\r" + ParserHelper.LineFeed;
			}
		}

		public static string LineFeed
		{
			get
			{
				return "\n";
			}
		}

		/// <summary>
		/// Looks up a key/value pair of the format key=value; in the string stringToSearch
		/// </summary>
		/// <param name="stringToSearch"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public static string FindKeyValue( string stringToSearch, string key)
		{
			int offset = 0;
			return FindKeyValue(stringToSearch, ref offset, key);
		}

		/// <summary>
		/// Looks up a key/value pair of the format key=value; in the string stringToSearch
		/// </summary>
		/// <param name="stringToSearch"></param>
		/// <param name="key"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static string FindKeyValue(string stringToSearch, ref int offset, string key)
		{
			if ( stringToSearch == null || stringToSearch.Length == 0)
			{
				// Null or empty input yields an empty string rather than null, so callers can
				// always test Length.
				return "";
			}
			int find = stringToSearch.IndexOf( key, offset);

			// A key ending at the very last character cannot be followed by "=value", so it counts
			// as not found.
			if (find == -1 || (find + key.Length) >= stringToSearch.Length)
			{
				return "";
			}
			offset = find + key.Length;
			// Only an exact "key=" match counts; this stops "mode" from matching inside "modex=1".
			// Note that the key is not checked for a word start, so "amode=1" still matches.
			if ( stringToSearch[offset] != '=')
			{
				return "";
			}
			offset ++;

			// The value runs to the next ";" or to the end, and offset is left just past that
			// separator so the next lookup continues from there.
			return NextStringByToken(stringToSearch, ref offset, ";");
		}

		public static bool isCarriageReturnLineFeed( char token )
		{
			return token=='\n';
		}

		/// <summary>
		/// search after the next occourance of the token strin in the stringToSearch at a position
		/// that is located behind the offset-marker. After that you will find a string, that is ended
		/// by the token. the scanning-position marker (offset), that handles the position in the 
		/// stringToSearch, is set immediatly behind the token searched for.(It's easy to handle this
		/// method in a while-loop)
		/// </summary>
		/// <param name="stringToSearch"></param>
		/// <param name="offset"></param>
		/// <param name="token"></param>
		/// <returns></returns>
		public static string NextStringByToken(string stringToSearch, ref int offset, string token)
		{
			if ( stringToSearch == null || stringToSearch.Length == 0)
			{
				return "";
			}
			if ( offset >= stringToSearch.Length )
			{
				return "";
			}
			int find = stringToSearch.IndexOf( token, offset);
			if( find == -1 )
			{
				string sub = stringToSearch.Substring( offset, stringToSearch.Length - offset);
				offset = stringToSearch.Length;
				return sub;
			}
			string ret = stringToSearch.Substring( offset, find - offset);
			// This assumes a single-character token; a longer token would leave offset inside it.
			offset = find + 1; // 1 is the length of a single token
			return ret;
		}

		public static string stripStringFromTerminationCharacters(string stringToStrip)
		{
			int findCR = stringToStrip.IndexOf(ParserHelper.CarriageReturn);
			int findLF = stringToStrip.IndexOf(ParserHelper.LineFeed);
			// The string is cut at the first CR or LF, so "abc\r" with no LF gives "abc" too.
			int find = findCR == -1 || findLF == -1 ? Math.Max(findCR, findLF) : Math.Min(findCR, findLF);

			if(find == -1)
			{
				return stringToStrip;
			}

			return stringToStrip.Substring(0, find);
		}

	}
}
