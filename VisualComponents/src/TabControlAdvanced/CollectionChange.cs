/*
 * Delegate signature for a collection change, passing the affected index and value.
 */
namespace VisualComponents.TabControlAdvanced
{
    public delegate void CollectionChange(int index, object value);
}
