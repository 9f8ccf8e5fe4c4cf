using Peldatro.Camera;
using Peldatro.Net.DeviceRequests;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Коды управления поворотным устройством (повороткой).
    /// </summary>
    internal enum PTZDeviceCommandCode
    {
        Stop = 0,
        Up = 1,
        Down = 2,
        Left = 3,
        Right = 4,
        TopRight = 5,
        TopLeft = 6,
        BottomRight = 7,
        BottomLeft = 8,
        ZoomIn = 32,
        ZoomOut = 33,
        FocusNear = 34,
        FocusFar = 35,
        IrisClose = 36,
        IrisOpen = 37,
        ZoomAuto = 48,
        FocusAuto = 49,
        IrisAuto = 50,
        PresetPointSet = 64, //Данная функция позволяет запоминать положение ПТЗ камеры по маякам. Доступны до 254 маяков.
        PresetPointClear = 65,
        PresetPointGoto = 66, //Команда позиционирования ПТЗ камеры по сохранённому рансее маяку.
        PresetTourRun = 70,
        PresetTourStop = 71,
        PresetTourSet = 72,
        PresetTourAdd = 73,
        PresetTourClear = 74, //Очистить Тур.
        PresetTourGet = 75, //Получить состав Тура.
        SetPosition = 76, //Позиционировать ПТЗ на заданную позицию. (расчёт параметра data)
        GetPosition = 77, //Запросить текущую позицию ПТЗ. (data = 0) Возвращается набор параметров (прим. pan=5550,tilt=1000,zoom=500,even=99).
        Set3DPositioning = 78, //Позиционировать ПТЗ на заданную 3D позицию. (расчёт параметра data) 
        AutoPanOn = 80,
        AutoPanOff = 81,
        ZoneScanOn = 82,
        ZoneScanOff = 83, //Выключить функцию "Обход по секторам".
        LightOn = 84, //Включить подсветку
        LightOff = 85, //Выключить подсветку
        FlipOn = 128, //Включить зеркалирование 180.
        FlipOff = 129, //Выключить зеркалирование 180.
        RemoteReset = 130, //Рестарт камеры.
    }
}
