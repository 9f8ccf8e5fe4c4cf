namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Делегат обработкия события изменения состояния записчика/реистратора данных
    /// </summary>
    /// <param name="sender">Записчик/регистратор данных, изменивший своё состояние</param>
    /// <param name="args">Состояние записчика/реистратора данных</param>
    public delegate void RecorderStateChangedHandler(IRecorder sender, RecorderStateArgs args);
}
