namespace Peldatro.Intercom.EventManagement
{
    /// <summary>
    /// An event that the intercom list shows as an icon on the panel of its source.
    /// </summary>
    public interface IIntercomListEvent
    {
    }
}
