/*
 * Names the numeric descriptor tag values of MPEG-4 Systems as named by the enum, so a tag byte
 * read from a stream can be compared with or cast to a member.
 */
namespace Peldatro.RecordFileStream
{
    public enum ISO_IEC_14496_1_DEscriptor_Tags
    {
        ObjectDescrTag = 0x1,
        InitialObjectDescrTag = 0x2,
        ES_DescrTag = 0x3,
        DecoderConfigDescrTag = 0x4,
        DecSpecificInfoTag = 0x5,
        SLConfigDescrTag = 0x6,
        ContentIdentDescrTag = 0x7,
        SupplContentIdentDescrTag = 0x8,
        IPI_DescrPointerTag = 0x9,
        IPMP_DescrPointerTag = 0xA,
        IPMP_DescrTag = 0xB,
        QoS_DescrTag = 0xC,
        RegistrationDescrTag = 0xD,
        ES_ID_IncTag = 0xE,
        ES_ID_RefTag = 0xF,
        MP4_IOD_Tag = 0x10,
        MP4_OD_Tag = 0x11,
        IPL_DescrPointerRefTag = 0x12,
        ExtensionProfileLevelDescrTag = 0x13,
        /// <summary>
        /// The values jump from 0x14 to 0x40 and from 0x4C to 0x60. A byte in those gaps casts to
        /// an unnamed enum value rather than failing.
        /// </summary>
        profileLevelIndicationIndexDescrTag = 0x14,        
        ContentClassificationDescrTag = 0x40,
        KeyWordDescrTag = 0x41,
        RatingDescrTag = 0x42 ,
        LanguageDescrTag = 0x43 ,
        ShortTextualDescrTag = 0x44 ,
        ExpandedTextualDescrTag = 0x45 ,
        ContentCreatorNameDescrTag = 0x46 ,
        ContentCreationDateDescrTag = 0x47 ,
        OCICreatorNameDescrTag = 0x48 ,
        OCICreationDateDescrTag = 0x49 ,
        SmpteCameraPositionDescrTag = 0x4A ,
        SegmentDescrTag = 0x4B ,
        MediaTimeDescrTag = 0x4C ,
        IPMP_ToolsListDescrTag = 0x60 ,
        IPMP_ToolTag = 0x61 ,
        M4MuxTimingDescrTag = 0x62 ,
        /// <summary>
        /// This member name carries its own value as a suffix, unlike the others.
        /// </summary>
        M4MuxCodeTableDescrTag0x63 = 0x63 ,
        ExtSLConfigDescrTag = 0x64 ,
        M4MuxBufferSizeDescrTag = 0x65 ,
        M4MuxIdentDescrTag = 0x66 ,
        DependencyPointerTag = 0x67 ,
        DependencyMarkerTag = 0x68 ,
        M4MuxChannelDescrTag = 0x69
    }
}
