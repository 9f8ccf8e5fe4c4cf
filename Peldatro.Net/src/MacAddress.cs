/*
 * Holds a hardware address as a private copy of its bytes and gives value equality, hashing and
 * text formatting over them.
 */
using System.Linq;
using Peldatro.Core;

namespace Peldatro.Net
{
    /// <summary>
    /// Аппаратный (MAC) адрес устройства, шесть байт.
    /// </summary>
    public class MacAddress
    {
        private const int Length = 6;

        private readonly byte[] bytes;

        public MacAddress(byte[] bytes)
        {
            // Copies the array so later changes to the caller's array do not alter this address;
            // the length is not checked here.
            this.bytes = (byte[])bytes.Clone();
        }

        public static bool IsValid(byte[] macAddress)
        {
            return macAddress != null && macAddress.Length == Length;
        }

        /// <summary>
        /// "C" - байты через двоеточие ("00:1A:2B:3C:4D:5E"), иначе - через дефис.
        /// </summary>
        public string ToString(string format)
        {
            // Any format other than "C", including null, uses hyphens.
            return HexConvert.ByteArrayToString(bytes, format == "C" ? ":" : "-");
        }

        public override bool Equals(object obj)
        {
            var other = obj as MacAddress;
            return other != null && bytes.SequenceEqual(other.bytes);
        }

        public override int GetHashCode()
        {
            // For example, bytes {1, 2} give (0·31+1)·31+2 = 33; longer arrays wrap on overflow in
            // unchecked arithmetic.
            return bytes.Aggregate(0, (hash, b) => hash * 31 + b);
        }

        public static bool operator ==(MacAddress left, MacAddress right)
        {
            // Two nulls are equal; a null on only one side gives false.
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(MacAddress left, MacAddress right)
        {
            return !(left == right);
        }
    }
}
