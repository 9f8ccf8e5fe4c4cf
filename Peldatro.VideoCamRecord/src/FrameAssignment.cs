/*
 * Lists four frame targets: None, the video stream, and two audio streams.
 */
namespace Peldatro.VideoCamRecord
{
    public enum FrameAssignment
    {
        None,
        VideoStream,
        FirstAudioStream,
        SecondAudioStream
    }
}
