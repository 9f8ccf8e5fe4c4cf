using System;
using Peldatro.Device.BusinessLogic;

namespace VideoSource
{
    /// <summary>
    /// Flags, each mode one bit, so modes can be combined; None (0) crops nothing.
    /// </summary>
    [Flags]
    public enum ImageCrop
    {
        None = 0,                                           //ничего не обрезается
        /// <summary>
        /// Fills the whole form and crops whatever does not fit.
        /// </summary>
        [Name("Refl_ScaleWithCrop")]
        ScaleWithCrop = 0x0001,                                 //заполнять всю форму, обрезать все лишнее.
        [Name("Refl_ByCamSettings")]
        ByCamSettings = 0x0002,                                     //используются настройки камеры
        /// <summary>
        /// Fills the whole form while keeping the camera's full field of view.
        /// </summary>
        [Name("Refl_ScaleWithField")]
        ScaleWithField = 0x0004,                                //заполнять всю форму, отображать все поле видимости камеры
        /// <summary>
        /// Fits the picture to its smaller side.
        /// </summary>
        [Name("Refl_ScaleInscribed")]
        ScaleInscribed = 0x0008,                                    //вписать по меньшей стороне
    }
}
