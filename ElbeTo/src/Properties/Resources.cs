/*
 * Exposes the program's embedded images through a ResourceManager created on first use. With
 * Culture left null, lookups use the current UI culture. info_16 casts the stored object to
 * Bitmap, so a missing entry yields null.
 */
namespace ElbeTo.Properties
{
    /// <summary>Изображения программы (Resources.resx).</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The null check takes no lock, so two threads may each create a manager, and both
                // load the same resources.
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("ElbeTo.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap info_16
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("info_16", resourceCulture); }
        }
    }
}
