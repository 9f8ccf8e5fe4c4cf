namespace VideoSource {
    /// <summary>
    /// Left and Right seek relative to the current position; Absolute seeks to a fixed point.
    /// </summary>
    public enum PositionSeekType {
        Left = 0,
        Right = 1,
        Absolute = 2
    }
}
