namespace Peldatro.ExceptionFormatting.Layout.Pattern
{
    /// <summary>
    /// An append-only linked list of converters. Head is the first one added and tail the last.
    /// </summary>
    public class PatternConverterChain
    {
        private PatternConverter head;
        private PatternConverter tail;

        public PatternConverterChain() { }

        /// <summary>
        /// Initializes converter chain with multiple <paramref name="converters"/>.
        /// </summary>
        /// <param name="converters">List of converters for initializing the chain</param>
        public PatternConverterChain(params PatternConverter[] converters)
        {
            // Adding happens in argument order, which sets the output order.
            foreach (PatternConverter c in converters)
            {
                this.AddConverter(c);
            }
        }

        /// <summary>
        /// Adds a converter to the end of the chain. If the chain is empty it be the first element.
        /// </summary>
        /// <param name="converter">The converter to be added</param>
        public void AddConverter(PatternConverter converter)
        {
            if (this.head == null)
            {
                // The first converter becomes both head and tail, so a one-element chain still
                // links correctly on the next add.
                this.head = this.tail = converter;
            }
            else
            {
                // Links the new converter after the current tail and makes it the new tail.
                this.tail = this.tail.SetNext(converter);
            }
        }

        /// <summary>
        /// Gets the head element of the chain
        /// </summary>
        public PatternConverter GetHead() => this.head;
    }
}
