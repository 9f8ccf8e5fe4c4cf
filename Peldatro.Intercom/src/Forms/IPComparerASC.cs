using System;
using System.Collections.Generic;

namespace Peldatro.Intercom.Forms
{
    // https://msdn.microsoft.com/en-us/library/4d7sx9hd.aspx
	public class IPComparerASC : IComparer<string>
	{
        public int Compare(string x, string y)
        {
            var vx = Version.Parse(x);
            var vy = Version.Parse(y);
            return vx.CompareTo(vy);
        }
	}
}
