namespace Schedule
{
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
                    resourceMan = new System.Resources.ResourceManager("Schedule.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap scale
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("scale", resourceCulture); }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
        internal class Messages
        {
            private static System.Resources.ResourceManager resourceMan;
            private static System.Globalization.CultureInfo resourceCulture;

            internal Messages()
            {
            }

            internal static System.Resources.ResourceManager ResourceManager
            {
                get
                {
                    if (object.ReferenceEquals(resourceMan, null))
                    {
                        resourceMan = new System.Resources.ResourceManager("Schedule.Resources.Messages", typeof(Messages).Assembly);
                    }
                    return resourceMan;
                }
            }

            internal static System.Globalization.CultureInfo Culture
            {
                get { return resourceCulture; }
                set { resourceCulture = value; }
            }

            internal static string Delete
            {
                get { return ResourceManager.GetString("Delete", resourceCulture); }
            }

            internal static string Change
            {
                get { return ResourceManager.GetString("Change", resourceCulture); }
            }

            internal static string Copy
            {
                get { return ResourceManager.GetString("Copy", resourceCulture); }
            }

            internal static string RemoveOneIntervalQuestion
            {
                get { return ResourceManager.GetString("RemoveOneIntervalQuestion", resourceCulture); }
            }

            internal static string IntervalRemoveConfirmation
            {
                get { return ResourceManager.GetString("IntervalRemoveConfirmation", resourceCulture); }
            }
        }
    }
}
