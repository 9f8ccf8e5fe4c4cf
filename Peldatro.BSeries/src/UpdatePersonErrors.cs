/*
 * Result codes for updating a person record. Undefined and Unknown come first, followed by
 * specific failures: IDs, existing faces or card numbers, picture retrieval and feature
 * extraction, database writes, list limits and missing keywords.
 */
namespace Peldatro.BSeries
{
    public enum UpdatePersonErrors
    {
        Undefined,
        Unknown,
        IDNotFound,
        IDAlreadyExisted,
        PersonFaceAlreadyExisted,
        WiegandCardNumberAlreadyExisted,
        FailedGetPictureUriKeyword,
        FailedResolveServerAddressOfPicture,
        GetUriImageTimeoutOrDownloadImageFailed,
        FailedGetUriImageDataContent,
        ImageDataIsTooLarge,
        FailedExtractFacialFeaturesFromPictures,
        DatabaseFailedToWriteImageData,
        DatabaseFailedToWriteListData,
        ExceedingLimitOfList,
        FailedObtainWGFacilityCodeKeyword,
        FailedGetMjCardKeyword,
        FaceUndetected
    }
}
