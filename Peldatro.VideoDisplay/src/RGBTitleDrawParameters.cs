/*
 * Carries one caption draw request: the frame buffer and its layout, the caption lines, and the
 * pixel margins and alignment that RGBTitleDrawHelper uses.
 */
using Peldatro.AudioVideoFormats;
using System;

namespace Peldatro.VideoDisplay {
    public enum TitleAlign : byte {
        Left,
        Right
    }

    public class RGBTitleDrawParameters {
        public IntPtr frameData = IntPtr.Zero;
        public int stride;
        public RGBTitleString[] titleStrings;
        public VideoResolution frameResolution;
        public uint left = 0;
        public uint right = 0;
        public uint top = 0;
        public uint bottom = 0;
        public TitleAlign TitleAlign = TitleAlign.Left;

        public RGBTitleDrawParameters(IntPtr frameData, int stride, string[] titleStrings, VideoResolution frameResolution) {
            this.frameData = frameData;
            this.frameResolution = frameResolution;
            this.stride = stride;
            FillTitleStrings(titleStrings);
        }

        /// <summary>
        /// Keeps the array when the count matches and reallocates it otherwise. Every entry is
        /// replaced by a fresh RGBTitleString, so cached sizes reset and each line is measured
        /// again on the next draw.
        /// </summary>
        public void FillTitleStrings(string[] titleStrings) {
            if (this.titleStrings == null || this.titleStrings.Length != titleStrings.Length) {
                this.titleStrings = new RGBTitleString[titleStrings.Length];
            }
            for (int i = 0; i < titleStrings.Length; i++) {
                this.titleStrings[i] = new RGBTitleString(titleStrings[i]);
            }
        }
    }
}
