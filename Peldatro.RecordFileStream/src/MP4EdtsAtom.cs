/*
 * Models an edit box that holds one edit-list child. Building a new one creates a fresh elst child
 * and adds its size. AddChild keeps a reference to an elst child that arrives during parsing.
 * ToByteArray writes this box's header followed by the elst bytes.
 */
using System.Linq;

namespace Peldatro.RecordFileStream
{
    public class MP4EdtsAtom : MP4Atom
    {
        MP4ElstAtom elstAtom;

        public MP4EdtsAtom(string id, long size, long position) : base(id, size, position) { }

        public MP4EdtsAtom():base("edts")
        {
            elstAtom = new MP4ElstAtom();
            AddChild(elstAtom);

            // The elst size is added after AddChild, so this container's size includes the child's
            // bytes.
            size += elstAtom.Size;
        }

        public override void AddChild(MP4Atom child)
        {
            base.AddChild(child);

            if (child is MP4ElstAtom)
                elstAtom = (MP4ElstAtom)child;
        }

        public override byte[] ToByteArray()
        {
            byte[] elstBuffer = null;
            if (elstAtom != null)
                elstBuffer = elstAtom.ToByteArray();

            using (var mem = new System.IO.MemoryStream())
            {
                byte[] headerBuffer = base.ToByteArray();
                mem.Write(headerBuffer, 0, headerBuffer.Length);


                if (elstBuffer != null)
                {
                    mem.Write(elstBuffer, 0, elstBuffer.Length);
                }
                return mem.ToArray();
            }
        }
    }
}
