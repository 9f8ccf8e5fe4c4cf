
/*
 * Lists five text overlay colours, each tied by its Name attribute to a key string.
 */
namespace Peldatro.BSeries
{
    //цвет.текст
    public enum ColorTextOverlay
    {
        [Name("Refl_White")]
        White,

        [Name("Refl_Black")]
        Black,

        [Name("Refl_Yellow")]
        Yellow,

        [Name("Refl_Red")]
        Red,

        [Name("Refl_Blue")]
        Blue,
    }
}
