/*
 * Holds a default connection string as a plain get/set over a single field.
 */
namespace VideoSource
{
    public class DefaultConnectOptions : IAMDefaultConnectOptions
    {
        ConString defaultConString;
        public ConString DefaultConString
        {
            get { return defaultConString; }
            set { defaultConString = value; }
        }
    }
}
