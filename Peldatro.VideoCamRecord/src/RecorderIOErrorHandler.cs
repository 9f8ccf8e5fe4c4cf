namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Делегат обработкия ошибки ввода-вывода на регистраторе
    /// </summary>
    /// <param name="sender">Записчик/регистратор данных, на котором произошла ошибка ввода-вывода</param>
    /// <param name="args">Информация о произшедшей ошибки</param>
    public delegate void RecorderIOErrorHandler(IRecorder sender, RecorderIOErrorArgs args);
}
