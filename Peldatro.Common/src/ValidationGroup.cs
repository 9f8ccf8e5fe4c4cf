namespace Peldatro.Unsorted
{
    /// <summary>
    /// Which naming rules <see cref="UserInputValidator"/> applies.
    /// </summary>
    public enum ValidationGroup
    {
        GroupName,
        DeviceName,
        IntercomName
    }
}
