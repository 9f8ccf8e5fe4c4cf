/*
 * Selects the main or the alternative stream.
 */
namespace Peldatro.BSeries
{
    public enum StreamType
    {
        Main,
        Alternative
    }
}
