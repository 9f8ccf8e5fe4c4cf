namespace VisualComponents.TabControlAdvanced
{
    /// <summary>Called immediately before removing a TabStripItem.</summary>
    public delegate void TabStripItemClosingHandler(TabStripItemClosingEventArgs e);
}
