namespace VisualComponents.TabControlAdvanced
{
    /// <summary>
    /// Implemented by tabs that provide a caption.
    /// </summary>
    public interface ICaptionSupport
    {
        /// <summary>
        /// Gets the caption of the current item.
        /// </summary>
        string Caption { get;}
    }
}
