namespace VisualComponents.TabControlAdvanced
{
    /// <summary>Called when a new item is added, removed, or any of its properties change.</summary>
    public delegate void TabStripItemChangedHandler(TabStripItemChangedEventArgs e);
}
