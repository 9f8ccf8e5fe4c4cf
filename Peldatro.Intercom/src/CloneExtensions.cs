using System;
using System.Linq;

namespace Peldatro.Intercom
{
    public static class CloneExtensions
    {
        /// <summary>
        /// A copy of the array holding clones of its items.
        /// </summary>
        public static T[] CloneFull<T>(this T[] array)
        {
            return array.Select(item => (T)((ICloneable)item).Clone()).ToArray();
        }
    }
}
