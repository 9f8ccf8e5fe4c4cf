/*
 * Minimal command contract: a single parameterless Run method with no result.
 */
namespace Peldatro.VideoCamRecord.TaskIO
{
    public interface ITaskAction
    {
        void Run();
    }
}
