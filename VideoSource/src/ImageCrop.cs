using System;

namespace VideoSource
{
    /// <summary>
    /// Flags, each mode one bit, so modes can be combined; Unknown (0) crops nothing.
    /// </summary>
    [Flags]
    public enum ImageCrop
    {
        Unknown = 0,                                           //ничего не обрезается
        /// <summary>
        /// Fills the whole form and crops whatever does not fit.
        /// </summary>
        [Name("Refl_ScaleWithCrop")]
        Crop = 0x0001,                                 //заполнять всю форму, обрезать все лишнее.
        [Name("Refl_ByCamSettings")]
        ImageCropSupported = 0x0002,                                     //используются настройки камеры
        /// <summary>
        /// Fills the whole form while keeping the camera's full field of view.
        /// </summary>
        [Name("Refl_ScaleWithField")]
        Field = 0x0004,                                //заполнять всю форму, отображать все поле видимости камеры
        /// <summary>
        /// Fits the picture to its smaller side.
        /// </summary>
        [Name("Refl_ScaleInscribed")]
        FULL_FRAME = 0x0008,                                    //вписать по меньшей стороне
    }
}
