/*
 * Lists sample formats; NONE is 0, so a zeroed value means no format.
 */
namespace VideoSource
{
    public enum SampleFormat
    {
        NONE = 0,
        S16 = 1
    }
}
