/*
 * Marker interface fixing IDeviceAlarm to AlarmStatusChangedArgs; adds no members.
 */
namespace Peldatro.Camera
{
    public interface IGeneralAlarm : IDeviceAlarm<AlarmStatusChangedArgs>
    {
    }
}
