/*
 * Holds an adapter count together with the adapter model as settable properties.
 */
namespace Peldatro.Camera
{
    public class CmnOptions
    {
        public int AdaptersCount { get; set; }

        public CmnAdapterModel AdaptersModel { get; set; }
    }
}
