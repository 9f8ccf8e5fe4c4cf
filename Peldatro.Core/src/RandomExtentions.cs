/*
 * Extension methods on Random that build random text from an alphabet, and random IPv4 and IPv6
 * address strings from repeated draws.
 */
using System;

namespace Peldatro {
    public static class RandomExtentions {
        /// <summary>
        /// Each character is drawn independently and uniformly from alphabet, so a length of 0
        /// gives an empty string.
        /// </summary>
        public static string NextString(this Random randomContext, uint length, string alphabet = "abcdefghijklmnopqrstuvwxyz0123456789") {
            var chars = new char[(int)length];

            for (int i=0; i<chars.Length; i++) {
                chars[i] = alphabet[randomContext.Next(alphabet.Length)];
            }

            return new string(chars);
        }

        public static string NextIPv4String(this Random randomContext) {
            // Next(0, 256) excludes its upper bound, so each of the four octets falls in 0 to 255.
            return $"{randomContext.Next(0, 256)}.{randomContext.Next(0, 256)}.{randomContext.Next(0, 256)}.{randomContext.Next(0, 256)}";
        }

        public static string NextIPv6String(this Random randomContext) {
            const string alphabet = "1234567890abcdef";
            // Always eight groups of exactly four hex digits, never shortened with "::".
            return $"{NextString(randomContext, 4, alphabet)}:{NextString(randomContext, 4, alphabet)}:{NextString(randomContext, 4, alphabet)}:{NextString(randomContext, 4, alphabet)}:{NextString(randomContext, 4, alphabet)}:{NextString(randomContext, 4, alphabet)}:{NextString(randomContext, 4, alphabet)}:{NextString(randomContext, 4, alphabet)}";
        }
    }
}
