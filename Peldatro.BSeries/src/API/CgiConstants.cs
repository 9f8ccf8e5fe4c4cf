/*
 * Composite format strings for camera CGI URLs. Slot {0} is the host and {1} the CGI script name,
 * followed by action, user, password and channel slots in the order shown. The Safe variants have
 * no user or pwd query parameters.
 */
namespace Peldatro.BSeries.API
{

    public static class CgiConstants
    {
        public const string PathWithChannelAndAction = "http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}";
        public const string PathWithAction = "http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}";
        public const string PathWithChannel = "http://{0}/cgi-bin/{1}?user={2}&pwd={3}&channel={4}";
        public const string Path = "http://{0}/cgi-bin/{1}?user={2}&pwd={3}";
        public const string SimplePath = "http://{0}/cgi-bin/{1}";

        public const string PathWithChannelAndActionSafe = "http://{0}/cgi-bin/{1}?action={2}&channel={3}";
        public const string PathWithActionSafe = "http://{0}/cgi-bin/{1}?action={2}";
        public const string PathWithChannelSafe = "http://{0}/cgi-bin/{1}?channel={2}";
        public const string PathSimpleSafe = "http://{0}/cgi-bin/{1}";
    }
}
