/*
 * Five kinds of change reported for a tab, including enabled-state and selection changes.
 */
namespace VisualComponents.TabControlAdvanced
{
    public enum TabControlAdvancedChangeTypes
    {
        Added,
        Removed,
        Changed,
        EnabledChanged,
        SelectionChanged
    }
}
