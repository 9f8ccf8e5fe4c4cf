namespace Schedule
{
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
                    resourceMan = new System.Resources.ResourceManager("Schedule.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Dayofweek
        {
            get { return ResourceManager.GetString("Dayofweek", resourceCulture); }
        }

        internal static string Monday
        {
            get { return ResourceManager.GetString("Monday", resourceCulture); }
        }

        internal static string Tuesday
        {
            get { return ResourceManager.GetString("Tuesday", resourceCulture); }
        }

        internal static string Wednesday
        {
            get { return ResourceManager.GetString("Wednesday", resourceCulture); }
        }

        internal static string Thursday
        {
            get { return ResourceManager.GetString("Thursday", resourceCulture); }
        }

        internal static string Friday
        {
            get { return ResourceManager.GetString("Friday", resourceCulture); }
        }

        internal static string Saturday
        {
            get { return ResourceManager.GetString("Saturday", resourceCulture); }
        }

        internal static string Sunday
        {
            get { return ResourceManager.GetString("Sunday", resourceCulture); }
        }

        internal static string Create
        {
            get { return ResourceManager.GetString("Create", resourceCulture); }
        }

        internal static string Paste
        {
            get { return ResourceManager.GetString("Paste", resourceCulture); }
        }

        internal static string IntervalsNoIntersect
        {
            get { return ResourceManager.GetString("IntervalsNoIntersect", resourceCulture); }
        }

        internal static string Error
        {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }
    }
}
