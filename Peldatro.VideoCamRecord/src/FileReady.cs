/*
 * Declares the handler signature for events carrying a sender and FileReadyArgs.
 */
namespace Peldatro.VideoCamRecord
{
    public delegate void FileReadyHandler(object sender, FileReadyArgs args);
}
