using Peldatro.CameraStream;

namespace Peldatro.WebSourceView
{
	/// <summary>
	/// Receives each frame a source delivers.
	/// </summary>
	public delegate void CameraEventHandler(object sender, StreamFrame frame);

	/// <summary>
	/// Receives the state changes of a source, with a note telling why.
	/// </summary>
	public delegate void CameraStreamStateChangedHandler(StreamState state, string note);
}
