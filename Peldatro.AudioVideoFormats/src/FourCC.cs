namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// Four-character codes as winmm's mmioStringToFOURCC builds them.
    /// </summary>
    public static class FourCC
    {
        private const int MMIO_TOUPPER = 0x0010;

        /// <summary>
        /// Packs the first four characters, first one in the low byte; a shorter string is padded
        /// with blanks.
        /// </summary>
        public static int MmioStringToFOURCC(string sz, int uFlags)
        {
            if ((uFlags & MMIO_TOUPPER) != 0)
            {
                sz = sz.ToUpperInvariant();
            }

            int result = 0;
            for (int i = 0; i < 4; i++)
            {
                result |= (byte)(i < sz.Length ? sz[i] : ' ') << (8 * i);
            }
            return result;
        }
    }
}
