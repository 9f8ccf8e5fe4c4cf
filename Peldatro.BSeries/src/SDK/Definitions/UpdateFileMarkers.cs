namespace Peldatro.BSeries.SDK.Definitions
{
    /// <summary>
    /// Признак серии устройств в байте 5 метки в конце файла обновления .uot ("HHDV", байт 4, байт 5).
    /// </summary>
    public enum UPDATE_MAGIC_NUMBER : byte
    {
        B_SERIES = 0x42     // 'B', как буквы метки "HHDV"
    }

    /// <summary>
    /// Байт 4 метки в конце файлов обновления .uwe (веб-страницы) и .uoc (ActiveX): зависит ли файл от числа каналов устройства.
    /// </summary>
    public enum IsChanelFile : byte
    {
        NotChanelDependent = 0,
        ChanelDependent = 1
    }
}
