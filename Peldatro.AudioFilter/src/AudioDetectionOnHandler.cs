namespace Peldatro.AudioFilter
{
    /// <summary>
    /// Делегат для дополнительного события (срабатывания тревоги)
    /// </summary>
    /// <param name="sender">объект, инициирующий событие</param>
    /// <param name="args">класс аргументов дополнительного события</param>
    public delegate void AudioDetectionOnHandler(object sender, AudioDetectionOnHandlerArgs args);
}
