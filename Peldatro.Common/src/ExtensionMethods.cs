using Peldatro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Forms;

public static class ExtensionMethods
{
    /// <summary>
    /// Performs the specified action on each element of the IEnumerable.
    /// </summary>
    /// <returns>source IEnumerable.</returns>
    public static IEnumerable<T> ForAll<T>(this IEnumerable<T> enumerable, Action<T> action)
    {
        // ToList runs the action over every element before returning, and the original sequence is
        // returned, so a lazy source is enumerated again by the caller.
        enumerable.ToList().ForEach(action);
        return enumerable;
    }

    /// <summary>
    /// Name of the variable or member read by <paramref name="expression"/>, e.g. () => uri gives "uri".
    /// </summary>
    public static string NameOf<T>(Expression<Func<T>> expression)
    {
        return ((MemberExpression)expression.Body).Member.Name;
    }

    public static string UnitedMessage(this Exception exception)
    {
        string result = "";
        string symbol = "";
        for (Exception ex = exception; ex != null; ex = ex.InnerException)
        {
            symbol += "-";
            // Each nesting level adds one more dash. An outer exception with one inner gives a
            // newline, "-Outer", a newline, then "--Inner". A null exception yields an empty
            // string.
            result += Environment.NewLine + symbol + ex.Message;
        }
        return result;
    }

    public static bool CheckDisposed(this ICheckDisposable value, bool throwException = false)
    {
        lock (value.DisposeLockObject)
        {
            if (value.IsDisposed)
            {
                if (throwException) throw new ObjectDisposedException(value.GetType().FullName);
                return true;
            }
            return false;
        }
    }

    public static bool IsValueValid(this NumericUpDown sender, decimal value)
    {
        return value >= sender.Minimum && value <= sender.Maximum;
    }

    public static bool IsValueValid<T>(this T sender, T minValue, T maxValue) where T : IComparable
    {
        var minValueComparison = sender.CompareTo(minValue);
        var maxValueComparison = sender.CompareTo(maxValue);
        // Both bounds are inclusive, so 5 is valid for the range 5..10.
        return minValueComparison >= 0 && maxValueComparison <= 0;
    }

    /// <summary>
    /// Присваивает свойству Value значение value, если value находится в нужном диапазоне.
    /// </summary>
    public static void SetValueIfValid(this NumericUpDown sender, decimal? value)
    {
        if (value != null)
            if (sender.IsValueValid(value.Value))
                sender.Value = value.Value;
    }

    public static void SetValueIfValid(this NumericUpDown sender, decimal value, decimal defaultValue)
    {
        // defaultValue must lie within Minimum..Maximum, since the Value setter throws otherwise.
        if (sender.IsValueValid(value))
            sender.Value = value;
        else
            sender.Value = defaultValue;
    }

    /// <summary>
    /// Extension method returns field value from current sender row.
    /// </summary>
    /// <typeparam name="T">Type is required for cast</typeparam>
    /// <param name="row">DataRow.</param>
    /// <param name="name">string - Field name of row.</param>
    /// <param name="defaultValue">the value that will be assigned to the field, if the conversion failed.</param>
    public static T GetValueOrDefault<T>(this DataRow row, string name, T defaultValue = default)
    {
        T result = defaultValue;
        // A missing column or DBNull returns defaultValue without attempting conversion. A failed
        // conversion also falls back to it.
        if (row.Table.Columns.Contains(name) && !(row[name] is DBNull))
        {
            try
            {
                result = (T)Convert.ChangeType(row[name], typeof(T));
            }
            catch
            {
            } // Ignoring the exception, by default it is input DefaultValue
        }
        return result;
    }
    /// <summary>
    /// Попытка привести значение в ячейке к заданному типу
    /// </summary>
    /// <typeparam name="T">Тип данных</typeparam>
    public static bool TryParse<T>(this DataRow row, string name, out T result)
    {
        result = default;
        try
        {
            // Unlike GetValueOrDefault, a missing column makes the indexer throw, and that is
            // reported as false.
            result = (T)Convert.ChangeType(row[name], typeof(T));
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static bool Any(this DataTable table, string filterExpression)
    {
        var rows = table.Select(filterExpression);
        return rows != null && rows.Length > 0;
    }

    public static ThreadState SetFlag(this ThreadState value, params ThreadState[] flags)
    {
        ThreadState result = value;
        foreach (ThreadState item in flags)
            result |= item;

        return result;
    }
    public static ThreadState RemoveFlag(this ThreadState value, params ThreadState[] flags)
    {
        ThreadState result = value;
        foreach (ThreadState item in flags)
            if (result.HasFlag(item))
                result ^= item;

        return result;
    }
    public static bool HasFlagOR(this ThreadState value, params ThreadState[] flags)
    {
        // An empty flags list returns false.
        foreach (ThreadState item in flags)
            if (value.HasFlag(item))
                return true;

        return false;
    }
    public static bool HasFlagAND(this ThreadState value, params ThreadState[] flags)
    {
        // An empty flags list returns true.
        foreach (ThreadState item in flags)
            if (!value.HasFlag(item))
                return false;

        return true;
    }

    public static void Invoke(this ISynchronizeInvoke obj, MethodInvoker method)
    {
        obj.Invoke(method, null);
    }

    public static void InvokeIfRequired(this ISynchronizeInvoke obj, MethodInvoker method)
    {
        if (obj.InvokeRequired)
            obj.Invoke(method, null);
        else
            method();
    }

    public static T GetValueOrDefault<T>(this Hashtable table, object key, T defaultValue = default)
    {
        // The Hashtable indexer rejects a null key, so it is checked before the lookup.
        if (key == null) throw new ArgumentNullException(nameof(key));
        T result = defaultValue;
        try
        {
            result = (T)Convert.ChangeType(table[key], typeof(T));
        }
        catch
        {
        }
        return result;
    }
}
