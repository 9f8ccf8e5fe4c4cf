namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Положение выводимого на изображение текста (Paratext, WatermarkPaste)
    /// </summary>
    public class DisplayText
    {
    }
}
