/*
 * Receives a slice of a buffer given by start and length, and returns a uint.
 */
namespace Peldatro.RTP
{
	public delegate uint RawDataReceiveDelegate( byte [] buffer, int start, int length );
}
