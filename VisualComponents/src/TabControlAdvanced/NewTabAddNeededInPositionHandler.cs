/*
 * Delegate signature carrying only the position at which a new tab is needed.
 */
namespace VisualComponents.TabControlAdvanced
{
    public delegate void NewTabAddNeededInPositionHandler(int position);
}
