namespace Peldatro.AVIWrapper
{
    /// <summary>
    /// Streams of an AVI file being written.
    /// </summary>
    public class AviFileParams
    {
        public VideoStream videoStream;
        public AudioStream audioStream;
    }
}
