/*
 * Lists the kinds of output-contact controller a device can have; no member has an explicit value,
 * so each equals its position from zero.
 */
namespace Peldatro.Camera
{
    /// <summary>
    /// Тип контроллера выходных контактов
    /// </summary>
    public enum ControllerType
    {
        /// <summary>
        /// Unknown is 0, the value an unset field holds.
        /// </summary>
        Unknown,
        OneChannel,
        OneChannelEmbedded,
        NCS102,
        TwoChannelEmbedded,
        ThreeChannel,
        ThreeChannelNC311P,
        ThreeChannelNC315P,
        ThreeChannelEmbedded,
        Output,
        Digital,
        Embedded,
        Group,
        OneInOneOut,
        Output2,
        OneInTwoOut,
        BDSeriesOut_1,
        BDSeriesOut_2,
        BDSeriesOut_3,
        LPC,
        OneNoOneNc,
        SyrNny,
        SnrCnrNprF,
        SinglePin_EM,
        WithInputPinsW,
        WithInputPinsN,
        WithInputPinsNwiegand,
        Rs485
    }
}
