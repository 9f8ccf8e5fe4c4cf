/*
 * Read-only pairing of a string name with a value of any type.
 */
namespace Peldatro {
    public struct NameValuePair<TValue> {
        public string Name { get; }
        public TValue Value { get; }
        public NameValuePair(string name, TValue value) {
            Name = name;
            Value = value;
        }
    }
}
