using System;
using VideoSource;
using Peldatro.Camera;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Пустая реализация управлением механикой PTZ.
    /// </summary>
    /// <remarks>
    /// Используется в случае отсутствия механики.
    /// </remarks>
    public class PTZEmpty : IAMPTZ, IDisposable
    {
        #region Члены IAMPTZ
        /// <summary>
        /// Сделать шаг вверх.
        /// </summary>
        public void Up(int speed) { }
        /// <summary>
        /// Сделать шаг вниз.
        /// </summary>
        public void Down(int speed) { }
        /// <summary>
        /// Сделать шаг нлево.
        /// </summary>
        public void Left(int speed) { }
        /// <summary>
        /// Сделать шаг направо.
        /// </summary>
        public void Right(int speed) { }
        /// <summary>
        /// Остановить движение.
        /// </summary>
        public void Stop(){}
        /// <summary>
        /// Остановить движение вверх.
        /// </summary>
        public void StopUp() { }
        /// <summary>
        /// Остановить движение вниз.
        /// </summary>
        public void StopDown() { }
        /// <summary>
        /// Остановить движение влево.
        /// </summary>
        public void StopLeft() { }
        /// <summary>
        /// Остановить движение вправо.
        /// </summary>
        public void StopRight() { }
        /// <summary>
        /// Увеличить зум.
        /// </summary>
        public void ZoomPlus() { }
        /// <summary>
        /// Уменьшить зум.
        /// </summary>
        public void ZoomMinus() { }
        /// <summary>
        /// Диафрагма больше.
        /// </summary>
        public void IrisPlus() { }
        /// <summary>
        /// Диафрагма меньше.
        /// </summary>
        public void IrisMinus() { }
        /// <summary>
        /// Фокус больше.
        /// </summary>
        public void FocusPlus() { }
        /// <summary>
        /// Фокус меньше.
        /// </summary>
        public void FocusMinus() { }
        /// <summary>
        /// Остановить увеличение зума.
        /// </summary>
        public void StopZoomPlus() { }
        /// <summary>
        /// Остановить уменьшение зума.
        /// </summary>
        public void StopZoomMinus() { }
        /// <summary>
        /// Остановить увеличение диафрагмы.
        /// </summary>
        public void StopIrisPlus() { }
        /// <summary>
        /// Остановить уменьшение диафрагмы.
        /// </summary>
        public void StopIrisMinus() { }
        /// <summary>
        /// Остановить увеличение фокуса.
        /// </summary>
        public void StopFocusPlus() { }
        /// <summary>
        /// Остановить уменьшение фокуса.
        /// </summary>
        public void StopFocusMinus() { }
        /// <summary>
        /// Включить щетку.
        /// </summary>
        public void BrushOn() { }
        /// <summary>
        /// Выключить щетку.
        /// </summary>
        public void BrushOff() { }
        /// <summary>
        /// Включить прожектор.
        /// </summary>
        public void LampOn() { }
        /// <summary>
        /// Выключить прожектор.
        /// </summary>
        public void LampOff() { }
        /// <summary>
        /// Фокусировать по объекту.
        /// </summary>
        public void AutoFocus() { }
        /// <summary>
        /// Зафиксировать параметры сцены.
        /// </summary>
        /// <param name="id">Номер параметра сцены</param>
        public void FixedPreset(int id) { }
        /// <summary>
        /// Удалить параметры сцены.
        /// </summary>
        /// <param name="id">Номер параметра сцены</param>
        public void RemovePreset(int id) { }
        /// <summary>
        /// Выставить параметры сцены.
        /// </summary>
        /// <param name="id">Номер параметра сцены</param>
        public void GoToPreset(int id) { }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
