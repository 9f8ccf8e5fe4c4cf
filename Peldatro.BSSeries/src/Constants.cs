/*
 * Holds the URL templates for the device's CGI interface and the multicast search settings read by
 * DeviceFinder. The static fields are not readonly, so assigning one changes it for every later
 * reader.
 */
namespace Peldatro.BSSeries
{
    public abstract class Constants
    {
        /// <summary>
        /// Placeholders: {0} host, {1} CGI name, {2} action, {3} user, {4} password, {5} channel.
        /// </summary>
        public const string PathWithChannel = "http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}";
        public const string PathWithAction = "http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}";
        public const string Path = "http://{0}/cgi-bin/{1}?&user={2}&pwd={3}";

        public static int rtcpSendInterval = 5000;
        public static string multiSearchAddress = "224.188.188.188";
        public static int multiSearchSendPort = 39048;
        public static int multiSearchReceivePort = 30583;
        public static string multiSearchSendText = "SearchServer";
        public static int receiveTimeOut = 20000;
    }
}
