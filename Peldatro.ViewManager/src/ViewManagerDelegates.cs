/*
 * Declares the delegate types that view-manager events use to report changes, each passing the old
 * and new value: a monitor's view list, the selected camera, and the displayed camera connections,
 * plus monitor creation and disposal.
 */
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.ComponentModel;
using System.Windows.Forms;

using DBManager;

using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.Player;
using Peldatro.Core;
using Peldatro.VideoDisplay;
using Peldatro.AudioVideoFormats;

using Peldatro.ViewManager.UserGrid.Core;

namespace Peldatro.ViewManager
{
    public delegate void CurViewListChangedHandler(int monitorNum, ViewList oldViewList, ViewList newViewList);
    /// <summary>
    /// The CancelEventArgs carries a Cancel flag that handlers can set while the camera change is
    /// being reported.
    /// </summary>
    public delegate void SelectedCameraChangedHandler(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args);
    public delegate void DisposeEventHandler();
    public delegate void MonitorCreatedHandler(Monitor newMonitor);

    public delegate void DisplayedConnectionListChangedHandler(List<CamConnection> oldConnectionList,
                                                               List<CamConnection> newConnectionList);
}
