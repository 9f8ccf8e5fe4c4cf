/*
 * Lists stream states; Started is value 0, the default for unset fields.
 */
namespace Peldatro.Camera
{
    public enum StreamState
    {
        Started,
        Stoped,
        Undefined
    }
}
