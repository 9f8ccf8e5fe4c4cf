namespace Peldatro.AudioVideoFormats.AAC
{
    /// <summary>
    /// id_syn_ele of an AAC raw data block (ISO/IEC 14496-3, 3 bits).
    /// </summary>
    internal enum SyntacticElementsIds : byte
    {
        ID_SCE = 0x0,
        ID_CPE = 0x1,
        ID_CCE = 0x2,
        ID_LFE = 0x3,
        ID_DSE = 0x4,
        ID_PCE = 0x5,
        ID_FIL = 0x6,
        ID_END = 0x7
    }
}
