
/*
 * Stream quality levels from Best down to Low, numbered 0 to 5, each with a Name key.
 */
namespace Peldatro.BSeries
{
    public enum StreamQuality
    {
        [Name("Refl_Best")]
        Best,
        [Name("Refl_Great")]
        Great,
        [Name("Refl_Good")]
        Good,
        [Name("Refl_Standart")]
        Standart,
        [Name("Refl_Average")]
        Average,
        [Name("Refl_Low")]
        Low
    }
}
