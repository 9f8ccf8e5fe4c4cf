namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Тип пакета AVC в видеотеге FLV (AVCPacketType)
    /// </summary>
    public enum AVCTypes : byte
    {
        /// <summary>
        /// Заголовок последовательности (AVCDecoderConfigurationRecord)
        /// </summary>
        avc_nalu_seq_hdr = 0,
        /// <summary>
        /// NAL-блоки
        /// </summary>
        avc_nalu = 1,
    }
}
