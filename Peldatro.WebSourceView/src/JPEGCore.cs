namespace Peldatro.AudioVideoFormats.JPEG
{
    /// <summary>
    /// Picture size of a JPEG image, as Peldatro.AudioVideoFormats's Video reads it from the start-of-frame marker.
    /// </summary>
    public abstract class JPEGCore
    {
        /// <summary>
        /// Null when the image has no start-of-frame marker.
        /// </summary>
        public static VideoResolution GetResolution(byte[] content)
        {
            return Video.GetResolution(StreamFormat.MJPEG, content);
        }
    }
}
