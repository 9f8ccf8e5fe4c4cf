/*
 * Lists the serial port kinds RS-485 and RS-232, with None as 0.
 */
namespace VideoSource {
    public enum PortType {
        None = 0,
        RS485 = 1,
        RS232 = 2
    }
}
