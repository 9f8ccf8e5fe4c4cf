namespace Peldatro.WaveWrapper
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Messages
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Messages()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Peldatro.WaveWrapper.Messages", typeof(Messages).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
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

        internal static string DefaultDeviceMessage
        {
            get
            {
                return ResourceManager.GetString("DefaultDeviceMessage", resourceCulture);
            }
        }

        internal static string DeviceNotFound
        {
            get
            {
                return ResourceManager.GetString("DeviceNotFound", resourceCulture);
            }
        }

        internal static string Log_InvalidDeviceFallbackToDefaultCapture
        {
            get
            {
                return ResourceManager.GetString("Log_InvalidDeviceFallbackToDefaultCapture", resourceCulture);
            }
        }

        internal static string Log_InvalidDeviceFallbackToDefaultRenderer
        {
            get
            {
                return ResourceManager.GetString("Log_InvalidDeviceFallbackToDefaultRenderer", resourceCulture);
            }
        }

        internal static string Log_InvalidGuidFallbackToDefaultCapture
        {
            get
            {
                return ResourceManager.GetString("Log_InvalidGuidFallbackToDefaultCapture", resourceCulture);
            }
        }

        internal static string Log_InvalidGuidFallbackToDefaultRenderer
        {
            get
            {
                return ResourceManager.GetString("Log_InvalidGuidFallbackToDefaultRenderer", resourceCulture);
            }
        }
    }
}
