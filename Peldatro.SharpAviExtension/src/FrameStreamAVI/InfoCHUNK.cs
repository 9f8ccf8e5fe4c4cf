/*
 * Reads an info list from an AVI stream only to step over it. After the 4-byte list type it walks
 * the subchunk headers and seeks past each body without keeping any data.
 */
namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
    using System;
    using System.IO;
    using System.Text;
    using System.Threading;

    using Peldatro.RecordFileStreamBase;

    using log4net;


    public class InfoCHUNK : ListCHUNK
    {
        public InfoCHUNK()
            : base("info")
        {
        }

        public override void Parse(Stream stream, int size)
        {
            try
            {
                // The start position is taken before the 4-byte list type, so size is measured
                // from here.
                long offset = stream.Position;

                byte[] buf = new byte[8];

                stream.Read(buf, 0, 4);


                extType = Encoding.Default.GetString(buf, 0, 4);

                // The loop ends once the bytes consumed since the list start reach size. It also
                // ends when fewer than 8 header bytes can be read, which sets IsParseError and
                // logs a warning.
                while (stream.Position - offset < size)
                {
                    if (stream.Read(buf, 0, 8) < 8)
                    {
                        this.IsParseError = true;
                        try
                        {
                            log.WarnFormat(LogMessages.Log_StreamReadZeroBytes, (stream is FileStream) ? ((FileStream)stream).Name : "");
                        }
                        catch { }
                        break;
                    }


                    Encoding.Default.GetString(buf, 0, 4);

                    int sz = BitConverter.ToInt32(buf, 4);
                    if (sz < 0)
                    {
                        sz = 0; // Чтобы вернуться на начало заголовка следующего чанка
                    }

                    // Нельзя считывать - IAS не поддерживает. Чанки этого списка игнорируем!
                    stream.Seek(sz, SeekOrigin.Current);



                }
            }
            catch (ThreadAbortException)
            {
                // Игнорируем
            }
            catch (FrameStreamMetadataParsingException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Only FrameStreamMetadataParsingException passes through unchanged; any other
                // failure is wrapped in one that names the .avi format.
                throw new FrameStreamMetadataParsingException(".avi", ex);
            }
        }
    }
}
