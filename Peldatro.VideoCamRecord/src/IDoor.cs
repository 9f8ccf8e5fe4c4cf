/*
 * Defines a contract whose only member is the DoorOpened event, using EventHandler.
 */
using System;

namespace Peldatro.VideoCamRecord
{
    public interface IDoor
    {
        event EventHandler DoorOpened;
    }
}
