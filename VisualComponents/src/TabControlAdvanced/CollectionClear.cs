/*
 * Delegate signature without parameters, for a whole collection being cleared.
 */
namespace VisualComponents.TabControlAdvanced
{
    public delegate void CollectionClear();
}
