namespace Peldatro.AudioVideoFormats.JPEG
{
    /// <summary>
    /// Reads the picture size of a JPEG image from its start-of-frame marker.
    /// </summary>
    public abstract class JPEGCore
    {
        /// <summary>
        /// Walks the marker segments up to the first SOFn (0xC0-0xCF except DHT 0xC4, JPG 0xC8, DAC 0xCC);
        /// null when the image has none.
        /// </summary>
        public static VideoResolution GetResolution(byte[] content)
        {
            if (content == null || content.Length < 4 || content[0] != 0xFF || content[1] != 0xD8) return null;
            int i = 2;
            while (i + 8 < content.Length && content[i] == 0xFF)
            {
                byte marker = content[i + 1];
                int length = (content[i + 2] << 8) | content[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return new VideoResolution((content[i + 7] << 8) | content[i + 8], (content[i + 5] << 8) | content[i + 6]);
                i += 2 + length;
            }
            return null;
        }
    }
}
