
/*
 * Lists bitrate control modes, numbered implicitly 0 to 2, each tagged with an identical display
 * name.
 */
namespace VideoSource {
    public enum RateControl {
        [Name("VBR")]
        VBR,
        [Name("CBR")]
        CBR,
        [Name("LBR")]
        LBR
    }
}
