/*
 * Builds equality from a caller-supplied predicate, which must not be null.
 */
using System.Collections.Generic;
using System;

namespace Peldatro
{
    public class EqualityComparerByLambda<T> : EqualityComparer<T>
    {
        readonly Func<T, T, bool> predicate;

        #region Constructors

        public EqualityComparerByLambda(Func<T, T, bool> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            this.predicate = predicate;
        }

        #endregion

        public override bool Equals(T x, T y)
        {
            return predicate(x, y);
        }

        public override int GetHashCode(T obj)
        {
            // Returns this comparer's own hash for every obj, so in hashed collections all items
            // share one bucket and each lookup falls back to the predicate.
            return GetHashCode();
        }
    }
}
