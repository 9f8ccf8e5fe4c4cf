namespace RenveBex.Resources
{
    using System.Reflection;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ShortCutsNames
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ShortCutsNames()
        {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenveBex.Resources.ShortCutsNames", typeof(ShortCutsNames).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        public static string CloseCurrentWindow
        {
            get
            {
                return ResourceManager.GetString("CloseCurrentWindow", resourceCulture);
            }
        }
        
        public static string FullScreen
        {
            get
            {
                return ResourceManager.GetString("FullScreen", resourceCulture);
            }
        }
        
        public static string gCommon
        {
            get
            {
                return ResourceManager.GetString("gCommon", resourceCulture);
            }
        }
        
        public static string gSelectedDevice
        {
            get
            {
                return ResourceManager.GetString("gSelectedDevice", resourceCulture);
            }
        }
        
        public static string gSelectedIntercom
        {
            get
            {
                return ResourceManager.GetString("gSelectedIntercom", resourceCulture);
            }
        }
        
        public static string gVideoMods
        {
            get
            {
                return ResourceManager.GetString("gVideoMods", resourceCulture);
            }
        }
        
        public static string Help
        {
            get
            {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        public static string PtzDecSpeed
        {
            get
            {
                return ResourceManager.GetString("PtzDecSpeed", resourceCulture);
            }
        }
        
        public static string PtzDown
        {
            get
            {
                return ResourceManager.GetString("PtzDown", resourceCulture);
            }
        }
        
        public static string PtzIncSpeed
        {
            get
            {
                return ResourceManager.GetString("PtzIncSpeed", resourceCulture);
            }
        }
        
        public static string PtzLeft
        {
            get
            {
                return ResourceManager.GetString("PtzLeft", resourceCulture);
            }
        }
        
        public static string PtzRight
        {
            get
            {
                return ResourceManager.GetString("PtzRight", resourceCulture);
            }
        }
        
        public static string PtzUp
        {
            get
            {
                return ResourceManager.GetString("PtzUp", resourceCulture);
            }
        }
        
        public static string SelectUserView
        {
            get
            {
                return ResourceManager.GetString("SelectUserView", resourceCulture);
            }
        }
        
        public static string SelectView
        {
            get
            {
                return ResourceManager.GetString("SelectView", resourceCulture);
            }
        }
        
        public static string SelectViewCh
        {
            get
            {
                return ResourceManager.GetString("SelectViewCh", resourceCulture);
            }
        }
        
        public static string SeparateDeviceContact
        {
            get
            {
                return ResourceManager.GetString("SeparateDeviceContact", resourceCulture);
            }
        }
        
        public static string StartStopIntercomConversation
        {
            get
            {
                return ResourceManager.GetString("StartStopIntercomConversation", resourceCulture);
            }
        }
        
        public static string TriggerIntercomContact
        {
            get
            {
                return ResourceManager.GetString("TriggerIntercomContact", resourceCulture);
            }
        }
    }
}
