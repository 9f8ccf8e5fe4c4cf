namespace VideoSource {
    /// <summary>
    /// Play is 0, so a zeroed status reads as playing rather than stopped.
    /// </summary>
    public enum PlayerStatus {
        Stop = 1,
        Play = 0,
        Pause = 2,
        /// <summary>
        /// The player was disposed and cannot be started again.
        /// </summary>
        Disposed = 3
    }
}
