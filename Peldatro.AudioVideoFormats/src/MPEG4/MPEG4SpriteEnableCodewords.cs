/*
 * Enumerates the four sprite modes of an MPEG-4 video object layer.
 */
namespace Peldatro.AudioVideoFormats.MPEG4
{
    public enum MPEG4SpriteEnableCodewords : short
    {
        SpriteNotUsed = 0,
        Static = 1,
        GMC = 2,
        Reserved = 3
    }
}
