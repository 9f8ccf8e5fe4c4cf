/*
 * Lists the application commands. Most values carry a Group attribute whose string places them in
 * the common, view-selection or selected-device group. Values are numbered implicitly from zero in
 * declaration order, so inserting a member shifts the number of every member after it.
 */
using Peldatro.HotKeysManagement;
using RenveBex.Resources;

namespace RenveBex
{
    public enum IpvCommands
    {
        /// <summary>
        /// Value 0 and the enum's default; it has no group.
        /// </summary>
        None,
        [Group("gCommon")]
        FullScreen,
        [Group("gCommon")]
        Help,
        [Group("gCommon")]
        CloseCurrentWindow,

        [Group("gVideoMods")]
        SelectUserView,
        [Group("gVideoMods")]
        SelectView1,
        [Group("gVideoMods")]
        SelectView2,
        [Group("gVideoMods")]
        SelectView3,
        [Group("gVideoMods")]
        SelectView4,
        [Group("gVideoMods")]
        SelectView5,
        [Group("gVideoMods")]
        SelectView6,
        [Group("gVideoMods")]
        SelectView7,
        [Group("gVideoMods")]
        SelectView8,
        [Group("gVideoMods")]
        SelectView9,
        /// <summary>
        /// Declared after SelectView9, so its number is higher than SelectView9's.
        /// </summary>
        [Group("gVideoMods")]
        SelectView0,

        [Group("gSelectedDevice")]
        PtzLeft,
        [Group("gSelectedDevice")]
        PtzRight,
        [Group("gSelectedDevice")]
        PtzUp,
        [Group("gSelectedDevice")]
        PtzDown,
        [Group("gSelectedDevice")]
        PtzIncSpeed,
        [Group("gSelectedDevice")]
        PtzDecSpeed,
        [Group("gSelectedDevice")]
        TriggerIntercomContact1,
        [Group("gSelectedDevice")]
        TriggerIntercomContact2,
        [Group("gSelectedDevice")]
        TriggerIntercomContact3,
        [Group("gSelectedDevice")]
        StartStopIntercomConversation,
        /// <summary>
        /// These three values carry no Group attribute, unlike the intercom triggers above.
        /// </summary>
        SeparateDeviceContact1,
        SeparateDeviceContact2,
        SeparateDeviceContact3,
    }
}
