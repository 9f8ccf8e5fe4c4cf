/*
 * Declares native imports for converting a string to a FOURCC code and for a memcpy that takes int
 * addresses. Also provides ByteFind, a managed search for the first occurrence of a byte sequence
 * inside a window of an array.
 */
using System;
using System.Runtime.InteropServices;

[ComVisible(false)]
public class Functions
{
    //winmm
    [DllImport("winmm.dll", EntryPoint = "mmioStringToFOURCCA")]
    public static extern int mmioStringToFOURCC(string sz, int uFlags);

    //ntdll
    [DllImport("ntdll.dll", EntryPoint = "memcpy")]
    public static extern int memcpy(int dst, int src, int count);

    static public int ByteFind(byte[] array, byte[] needle, int startIndex, int count)
    {
        int needleLen = needle.Length;

        while (count >= needleLen)
        {
            // The search covers only count - needleLen + 1 positions, so a whole needle still
            // fits; for example, count 10 and a 3-byte needle test 8 starting positions.
            int i = Array.IndexOf(array, needle[0], startIndex, count - needleLen + 1);
            if (i == -1) //didn't find 1st byte of needle
                return -1;

            int j;
            for (j = 0; j < needleLen; j++)
                if (array[i + j] != needle[j])
                    break;

            if (j == needleLen)
                return i;

            // On a mismatch, the window shrinks past the failed candidate and the scan resumes
            // just after it.
            count -= i - startIndex + 1;
            startIndex = i + 1;
        }
        return -1;
    }
}
