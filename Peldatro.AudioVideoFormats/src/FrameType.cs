namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// Kind of a frame. The numbers go over the wire to the stream service (as Int16) and into
    /// recorded files, so existing values must not change; MP4 reading casts 10 and 11 for key and
    /// non-key video samples.
    /// </summary>
    public enum FrameType
    {
        /// <summary>
        /// Not known; as a filter it asks for any frame.
        /// </summary>
        Unknown = 0,
        Audio = 1,
        /// <summary>
        /// Video of any kind; as a filter it asks for any video frame.
        /// </summary>
        Video = 2,
        /// <summary>
        /// Parameter sets only (SPS/PPS or codec extra data), no picture.
        /// </summary>
        VideoHead = 3,
        JPEG = 4,
        AUDIO_EXTRA_DATA = 5,
        PCM = 6,
        FrameSeparator = 7,
        VideoI = 10,
        VideoP = 11,
        VideoB = 12,
        VideoS = 13,
        ONLYREFERENCEDVIDEOB = 14,
        VideoRAWIFrame = 15,
        VideoRAWPFrame = 16,
        VIDEO_INCOMPLETED = 20,
        VIDEO_RESOLUTION_CHANGED = 21,
        VideoStreamParamsChanged = 22,
        AudioStreamParamsChanged = 23,
        OverlayChanges = 24,
        Reset = 25,
        Font = 26,
        Bmp = 27,
        NEXT = 28,
        End = 29,
        AUDIO_ACELP = 30,
    }
}
