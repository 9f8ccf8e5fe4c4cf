/*
 * Declares the delegate signatures for IP-assignment completion and progress events, plus the
 * states an assignment reports.
 */
using System.ComponentModel;

namespace Peldatro.Camera
{

    public delegate void AssignIPCompletedEventHandler(object sender, AsyncCompletedEventArgs e);
    public delegate void AssignIPProgressEventHandler(object sender, AssignIPProgressChangedArgs e);

    public enum AssignState
    {
        Started,
        Error,
        Success
    }


}
