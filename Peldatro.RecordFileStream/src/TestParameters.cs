/*
 * Holds settings for test runs, with -1 as the default for stream start, byte limit and timeout,
 * and 0 for part number.
 */
namespace Peldatro.RecordFileStream
{
    public class TestParameters
    {
        public long StreamBegin { get; set; }

        public int PartNumber { get; set; }

        public int ByteLimitBeforeInterruption { get; set; }

        public int TimeoutBeforeInterruption { get; set; }

        public TestParameters()
        {
            StreamBegin = -1;
            PartNumber = 0;
            ByteLimitBeforeInterruption = -1;
            TimeoutBeforeInterruption = -1;
        }
    }
}
