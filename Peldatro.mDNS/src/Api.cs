/*
 * Decodes DNS names from received packets and writes multi-byte values in reversed byte order.
 * Request.ToByteArray uses the reversed writer so that header fields come out big-endian on
 * little-endian hosts.
 */
using System;
using System.Text;

namespace Peldatro.mDNS
{
    internal class Api
    {
        /// <summary>
        /// Joins length-prefixed labels with dots until it reaches a zero byte. For example, bytes
        /// 5,'l','o','c','a','l',0 at offset 0 give "local" and set outOffset to 7.
        /// </summary>
        public static string BuildDomainName(Byte[] buffer, int inOffset, ref int outOffset)
        {


            string result = "";
            bool isReference = false;
            int refOffset = 0;
            int jumps = 0;
            int chLen;
            string s;

            chLen = buffer[inOffset++];
            while (chLen > 0 )
            {
               
                // When the top two bits are set, this byte starts a pointer. Its 14-bit target is
                // this byte's low six bits followed by the next byte, so 0xC0,0x0C jumps to offset
                // 12.
                if ((chLen & 0xC0) == 0xC0)
                {//Имя уже существует, нужный домен находится по ссылке в массиве.
                    // Limits how many pointers are followed, so a chain that loops back on itself
                    // throws instead of spinning forever.
                    if (++jumps > buffer.Length)
                        throw new DataParseException(typeof(Api).ToString());

                    if (isReference)
                    {
                        refOffset = ((chLen & 0x3F) << 8) | buffer[refOffset++];
                    }
                    else
                    {
                        refOffset = ((chLen & 0x3F) << 8) | buffer[inOffset++];
                    }

                    chLen = buffer[refOffset++];
                    isReference = true; //по следующему адресу еще одна ссылка
                    continue;
                }

                                    
                // Once a pointer has been followed, labels are read at refOffset. inOffset stays
                // just past the pointer, which is where the caller resumes.
                if (isReference)
                {
                    s = System.Text.Encoding.UTF8.GetString(buffer, refOffset, chLen);
                    refOffset += chLen;                                                               
                    chLen = buffer[refOffset++];
                    
                }
                else
                {
                    s = System.Text.Encoding.UTF8.GetString(buffer, inOffset, chLen);
                    inOffset += chLen;                                                               
                    chLen = buffer[inOffset++];
                    
                }



                result += s;
                if (chLen > 0) 
                    result += ".";

                outOffset = inOffset;

            }

            outOffset = inOffset;

            return result;
        }

        /// <summary>
        /// destIndex is incremented before each write, so the caller starts it at -1 to write from
        /// index 0. It ends on the last byte written.
        /// </summary>
        public static void AddToByteArrayWithReorder(Byte[] src,ref Byte[] dst, ref int destIndex)
        {
            for (int i = src.Length - 1; i >= 0; i--)
            {
                dst[++destIndex] = src[i];
            }
        }

    }
}
