/*
 * Generic extension methods for enumerables, dictionaries, lists and arrays. They build a
 * dictionary that tolerates repeated keys, fetch or add a default-constructed dictionary value,
 * clone lists and arrays element by element, remove the first match from a list, and find a
 * subsequence in a value-type array. The one-selector dictionary overload forwards to the
 * two-selector one, using each element as its own value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class CollectionExtensions
{
    public static Dictionary<TKey, TSource> ToDictionaryFilterDuplicates<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IEqualityComparer<TKey> comparer = null)
    {
        return source.ToDictionaryFilterDuplicates(keySelector, v => v, comparer);
    }
    public static Dictionary<TKey, TElement> ToDictionaryFilterDuplicates<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer = null)
    {
        if (keySelector == null)
            throw new ArgumentNullException(nameof(keySelector));
        if (elementSelector == null)
            throw new ArgumentNullException(nameof(elementSelector));

        // A null comparer makes the dictionary use the key type's default equality comparer.
        var result = new Dictionary<TKey, TElement>(comparer);
        foreach (var element in source)
        {
            // Indexer assignment instead of Add means a repeated key overwrites the earlier value,
            // so the last element wins: keys a, b, a with values 1, 2, 3 give {a: 3, b: 2}.
            result[keySelector(element)] = elementSelector(element);
        }
        return result;
    }

    public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : new()
    {
        TValue value;
        // On a miss the new TValue is stored before it is returned, so later calls with the same
        // key get that same instance.
        if (!dict.TryGetValue(key, out value))
        {
            value = new TValue();
            dict.Add(key, value);
        }
        return value;
    }
    public static List<T> DeepClone<T>(this List<T> list) where T : ICloneable
    {
        // A null list gives null instead of an exception. How deep the copy goes depends on each
        // element's own Clone.
        if (list == null)
            return null;

        var res = new List<T>();
        foreach (var val in list)
        {
            res.Add((T)val.Clone());
        }
        return res;
    }
    public static T FindAndRemove<T>(this List<T> list, Predicate<T> match)
    {
        T val = default(T);
        var index = list.FindIndex(match);
        // With no match the list is unchanged and default(T) is returned, so for value types a
        // default result cannot tell a removed default element from no match.
        if (index != -1)
        {
            val = list[index];
            list.RemoveAt(index);
        }
        return val;
    }

    public static T[] DeepClone<T>(this T[] array) where T : ICloneable
    {
        if (array == null)
            return null;

        var res = new T[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            res[i] = (T)array[i].Clone();
        }
        return res;
    }
    /// <summary>
    /// Returns the index of the first occurrence of needle within count elements starting at
    /// startIndex, or -1. Passing -1 for either argument means start at 0 and search to the end.
    /// </summary>
    public static int Find<T>(this T[] array, T[] needle, int startIndex = -1, int count = -1) where T : struct
    {
        if (startIndex == -1)
            startIndex = 0;
        if (count == -1)
            count = array.Length - startIndex;
        while (count >= needle.Length)
        {
            // Limits the positions tried for needle[0] to those where the whole needle still fits
            // inside the remaining window.
            var searchCount = Math.Min(count - needle.Length + 1, array.Length - startIndex);
            var first = Array.IndexOf(array, needle[0], startIndex, searchCount);
            if (first == -1)
                return -1;

            int j;
            int i;
            for (j = 0, i = first; j < needle.Length; j++, i++)
            {
                if (i > array.Length - 1 || j > needle.Length - 1 || !array[i].Equals(needle[j]))
                    break;
            }
            if (j == needle.Length)
                return first;

            // After a partial match the window restarts just past the candidate. Example: array
            // {1,2,1,2,3} with needle {2,3}: candidate 1 fails at index 2, count drops from 5 to
            // 3, startIndex becomes 2, then candidate 3 matches and 3 is returned.
            count -= (first - startIndex) + 1;
            startIndex = first + 1;
        }
        return -1;
    }
}
