/*
 * Four results a hit test can report: close button, menu glyph, tab item, or none.
 */
namespace VisualComponents.TabControlAdvanced
{
    public enum HitTestResult
    {
        CloseButton,
        MenuGlyph,
        TabItem,
        None
    }
}
