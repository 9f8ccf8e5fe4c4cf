/*
 * Finds the byte offset in the underlying stream of the next character a StreamReader will return.
 * BaseStream.Position alone overstates this because the reader reads ahead into its buffer, so the
 * method reads the reader's private buffer fields by reflection and subtracts the bytes still
 * unread.
 */
using System.IO;

namespace Peldatro.ErrorHandling
{
    public static class ExtensionMethods
    {
        public static int GetPosition(this StreamReader streamReader)
        {

            // charPos is the next unread slot in charBuffer and charLen the count of decoded
            // characters held; these names must match the reader's private fields or InvokeMember
            // fails.
            var charPos = (int)typeof(StreamReader)
                         .InvokeMember("charPos",
                            System.Reflection.BindingFlags.DeclaredOnly |
                            System.Reflection.BindingFlags.Public |
                            System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.GetField,
                            null, streamReader, null);

            var charLen = (int)typeof(StreamReader)
                        .InvokeMember("charLen",
                            System.Reflection.BindingFlags.DeclaredOnly |
                            System.Reflection.BindingFlags.Public |
                            System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.GetField,
                            null, streamReader, null);

            var charBuffer = (char[])typeof(StreamReader)
                        .InvokeMember("charBuffer",
                            System.Reflection.BindingFlags.DeclaredOnly |
                            System.Reflection.BindingFlags.Public |
                            System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.GetField,
                            null, streamReader, null);

            // Re-encodes the characters from charPos up to charLen to count bytes read from the
            // stream but not yet consumed.
            var bytesRemaining = streamReader.CurrentEncoding.GetByteCount(charBuffer, charPos, charLen - charPos);

            // Example: after a 4096-byte read with 100 single-byte characters unread, Position is
            // 4096 and the result 3996.
            return (int)streamReader.BaseStream.Position - bytesRemaining;
        }
    }
}
