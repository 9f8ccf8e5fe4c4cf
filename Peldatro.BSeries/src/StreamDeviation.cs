
/*
 * Allowed stream deviation, either adaptive or 10 to 50 percent. Numbering starts at 1, so
 * Percent10 is 2 and Percent50 is 6.
 */
namespace Peldatro.BSeries
{
    public enum StreamDeviation
    {
        [Name("Refl_Adaptively")]
        Adaptively = 1,
        [Name("Refl_Percent10")]
        Percent10,
        [Name("Refl_Percent20")]
        Percent20,
        [Name("Refl_Percent30")]
        Percent30,
        [Name("Refl_Percent40")]
        Percent40,
        [Name("Refl_Percent50")]
        Percent50
    }
}
