
/*
 * Encoder mode choices, each tagged with a Name attribute key.
 */
namespace Peldatro.BSeries
{
    public enum EncoderMode
    {
        [Name("Refl_Quality")]
        Quality,
        [Name("Refl_Speed")]
        Speed
    }
}
