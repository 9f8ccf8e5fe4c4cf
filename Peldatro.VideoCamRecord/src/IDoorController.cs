/*
 * Defines a contract with one argument-free command, OpenDoor, that returns nothing.
 */
namespace Peldatro.VideoCamRecord
{
    public interface IDoorController
    {
        void OpenDoor();
    }
}
