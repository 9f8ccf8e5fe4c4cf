/*
 * Lists controller types with values 0 through 5 as a serializable enum. Four members carry Name
 * attribute strings; None and SingleChannelNC carry none. None, at 0, is also the value of any
 * field of this type that is never assigned.
 */
using System;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Тип контроллера
    /// </summary>
    [Serializable]
    public enum TypeController
    {
        None = 0,

        [Name("Refl_EmptyChannel")]
        EmptyChannel = 1,

        [Name("Refl_OneChannel")]
        OneChannel = 2,

        [Name("Refl_ThreeChannel")]
        ThreeChannel = 3,

        [Name("Refl_ThreeChannelNC311P")]
        ThreeChannelNC311P = 4,

        SingleChannelNC = 5,
    }
}
