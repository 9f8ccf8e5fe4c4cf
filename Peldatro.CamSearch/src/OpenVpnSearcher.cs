/*
 * Finds cameras reachable through an OpenVPN server: the active VPN clients are listed, each
 * client is probed over UPnP on its own pool task, and only clients whose reported model maps to a
 * known camera type are passed to OnDeviceFound. The caller's thread returns from Search at once,
 * and PerformSearch waits for every per-client task before signalling completion. Clients that
 * failed once are remembered as defective by their real address and port, and later searches on
 * the same instance skip them. Failing to read the client list is stored as a fatal error that
 * stops all later searches.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Net;
using System.Threading.Tasks;

using OEMResources;

using Peldatro.OpenVpnManagement;
using Peldatro.UPnP;
using Peldatro.NetworkDeviceInfo;
using Peldatro.CamManager;

using log4net;

using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.CamSearch
{
    public class OpenVpnSearcher : DeviceSearcher
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set when the VPN client list cannot be read; once set, Search returns without starting
        /// any work.
        /// </summary>
        private Exception fatalError;
        /// <summary>
        /// Holds "realAddress:realPort" keys. These lists are changed from the per-client tasks
        /// under a lock on verifiedDevices.
        /// </summary>
        private List<string> defectiveDevices = new List<string>();
        /// <summary>
        /// Its lock also guards defectiveDevices, so one monitor protects both lists. Monitor locks
        /// are reentrant, which lets the Mark methods call the Is methods while already holding it.
        /// </summary>
        private List<string> verifiedDevices = new List<string>();

        public OpenVpnSearcher(DeviceFoundDelegate deviceFindCallback, DeviceSearchCompleteDelegate deviceSearchCompleteCallback, IPAddress[] subnets, bool isSubnetFilteringDisabled = false, IDeviceAddingPolicy deviceAddingPolicy = null)
            : base(deviceFindCallback, deviceSearchCompleteCallback, subnets, isSubnetFilteringDisabled, deviceAddingPolicy)
        {
        }

        public override void Search(uint searchTimeOut)
        {
            // On this early return no search task starts.
            if (fatalError != null)
                return;

            if (log.IsDebugEnabled)
            {
                // Logging failures are swallowed so that they cannot stop a search.
                try {log.DebugFormat(Messages.Log_BeginSearch, MethodBase.GetCurrentMethod().DeclaringType.Name);} catch {}
            }

            // Search returns at once; results arrive through OnDeviceFound and the end through
            // CompletedDeviceSearch.
            Task.Factory.StartNew
            (
                () =>
                {
                    PerformSearch(searchTimeOut);
                }
            );
        }

        protected override void CompletedDeviceSearch()
        {
            if (log.IsDebugEnabled)
            {
                try {log.DebugFormat(Messages.Log_EndSearch, MethodBase.GetCurrentMethod().DeclaringType.Name);} catch {}
            }

            base.CompletedDeviceSearch();
        }

        private void PerformSearch(uint searchTimeOut)
        {
            try
            {
                List<ClientInfo> clients = null;

                try
                {
                    // The manager is disposed right after the client list is read.
                    using (OpenVpnManager openVpnManager = new OpenVpnManager(true, 0, null))
                        clients = openVpnManager.GetActiveClients(false);
                }
                catch (ThreadAbortException)
                {
                    // The outer finally still runs, so CompletedDeviceSearch is called on this
                    // path too.
                    return;
                }
                catch (Exception ex)
                {
                    // Recording the error makes every later Search call return immediately.
                    fatalError = ex;

                    //Logging
                    if (log.IsInfoEnabled)
                    {
                        try {log.InfoFormat(Messages.Log_VpnSearchConfigFail, ExtensionMethods.UnitedMessage(ex));} catch {}
                    }

                    return;
                }

                //Logging
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Messages.Log_ReceivedDataFromVpnServer, (clients != null) ? clients.Count : 0);
                }

                if (clients != null && clients.Count > 0)
                {
                    List<WaitHandle> waitHandles = new List<WaitHandle>(clients.Count);

                    foreach (ClientInfo clientInfo in clients)
                    {
                        // Clients that failed in an earlier search on this instance, and clients
                        // with no real address and no positive port, are skipped without a task.
                        if (IsDeviceDefective(clientInfo))
                            continue;

                        // Cancellation raises OperationCanceledException here, which the outer
                        // catch swallows before the finally reports completion.
                        disposeTokenSource.Token.ThrowIfCancellationRequested();

                        // There is one event per started task, and the task sets it whether the
                        // probe succeeds or fails.
                        ManualResetEvent endSearchEvent = new ManualResetEvent(false);
                        waitHandles.Add(endSearchEvent);

                        Task.Factory.StartNew
                        (
                            () =>
                            {
                                try
                                {
                                  DeviceInfo deviceInfo = CreateDeviceInfo(searchTimeOut, clientInfo);
                                  if (deviceInfo != null)
                                  {
                                      // The client is marked verified before it is reported, so a
                                      // verified client can never be marked defective afterwards.
                                      MarkDeviceAsVerified(clientInfo);
                                      OnDeviceFound(deviceInfo);
                                  }
                                }
                              catch (ThreadAbortException)
                              {
                                  return;
                              }
                              catch (Exception ex)
                              {
                                  //Logging
                                  try {log.WarnFormat(Messages.Log_DeterminingVpnClientTypeError, clientInfo.address, ExtensionMethods.UnitedMessage(ex));} catch {}

                              }
                              finally
                              {
                                  // Setting the event in finally means the WaitOne loop below can
                                  // always get past this client.
                                  endSearchEvent.Set();
                              }
                            }
                        );
                    }

                    if (waitHandles.Count > 0)
                    {
                        // WaitAll accepts at most 64 handles, so each handle is waited on in turn.
                        for (int i = 0; i < waitHandles.Count; i++)
                            waitHandles[i].WaitOne();
                        // Handles are disposed only after every task has signalled, so no task
                        // sets a disposed event.
                        for (int i = 0; i < waitHandles.Count; i++)
                            waitHandles[i].Dispose();
                        waitHandles.Clear();
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Any other failure is published, and the search still ends normally through the
                // finally.
                ExceptionManager.Publish(new VpnSearchException(ex));
            }
            finally
            {
                try
                {
                    // It should always be called repeated call is ignored
                    CompletedDeviceSearch();
                }
                catch {}
            }
        }

        private DeviceInfo CreateDeviceInfo(uint searchTimeOut, ClientInfo clientInfo)
        {
            DeviceInfo deviceInfo = null;

            if (clientInfo == null)
                throw new ArgumentNullException("clientInfo");

            // A client without a VPN address cannot be probed, so null is returned without marking
            // it defective.
            if (clientInfo.address == null)
            {
                //Logging
                try {log.WarnFormat(Messages.Log_InvalidVpnIpAddress, clientInfo.realAddress);} catch {}

                return null;
            }

            try
            {
                //Trying to get device info via UPnP
                string deviceIpAddress = clientInfo.address.ToString();
                // The first timeout is half the search timeout, so 30000 gives 15000.
                UPnPDeviceInfo upnpDeviceInfo = Peldatro.UPnP.UPnPInformationGetter.GetCameraInfo(deviceIpAddress, (int)(searchTimeOut / 2), 60000, 15000);
                if (upnpDeviceInfo != null)
                {
                    deviceInfo = new DeviceInfo()
                    {
                        AnswererIPAddress = clientInfo.realAddress.ToString(),
                        IPAddress = deviceIpAddress,
                        WebPort = upnpDeviceInfo.WebPort,
                        DataPort = upnpDeviceInfo.WebPort,
                        Model = upnpDeviceInfo.Model,
                        Name = upnpDeviceInfo.Name,
                        MacAddress = upnpDeviceInfo.MacAddress != null ? (byte[])upnpDeviceInfo.MacAddress.Clone() : null,
                    };
                    // The VPN address becomes the main interface, and its type is set to Vpn.
                    deviceInfo.NetworkInterfaces[deviceInfo.MainNetworkInterfaceIndex].Type = ConnectionType.Vpn;

                    // When the camera reports a different IP address, that address is added as a
                    // second, Ethernet interface using the same web port and a copy of the MAC.
                    if (upnpDeviceInfo.IPAddress != deviceIpAddress)
                    {
                        deviceInfo.AddNetworkInterface (new NetworkInterfaceInfo()
                           {
                               Type = ConnectionType.Ethernet,
                               IPAddress = upnpDeviceInfo.IPAddress,
                               HttpPort = upnpDeviceInfo.WebPort,
                               MacAddress = upnpDeviceInfo.MacAddress != null ? (byte[])upnpDeviceInfo.MacAddress.Clone() : null
                           } );
                    }
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Probe failures mark the client defective unless it is already verified.
                MarkDeviceAsDefective(clientInfo);

                //Logging
                try {log.WarnFormat(Messages.Log_DeterminingDeviceModelError, clientInfo.realAddress, clientInfo.address, ExtensionMethods.UnitedMessage(ex));} catch {}
            }

            // A model that cannot be mapped to a camera type also makes the client defective.
            if (deviceInfo != null && !String.IsNullOrEmpty(deviceInfo.Model))
            {
                deviceInfo.Series = Peldatro.CamManager.CamManager.GetCamTypeByModel(deviceInfo.Model);
                if (deviceInfo.Series == VideoSource.CamType.Unknown)
                {
                    MarkDeviceAsDefective(clientInfo);

                    //Logging
                    try {log.WarnFormat(Messages.Log_DeterminingDeviceTypeError, clientInfo.realAddress, deviceInfo.Model);} catch {}
                }
            }

            // Only devices with a known camera type are returned, so an unknown type yields null
            // and nothing is reported.
            return ((deviceInfo != null) && (deviceInfo.Series != VideoSource.CamType.Unknown)) ? deviceInfo : null;
        }

        private bool IsDeviceVerified(ClientInfo clientInfo)
        {
            // A client with a null real address and a port of zero or less counts as both verified
            // and defective. The search loop therefore skips it.
            if ((clientInfo.realAddress == null) && (clientInfo.realPort <= 0))
                return true;

            lock (verifiedDevices)
                return verifiedDevices.Contains(CreateDeviceId(clientInfo));
        }

        private bool IsDeviceDefective(ClientInfo clientInfo)
        {
            if ((clientInfo.realAddress == null) && (clientInfo.realPort <= 0))
                return true;

            lock (verifiedDevices)
                return defectiveDevices.Contains(CreateDeviceId(clientInfo));
        }

        private void MarkDeviceAsVerified(ClientInfo clientInfo)
        {
            lock (verifiedDevices)
            {
                // Re-entering the lock inside IsDeviceVerified keeps the check and the add atomic
                // and prevents duplicate IDs.
                if (IsDeviceVerified(clientInfo))
                    return;

                verifiedDevices.Add(CreateDeviceId(clientInfo));
            }
        }

        private void MarkDeviceAsDefective(ClientInfo clientInfo)
        {
            lock (verifiedDevices)
            {
                // A verified client never moves to the defective list, and each ID is stored at
                // most once.
                if (IsDeviceVerified(clientInfo) || IsDeviceDefective(clientInfo))
                    return;

                defectiveDevices.Add(CreateDeviceId(clientInfo));
            }
        }

        private String CreateDeviceId(ClientInfo clientInfo)
        {
            return String.Format("{0}:{1}", clientInfo.realAddress, clientInfo.realPort);
        }
    }

}
