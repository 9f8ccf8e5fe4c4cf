/*
 * Exposes the wait window's caption, read by name through one shared ResourceManager for the
 * WaitFormRes resource set in this assembly.
 */
namespace VisualComponents.WPF.Resources
{
    /// <summary>
    /// Strings of the WPF wait window, from WaitFormRes.resx.
    /// </summary>
    internal static class WaitFormRes
    {
        private static readonly global::System.Resources.ResourceManager resourceManager =
            new global::System.Resources.ResourceManager("VisualComponents.WPF.Resources.WaitFormRes", typeof(WaitFormRes).Assembly);

        internal static string defaultCaption
        {
            // Looked up in the current UI culture.
            get { return resourceManager.GetString("defaultCaption"); }
        }
    }
}
