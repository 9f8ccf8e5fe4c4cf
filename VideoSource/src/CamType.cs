namespace VideoSource
{
    #region Enum describing the camera type

    /// <summary>
    /// The values are explicit and not in list order. Keep the existing numbers and add new types
    /// at the end.
    /// </summary>
    public enum CamType
    {
        /// <summary>
        /// B series camera type.
        /// </summary>
        BSeries = 0,

        /// <summary>
        /// N series camera type.
        /// </summary>
        NSeries = 1,

        /// <summary>
        /// BD series camera type.
        /// </summary>
        BDSeries = 2,

        /// <summary>
        /// No Peldatro camera or not connected.
        /// </summary>
        Unknown = 3,

        /// <summary>
        /// DS/BS series camera type.
        /// </summary>
        BSSeries = 4,

        /// <summary>
        /// Network Video Recorder.
        /// </summary>
        NVR = 5,


        /// <summary>
        /// Sv series camera type.
        /// </summary>
        Peldatro_SV_SERIES = 6,


        /// <summary>
        /// AT series camera type.
        /// </summary>
        ATSeries = 7,


        /// <summary>
        /// SM series camera type.
        /// </summary>
        SM_Series = 8,


        /// <summary>
        /// RK series camera type.
        /// </summary>
        RKSeries = 9
    }
    #endregion
}
