namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Типы тегов FLV
    /// </summary>
    public enum FLVTagTypes : byte
    {
        /// <summary>
        /// Аудио
        /// </summary>
        Audio = 8,
        /// <summary>
        /// Видео
        /// </summary>
        Video = 9,
        /// <summary>
        /// Данные скрипта
        /// </summary>
        ScriptData = 18,
    }
}
