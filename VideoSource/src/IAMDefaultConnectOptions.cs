/*
 * Declares a single read-write setting holding the default connection string.
 */
namespace VideoSource {
    public interface IAMDefaultConnectOptions {
        ConString DefaultConString { get; set; }
    }
}
