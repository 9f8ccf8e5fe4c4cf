/*
 * Converts between hexadecimal text and byte arrays in both directions. Parsing splits the text on
 * separators and reads each piece as one byte; when fewer than two pieces result, it reads the
 * whole text two characters at a time instead. Any parse failure surfaces as HexConvertException
 * carrying the original text.
 */
using Peldatro.Core;
using System;
using System.Text;

namespace Peldatro.Core {
    public static class HexConvert {
        /// <summary>
        /// Used when the caller passes a null or empty separator array, so "0A:FF" and "0A-FF" both
        /// parse to the same two bytes.
        /// </summary>
        private static readonly string[] defaultSeparators = new string[] { ":", "-" };

        public static byte[] StringToByteArray(string hexString, params string[] separators) {
            if (string.IsNullOrEmpty(hexString)) {
                throw new ArgumentInvalidException(nameof(hexString), hexString);
            }

            byte[] array = null;

            try {
                string[] parts = hexString.Split(separators == null || separators.Length == 0 ? defaultSeparators : separators, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1) {
                    array = new byte[parts.Length];

                    for (int i = 0; i < parts.Length; i++) {
                        array[i] = Convert.ToByte(parts[i], 16);
                    }
                }
                else {
                    // Without separators the text is read in pairs, and an odd length leaves a
                    // one-character last chunk, so "ABC" gives 2 bytes, 0xAB and 0x0C.
                    int count = (int)Math.Ceiling((double)hexString.Length / 2.0);
                    array = new byte[count];

                    for (int i = 0; i < count; i++) {
                        int chunkLen = Math.Min(2, hexString.Length - (i * 2));
                        array[i] = Convert.ToByte(hexString.Substring(i * 2, chunkLen), 16);
                    }
                }
            }
            catch (Exception ex) {
                throw new HexConvertException(hexString, ex);
            }

            return array;
        }

        public static string ByteArrayToString(byte[] byteArray, string separator = null) {
            if (byteArray == null || byteArray.Length == 0) {
                return "";
            }

            var builder = new StringBuilder();
            if (string.IsNullOrEmpty(separator)) {
                for (int i = 0; i < byteArray.Length; i++) {
                    builder.AppendFormat("{0:X2}", byteArray[i]);
                }
            }
            else {
                int i = 0;
                // The loop stops one byte short so the last byte gets no trailing separator:
                // {0x0A, 0xFF} with "-" gives "0A-FF", while no separator gives "0AFF".
                for (; i < byteArray.Length - 1; i++) {
                    builder.AppendFormat("{0:X2}{1}", byteArray[i], separator);
                }
                builder.AppendFormat("{0:X2}", byteArray[i]);
            }

            return builder.ToString();
        }
    }
}
