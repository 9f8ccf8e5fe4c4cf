namespace Peldatro.CameraStream
{
    /// <summary>
    /// Состояние потока
    /// </summary>
    public enum StreamState
    {
        Starting = 0,
        Started = 1,
        Stopped = 2,
        Undefined = 3,
        Changed = 4,
        NoData = 5,
        /// <summary>the source ended by itself: lost video or a broken connection</summary>
        Error = 6
    }
}
