namespace Peldatro.AudioVideoFormats.H265
{
    /// <summary>
    /// nal_unit_type of an H.265 NAL unit (Rec. ITU-T H.265, table 7-1); 16..23 are IRAP pictures.
    /// </summary>
    public enum H265_Unit_Types
    {
        RSV_VCL9 = 9,
        BLA_W_LP = 16,
        CRA_NUT = 21,
        VPS_NUT = 32,
        SPS_NUT = 33,
        PPS_NUT = 34,
    }
}
