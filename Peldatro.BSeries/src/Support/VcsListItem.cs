/*
 * Holds a video coding standard, a profile index and an optional main-profile resolution, all set
 * only by its two constructors.
 */
using Newtonsoft.Json;

namespace Peldatro.BSeries.Support
{
    public class VcsListItem
    {
		public VideoCodingStandart VideoCodingStandart { get; private set; }

		public int ProfileIndex { get; private set; }

        public Peldatro.AudioVideoFormats.VideoResolution MainProfileResolution { get; private set; }

        public VcsListItem(VideoCodingStandart videoCodingStandart, int profileIndex)
        {
            VideoCodingStandart = videoCodingStandart;
            ProfileIndex = profileIndex;
            // The two-argument form leaves the resolution null, so code reading
            // MainProfileResolution must handle its absence.
            MainProfileResolution = null;
        }

        public VcsListItem(VideoCodingStandart videoCodingStandart, int profileIndex, AudioVideoFormats.VideoResolution mainStreamResolution)
        {
            VideoCodingStandart = videoCodingStandart;
            ProfileIndex = profileIndex;
            // A null argument here gives the same state as the shorter constructor.
            MainProfileResolution = mainStreamResolution;
        }
    }
}
