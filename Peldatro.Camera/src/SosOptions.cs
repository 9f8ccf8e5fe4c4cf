/*
 * Holds SOS call settings: whether calling is enabled, a delay and a number, each left null until
 * set. ToString formats them as one line in which null values print empty.
 */
using System.Linq;
using System.Text;

namespace Peldatro.Camera
{
    public class SosOptions
    {
        public bool? CallEnabled { get; set; }
        public int? CallDelay { get; set; }
        public string CallNumber { get; set; }

        public override string ToString()
        {
            // GetType().Name makes a derived class show its own name.
            var builder = new StringBuilder(GetType().Name + "(");
            builder.AppendFormat("{0}={1}", nameof(CallEnabled), CallEnabled);
            builder.AppendFormat(", {0}={1}", nameof(CallDelay), CallDelay);
            builder.AppendFormat(", {0}={1}", nameof(CallNumber), CallNumber);
            builder.Append(")");
            return builder.ToString();
        }
    }
}
