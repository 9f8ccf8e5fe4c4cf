/*
 * Holds a camera together with its network, system and per-user option sets, plus flags marking
 * which parts changed; assigning the user list also selects the entry that matches the camera's
 * login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.Camera;
using VideoSource;

namespace Peldatro.Camera
{
    public class ConnectConfigOptions
    {
        public IAMCamera Camera { get; private set; }
        public IAMNetworkOptions NetworkOptions { get; set; }
        public IAMSysOptions SystemOptions { get; set; }

        private List<UserOptions> userOptions;
        public List<UserOptions> UserOptions
        {
            get { return userOptions; }
            set
            {
                userOptions = value;
                if (userOptions != null && userOptions.Any())
                {
                    // Single throws when no user, or more than one user, matches the login; a null
                    // or empty list leaves CurrentUserOptions as it was.
                    CurrentUserOptions = userOptions.Single(o => o.Username == Camera.conString.login);
                }
            }
        }
        public UserOptions CurrentUserOptions { get; private set; }

        public bool UserOptionsChanged { get; set; }

        public ushort DetectorPort { get; set; }
        public bool DetectorPortChanged { get; set; }

        public bool DhcpChanged { get; set; }

        public ConnectConfigOptions(IAMCamera cam, ushort detectorPort = 0)
        {
            this.Camera = cam;
            DetectorPort = detectorPort;
        }
    }
}
