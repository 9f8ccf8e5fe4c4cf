/*
 * Reads a JProperty's value converted to T.
 */
using Newtonsoft.Json.Linq;

namespace Peldatro.RKSeries.Requests
{
    internal static class JsonExtensions
    {
        /// <summary>
        /// Returns false when conversion throws or yields null; for a value type any successful
        /// conversion, including 0, returns true.
        /// </summary>
        internal static bool TryGetValue<T>(this JProperty paramsContainer, out T value)
        {
            value = default;
            try
            {
                value = paramsContainer.GetValue<T>();
                return value != null;
            }
            catch { }

            return false;
        }

        internal static T GetValue<T>(this JProperty paramsContainer) => paramsContainer.Value.ToObject<T>();
    }
}
