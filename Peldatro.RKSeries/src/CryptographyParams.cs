/*
 * Holds the key-derivation settings read from the device: a Base64 salt, an iteration count and
 * the Seg value, both counts defaulting to -1.
 */
namespace Peldatro.RKSeries
{
    internal class CryptographyParams
    {
        public string BaseSalt { get; set; }
        public int Iter { get; set; } = -1;
        public int Seg { get; set; } = -1;
    }
}
