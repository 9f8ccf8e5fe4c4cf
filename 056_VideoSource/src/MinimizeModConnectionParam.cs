namespace VideoSource
{
    /// <summary>
    /// Ordered from least to most torn down when the window is minimized.
    /// </summary>
    public enum MinimizeModConnectionParam
    {
        KeepAllConnections = 0,
        CloseMediaStream = 1,
        CloseAllConnections = 2,
    }
}
