/*
 * Equality comparer that passes Equals to a caller-supplied predicate; a null predicate is
 * rejected when the comparer is constructed.
 */
using System;
using System.Collections.Generic;

namespace Peldatro
{
    public class EqualityComparerByLambda<T> : EqualityComparer<T>
    {
        private readonly Func<T, T, bool> predicate;

        public EqualityComparerByLambda(Func<T, T, bool> predicate)
        {
            this.predicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
        }

        public override bool Equals(T x, T y)
        {
            return predicate(x, y);
        }

        public override int GetHashCode(T obj)
        {
            // Returns this comparer's own hash code, which is the same for every argument, so
            // hashing collections put all items in one bucket and rely on the predicate alone.
            return GetHashCode();
        }
    }
}
