using System.Collections.Generic;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Прогресс поиска записей на одной из камер (AsyncFileLoader.Progress)
    /// </summary>
    public delegate void ProgressHandler(AsyncFileLoader sender, AsyncFileLoaderProgressArgs args);

    /// <summary>
    /// Поиск записей по всем камерам завершен (AsyncFileLoader.Complete)
    /// </summary>
    public delegate void CompleteHandler(AsyncFileLoader sender, List<CameraRecordList> args);
}
