/*
 * Enumerates the four shape types of an MPEG-4 video object layer.
 */
namespace Peldatro.AudioVideoFormats.MPEG4
{
    public enum MPEG4VideoObjectLayerShapeType : short
    {
        Rectangular = 0,
        Binary = 1,
        BinaryOnly = 2,
        Grayscale = 3
    }
}
