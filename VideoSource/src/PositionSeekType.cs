namespace VideoSource {
    /// <summary>
    /// Previous and After seek relative to the current position; KeyFrame seeks to a fixed point.
    /// </summary>
    public enum PositionSeekType {
        Previous = 0,
        After = 1,
        KeyFrame = 2
    }
}
