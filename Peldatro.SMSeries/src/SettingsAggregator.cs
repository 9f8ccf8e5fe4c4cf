/*
 * Groups one set of system options, one set of network settings and a list of user options. The
 * constructor makes each of them non-null, with five users already present.
 */
using System.Collections.Generic;
using VideoSource;

namespace Peldatro.SMSeries
{
    /// <summary>
    /// 1) <see cref="SysOptions"/>.
    /// 2) <see cref="NetworkSettings"/>.
    /// 3) <see cref="UserOptions"/>.
    /// </summary>
    public class SettingsAggregator
    {
        public SysOptions SysOptions { get; set; }
        public NetworkSettings NetworkSettings { get; set; }
        public List<UserOptions> UserOptions { get; set; }

        public SettingsAggregator()
        {
            SysOptions = new SysOptions();
            NetworkSettings = new NetworkSettings();
            // Five user slots are created up front, each marked as not deletable, and the list
            // capacity matches that count.
            UserOptions = new List<UserOptions>(5)
            {
                new UserOptions {CanBeDeleted = false},
                new UserOptions {CanBeDeleted = false},
                new UserOptions {CanBeDeleted = false},
                new UserOptions {CanBeDeleted = false},
                new UserOptions {CanBeDeleted = false}
            };
        }
    }
}
