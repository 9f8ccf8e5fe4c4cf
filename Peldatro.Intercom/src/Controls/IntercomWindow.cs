/*
 * Declares three callbacks for extra buttons; each passes the sender and a pin number, plus the
 * new caption, the enabled flag or the image set.
 */
using System.Windows.Forms;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Controls;

namespace Peldatro.Intercom.Controls
{
	public delegate void ExtraButtonCaptionChangedHandler (object sender, int pinNumber, string caption);
	public delegate void ExtraButtonEnabledChangedHandler (object sender, int pinNumber, bool enabled);
	public delegate void ExtraButtonImageSetChangedHandler (object sender, int pinNumber, ButtonsImageSets imageSet);
}
