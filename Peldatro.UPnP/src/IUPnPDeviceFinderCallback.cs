/*
 * Declares the COM callback interface through which the UPnP device finder reports added devices,
 * removed devices and search completion.
 */
using System;
using System.Runtime.InteropServices;

using UPNPLib;

namespace Peldatro.UPnP
{
    #region IUPnPDeviceFinderCallback interface
    [ComVisible(true)]
    [Guid("415A984A-88B3-49F3-92AF-0508BEDF0D6C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    interface IUPnPDeviceFinderCallback
    {
        /// <summary>
        /// PreserveSig makes each int return value the HRESULT itself.
        /// </summary>
        [PreserveSig]
        int DeviceAdded([In] int lFindData,
            [In] UPNPLib.IUPnPDevice pDevice);
        [PreserveSig]
        int DeviceRemoved([In] int lFindData,
            [In] string bstrUDN);
        [PreserveSig]
        int SearchComplete([In] int lFindData);
    }
    #endregion
}
