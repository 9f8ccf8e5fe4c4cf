using Peldatro.CameraStream;

namespace Peldatro.VideoCamRecord.FrameBuffer
{
    /// <summary>
    /// Делагат обработчик события, перемещения кадра в/из очереди фрейм буфера
    /// </summary>
    /// <param name="sender">Отправитель</param>
    /// <param name="e">
    /// Собыйтие, содержащее кадр перемещения. В случае добавления события равно
    /// this.Frame. В случае извлечения будет равно this.OldFrame
    /// </param>
    public delegate void FrameMoveEventHandler(object sender, FrameMoveEventArgs e);
}
