/*
 * Defines record attributes as consecutive integers counting up from None at zero.
 */
namespace Peldatro.Intercom.Recording
{
    public enum RecordAttributes
    {
        None = 0,
        AnsweredCall = 1,
        MissedCall = 2,
        ByUser = 3,
        SDCard = 4
    }
}
