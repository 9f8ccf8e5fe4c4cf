namespace Peldatro.BSeries.Forms.Controls.OutputContactControl
{
    /// <summary>
    /// Изображения типов выходного контакта (OutputContactControl).
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("Peldatro.BSeries.Forms.Controls.OutputContactControl.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap TypeContactPictuteBox_Alarm
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TypeContactPictuteBox_Alarm", resourceCulture); }
        }

        internal static System.Drawing.Bitmap TypeContactPictuteBox_Barrier
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TypeContactPictuteBox_Barrier", resourceCulture); }
        }

        internal static System.Drawing.Bitmap TypeContactPictuteBox_Gate
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TypeContactPictuteBox_Gate", resourceCulture); }
        }

        internal static System.Drawing.Bitmap TypeContactPictuteBox_Key
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TypeContactPictuteBox_Key", resourceCulture); }
        }

        internal static System.Drawing.Bitmap TypeContactPictuteBox_Lamp
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TypeContactPictuteBox_Lamp", resourceCulture); }
        }
    }
}
