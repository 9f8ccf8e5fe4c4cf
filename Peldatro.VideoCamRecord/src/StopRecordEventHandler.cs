namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Обработчик событий остановки записи видео потока записи с IP камер
    /// </summary>
    /// <param name="sender">Объект, отправивший событие</param>
    /// <param name="e">
    /// Данные по остановке записи видеопотока записи с IP камер
    /// </param>
    public delegate void StopRecordEventHandler(object sender, StopRecordEventArgs e);
}
