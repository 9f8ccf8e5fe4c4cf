/*
 * Defines a parameterless callback with no return value for finished tasks.
 */
namespace Peldatro.Intercom.Forms
{
    public delegate void TaskFinishedDelegate();
}
