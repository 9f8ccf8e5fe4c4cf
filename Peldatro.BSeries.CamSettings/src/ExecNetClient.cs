/*
 * Wraps the static native network-client calls of the inherited wrapperNetClient base in static
 * methods that copy managed strings, byte arrays and structs into unmanaged memory, make the
 * native call and copy any results back into managed values. Calls that take an existing handle
 * first lock a monitor object that GetLockableObj keeps per handle value in one shared table, so
 * two threads never run SDK calls on the same handle at once. The handles come from the logon,
 * open-channel, talk, search and open-file calls, and later calls take them back as arguments.
 * ReadFile builds on TellFile and SeekFile under the same per-handle lock. Failures either come
 * back as HHNETERR_CONNECTFAIL or are raised as SDKFunctionCallException, and some paths also
 * publish them through ExceptionManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Security;

using Peldatro.ApplicationEnviroment;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.BSeries.PlayerSDK;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Static façade over the native SDK binding; it derives from wrapperNetClient but calls each
    /// base method through the explicit class name, and it keeps no per-instance state, only the
    /// static lock table below.
    /// </summary>
    public class ExecNetClient : wrapperNetClient
    {
        /// <summary>
        /// Shared by every method that locks a handle: maps a native handle value (the IntPtr key)
        /// to the object used as its monitor. Entries are only ever added here, so a handle value
        /// the SDK reuses later maps back to the same lock object.
        /// </summary>
        private static Hashtable getParamLockTable = new Hashtable();

        /// <summary>
        /// Функция вернет объект на который нужно ставить полную блокировку функций
        /// чтобы не допустить проблем с сегфолтами из-за неправильно синхронизации.
        /// </summary>
        /// <param name="ptr">hServer or hTalk or hOpenChannel or ... </param>
        /// <returns></returns>
        private static object GetLockableObj(IntPtr ptr) 
        {
            // Returns the same monitor object for every call with the same pointer value, whatever
            // kind of handle it is, so a server handle and a file handle with equal values would
            // share one lock.
            object result;
            // The table lock makes the check-and-add one atomic step; without it two threads
            // seeing a new handle at the same moment could each create and use a different lock
            // object.
            lock (getParamLockTable)
            {
                // при первом обращении с данным hServer создаем соотв. объект
                if (!getParamLockTable.ContainsKey(ptr))
                {
                    // A plain object is enough because it is only ever used as a Monitor target.
                    // IntPtr.Zero also gets an entry, so all calls made with a zero handle
                    // serialize against each other.
                    result = new object();
                    getParamLockTable.Add(ptr, result);
                }

                // Read back from the table even right after adding, so the returned object is
                // always the one stored for this key.
                result = getParamLockTable[ptr];
            }

            return result;
        }

        #region SDK FUNCTIONS
        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <returns></returns>
        public static HHERR_CODE HHNET_Cleanup()
        {
            // Direct pass-through with no lock or exception handling; any exception from the base
            // call reaches the caller.
            return wrapperNetClient.HHNET_Cleanup();
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hNotifyWnd"></param>
        /// <param name="nCommandID"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_Startup(IntPtr hNotifyWnd, uint nCommandID)
        {
            // Fills the base overload's four trailing arguments with 0, false, false and a null
            // pointer, so no local IP is passed. A non-success code is returned to the caller,
            // whereas the three-argument overload throws on it.
            return wrapperNetClient.HHNET_Startup(hNotifyWnd, nCommandID, 0, false, false, IntPtr.Zero);
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hNotifyWnd"></param>
        /// <param name="nCommandID"></param>
        /// <param name="localIP"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_Startup(IntPtr hNotifyWnd, uint nCommandID, string localIP)
        {
            // Kept outside the try so the finally block can see it; it stays zero if the ANSI
            // conversion itself throws, and then nothing is freed.
            IntPtr local_ip = IntPtr.Zero;
            try
            {
                // The SDK takes a null-terminated ANSI string, so the managed string is copied
                // into unmanaged memory that this method owns and must free.
                local_ip = Marshal.StringToHGlobalAnsi(localIP);
                HHERR_CODE ret = wrapperNetClient.HHNET_Startup(hNotifyWnd, nCommandID, 0, false, false, local_ip);
                // Any result other than HHERR_NOERROR becomes an SDKFunctionCallException carrying
                // the code's name, so a normal return from this overload always means
                // HHERR_NOERROR.
                if (ret != HHERR_CODE.HHERR_NOERROR)
                {                    
                    throw new SDKFunctionCallException("HHNET_Startup", "", ret.ToString());
                }
                return ret;
            }
            finally
            {
                // Runs on both the success path and the throw at the line above, so the ANSI
                // buffer is released whether or not startup succeeded.
                if (local_ip != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(local_ip);
                }

            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="pServerIP"></param>
        /// <param name="wServerPort"></param>
        /// <param name="pDeviceName"></param>
        /// <param name="pUserName"></param>
        /// <param name="pUserPassword"></param>
        /// <param name="dwClientID"></param>
        /// <param name="hLogonServer"></param>
        /// <param name="hNotifyWindow"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_LogonServer(string pServerIP, ushort wServerPort, string pDeviceName, string pUserName, string pUserPassword, int dwClientID, out IntPtr hLogonServer, IntPtr hNotifyWindow)
        {
            // выделение неуправляемой памяти под слова
            try
            {
                // No handle exists before logon, so unlike most calls here this one takes no
                // per-handle lock; the four strings are each copied to unmanaged ANSI memory for
                // the call.
                IntPtr server_ip = IntPtr.Zero, user_name = IntPtr.Zero, user_password = IntPtr.Zero, device_name = IntPtr.Zero;
                server_ip = Marshal.StringToHGlobalAnsi(pServerIP);
                user_name = Marshal.StringToHGlobalAnsi(pUserName);
                user_password = Marshal.StringToHGlobalAnsi(pUserPassword);
                device_name = Marshal.StringToHGlobalAnsi(pDeviceName);
                // This starting value is overwritten by the native call just below; it is only the
                // code the method's type needs before that assignment.
                HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;

                // hLogonServer comes straight from the native call and is the handle later passed
                // as hServer to LogoffServer, ReadServerInfo, Get/SetServerConfig and Update.
                ret = wrapperNetClient.HHNET_LogonServer(server_ip, wServerPort, device_name, user_name, user_password, dwClientID, out hLogonServer, hNotifyWindow);
                // The native side only sees the string buffers for the length of the call, so they
                // are freed as soon as it returns and before the result is handed back.
                Marshal.FreeHGlobal(server_ip);
                Marshal.FreeHGlobal(user_name);
                Marshal.FreeHGlobal(user_password);
                Marshal.FreeHGlobal(device_name);

                return ret;
            }
            catch (SecurityException)
            {
                // An out parameter must be set on every path, so each failure branch sets the
                // handle to zero and reports a connect failure rather than rethrowing.
                hLogonServer = IntPtr.Zero;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
            catch
            {
                // With HandleProcessCorruptedStateExceptions on the method, this catch-all also
                // takes corrupted-state exceptions such as access violations from the native call
                // on .NET Framework, and turns them into HHNETERR_CONNECTFAIL as well.
                hLogonServer = IntPtr.Zero;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        private static List<int> closeChannelHandleList = new List<int>();

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="pServerIP"></param>
        /// <param name="wServerPort"></param>
        /// <param name="pDeviceName"></param>
        /// <param name="pUserName"></param>
        /// <param name="pUserPassword"></param>
        /// <param name="pOpenInfo"></param>
        /// <param name="hOpenChannel"></param>
        /// <param name="hNotifyWindow"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_OpenChannel(string pServerIP, ushort wServerPort, string pDeviceName, string pUserName, string pUserPassword, HHOPEN_CHANNEL_INFO pOpenInfo, out IntPtr hOpenChannel, IntPtr hNotifyWindow)
        {
            // выделение неуправляемой памяти под слова
            try
            {
                // Like logon, this call opens a new handle, so no lock is taken; the open-info
                // struct is marshalled into its own unmanaged block next to the four ANSI strings.
                IntPtr server_ip, user_name, user_password, device_name, cmd;
                cmd = IntPtr.Zero;

                server_ip = Marshal.StringToHGlobalAnsi(pServerIP);
                user_name = Marshal.StringToHGlobalAnsi(pUserName);
                user_password = Marshal.StringToHGlobalAnsi(pUserPassword);
                device_name = Marshal.StringToHGlobalAnsi(pDeviceName);
                // The block is sized from the marshalled layout of pOpenInfo, so it matches
                // whatever layout HHOPEN_CHANNEL_INFO declares.
                cmd = Marshal.AllocHGlobal(Marshal.SizeOf(pOpenInfo));
                Marshal.StructureToPtr(pOpenInfo, cmd, true);

                HHERR_CODE ret = HHERR_CODE.HHNETERR_OPEN_SUBCENTERFAIL;
                // The native call receives a pointer to the copied open-info struct and returns
                // the channel handle that HHNET_CloseChannel later takes.
                ret = wrapperNetClient.HHNET_OpenChannel(server_ip, wServerPort, device_name, user_name, user_password, cmd, out hOpenChannel, hNotifyWindow);
                // The struct is read back out of unmanaged memory into the parameter before the
                // block is freed.
                pOpenInfo = (HHOPEN_CHANNEL_INFO)Marshal.PtrToStructure(cmd, typeof(HHOPEN_CHANNEL_INFO));
                Marshal.FreeHGlobal(cmd);
                Marshal.FreeHGlobal(server_ip);
                Marshal.FreeHGlobal(user_name);
                Marshal.FreeHGlobal(user_password);
                Marshal.FreeHGlobal(device_name);

                return ret;
            }
            catch
            {
                // Every exception, corrupted-state ones included, ends here with a zero channel
                // handle and HHNETERR_CONNECTFAIL.
                hOpenChannel = IntPtr.Zero;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hServer"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_LogoffServer([In] IntPtr hServer)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            lock (GetLockableObj(hServer))
            {
                // The try sits inside the lock, so a logoff waits for any config read or write
                // still running on the same server handle and cannot overlap it.
                try
                {
                    return wrapperNetClient.HHNET_LogoffServer(hServer);
                }
                catch
                {
                    // Any exception from the native logoff is turned into HHNETERR_CONNECTFAIL
                    // instead of being raised.
                    return HHERR_CODE.HHNETERR_CONNECTFAIL;
                }
            }
        }



        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hOpenChannel"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_CloseChannel([In] IntPtr hOpenChannel)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            lock (GetLockableObj(hOpenChannel))
            {
                // Same shape as logoff: the close waits for the handle's lock, and any exception,
                // corrupted-state ones included, becomes HHNETERR_CONNECTFAIL.
                try
                {
                    HHERR_CODE ret;

                    ret = wrapperNetClient.HHNET_CloseChannel(hOpenChannel);

                    return ret; 
                }
                catch
                {
                    return HHERR_CODE.HHNETERR_CONNECTFAIL;
                }
            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="nTimeWait"></param>
        /// <param name="CallBackServerFind"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_SearchAllServer(uint nTimeWait, CBServerFind CallBackServerFind)
        {
            // No lock and no exception handling: the search is not tied to any handle, and the
            // callback delegate is passed to the base method as it is.
            HHERR_CODE ret = 0;
            ret = wrapperNetClient.HHNET_SearchAllServer(nTimeWait, CallBackServerFind);
            return ret;
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="serverInfo"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_ReadServerInfo(IntPtr hServer, ref HH_SERVER_INFO serverInfo)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                // сетка через раз возвращает CorruptedStateException при операциях с SDK
                lock (GetLockableObj(hServer))
                {
                    // The inner try handles failures of the marshalling and native call while the
                    // lock is held; the outer try only catches what fails before that, when
                    // getting or entering the lock.
                    try
                    {
                        IntPtr Info;
                        // serverInfo is first copied into the buffer, so the native side starts
                        // from the caller's current field values.
                        Info = Marshal.AllocHGlobal(Marshal.SizeOf(serverInfo));
                        Marshal.StructureToPtr(serverInfo, Info, true);
                        HHERR_CODE ret = wrapperNetClient.HHNET_ReadServerInfo(hServer, Info);
                        // Copying the buffer back into the ref parameter is how the caller sees
                        // what the native call filled in.
                        serverInfo = (HH_SERVER_INFO)Marshal.PtrToStructure(Info, typeof(HH_SERVER_INFO));
                        Marshal.FreeHGlobal(Info);
                        return ret;                        
                    }
                    catch (Exception ex)
                    {
                        // The failure is published for logging and turned into a return code, so
                        // this method does not raise exceptions to its caller.
                        ExceptionManager.Publish(new SDKFunctionCallException("HHNET_ReadServerInfo", "", "", ex));
                        return HHERR_CODE.HHNETERR_CONNECTFAIL;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new SDKFunctionCallException("HHNET_ReadServerInfo", "", "", ex));
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="talkInfo"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_TalkReadInfo(IntPtr hServer, ref HH_TALK_INFO talkInfo)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                // сетка через раз возвращает CorruptedStateException при операциях с SDK
                lock (GetLockableObj(hServer))
                {
                    // The ref struct goes to the base method directly, so its marshalling is left
                    // to the base method's declaration; only the per-handle lock is added here.
                    HHERR_CODE ret;
                    ret = wrapperNetClient.HHNET_TalkReadInfo(hServer, ref talkInfo);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                // Unlike ReadServerInfo, failures are wrapped and raised, and the method has no
                // HandleProcessCorruptedStateExceptions attribute, so a corrupted-state exception
                // is not caught by this block.
                throw new SDKFunctionCallException("HHNET_TalkReadInfo", "", "", ex);
            }
        }

        /// <summary>
        /// wrap SDK function
        /// It realise SDK function in synchronization mode!
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="nConfigCommand"></param>
        /// <param name="pConfigBuf"></param>
        /// <param name="nConfigBufSize"></param>
        /// <param name="dwAppend"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_SetServerConfig
        (
            IntPtr hServer, 
            HHCMD_NET nConfigCommand, 
            PAN_CTRL pConfigBuf, 
            uint nConfigBufSize, 
            int dwAppend)
        {
            try
            {
                // This overload takes no lock. It packs the six PAN_CTRL byte fields into a
                // six-byte buffer in exactly this order: channel, COMM number, pan type, pan
                // command and the two data bytes.
                uint nwConfigCommand = (uint)nConfigCommand;
                byte[] ConfigBuf = new byte[6]
                {
                pConfigBuf.ChannelNo,
                pConfigBuf.COMMNo,
                pConfigBuf.PanType,
                pConfigBuf.PanCmd,
                pConfigBuf.Data1,
                pConfigBuf.Data2
                };

                // The buffer holds exactly six bytes, but the length passed to the SDK is the
                // caller's nConfigBufSize, so the caller must pass a value no larger than six.
                IntPtr cmd = Marshal.AllocHGlobal(ConfigBuf.Length);
                Marshal.Copy(ConfigBuf, 0, cmd, ConfigBuf.Length);

                // Both the command enum and dwAppend are cast to uint for the base signature; a
                // negative dwAppend therefore reaches the native side as a large unsigned value,
                // for example -1 becomes 4294967295.
                HHERR_CODE ret = wrapperNetClient.HHNET_SetServerConfig(hServer, nwConfigCommand, cmd, nConfigBufSize, (uint)dwAppend);
                Marshal.FreeHGlobal(cmd);
                return ret;
            }
            catch (Exception ex)
            {
                // Every exception is wrapped into SDKFunctionCallException and raised.
                throw new SDKFunctionCallException("HHNET_SetServerConfig", "", "", ex);
            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="pCallback"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_MessageCallback(MessageNotifyCallback pCallback)
        {
            // Pass-through that registers the message callback with no lock or exception handling.
            return wrapperNetClient.HHNET_MessageCallback(pCallback);
        }

        /// <summary>
        /// wrap SDK function
        /// It realise SDK function in synchronization mode!
        /// throw ex if exception occur 
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="nConfigCommand"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_GetServerConfig(IntPtr hServer, HHCMD_NET nConfigCommand, uint channel, out object config)
        {
            // ret starts at 0 and config at null; a command no case handles leaves both as they
            // are, so the caller receives code 0 and a null config.
            HHERR_CODE ret = 0;
            config = null;
            try
            {
                // сетка через раз возвращает CorruptedStateException при операциях с SDK
                lock (GetLockableObj(hServer))
                {
                    // Each case sizes an unmanaged buffer from the struct type that command
                    // returns, lets the SDK fill it, and boxes the result into config, so the
                    // caller must cast config to that type, for example DVS_DATE for
                    // HHCMD_GET_TIME.
                    switch (nConfigCommand)
                    {
                        case HHCMD_NET.HHCMD_GET_ALL_PARAMETER:
                            {
                                // This command and the alarm-info one take no channel, so
                                // IntPtr.Zero is passed for the channel pointer.
                                int nSize = Marshal.SizeOf(typeof(DVS_Parameter));
                                // Pins a boxed copy of the int size and passes its address as the
                                // size argument; the value behind that pointer is not read back
                                // afterwards, so only the size sent in matters here.
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), IntPtr.Zero);
                                // PtrToStructure builds a new DVS_Parameter from the filled
                                // buffer, and the buffer is freed only after that copy has been
                                // made.
                                config = (DVS_Parameter)Marshal.PtrToStructure(cmd, typeof(DVS_Parameter));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_ALARM_INFO:
                            {
                                // Same pattern as the previous case, with the buffer sized for
                                // ALARM_STATUS_OUTPUT and no channel pointer.
                                int nSize = Marshal.SizeOf(typeof(ALARM_STATUS_OUTPUT));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), IntPtr.Zero);
                                config = (ALARM_STATUS_OUTPUT)Marshal.PtrToStructure(cmd, typeof(ALARM_STATUS_OUTPUT));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_VIDEO_SIGNAL_CONFIG:
                            {
                                // From this case on, every read is per channel: besides the size,
                                // the channel number is boxed and pinned so its address can be
                                // passed as the last argument.
                                int nSize = Marshal.SizeOf(typeof(VIDEO_SIGNAL_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                // The pinned channel handle has to stay alive until the native
                                // call returns and is freed right after the result is copied out.
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (VIDEO_SIGNAL_CONFIG)Marshal.PtrToStructure(cmd, typeof(VIDEO_SIGNAL_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_USER_CONFIG:
                            {
                                // Same per-channel pattern, with the buffer sized for USER_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(USER_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (USER_CONFIG)Marshal.PtrToStructure(cmd, typeof(USER_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        #region Read specific settings
                        case HHCMD_NET.HHCMD_GET_USERDATA:
                            {
                                // Per-channel read of USERDATA_CONFIG; this and the cases below
                                // follow the same allocate, pin, call, copy and free steps.
                                int nSize = Marshal.SizeOf(typeof(USERDATA_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (USERDATA_CONFIG)Marshal.PtrToStructure(cmd, typeof(USERDATA_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_NTP:
                            {
                                // Per-channel read of NTP_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(NTP_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (NTP_CONFIG)Marshal.PtrToStructure(cmd, typeof(NTP_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_TIME:
                            {
                                // Per-channel read of the device time as a DVS_DATE.
                                int nSize = Marshal.SizeOf(typeof(DVS_DATE));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (DVS_DATE)Marshal.PtrToStructure(cmd, typeof(DVS_DATE));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_MAIL:
                            {
                                // Per-channel read of MAIL_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(MAIL_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (MAIL_CONFIG)Marshal.PtrToStructure(cmd, typeof(MAIL_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_FTP_CONFIG:
                            {
                                // Per-channel read of FTP_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(FTP_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (FTP_CONFIG)Marshal.PtrToStructure(cmd, typeof(FTP_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_UPNP:
                            {
                                // Per-channel read of UPNP_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(UPNP_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (UPNP_CONFIG)Marshal.PtrToStructure(cmd, typeof(UPNP_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_WFNET:
                            {
                                // Per-channel read of WF_NET_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(WF_NET_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (WF_NET_CONFIG)Marshal.PtrToStructure(cmd, typeof(WF_NET_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_EXT_DATA_CONFIG:
                            {
                                // Per-channel read of EXTINFO_CONFIG_NEW; the command
                                // HHCMD_GET_EXTINFO below returns the older EXTINFO_CONFIG layout.
                                int nSize = Marshal.SizeOf(typeof(EXTINFO_CONFIG_NEW));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (EXTINFO_CONFIG_NEW)Marshal.PtrToStructure(cmd, typeof(EXTINFO_CONFIG_NEW));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_EXTINFO:
                            {
                                // Per-channel read of EXTINFO_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(EXTINFO_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (EXTINFO_CONFIG)Marshal.PtrToStructure(cmd, typeof(EXTINFO_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_RECORD_CONFIG:
                            {
                                // Per-channel read of TIMER_RECORD_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(TIMER_RECORD_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (TIMER_RECORD_CONFIG)Marshal.PtrToStructure(cmd, typeof(TIMER_RECORD_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                        case HHCMD_NET.HHCMD_GET_SHOOT_CONFIG:
                            {
                                // Per-channel read of TIMER_SHOOT_CONFIG.
                                int nSize = Marshal.SizeOf(typeof(TIMER_SHOOT_CONFIG));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                                config = (TIMER_SHOOT_CONFIG)Marshal.PtrToStructure(cmd, typeof(TIMER_SHOOT_CONFIG));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                                handleChannel.Free();
                                break;
                            }
                            #endregion
                    }
                    // The return code is passed back as the SDK gave it; this method does not turn
                    // a non-success code into an exception.
                    return ret;
                }
            }
            catch (ThreadAbortException)
            {
                // Returns whatever code the SDK had produced so far; on .NET Framework the runtime
                // raises ThreadAbortException again when this catch block ends, so the abort still
                // goes ahead.
                return ret;
            }
            catch (Exception ex)
            {
                // All other exceptions, corrupted-state ones included, are published and turned
                // into HHNETERR_CONNECTFAIL, so this overload reports failures only through its
                // return code.
                ExceptionManager.Publish(new SDKFunctionCallException("HHNET_GetServerConfig", "", "", ex));
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// wrap SDK function
        /// It realise SDK function in synchronization mode!
        /// throw ex if exception occur 
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="nConfigCommand"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_GetServerConfig_New<T>(IntPtr hServer, HHCMD_NET nConfigCommand, out T config) where T: struct 
        {
            // The generic form returns a typed struct instead of a boxed object; config starts as
            // a default T, so an unhandled command returns code 0 with a default-valued struct.
            HHERR_CODE ret = 0;
            config = new T();
            try
            {
                // сетка через раз возвращает CorruptedStateException при операциях с SDK
                lock (GetLockableObj(hServer))
                {
                    switch (nConfigCommand)
                    {
                        case HHCMD_NET.HHCMD_GET_ALL_PARAMETER_NEW:
                            {
                                // The typeof check ties the command to the one struct type it
                                // fills; a wrong T throws StructMisuseException, which the general
                                // catch below wraps into SDKFunctionCallException.
                                if (typeof(T) != typeof(DVS_Parameter_New)) throw new StructMisuseException<DVS_Parameter_New>();

                                int nSize = Marshal.SizeOf(typeof(DVS_Parameter_New));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), IntPtr.Zero);
                                // After the type check T is known to be DVS_Parameter_New, so the
                                // boxed result of PtrToStructure unboxes to T.
                                config = (T)Marshal.PtrToStructure(cmd, typeof(DVS_Parameter_New));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                            }
                            break;
                        case HHCMD_NET.HHCMD_GET_ALARM_INFO:
                            {
                                // The alarm-info command is also accepted only when T is
                                // DVS_Parameter_New.
                                if (typeof(T) != typeof(DVS_Parameter_New)) throw new StructMisuseException<DVS_Parameter_New>();

                                // This case uses a fixed 500-byte buffer rather than a size taken
                                // from a struct type.
                                int nSize = 500;
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);

                                IntPtr cmd = Marshal.AllocHGlobal(nSize);

                                // The new byte array is all zeros, so copying it into the
                                // unmanaged buffer clears the memory before the SDK writes into
                                // it.
                                byte[] buff = new byte[nSize];
                                Marshal.Copy(buff, 0, cmd, nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), IntPtr.Zero);
                                // The filled buffer is copied back into the byte array before the
                                // unmanaged block is freed.
                                Marshal.Copy(cmd, buff, 0, nSize);

                                // For this command config is set to a default-valued T, so the
                                // caller gets the return code and an empty struct.
                                config = new T();
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                            }
                            break;
                        case HHCMD_NET.NETCMD_GET_VI_CFG:
                            {
                                // Only VIDEO_IN_CFG_S is accepted here, so the later uses of
                                // typeof(T) for the size and the copy refer to that struct.
                                if (typeof(T) != typeof(VIDEO_IN_CFG_S)) throw new StructMisuseException<VIDEO_IN_CFG_S>();

                                int nSize = Marshal.SizeOf(typeof(T));
                                GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                                IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), IntPtr.Zero);
                                config = (T)Marshal.PtrToStructure(cmd, typeof(T));
                                Marshal.FreeHGlobal(cmd);
                                handle.Free();
                            }
                            break;
                    }
                    // Like the non-generic overload, the SDK's return code is handed back as it is
                    // and not turned into an exception.
                    return ret;
                }
            }
            catch (ThreadAbortException)
            {
                return ret;
            }
            catch (AccessViolationException ex)
            {
                // Access violations are both published and raised, wrapped as
                // SDKFunctionCallException, so the caller sees them as well as the log.
                var sdkEx = new SDKFunctionCallException("HHNET_GetServerConfig_New", "", "", ex);
                ExceptionManager.Publish(sdkEx);
                throw sdkEx;
            }
            catch (Exception ex)
            {
                // Every other exception, including StructMisuseException from the type checks, is
                // wrapped and raised without being published.
                throw new SDKFunctionCallException("HHNET_GetServerConfig_New", "", "", ex);
            }
        }

        /// <summary>
        /// wrap SDK function
        /// It realise SDK function in synchronization mode!
        /// throw ex if exception occur 
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="nConfigCommand"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_GetServerConfig_New<T>(IntPtr hServer, HHCMD_NET nConfigCommand, uint channel, out T config) where T : struct
        {
            // Unlike the overload above, this one has no command switch and no type check: any
            // command is sent, and the caller must pick the T whose layout matches what that
            // command returns.
            HHERR_CODE ret = 0;
            config = new T();
            try
            {
                // сетка через раз возвращает CorruptedStateException при операциях с SDK
                lock (GetLockableObj(hServer))
                {
                    // The buffer size comes from T, for example the marshalled size of NTP_CONFIG
                    // when T is NTP_CONFIG, and the same size is passed through the pinned size
                    // pointer.
                    int nSize = Marshal.SizeOf(typeof(T));
                    GCHandle handle = GCHandle.Alloc(nSize, GCHandleType.Pinned);
                    // The channel number is pinned so its address can be passed as the native
                    // call's last argument, as in the per-channel cases of the non-generic
                    // overload.
                    GCHandle handleChannel = GCHandle.Alloc(channel, GCHandleType.Pinned);
                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                    ret = wrapperNetClient.HHNET_GetServerConfig(hServer, (int)(nConfigCommand), cmd, handle.AddrOfPinnedObject(), handleChannel.AddrOfPinnedObject());
                    // The filled buffer is turned into a T before the unmanaged memory is freed.
                    config = (T)Marshal.PtrToStructure(cmd, typeof(T));
                    Marshal.FreeHGlobal(cmd);
                    handle.Free();
                    handleChannel.Free();
                    return ret;
                }
            }
            catch (ThreadAbortException)
            {
                // Same abort handling as the other overload: the current code is returned, and on
                // .NET Framework the abort is raised again when the catch ends.
                return ret;
            }
            catch (AccessViolationException ex)
            {
                // Access violations are published and raised; the next catch wraps all other
                // exceptions and raises them without publishing.
                var sdkEx = new SDKFunctionCallException("HHNET_GetServerConfig_New", "", "", ex);
                ExceptionManager.Publish(sdkEx);
                throw sdkEx;
            }
            catch (Exception ex)
            {
                throw new SDKFunctionCallException("HHNET_GetServerConfig_New", "", "", ex);
            }
        }

        /// <summary>
        /// wrap SDK function
        /// It realise SDK function in synchronization mode!
        /// throw ex if exception occur 
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="nConfigCommand"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static HHERR_CODE HHNET_SetServerConfig(IntPtr hServer, HHCMD_NET nConfigCommand, object config, int chNum)
        {
            // ret starts as HHERR_NOERROR, so a command that no case handles leaves the loop after
            // the first pass and returns success without calling the SDK.
            HHERR_CODE ret = HHERR_CODE.HHERR_NOERROR;
            try
            {
                // сетка через раз возвращает CorruptedStateException при операциях с SDK
                lock (GetLockableObj(hServer))
                {
                    // The whole retry loop runs while holding the handle's lock, so other calls on
                    // the same server handle wait until all attempts have finished.
                    int try_num = b900Constant.MethodCallTry;
                    for (int i = 0; i < try_num; i++)
                    {
                        // Each case sizes a buffer from the struct that command expects and
                        // marshals config into it, so config must be a boxed instance of that
                        // type. Every attempt marshals, sends and frees a fresh buffer.
                        switch (nConfigCommand)
                        {
                            case HHCMD_NET.HHCMD_SET_VIDEO_SIGNAL_CONFIG:
                                {
                                    // This case marshals with fDeleteOld set to true, unlike the
                                    // cases that follow it.
                                    int nSize = Marshal.SizeOf(typeof(VIDEO_SIGNAL_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, true);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_NET_CONFIG:
                                {
                                    // The network settings are sent with 0 as the last argument
                                    // instead of chNum, so this command is not per channel.
                                    int nSize = Marshal.SizeOf(typeof(NET_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), 0);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_USER_CONFIG:
                                {
                                    // User settings are sent for the channel given by chNum.
                                    int nSize = Marshal.SizeOf(typeof(USER_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_MAIL:
                                {
                                    // Mail settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(MAIL_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_UPNP:
                                {
                                    // UPnP settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(UPNP_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_SYS_CONFIG:
                                {
                                    // System settings, sent like the network ones with 0 instead
                                    // of chNum.
                                    int nSize = Marshal.SizeOf(typeof(DVS_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), 0);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_VIDEO_CONFIG:
                                {
                                    // Video settings in the VIDEO_CONFIG layout; the next case
                                    // sends the VIDEO_CONFIG_NEW layout under its own command.
                                    int nSize = Marshal.SizeOf(typeof(VIDEO_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_VIDEO_CONFIG_NEW:
                                {
                                    // Video settings in the newer VIDEO_CONFIG_NEW layout, sent
                                    // for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(VIDEO_CONFIG_NEW));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_COM_CONFIG:
                                {
                                    // Serial port settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(COM_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_TIME:
                                {
                                    // The device time as a DVS_DATE, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(DVS_DATE));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_COMM_SENDDATA:
                                {
                                    // Here the buffer is chNum bytes, while the length passed to
                                    // the SDK is the marshalled size of config, so chNum must be
                                    // at least that size. config must be a boxed COMM_CTRL,
                                    // because of the explicit cast.
                                    IntPtr cmd = Marshal.AllocHGlobal(chNum);	// chNum = dataSize
                                    Marshal.StructureToPtr((COMM_CTRL)(config), cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)Marshal.SizeOf(config), (uint)0);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_VMOTION_CONFIG:
                                {
                                    // Motion-detection settings in the VIDEO_MOTION_CONFIG layout.
                                    int nSize = Marshal.SizeOf(typeof(VIDEO_MOTION_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_VMOTION_CONFIG_NEW:
                                {
                                    // Motion-detection settings in the VIDEOMOTION_CONFIG_NEW
                                    // layout, under their own command.
                                    int nSize = Marshal.SizeOf(typeof(VIDEOMOTION_CONFIG_NEW));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_AUDIO_CONFIG:
                                {
                                    // Audio settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(AUDIO_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_SENSOR_ALARM:
                                {
                                    // Sensor alarm settings in the SENSOR_CONFIG layout; the newer
                                    // SENSOR_CONFIG_NEW layout has its own command further down.
                                    int nSize = Marshal.SizeOf(typeof(SENSOR_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_TW2824:
                                {
                                    int nSize = Marshal.SizeOf(typeof(TW2824_CTRL));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    // After marshalling, the byte at offset 3 of the buffer is
                                    // overwritten with 0xcc, so whatever config holds at that
                                    // offset is never sent.
                                    Marshal.WriteByte(new IntPtr(cmd.ToInt64() + 3), 0xcc);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_OUTPUT_CTRL:
                                {
                                    // Output control settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(OUTPUT_CTRL));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_RESTART_DVS:
                                // Restart and reset-to-defaults take no payload: a null pointer,
                                // size 0 and 0 for the last argument, and config is ignored.
                                ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, IntPtr.Zero, 0, 0);
                                break;
                            case HHCMD_NET.HHCMD_SET_DEFAULT_PARAMETER:
                                ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, IntPtr.Zero, 0, 0);
                                break;
                            case HHCMD_NET.HHCMD_SET_USERDATA:
                                {
                                    // User data settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(USERDATA_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_WFNET:
                                {
                                    // WF_NET_CONFIG settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(WF_NET_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_NTP:
                                {
                                    // NTP settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(NTP_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_EXTINFO:
                                {
                                    // EXTINFO_CONFIG settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(EXTINFO_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_FTP_CONFIG:
                                {
                                    // FTP settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(FTP_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)nSize, (uint)chNum);  
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_SENSOR_ALARM_NEW:
                                {
                                    // Sensor alarm settings in the SENSOR_CONFIG_NEW layout.
                                    int nSize = Marshal.SizeOf(typeof(SENSOR_CONFIG_NEW));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)nSize, (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_RECORD_CONFIG:
                                {
                                    // Record timer settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(TIMER_RECORD_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.HHCMD_SET_SHOOT_CONFIG:
                                {
                                    // Shoot timer settings, sent for channel chNum.
                                    int nSize = Marshal.SizeOf(typeof(TIMER_SHOOT_CONFIG));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    Marshal.StructureToPtr(config, cmd, false);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, (uint)nConfigCommand, cmd, (uint)(nSize), (uint)chNum);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            case HHCMD_NET.NETCMD_SET_VI_CFG:
                                {
                                    // This case sends the local constant 1005 as the command code
                                    // instead of casting nConfigCommand, and it sends no channel
                                    // number.
                                    const int NETCMD_SET_VI_CFG = 1005; 
                                    int nSize = Marshal.SizeOf(typeof(VIDEO_IN_CFG_S));
                                    IntPtr cmd = Marshal.AllocHGlobal(nSize);
                                    // Marshals with fDeleteOld set to true, like the video-signal
                                    // case at the top of the switch.
                                    Marshal.StructureToPtr(config, cmd, true);
                                    ret = wrapperNetClient.HHNET_SetServerConfig(hServer, NETCMD_SET_VI_CFG, cmd, (uint)(nSize), 0);
                                    Marshal.FreeHGlobal(cmd);
                                }
                                break;
                            default:
                                break;
                        }

                        // Success ends the retries at once. Any other code tries again; only
                        // hherr_code_needpolling waits 200 ms first, while other errors retry
                        // straight away.
                        if (ret == HHERR_CODE.HHERR_NOERROR) break;
                        if (ret == HHERR_CODE.hherr_code_needpolling) Thread.Sleep(200);
                    }

                    // After the last attempt any code other than HHERR_NOERROR is raised as
                    // SDKFunctionCallException carrying the code's name, so a normal return always
                    // means success.
                    if (ret != HHERR_CODE.HHERR_NOERROR)
                    {
                        throw new SDKFunctionCallException("HHNET_SetServerConfig", "", ret.ToString());
                    }

                    return ret;
                }
            }
            catch (Exception ex)
            {
                // The exception raised just above for a failed result is passed on as it is, so it
                // is not wrapped a second time; any other exception is wrapped below.
                if (ex is SDKFunctionCallException) throw ex;

                throw new SDKFunctionCallException("HHNET_SetServerConfig", "", "", ex);
            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="pServerIP"></param>
        /// <param name="wServerPort"></param>
        /// <param name="pDeviceName"></param>
        /// <param name="pUserName"></param>
        /// <param name="pUserPassword"></param>
        /// <param name="callback"></param>
        /// <param name="pContext"></param>
        /// <param name="hTalk"></param>
        /// <param name="hNotifyWindow"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_TalkRequest(
            string pServerIP, 
            ushort wServerPort, 
            string pDeviceName, 
            string pUserName, 
            string pUserPassword, 
            TalkStreamCallback callback, 
            IntPtr pContext, 
            out IntPtr hTalk,
            IntPtr hNotifyWindow)
        {
            // выделение неуправляемой памяти под слова
            try
            {
                // Talk sessions open a new handle, so no lock is taken; the four strings are
                // marshalled once and reused for every attempt.
                IntPtr server_ip, user_name, user_password, device_name;
                server_ip = Marshal.StringToHGlobalAnsi(pServerIP);
                user_name = Marshal.StringToHGlobalAnsi(pUserName);
                user_password = Marshal.StringToHGlobalAnsi(pUserPassword);
                device_name = Marshal.StringToHGlobalAnsi(pDeviceName);
                HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;
                // hTalk is set before the loop so the out parameter has a value even when the loop
                // makes no attempt.
                hTalk = IntPtr.Zero;
                // Up to b900Constant.MethodCallTry attempts are made, and each one overwrites
                // hTalk and ret with the newest result.
                for (int i = 0; i < b900Constant.MethodCallTry; i++)
                {
                    ret = wrapperNetClient.HHNET_TalkRequsest(server_ip, wServerPort, device_name, user_name, user_password, callback, pContext, out hTalk,
                        hNotifyWindow);

                    if (ret == HHERR_CODE.HHERR_NOERROR)
                    {
                        break;
                    }
                    else if (ret == HHERR_CODE.HHNETERR_TALK_OTHER_TALK_EXIST)
                    {
                        // When another talk session is already active the next attempt waits 500
                        // ms; any other failure waits only 100 ms.
                        Thread.Sleep(500);
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }

                // The strings are freed once, after all attempts, because every attempt reuses the
                // same buffers.
                Marshal.FreeHGlobal(server_ip);
                Marshal.FreeHGlobal(user_name);
                Marshal.FreeHGlobal(user_password);
                Marshal.FreeHGlobal(device_name);

                if (ret != HHERR_CODE.HHERR_NOERROR)
                {
                    // A final failure is raised with the server address and the code's name, so a
                    // normal return always means HHERR_NOERROR.
                    throw new SDKFunctionCallException("HHNET_TalkRequsest", pServerIP, "code: " + ret.ToString());
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Resets the handle and raises the exception again, including the
                // SDKFunctionCallException from the failure check above.
                hTalk = IntPtr.Zero;
                throw ex;
            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hTalk"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_TalkStop(IntPtr hTalk)
        {
            // Only the per-handle lock is added; there is no try, so exceptions from the native
            // stop call reach the caller.
            lock (GetLockableObj(hTalk))
            {
                return wrapperNetClient.HHNET_TalkStop(hTalk);
            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hTalk"></param>
        /// <param name="pTalkData"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_TalkSent(IntPtr hTalk, byte[] pTalkData)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                // Calls sending on the same talk handle go one at a time, so data from two callers
                // is never interleaved inside one native call.
                lock (GetLockableObj(hTalk))
                {
                    HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;
                    // The audio data is copied into an unmanaged block of the same length, and
                    // that length is passed to the SDK as a uint.
                    IntPtr pData = Marshal.AllocHGlobal(pTalkData.Length);
                    Marshal.Copy(pTalkData, 0, pData, pTalkData.Length);
                    ret = wrapperNetClient.HHNET_TalkSend(hTalk, pData, (uint)(pTalkData.Length));
                    Marshal.FreeHGlobal(pData);

                    return ret;
                }
            }
            catch
            {
                hTalk = IntPtr.Zero;
                // Any exception, including the one caused by a null pTalkData, becomes
                // HHNETERR_CONNECTFAIL.
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// wrap SDK function
        /// </summary>
        /// <param name="hServer"></param>
        /// <param name="UpdateCommand"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_Update(IntPtr hServer, UPDATE_TYPE UpdateCommand, string path)
        {
            // There is no try block, so an exception from the string copy or the native update
            // call reaches the caller while the lock is released on the way out.
            lock (GetLockableObj(hServer))
            {
                HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;
                IntPtr pPath = new IntPtr();
                // The path is copied as an ANSI string and freed right after the native call
                // returns.
                pPath = Marshal.StringToHGlobalAnsi(path);
                ret = wrapperNetClient.HHNET_Update(hServer, (uint)UpdateCommand, pPath);
                Marshal.FreeHGlobal(pPath);

                return ret;
            }
        }

        /// <summary>
        /// Save fileName to use search backup data,works only with LogonServer
        /// </summary>
        /// <param name="serverIP"></param>
        /// <param name="hSearch"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_OpenSearchRecInfo(string serverIP, ushort port, string username, string password, out IntPtr hSearch)
        {
            // выделение неуправляемой памяти под слова
            try
            {
                // Unlike logon, no device name is sent; the handle returned here is the hSearch
                // that SearchRecFile and CloseSearchRecInfo take.
                IntPtr server_ip, user_name, user_password;
                server_ip = Marshal.StringToHGlobalAnsi(serverIP);
                user_name = Marshal.StringToHGlobalAnsi(username);
                user_password = Marshal.StringToHGlobalAnsi(password);

                HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;
                // The search handle comes straight from the native call, and the string buffers
                // are freed after it returns.
                ret = wrapperNetClient.HHNET_OpenSearchRecInfo(server_ip, port, user_name, user_password, out hSearch);

                Marshal.FreeHGlobal(server_ip);
                Marshal.FreeHGlobal(user_name);
                Marshal.FreeHGlobal(user_password);

                return ret;
            }
            catch
            {
                // Every exception ends with a zero search handle and HHNETERR_CONNECTFAIL.
                hSearch = IntPtr.Zero;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Close fileName (to use search backup data)
        /// </summary>
        /// <param name="hSearch"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_CloseSearchRecInfo(IntPtr hSearch)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                lock (GetLockableObj(hSearch))
                {
                    // Closing waits for any search still running on the same handle, since
                    // SearchRecFile takes the same lock.
                    return wrapperNetClient.HHNET_CloseSearchRecInfo(hSearch);
                }
            }
            catch
            {
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Search fileName (to use search backup data)
        /// </summary>
        /// <param name="hSearch"></param>
        /// <param name="hRecFile"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_SearchRecFile(IntPtr hSearch, HH_SEARCH_REC_FILE hRecFile)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                lock (GetLockableObj(hSearch))
                {
                    // The search criteria are marshalled into an unmanaged block sized from the
                    // HH_SEARCH_REC_FILE layout.
                    int ss_size = Marshal.SizeOf(typeof(HH_SEARCH_REC_FILE));

                    // выделение неуправляемой памяти под струкутуру
                    IntPtr ss = Marshal.AllocHGlobal(ss_size);

                    // копирование струкутры в неуправляемый код
                    Marshal.StructureToPtr(hRecFile, ss, true);

                    // The SDK's result is returned directly; any exception, such as one from
                    // marshalling, becomes HHNETERR_CONNECTFAIL.
                    return wrapperNetClient.HHNET_SearchRecFile(hSearch, ss);
                }
            }
            catch
            {
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Open choosen fileName (on root for example, when click on fileName in the return value of HHAPI_SearchRecFile
        /// </summary>
        /// <param name="serverIP"></param>
        /// <param name="port"></param>
        /// <param name="deviceName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="pOpenInfo"></param>
        /// <param name="hFile"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_OpenFile(string serverIP, ushort port, string deviceName, string userName, string password, ref HHOPEN_FILE_INFO pOpenInfo, out IntPtr hFile)
        {
            // hFile and ret are set before the try, so the catch only needs to set ret, and the
            // out parameter is set even when marshalling fails early.
            hFile = IntPtr.Zero;
            HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;
            // выделение неуправляемой памяти под слова
            try
            {
                IntPtr server_ip, user_name, user_password, device_name, cmd;
                cmd = IntPtr.Zero;

                server_ip = Marshal.StringToHGlobalAnsi(serverIP);
                user_name = Marshal.StringToHGlobalAnsi(userName);
                user_password = Marshal.StringToHGlobalAnsi(password);
                device_name = Marshal.StringToHGlobalAnsi(deviceName);
                // The open info is marshalled into its own block sized from HHOPEN_FILE_INFO and
                // read back after the call.
                int nSize = Marshal.SizeOf(typeof(HHOPEN_FILE_INFO));
                cmd = Marshal.AllocHGlobal(nSize);
                Marshal.StructureToPtr(pOpenInfo, cmd, true);

                ret = wrapperNetClient.HHNET_OpenFile(server_ip, port, device_name, user_name, user_password, cmd, out hFile);
                
                // pOpenInfo is passed by ref, so reading the buffer back hands the fields the SDK
                // filled in to the caller.
                pOpenInfo = (HHOPEN_FILE_INFO)Marshal.PtrToStructure(cmd, typeof(HHOPEN_FILE_INFO));
                Marshal.FreeHGlobal(server_ip);
                Marshal.FreeHGlobal(user_name);
                Marshal.FreeHGlobal(user_password);
                Marshal.FreeHGlobal(device_name);
                Marshal.FreeHGlobal(cmd);
            }
            catch
            {
                // Errors are not raised here: the method always ends at the single return below,
                // with HHNETERR_CONNECTFAIL after any exception.
                ret = HHERR_CODE.HHNETERR_CONNECTFAIL;
            }

            return ret;
        }

        /// <summary>
        /// Close openned fileName
        /// </summary>
        /// <param name="hFile"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_CloseFile(IntPtr hFile)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                lock (GetLockableObj(hFile))
                {
                    // The close runs under the file handle's lock, so it waits for any read, seek
                    // or tell still running on that handle.
                    return wrapperNetClient.HHNET_CloseFile(hFile);
                }
            }
            catch
            {
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Check reached for the end of fileName
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="isEnd"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_EofFile(IntPtr hFile, out bool isEnd)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                lock (GetLockableObj(hFile))
                {
                    isEnd = false;
                    HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;
                    int value = 0;
                    // The SDK reports end of file as an int; any nonzero value means the end was
                    // reached, for example 1 gives isEnd true and 0 gives false.
                    ret = wrapperNetClient.HHNET_EofFile(hFile, out value);
                    if (value != 0)
                    {
                        isEnd = true;
                    }
                    else
                    {
                        isEnd = false;
                    }

                    return ret;
                }
            }
            catch
            {
                // The out flag must be set on the failure path too, so an exception reports "not
                // at end" together with HHNETERR_CONNECTFAIL.
                isEnd = false;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Set position in fileName
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_SeekFile(IntPtr hFile, int offset, int origin)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                lock (GetLockableObj(hFile))
                {
                    // The two arguments are added into one position, and 0 is passed as the third
                    // native argument; for example offset 100 with origin 20 sends 120 and 0.
                    return wrapperNetClient.HHNET_SeekFile(hFile, offset + origin, 0);
                }
            }
            catch
            {
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Read data from fileName
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="size"></param>
        /// <param name="count"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_ReadFile(IntPtr hFile, uint size, uint count, out byte[] buffer)
        {
            HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                // TellFile and SeekFile, called further down, lock the same object again; Monitor
                // locks are re-entrant for the owning thread, so those nested calls do not block.
                lock (GetLockableObj(hFile))
                {
                int readFileTime = 0;
                // sizeTmp keeps the size the caller asked for before it is raised to the 16-byte
                // minimum, and it is what bounds the returned data and the seek below.
                uint sizeTmp = size;
                uint actureRead = 0;
                buffer = null;

                if (size < 16)   //fill HH_FILE_HEADER may need 16 byte
                {
                    size = 16;
                }

                // The current position is taken first, because the seek after the read is computed
                // from it.
                ret = HHNET_TellFile(hFile, out readFileTime);
                // The unmanaged buffer holds size * count bytes using the possibly raised size;
                // for example size 8 and count 4 give 16 * 4 = 64 bytes.
                IntPtr readBuffer = Marshal.AllocHGlobal((int)(size * count));

                if (ret == HHERR_CODE.HHERR_NOERROR)
                {
                    // The base method takes the count before the size, so the arguments are passed
                    // in that order; actureRead receives the byte count the SDK reports.
                    ret = wrapperNetClient.HHNET_ReadFile(hFile, count, size, readBuffer, out actureRead);
                }
                else     //if not sucess return null and error value.
                {
                    buffer = null;
                    return ret;
                }

                //if actual readdata is more than filesize, set data buffer size as sizeTmp * count.
                if (actureRead > sizeTmp * count)
                {
                    // The returned array is capped at the requested sizeTmp * count bytes. With
                    // size 8 and count 4 the cap is 32: a reported 50 bytes gives a 32-byte array,
                    // and a reported 20 gives 20.
                    buffer = new byte[sizeTmp * count];
                }
                else
                {
                    buffer = new byte[actureRead];
                }

                if (ret == HHERR_CODE.HHERR_NOERROR)
                {
                    // The pointer is moved to the old position plus the requested byte count,
                    // whatever the read reported; for example position 1000 with 8 * 4 requested
                    // seeks to 1032.
                    ret = HHNET_SeekFile(hFile, (int)(readFileTime + (sizeTmp * count)), 0);       //readFile donnot return the accural read size, so move the pointer after read finished
                }
                else    //use HHAPI_SeekFile to seek , if failure, return with error.
                {
                    buffer = null;
                    return ret;
                }

                // A failed seek throws away the data already read and returns the seek's error
                // code with a null buffer.
                if (ret != HHERR_CODE.HHERR_NOERROR)
                {
                    buffer = null;
                    return ret;
                }

                if (readBuffer != IntPtr.Zero)
                {
                    // Only buffer.Length bytes are copied, which is never more than the requested
                    // amount, even when the unmanaged buffer is larger.
                    Marshal.Copy(readBuffer, buffer, 0, buffer.Length);
                }

                Marshal.FreeHGlobal(readBuffer);

                return ret;
                }
            }
            catch
            {
                buffer = null;
                // A failure code already obtained from TellFile, the read or SeekFile is kept;
                // only when ret still says success does the exception become HHNETERR_CONNECTFAIL.
                return ret == HHERR_CODE.HHERR_NOERROR ? HHERR_CODE.HHNETERR_CONNECTFAIL : ret;
            }
        }

        /// <summary>
        /// Read fileName position
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_TellFile(IntPtr hFile, out int pos)
        {
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                lock (GetLockableObj(hFile))
                {
                    // Reports the current position through pos under the file handle's lock; the
                    // catch sets pos to 0 so the out parameter always has a value.
                    return wrapperNetClient.HHNET_TellFile(hFile, out pos);
                }
            }
            catch
            {
                pos = 0;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Read first frame data from fileName
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="readBuffer"></param>
        /// <param name="readData"></param>
        /// <param name="position"></param>
        /// <param name="filesize"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_ReadFirstFrame(IntPtr hFile, IntPtr readBuffer, out byte[] readData, ref long position, int filesize)
        {
            // The code starts as ERR_SDK_PARAM and position is saved, so the catch can put the
            // caller's position back if the read fails.
            HHERR_CODE ret = HHERR_CODE.ERR_SDK_PARAM;
            long filepos = position;

            readData = null;
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                lock (GetLockableObj(hFile))
                {
                uint acturesize;
                int readFileTime;

                // readBuffer belongs to the caller and must be large enough for a whole frame; the
                // SDK writes the frame into it and reports its length in acturesize.
                ret = wrapperNetClient.HHNET_ReadFirstFrame(hFile, readBuffer, out acturesize, out readFileTime);
                readData = new byte[acturesize];
                // Exactly acturesize bytes are copied out of the caller's buffer into a new
                // managed array that is returned as readData.
                Marshal.Copy(readBuffer, readData, 0, (int)acturesize);
                // The new position is the file size minus the readFileTime value the SDK returned;
                // for example filesize 10000 and readFileTime 2500 give 7500.
                position = filesize - readFileTime;

                return ret;
                }
            }
            catch
            {
                // Any exception leaves position as it was on entry and returns a null readData
                // with HHNETERR_CONNECTFAIL.
                position = filepos;  //reset to last position
                readData = null;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Read next frame data from fileName
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="readBuffer"></param>
        /// <param name="readData"></param>
        /// <param name="position"></param>
        /// <param name="filesize"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_ReadNextFrame(IntPtr hFile, IntPtr readBuffer, out byte[] readData, ref long position, int filesize)
        {
            HHERR_CODE ret = HHERR_CODE.ERR_SDK_PARAM;
            long filepos = position;

            readData = null;
            // сетка через раз возвращает CorruptedStateException при операциях с SDK
            try
            {
                lock (GetLockableObj(hFile))
                {
                uint acturesize;
                int readFileTime;

                // Same call pattern as ReadFirstFrame, for the next frame of the same open file.
                ret = wrapperNetClient.HHNET_ReadNextFrame(hFile, readBuffer, out acturesize, out readFileTime);
                // The array is sized from acturesize before the null check, so with a zero
                // readBuffer the caller gets a zero-filled array of that length.
                readData = new byte[acturesize];

                if (readBuffer != IntPtr.Zero)     //use Marshal.Copy to get data in readdata
                {
                    Marshal.Copy(readBuffer, readData, 0, (int)acturesize);
                }

                // The position is updated only when a frame was actually read; a zero-length
                // result leaves it unchanged, for example at the end of the file.
                if (acturesize != 0)
                {
                    position = filesize - readFileTime;
                }

                return ret;
                }
            }
            catch
            {
                // On any exception the saved position is restored and readData is null.
                position = filepos;  //reset to last position
                readData = null;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }


        /// <summary>
        /// Same as HHNET_OpenSearchRecInfo, but the SDK also reports whether it supports the newer
        /// search, which is turned into bSupportNew.
        /// </summary>
        public static HHERR_CODE HHNET_OpenSearchRecInfoEx(string serverIP, ushort port, string username, string password, out IntPtr hSearch,out bool bSupportNew)
        {
            // выделение неуправляемой памяти под слова
            try
            {
                IntPtr server_ip, user_name, user_password;
                server_ip = Marshal.StringToHGlobalAnsi(serverIP);
                user_name = Marshal.StringToHGlobalAnsi(username);
                user_password = Marshal.StringToHGlobalAnsi(password);
                uint supportNew = 0;    //all is 0 not support for new version, if is 1,support new version search 
                HHERR_CODE ret = HHERR_CODE.HHNETERR_CONNECTFAIL;

                // Only 0 means the newer search is unsupported; any other value the SDK writes to
                // supportNew counts as supported.
                ret = wrapperNetClient.HHNET_OpenSearchRecInfoEx(server_ip, port, user_name, user_password, out hSearch,out supportNew);
                if (supportNew == 0)
                {
                    bSupportNew = false;
                }
                else
                {
                    bSupportNew = true;
                }

                Marshal.FreeHGlobal(server_ip);
                Marshal.FreeHGlobal(user_name);
                Marshal.FreeHGlobal(user_password);

                return ret;
            }
            catch
            {
                // Both out parameters are set on the failure path: no newer-search support and a
                // zero search handle.
                bSupportNew = false;
                hSearch = IntPtr.Zero;
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }

        /// <summary>
        /// Search fileName (to use search backup data)
        /// </summary>
        /// <param name="hSearch"></param>
        /// <param name="hRecFile"></param>
        /// <returns></returns>
        public static HHERR_CODE HHNET_SearchRecFileEX(IntPtr hSearch, HH_SEARCH_REC_FILE_EX hRecFile)
        {
            // Unlike SearchRecFile this variant takes no per-handle lock, so it can run at the
            // same time as other calls on the same search handle.
            try
            {
                // The extended search criteria are marshalled into a block sized from the
                // HH_SEARCH_REC_FILE_EX layout.
                int ss_size = Marshal.SizeOf(typeof(HH_SEARCH_REC_FILE_EX));
                // выделение неуправляемой памяти под струкутуру
                IntPtr ss = Marshal.AllocHGlobal(ss_size);
                // копирование струкутры в неуправляемый код
                Marshal.StructureToPtr(hRecFile, ss, true);

                // The SDK's result is returned directly; any exception from marshalling or the
                // native call becomes HHNETERR_CONNECTFAIL.
                return wrapperNetClient.HHNET_SearchRecFileEX(hSearch, ss);
            }
            catch
            {
                return HHERR_CODE.HHNETERR_CONNECTFAIL;
            }
        }
        #endregion
    }
}
