/*
 * Treats two DirectoryInfo objects as equal when their FullName strings match exactly, case
 * included, and hashes by that same string.
 */
using System.Collections.Generic;
using System.IO;

namespace Peldatro
{
    public class DirectoryInfoComparer : IEqualityComparer<DirectoryInfo>
    {
        public bool Equals(DirectoryInfo x, DirectoryInfo y)
        {
            return x.FullName == y.FullName;
        }

        public int GetHashCode(DirectoryInfo obj)
        {
            return obj.FullName.GetHashCode();
        }
    }
}
