/*
 * Base node of a singly linked converter chain: each node holds an option and a link to the next.
 */
using System.IO;

namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    public abstract class PatternConverter
    {
        public object Option { get; set; }
        public PatternConverter Next { get; private set; }

        /// <summary>
        /// Returns the linked block, so a chain can advance its tail.
        /// </summary>
        public PatternConverter SetNext(PatternConverter block)
            => this.Next = block;

        public virtual void Format(TextWriter writer, object state)
        {
            writer.Write(state.ToString());
        }
    }
}
