/*
 * Lists the icon choices for an intercom panel: none, incoming call, missed call.
 */
using System.Windows.Forms;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Settings;

namespace Peldatro.Intercom.Controls
{
	public enum IntercomPanelIcon
	{
		None,
		IncomingCall,
		MissedCall
	}
}
