/*
 * Exposes the VideoSettings resource text as the video format label.
 */
namespace Peldatro.BDSeries
{
    public static class ProfileMessages
    {
        public static string VideoFormat()
        {
            return Messages.VideoSettings;
        }
    }
}
