using System;

namespace VideoSource
{
    /// <summary>
    /// Flags, so several states can be combined; None is zero and means no state is set.
    /// </summary>
    [Flags]
    public enum VideoStreamDisplayState
    {
        None = 0x0000,
        //Всегда отображать
        [Name("Refl_DisplayAllways")]
        Stretch = 0x0001,
        //Отображать по умолчанию
        //то есть так, как на камере настроено или захочет настроить пользователь
        [Name("Refl_ByCamSettings")]
        Enable = 0x0002,
        //Не отображать
        [Name("Refl_DontDisplay")]
        Resize = 0x0004
    }
}
