namespace Peldatro.Browser
{
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class ErrorMessages
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal ErrorMessages()
        {
        }

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("Peldatro.Browser.ErrorMessages", typeof(ErrorMessages).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string OpenUrlException
        {
            get { return ResourceManager.GetString("OpenUrlException", resourceCulture); }
        }

        internal static string EnumerateBrowsersException
        {
            get { return ResourceManager.GetString("EnumerateBrowsersException", resourceCulture); }
        }
    }
}
