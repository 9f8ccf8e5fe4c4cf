namespace Peldatro.AudioVideoFormats.H264
{
    /// <summary>
    /// nal_unit_type of an H.264 NAL unit (Rec. ITU-T H.264, table 7-1).
    /// </summary>
    public enum NalUnitTypes
    {
        Unspecified0 = 0,
        SliceLayerNonIDR = 1,
        SliceDataPartitionLayerA = 2,
        SliceDataPartitionLayerB = 3,
        SliceDataPartitionLayerC = 4,
        SliceLayerIDR = 5,
        SEI = 6,
        SeqParameterSet = 7,
        PicParameterSet = 8,
        AccessUnitDelimiter = 9,
        FillerData = 12,
        SliceLayerAuxiliary = 19,
        SliceLayerExtension = 20,
    }
}
