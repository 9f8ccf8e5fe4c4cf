namespace VideoSource {
    /// <summary>
    /// Chooses between a single preset and a tour.
    /// </summary>
    public  enum PresetTour {
        preset = 0,
        tour = 1,
        /// <summary>
        /// No preset or tour is used.
        /// </summary>
        NULL = 2
    }
}
