using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Peldatro.Core;
using Peldatro.NetworkDeviceInfo;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Camera search function.
    /// </summary>
    public class Searcher : ISearcher
    {
    #region Static fields

        // огранизуем разовый доступ, считаем операции с коллекцией крайне быстрыми
        /// <summary>
        /// Shared access object, handle device collection, indicating the portions of the newly found devices.
        /// </summary>
        private readonly List<DeviceInfo> newPortionDevices = new List<DeviceInfo>();
        /// <summary>
        /// Sync object on start-stop section.
        /// </summary>
        private readonly object startStopSyncObject = new object();
    #endregion

    #region Fields

        /// <summary>
        /// Searcher instance used to find the devices.
        /// </summary>
        private CamsBackgroundSearch searcher;

        /// <summary>
        /// Dispose operation to prevent multiple Dispose calls.
        /// </summary> 
        private bool disposed;

    #endregion

    #region Properties

        /// <summary>
        /// Shows whether searcher is enabled
        /// </summary>
        public bool Enabled
        {
            get
            {
                return (searcher != null);
            }
        }

    #endregion

    #region Methods

        #region Private methods

        /// <summary>
        /// Background searcher_DeviceFound handler.
        /// </summary>
        /// <param name="sender">Object raised an event.</param>
        /// <param name="deviceInfo">Found device.</param>
        void searcher_DeviceFound(object sender, DeviceInfo deviceInfo)
        {
            // The lock guards the list against concurrent ReceiveNewPortionDevices calls. Each
            // device is cloned so that later changes made by the background search do not reach
            // the queued copy.
            lock(newPortionDevices)
            {
                newPortionDevices.Add((DeviceInfo)deviceInfo.Clone());
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Start search with provided search device adding policy.
        /// </summary>
        /// <param name="deviceAddingPolicy">Device adding policy.</param>
        /// <exception cref="System.ObjectDisposedException">Thrown if object has been already disposed.</exception> 
        /// <exception cref="ObjectAlreadyRunningException">Thrown if object is already running.</exception> 
        public void Start(IDeviceAddingPolicy deviceAddingPolicy = null)
        {
            lock(startStopSyncObject)
            {
                if (disposed)
                    throw new ObjectDisposedException(GetType().FullName);

                // A running search must be stopped before it can be started again. Stop clears
                // searcher.
                if (searcher != null)
                    throw new ObjectAlreadyRunningException(GetType().FullName);

                // Lock order is startStopSyncObject first, then newPortionDevices. Dispose takes
                // them in the same order.
                lock (newPortionDevices)
                {
                    newPortionDevices.Clear();
                }

                searcher = new CamsBackgroundSearch(null, false, deviceAddingPolicy);
                searcher.DeviceFound += new SearchEventDelegate(searcher_DeviceFound);
                // Updated devices are queued just like new ones, so one device can show up more
                // than once. SearchController drops such repeats when it adds them.
                searcher.DeviceUpdated += new SearchEventDelegate(searcher_DeviceFound);
                searcher.StartBackgroundSearch();
            }
        }

        /// <summary>
        /// Stop search.
        /// </summary>
        public void Stop()
        {
            lock(startStopSyncObject)
            {
                if (disposed || (searcher == null))
                    return;

                // Обязательно копию!!!!!!!!!!!!!!!!!!!!!!!!!!
                searcher.DeviceFound -= new SearchEventDelegate(searcher_DeviceFound);
                // Removing with a new delegate works because delegate equality compares the target
                // and the method.
                searcher.DeviceUpdated -= new SearchEventDelegate(searcher_DeviceFound);
                // The background search is stopped and disposed on a pool task, so Stop does not
                // block while holding the lock. Enabled reports false at once.
                CamsBackgroundSearch searcherRef = searcher;
                searcher = null;
                Task.Run(() =>
                {
                    try
                    {
                        searcherRef.StopBackgroundSearch();
                        searcherRef.Dispose();
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Receive new portion of found device that still were not acknowledged.
        /// </summary>
        /// <returns>New group of found devices</returns>
        public List<DeviceInfo> ReceiveNewPortionDevices()
        {
            List<DeviceInfo> result = new List<DeviceInfo>();

            lock(newPortionDevices)
            {
                result.AddRange(newPortionDevices);
                newPortionDevices.Clear();
            }

            return result;
        }

        /// <summary>
        /// Disposes resources that are being instantiated with this class.
        /// </summary>
        public void Dispose()
        {
            lock(startStopSyncObject)
            {
                if (disposed)
                    return;

                // Stop takes startStopSyncObject again. This is allowed because Monitor locks are
                // reentrant on the same thread.
                if (searcher != null)
                    Stop();

                lock (newPortionDevices)
                {
                    newPortionDevices.Clear();
                }
                disposed = true;
            }
        }

        #endregion

    #endregion
    }
}
