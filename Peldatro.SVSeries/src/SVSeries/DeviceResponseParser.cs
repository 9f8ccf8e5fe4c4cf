/*
 * Splits "key=value" rows into a dictionary that the alarm listener then reads by field name.
 */
using System;
using System.Collections.Generic;
using Peldatro.Camera;


namespace Peldatro.SVSeries
{
    internal static class DeviceResponseParser
    {
        public static Dictionary<string, string> Parse(List<string> data)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string row in data)
            {
                int equalsPos = row.IndexOf('=');
                // Rows with no '=', an empty key or an empty value are skipped; a repeated key
                // makes Add throw ArgumentException.
                if (equalsPos <= 0 || equalsPos >= (row.Length - 1))
                    continue;
                values.Add(row.Substring(0, equalsPos), row.Substring(equalsPos + 1));
            }
            return values;
        }
    }
}
