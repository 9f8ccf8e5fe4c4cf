namespace Peldatro.Camera
{
    /// <summary>
    /// Формат файла записи
    /// </summary>
    public enum ContainerFormat
    {
        Avi,
        Dravinia,
        MP6,
        MP4
    }
}
