/*
 * Names AVI stream kinds by their four-character codes for video, audio and text.
 */
namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    public enum StreamType
    {
        vids,
        auds,
        txts
    }
}
