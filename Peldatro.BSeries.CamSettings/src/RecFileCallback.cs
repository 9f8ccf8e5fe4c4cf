using System;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Обновленная функция обратного вызова файла
    /// </summary>
    public delegate void RecFileCallback(uint dwClientID, IntPtr pRecFile);
}
