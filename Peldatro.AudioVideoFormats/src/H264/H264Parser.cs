using System;
using System.Reflection;
using log4net;

namespace Peldatro.AudioVideoFormats.H264
{
    /// <summary>
    ///     структурный анализатор потока кодека H264; работает только с pick-up потоком Annex.B кодека (поток
    ///     128+ кбит/с).
    /// </summary>
    /// <remarks>
    ///     Анализ производится согласно "Rec. ITU-T H.264 (02/2014)": http://www.itu.int/rec/T-REC-H.264.
    /// </remarks>
    public class H264Parser
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Gets the sequence sub header information to the current stored frame.
        /// </summary>
        public H264SeqParameter SeqParameter { get; private set; }

        /// <summary>
        ///     Gets the picture header information to the current stored frame.
        /// </summary>
        public H264PicParameter PicParameter { get; private set; }

        /// <summary>
        ///     Gets the slice header information to the current stored frame.
        /// </summary>
        public H264SliceHeader SliceHeader { get; private set; }

        /// <summary>
        ///     Параметрический анализ сетевого слоя заданного кадра H.264 и идентификация информационных блоков в нём.
        /// </summary>
        /// <param name="dataPtr">The address of first block of specified frame in data buffer.</param>
        /// <param name="dataLength">Real size of the specified frame (in bytes).</param>
        /// <remarks>
        ///     В рамках одного кадра может присутствовать несколько заголовков изображений. 
		///		Чтобы получить информацию с каждого из них, необходимо непрерывно вызывать этот метод с входным параметром, равным количеству считанных байтов, до тех пор, пока последние не будут исчерпаны.
        /// </remarks>
        public void Parse(IntPtr dataPtr, int dataLength)
        {
            var data = new byte[dataLength];
            System.Runtime.InteropServices.Marshal.Copy(dataPtr, data, 0, dataLength);
            Parse(data);
        }

        public void Parse(byte[] data)
        {
            int byteOffsetCopy = 0;
            int startCodeOffsetCopy = data.Find(H264Core.NextNalStartCode, 0, data.Length);

            while (startCodeOffsetCopy > -1)
            {
                byteOffsetCopy = 1;
                ByteController.ReadBits(data, startCodeOffsetCopy + H264Core.NextNalStartCode.Length, ref byteOffsetCopy, 2);
                int  type = (int)ByteController.ReadBits(data, startCodeOffsetCopy + H264Core.NextNalStartCode.Length, ref byteOffsetCopy, 5);
                var  newOffset = startCodeOffsetCopy + H264Core.NextNalStartCode.Length + 1;
                startCodeOffsetCopy = data.Find(H264Core.NextNalStartCode, newOffset, data.Length - newOffset);
                int lenPack = (startCodeOffsetCopy > 0 ? startCodeOffsetCopy : data.Length) - newOffset - 1;

                byteOffsetCopy = newOffset;

                switch ((NalUnitTypes)type)
                {
                    case NalUnitTypes.SliceLayerNonIDR:
                    case NalUnitTypes.SliceLayerIDR:
                    case NalUnitTypes.SliceLayerAuxiliary:
                        SliceHeader = new H264SliceHeader(type, SeqParameter, PicParameter, data, lenPack, ref byteOffsetCopy);
                        if (log.IsDebugEnabled)
                        try
                        {
                            log.DebugFormat(
                                "SliceHeader: frameNum={0}, frameType={1}, ref_pic_list_modification_flag_l0={2}, " +
                                "ref_pic_list_modification_flag_l1={3}, SeqParameter.log2_max_pic_order_cnt_lsb_minus4={4}",
                                SliceHeader.frame_num, SliceHeader.FrameType, SliceHeader.ref_pic_list_modification_flag_l0,
                                SliceHeader.ref_pic_list_modification_flag_l1, SeqParameter.log2_max_pic_order_cnt_lsb_minus4);
                        }
                        catch
                        {
                        }
                        break;
                    case NalUnitTypes.PicParameterSet:
                        PicParameter = new H264PicParameter(data, lenPack, ref byteOffsetCopy);
                        break;
                    case NalUnitTypes.SeqParameterSet:
                        SeqParameter = new H264SeqParameter(data, lenPack, ref byteOffsetCopy);
                        break;
                    case NalUnitTypes.SliceDataPartitionLayerA:
                    case NalUnitTypes.SliceDataPartitionLayerB:
                    case NalUnitTypes.SliceDataPartitionLayerC:
                    case NalUnitTypes.SEI:
                    case NalUnitTypes.AccessUnitDelimiter:
                    case NalUnitTypes.FillerData:
                        break;
                }
            }            
        }
    }
}
