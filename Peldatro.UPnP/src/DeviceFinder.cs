using System;

using UPNPLib;

namespace Peldatro.UPnP
{
    #region DeviceFinder class
    //==========================
    // Device finder(search engine) class. This class will asynchronously
    // search for UPnP devices of the type specified in the contructors
    // IUPnPDeviceFinderCallback with the delegates provided.
    //==========================
    class DeviceFinder : IUPnPDeviceFinderCallback, IDisposable
    {
        // Delegates to call when device events occur.
        public delegate void DeviceAddedEventHandler(UPNPLib.UPnPDevice addedDevice);
        public delegate void DeviceRemovedEventHandler(string sUDN);
        public delegate void SearchCompletedEventHandler();
        // Define the events for this class.
        public event DeviceAddedEventHandler DeviceAdded;
        public event DeviceRemovedEventHandler DeviceRemoved;
        public event SearchCompletedEventHandler SearchCompleted;

        /// <summary>
        /// Used only by AsyncStart. SyncFind takes its device type as an argument instead.
        /// </summary>
        private string deviceType;
        
        private UPnPDeviceFinderClass finder = new UPnPDeviceFinderClass();   // the actual COM UPnP DeviceFinder object
                                                              
        /// <summary>
        /// -1 means no async search was started, and Dispose then has nothing to cancel.
        /// </summary>
        private int searchId = -1; // the ID for the current async search attempt

        public DeviceFinder()
        {
            // Root devices of every type, used when no type is given.
            this.deviceType = "upnp:rootdevice";
        }
        public DeviceFinder(string deviceType)
        {
            this.deviceType = deviceType;
        }

        /// <summary>
        /// Get the list of UPnP devices are recognized on the network
        /// </summary>
        /// <returns>the list of UPnP devices</returns>
        public UPNPLib.UPnPDevices SyncFind(string deviceType)
        {
            // Blocks until the synchronous search ends and returns every device found.
            return finder.FindByType(deviceType, 0);
        }
        /// <summary>
        /// The asynchronous search device
        /// </summary>
        public void AsyncStart()
        {
            // This object is passed as the callback. The COM finder then reports results through
            // the interface methods below, with searchId as lFindData.
            searchId = finder.CreateAsyncFind(deviceType, 0, this);
            finder.StartAsyncFind(searchId);
        }

        #region IUPnPDeviceFinderCallback methods
        /// <summary>
        /// Handler exceptions are wrapped in CallbackExecException. A normal return gives 0 to the
        /// COM caller.
        /// </summary>
        int IUPnPDeviceFinderCallback.DeviceAdded(int lFindData,
                                                  IUPnPDevice pDevice)
        {
            try
            {
                // Device found, forward it to the client.
                if (DeviceAdded != null)
                    DeviceAdded((UPNPLib.UPnPDevice)pDevice);
            }
            catch (Exception ex)
            {
                throw new CallbackExecException(ex);
            }
            return 0;
        }
        int IUPnPDeviceFinderCallback.DeviceRemoved(int lFindData,
                                                    string bstrUDN)
        {
            try
            {
                // Device removed, forward it to the client.
                if (DeviceRemoved != null)
                    DeviceRemoved(bstrUDN);
            }
            catch (Exception ex)
            {
                throw new CallbackExecException(ex);
            }
            return 0;
        }
        int IUPnPDeviceFinderCallback.SearchComplete(int lFindData)
        {
            try
            {
                // True for SearchComplete being called.
                if (SearchCompleted != null)
                    SearchCompleted();
            }
            catch (Exception ex)
            {
                throw new CallbackExecException(ex);
            }
            return 0;
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // Stop the async finder if it is still running.
            if (searchId != -1)
                finder.CancelAsyncFind(searchId);
        }
        #endregion
    }
    #endregion DeviceFinder class
}
