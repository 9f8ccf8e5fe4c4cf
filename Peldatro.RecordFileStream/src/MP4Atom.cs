/*
 * Reads the tree of atoms (boxes) of an MP4 file from a FileStream, and writes atom headers back
 * out as bytes. The static Parse reads one 8-byte header, optionally followed by a 64-bit size,
 * and creates a typed atom according to the four-letter id. Container atoms are filled by calling
 * Parse again through ReadAtomChildren. Leaf atoms get their content bytes through ReadAtomDetail,
 * which passes them to the virtual Parse(byte[], string) of the subclass. Unknown atoms are
 * skipped. Newly created atoms start with a header-only size, which ToByteArray or
 * ToByteArrayWithFlags turn into bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStreamBase;
using System.IO;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Атом MP4 - элемент структуры mp4-файла.
    /// </summary>
    public class MP4Atom
    {
        /// <summary>
        /// Идентификатор mp4-атома
        /// </summary>
        protected string id = "";
        /// <summary>
        /// Идентификатор mp4-атома
        /// </summary>
        public string Id
        {
            get { return id; }
        }
        /// <summary>
        /// Размер mp4-атома
        /// </summary>
        protected long size;
        /// <summary>
        /// Размер mp4-атома
        /// </summary>
        public long Size
        {
            get { return size; }
        }
        /// <summary>
        /// Размер содержимого атома без заголовка
        /// </summary>
        public long ContentSize
        {
            // The 8 bytes of size and id are the header. The result is never negative: a size of 0
            // (an atom with no size yet) gives 0.
            get { return Math.Max(size - 8, 0); }
        }
        protected long position;
        /// <summary>
        /// Позиция mp4-атома в файле
        /// </summary>
        public long Position
        {
            get { return position; }
        }
        /// <summary>
        /// Версия mp4-атома
        /// </summary>
        protected byte version;
        /// <summary>
        /// Версия mp4-атома
        /// </summary>
        public int Version
        {
            get { return version; }
        }
        /// <summary>
        /// Флаги mp4-атома
        /// </summary>
        protected int flags;
        /// <summary>
        /// Дочерние атомы.
        /// </summary>
        protected List<MP4Atom> children;

        /// <summary>
        /// Пустой атом
        /// </summary>
        public MP4Atom()
        {

        }
        /// <summary>
        /// Создает атом, прочитанный из файла
        /// </summary>
        /// <param name="id">идентификатор атома</param>
        /// <param name="size">размер атома вместе с заголовком</param>
        /// <param name="position">позиция mp4-атома в файле</param>
        public MP4Atom(string id, long size, long position)
        {
            // Size here is the whole atom including its header, as read from the file, and
            // position is the offset of its first header byte.
            this.id = id;
            this.size = size;
            this.position = position;
        }
        /// <summary>
        /// Создает новый атом с заданным идентификатором
        /// </summary>
        /// <param name="id">идентификатор атома</param>
        public MP4Atom(string id)
        {
            this.id = id;
            // For a new atom, size is still 0 and ContentSize is 0, so a four-letter id gives 0 +
            // 4 + 4 = 8, which is the header alone.
            size = ContentSize + this.id.Length;
            size += 4;
        }
        /// <summary>
        /// Создает новый атом с версией и флагами
        /// </summary>
        /// <param name="id">идентификатор атома</param>
        /// <param name="version">версия атома</param>
        /// <param name="flags">флаги атома.</param>
        public MP4Atom(string id, byte version, int flags)
            : this(id)
        {
            this.version = version;
            // Version and flags add one byte plus three bytes to the header. A four-letter id
            // gives 12 bytes, which matches ToByteArrayWithFlags.
            size += 1;
            this.flags = flags;
            size += 3;
        }

        /// <summary>
        /// Читает очередной mp4-атом из потока
        /// </summary>
        /// <param name="stream">поток файла</param>
        /// <returns>прочитанный mp4-атом или null в конце файла</returns>
        public static MP4Atom Parse(FileStream stream)
        {
            MP4Atom atom = null;
            try
            {
                long curPos = stream.Position;
                byte[] headBuffer = new byte[8]; // заголовок атома: 4 байта размера + 4 байта идентификатора
                // A short read at the start is taken as end of file, and Parse returns null.
                // ReadAtomChildren and OpenFile both stop on that.
                if (stream.Read(headBuffer, 0, headBuffer.Length) == headBuffer.Length)
                {
                    int offset = 0;
                    long curSize = ByteController.ReadBytes(headBuffer, ref offset, 4);
                    string curId = Encoding.ASCII.GetString(headBuffer, offset, 4);
                    if (curSize == 1) // расширенный 64-битный размер
                    {
                        // The extended header has 8 more bytes with the 64-bit size.
                        if (stream.Read(headBuffer, 0, headBuffer.Length) == headBuffer.Length)
                        {
                            offset = 0;
                            curSize = ByteController.ReadBytes(headBuffer, ref offset, 8);
                            // Seeks back over those 8 bytes, leaving the stream 8 bytes into the
                            // atom. From there, ContentSize (size minus 8) still ends exactly at
                            // the atom's end.
                            stream.Seek(-offset, SeekOrigin.Current);
                        }
                        else
                        {
                            throw new MP4AtomHeadReadException();
                        }
                    }
                    // Each case creates the atom and moves the stream to the end of that atom.
                    // Container ids read their children, leaf ids read their content, and mdat is
                    // skipped. Any other id falls through to default.
                    switch (curId) // тип атома
                    {
                        case MP4FtypAtom.Id:
                            atom = new MP4FtypAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4MdatAtom.Id:
                            atom = new MP4MdatAtom(curId, curSize, curPos);
                            if (curSize == 0) // атом продолжается до конца файла
                                stream.Seek(0, SeekOrigin.End);
                            else
                                stream.Seek(atom.ContentSize, SeekOrigin.Current);
                            break;
                        case MP4MoovAtom.Id:
                            atom = new MP4MoovAtom(curId, curSize, curPos);
                            // The moov children are parsed in full. This tree is what the frame
                            // tables and formats are later loaded from.
                            ReadAtomChildren(stream, atom);
                            break;
                        case MP4MvhdAtom.Id:
                            atom = new MP4MvhdAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4TrakAtom.Id:
                            atom = new MP4TrakAtom(curId, curSize, curPos);
                            ReadAtomChildren(stream, atom);
                            break;
                        case MP4UdtaAtom.Id:
                            atom = new MP4UdtaAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4MdiaAtom.Id:
                            atom = new MP4MdiaAtom(curId, curSize, curPos);
                            ReadAtomChildren(stream, atom);
                            break;
                        case MP4MinfAtom.Id:
                            atom = new MP4MinfAtom(curId, curSize, curPos);
                            ReadAtomChildren(stream, atom);
                            break;
                        case MP4StblAtom.Id:
                            atom = new MP4StblAtom(curId, curSize, curPos);
                            ReadAtomChildren(stream, atom);
                            break;
                        case MP4DinfAtom.Id:
                            atom = new MP4DinfAtom(curId, curSize, curPos);
                            ReadAtomChildren(stream, atom);
                            break;
                        case MP4DrefAtom.Id:
                            atom = new MP4DrefAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4MdhdAtom.Id:
                            atom = new MP4MdhdAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4TkhdAtom.Id:
                            atom = new MP4TkhdAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4HdlrAtom.Id:
                            atom = new MP4HdlrAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4VmhdAtom.Id:
                            atom = new MP4VmhdAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4SmhdAtom.Id:
                            atom = new MP4SmhdAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4StsdAtom.Id:
                            atom = new MP4StsdAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4SttsAtom.Id:
                            atom = new MP4SttsAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4CttsAtom.Id:
                            atom = new MP4CttsAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4StssAtom.Id:
                            atom = new MP4StssAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4StscAtom.Id:
                            atom = new MP4StscAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4StszAtom.Id:
                            atom = new MP4StszAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4StcoAtom.Id:
                            atom = new MP4StcoAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4Co64Atom.Id:
                            atom = new MP4Co64Atom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4TrefAtom.Id:
                            atom = new MP4TrefAtom(curId, curSize, curPos);
                            ReadAtomChildren(stream, atom);
                            break;
                        case MP4SyncAtom.Id:
                            atom = new MP4SyncAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        case MP4IodsAtom.Id:
                            atom = new MP4IodsAtom(curId, curSize, curPos);
                            ReadAtomDetail(stream, atom);
                            break;
                        default:
                            // Unknown ids become plain MP4Atom objects and their content is
                            // skipped without being read.
                            atom = new MP4Atom(curId, curSize, curPos);					
                            stream.Seek(atom.ContentSize, SeekOrigin.Current);
                            break;
                    }
                    return atom;
                }
                else //EOF
                {
                    return null;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort is reported as end of file.
                return null;
            }
            catch (Exception ex)
            {
                // Every other failure, including a truncated extended size header, is wrapped in
                // FrameStreamMetadataParsingException.
                throw new FrameStreamMetadataParsingException(".mp4", ex);
            }
        }
        /// <summary>
        /// Разбирает содержимое атома MP4.
        /// Переопределяется в наследниках.
        /// </summary>
        /// <param name="buffer">содержимое атома</param>
        /// <param name="streamFile">имя файла потока</param>
        protected virtual void Parse(byte[] buffer, string streamFile)
        {

        }
        /// <summary>
        /// Читает версию и флаги атома MP4 (FullBox: mvhd, mdhd, ...).
        /// </summary>
        /// <param name="buffer">содержимое атома</param>
        /// <param name="offset">смещение в буфере</param>
        protected virtual void Parse(byte[] buffer, ref int offset)
        {
            // Reads the 4-byte prefix of a full atom: one version byte and three flag bytes. The
            // offset moves forward by 4.
            version = buffer[offset++];
            flags = (int)ByteController.ReadBytes(buffer, ref offset, 3);
        }

        /// <summary>
        /// Читает дочерние атомы.
        /// </summary>
        /// <param name="stream">поток файла</param>
        /// <param name="atom">атом, которому добавляются дочерние атомы.</param>
        static void ReadAtomChildren(FileStream stream, MP4Atom atom)
        {
            // This is the position where the atom's content starts, just after its header.
            // Children are read until the stream reaches start plus ContentSize.
            long end = stream.Position;
            MP4Atom childAtom = null;
            // Parse returning null at end of file also stops the loop, so a truncated container
            // keeps the children read so far.
            while (stream.Position < end + atom.ContentSize && (childAtom = Parse(stream)) != null)
            {
                atom.AddChild(childAtom);
                if (stream.Position >= end + atom.ContentSize)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Читает содержимое атома.
        /// </summary>
        /// <param name="stream">поток файла</param>
        /// <param name="atom">атом</param>
        static void ReadAtomDetail(FileStream stream, MP4Atom atom)
        {
            // If the content runs past the end of the file, the stream is moved to the end without
            // parsing. The next Parse then returns null.
            long remaining = stream.Length - stream.Position;
            if (atom.ContentSize > remaining)
            {
                // содержимое атома выходит за конец файла
                stream.Seek(0, SeekOrigin.End);
                return;
            }
            byte[] buffer = new byte[atom.ContentSize];
            // The atom's own Parse runs only on a full read. A short read leaves the atom with
            // default values.
            if (stream.Read(buffer, 0, buffer.Length) == buffer.Length)
            {
                atom.Parse(buffer, stream.Name);
            }
        }

        /// <summary>
        /// Добавляет дочерний атом
        /// </summary>
        /// <param name="child">дочерний атом</param>
        public virtual void AddChild(MP4Atom child)
        {
            // The list is created on first use, so an atom with no children keeps children null.
            if (children == null)
            {
                children = new List<MP4Atom>();
            }

            lock (children)
            {
                children.Add(child);
            }
        }
        /// <summary>
        /// Возвращает заголовок атома в виде массива байт.
        /// </summary>
        /// <returns>размер и идентификатор атома.</returns>
        public virtual byte[] ToByteArray()
        {
            using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
            {
                // The header is 4 size bytes followed by the id. Only the low 32 bits of the size
                // field are written here.
                byte[] buffer = new byte[8];
                int pos = 0;
                ByteController.WriteBytes(size, buffer, ref pos, 4);
                // An id shorter than four characters leaves the rest of the buffer as zero bytes.
                System.Buffer.BlockCopy(System.Text.Encoding.Default.GetBytes(id), 0, buffer, pos, id.Length);
                pos += id.Length;
                memStream.Write(buffer, 0, buffer.Length);
                return memStream.ToArray();
            }
        }
        /// <summary>
        /// Возвращает заголовок атома с версией и флагами в виде массива байт.
        /// </summary>
        /// <returns>размер, идентификатор, версия и флаги атома.</returns>
        public virtual byte[] ToByteArrayWithFlags()
        {
            using (System.IO.MemoryStream memStream = new System.IO.MemoryStream())
            {
                byte[] buffer = new byte[12];
                int pos = 0;
                ByteController.WriteBytes(size, buffer, ref pos, 4);
                System.Buffer.BlockCopy(System.Text.Encoding.Default.GetBytes(id), 0, buffer, pos, id.Length);
                pos += id.Length;
                // One version byte, then three flag bytes, make 12 bytes in all.
                buffer[pos++] = version;
                ByteController.WriteBytes(flags, buffer, ref pos, 3);
                memStream.Write(buffer, 0, buffer.Length);
                return memStream.ToArray();
            }
        }

        /// <summary>
        /// MP4 creation and modification times are counted in seconds from 1 January 1904, and
        /// derived atoms can turn them into DateTime from this date.
        /// </summary>
        protected static DateTime initDate = new DateTime(1904, 1, 1);
    }
}
