/*
 * Small extension helpers: membership tests against a parameter list, string search and
 * replacement, flooring and time-span truncation, and searches along an exception's InnerException
 * chain.
 */
using System;
using System.Linq;

public static class GeneralExtensions
{
    public static bool In<T>(this T item, params T[] items)
    {
        // Uses the default equality comparer of T, so a null item matches a null entry in items.
        return items.Contains(item);
    }
    public static bool ContainsAny(this string str, params string[] substrs)
    {
        return substrs.Any(i => str.Contains(i));
    }
    public static string ReplaceFirst(this string str, string oldValue, string newValue)
    {
        // Only the first occurrence found by IndexOf is replaced; when there is no match, the
        // input string itself is returned.
        int index = str.IndexOf(oldValue);
        if (index < 0)
            return str;
        return str.Substring(0, index) + newValue + str.Substring(index + oldValue.Length);
    }
    public static string ReplaceIgnoreCase(this string original, string pattern, string replacement)
    {
        int count = 0, matchIndex, nextStart = 0;
        matchIndex = count;
        nextStart = count;
        string lowerString = original.ToLower();
        string lowerPattern = pattern.ToLower();
        // Sizes the buffer for the most matches that can fit, original.Length / pattern.Length,
        // each adding the length difference. A shorter replacement gives a negative increase,
        // which is clamped so the buffer is never smaller than the original.
        int inc = (original.Length / pattern.Length) * (replacement.Length - pattern.Length);
        char[] chars = new char[original.Length + Math.Max(0, inc)];
        // Matches are found in lowercased copies, while characters are copied from the original,
        // so unmatched text keeps its case. Example: "aXbx" with "x" replaced by "yy" gives a
        // buffer of 8 and the result "ayybyy".
        while ((matchIndex = lowerString.IndexOf(lowerPattern, nextStart)) != -1)
        {
            for (int i = nextStart; i < matchIndex; ++i)
                chars[count++] = original[i];
            for (int i = 0; i < replacement.Length; ++i)
                chars[count++] = replacement[i];
            nextStart = matchIndex + pattern.Length;
        }
        // nextStart stays 0 only when nothing matched, so the original instance is returned as it
        // is.
        if (nextStart == 0)
            return original;
        for (int i = nextStart; i < original.Length; ++i)
            chars[count++] = original[i];
        return new string(chars, 0, count);
    }
    /// <summary>
    /// The whole part, rounded down (a timer interval or time-out in milliseconds).
    /// </summary>
    public static int Floor(this double value)
    {
        return (int)Math.Floor(value);
    }
    public static TimeSpan ClearMilliseconds(this TimeSpan ts)
    {
        // Rebuilds the span from whole days, hours, minutes and seconds, dropping milliseconds and
        // smaller ticks: 1.02:03:04.567 becomes 1.02:03:04.
        return new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
    }
    /// <summary>
    /// True when the exception itself or one of its inner exceptions matches.
    /// </summary>
    public static bool CheckInnerException(this Exception exception, Predicate<Exception> predicate)
    {
        // The chain is walked from the exception itself through InnerException only, so for an
        // exception holding several inner exceptions just the one exposed by InnerException is
        // visited.
        for (Exception ex = exception; ex != null; ex = ex.InnerException)
            if (predicate(ex))
                return true;
        return false;
    }
    /// <summary>
    /// The exception itself or the first of its inner exceptions that matches; null when none does.
    /// </summary>
    public static Exception GetExceptionFromStack(this Exception exception, Func<Exception, bool> predicate)
    {
        for (Exception ex = exception; ex != null; ex = ex.InnerException)
            if (predicate(ex))
                return ex;
        return null;
    }
}
