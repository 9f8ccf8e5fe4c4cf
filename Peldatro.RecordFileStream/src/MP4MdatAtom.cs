/*
 * Sizes a media-data box as the 4-byte id plus the 4-byte size field plus movieSize; it holds no
 * media bytes itself.
 */
namespace Peldatro.RecordFileStream
{
    public class MP4MdatAtom : MP4Atom
    {
        public new const string Id = "mdat";
        public MP4MdatAtom(string id, long size, long position) : base(id, size, position) { }

        public MP4MdatAtom(long movieSize) {
            id = "mdat";
            size = id.Length;
            size += 4; // size

            size += movieSize;
        }
    }
}
