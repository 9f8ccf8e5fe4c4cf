namespace VideoSource {
    /// <summary>
    /// Started is 0, so a zeroed status reads as started rather than stopped.
    /// </summary>
    public enum PlayerStatus {
        Player_Stoped = 1,
        Player_Started = 0,
        Player_Paused = 2
    }
}
