/*
 * Declares why audio playback finished (timeout, interrupt, fade-out) and the callback that
 * reports it for a track owner. It also declares the callback signatures for Intercom components:
 * incoming call, connection state, status text, a Bitmap snapshot, output contact state, list
 * visibility with a top offset, separate-window availability and header-icon clicks.
 */
using System.Drawing;
using Peldatro.Camera;
using Peldatro.Intercom.Settings;

namespace Peldatro.Intercom
{
    public enum PlayingFinishedReason
    {
        Timeout,
        Interrupt,
        FadeOut
    }

    public delegate void AudioFilePlayingFinishedHandler(string trackOwner, PlayingFinishedReason reason);
}

namespace Peldatro.Intercom.Components
{
    public delegate void IncomingCallHandler(Intercom sender);

    public delegate void ConnectionStateChangedHandler(Intercom sender, Intercom.ConnectionStates state);

    public delegate void StatusStringChangedHandler(Intercom sender, string status);

    public delegate void GotSnapshotHandler(Intercom sender, Bitmap snapshot);

    /// <summary>
    /// Вызывается при изменении состояния выходного контакта ТСВ
    /// </summary>
    public delegate void OutputContactStateChangedHandler(Intercom sender, OutputContactStateChangedEventArgs e);
	
	public delegate void IntercomListVisibleChangedHandler(bool isVisible, int top);

    public delegate void CanShowInSeparateWindowChangedHandler(bool canShow);

    public delegate void HeaderIconClickedHandler();
}
