/*
 * In CameraFinder, AsyncFind reports each matching camera through CameraAdded and ends with
 * CameraSearchCompleted. SyncFind blocks for up to its timeout and returns the cameras collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Peldatro.UPnP
{
    public delegate void CameraAddedEventHandler(UPnPDeviceInfo camera);
    public delegate void CameraSearchCompletedEventHandler();

    /// <summary>
    /// Camera search over UPnP.
    /// </summary>
    public interface IUPnPCameraFinder
    {
        event CameraAddedEventHandler CameraAdded;
        event CameraSearchCompletedEventHandler CameraSearchCompleted;
        void AsyncFind(List<string> modelNumbers, bool isOnlyOur, uint oneSearchTimeOut, Action endFindEvent);
        ArrayList SyncFind(List<string> modelNumbers, int oneSearchTimeOut);
    }
}
