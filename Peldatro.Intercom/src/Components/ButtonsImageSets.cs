namespace Peldatro.Intercom.Components
{
    /// <summary>
    /// Named sets of button images for overwrite defaults
    /// </summary>
    public enum ButtonsImageSets
    {
        /// <summary>
        /// The order of the members sets their values 0 to 5, so reordering changes them.
        /// </summary>
        Open, Alarm, Barrier, Gate, Light, Talk
    }
}
