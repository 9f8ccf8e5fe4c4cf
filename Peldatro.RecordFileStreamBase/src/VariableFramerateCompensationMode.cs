/*
 * Variable frame rate compensation choice: none, by frame time, or by timestamp.
 */
namespace Peldatro.RecordFileStreamBase {
    public enum VariableFramerateCompensationMode {
        None = 0,
        FrameTime = 1,
        FrameTimestamp = 2
    }
}
