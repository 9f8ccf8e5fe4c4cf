/*
 * Marker interface fixing IDeviceAlarm to PersonPassEventArgs; adds no members.
 */
namespace Peldatro.Camera
{
    public interface IPersonPassAlarm : IDeviceAlarm<PersonPassEventArgs>
    {
    }
}
