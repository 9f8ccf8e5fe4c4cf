/*
 * Wraps Windows native calls for three jobs: opening and closing connections to network shares,
 * prompting the user for credentials, and adding or removing IPv4-to-MAC entries in the local ARP
 * table. Share paths are cut down to their \\server\share root before NetUseAdd or NetUseDel is
 * called. Share failures come back as exceptions rather than as false. Credential prompts and ARP
 * edits branch on the OS major version: above 5 they use the newer credential dialog and netsh
 * started elevated, otherwise the older dialog and the IP Helper functions with a hand-built
 * 24-byte row. Adding or deleting a single ARP entry first resolves the best interface index for
 * the target address.
 */
using Peldatro;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace VideoSource
{

    public class Win32NetApi
    {
        /// <summary>
        /// 共享文件夹对象的结构。User用户名。
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct _USE_INFO_2
        {
            /// <summary>
            /// ConnectFolder leaves this null, so NetUseAdd makes the connection without a local
            /// device name.
            /// </summary>
            internal string ui2_local;      //共享文件夹名称  
            internal string ui2_remote;     //文件夹路径
            /// <summary>
            /// Held as a raw pointer, so the password is marshaled by hand: ConnectFolder allocates
            /// it with StringToHGlobalAuto and frees it itself in its finally block.
            /// </summary>
            internal IntPtr ui2_password;    //登陆文件夹的密码
            internal uint ui2_status;
            internal uint ui2_asg_type;    //文件夹类型，是本地磁盘、打印机等
            internal uint ui2_refcount;
            internal uint ui2_usecount;
            internal string ui2_username;
            /// <summary>
            /// 域名
            /// </summary>
            internal string ui2_domainname;
        };

        /// <summary>
        /// These three set both the StringBuilder capacities and the character counts passed to the
        /// credential APIs, at 100 characters each.
        /// </summary>
        private const int MAX_USER_NAME = 100;
        private const int MAX_PASSWORD = 100;
        private const int MAX_DOMAIN = 100;
        /// <summary>
        /// Force levels for NetUseDel; DisconnectSharedFolder passes USE_LOTS_OF_FORCE.
        /// </summary>
        private const uint USE_NOFORCE = 0;
        private const uint USE_FORCE = 1;
        private const uint USE_LOTS_OF_FORCE = 2;
        /// <summary>
        /// Written to ui2_asg_type so that NetUseAdd accepts whatever resource type the remote
        /// share is.
        /// </summary>
        private const uint USE_WILDCARD = 0xFFFFFFFF;

        #region Win32 NET API

        /// <summary>
        /// 连接和控制对支持 Windows网络的局域网或广域网的访问，即搭桥到或是通过一个指定的共享资源访问 Microsoft Windows 的网络。
        /// </summary>
        /// <param name="UncServerName">LPCWSTR指向字串的指针，该字串为远程服务器的名字，即调用函数执行的服务器。
        /// 如果参数为 NULL，指的就是本地的计算机。</param>
        /// <param name="Level">DWORD指定要提供的数据等级：0，1或2。</param>
        /// <param name="Buf">LPBYTE指向包含数据结构的缓冲区的指针。数据结构的格式由 Level参数指定。</param>
        /// <param name="ParmError">LPDWORD指向一个值的指针。如果函数出现了一个错误，该参数返回包含错误信息的数据结构的参数。
        /// 如果参数是 NULL，说明不会返回参数错误。</param>
        /// <returns>返回值NET_API_STATUS</returns>
        [DllImport("netapi32", CharSet = CharSet.Auto, SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int NetUseAdd(
             string UncServerName,   // [in] name of target server - *MUST* start with \\
             int Level, 				// [in] specifies which structure to use 
             IntPtr Buf, 				// [in] pointer to USE_INFO_X structure
             ref int ParmError 			// [out] pointer to a DWORD - on an error condition, this will be the unsigned
            // 	long [32-bit] that corresponds to the field in the USE_INFO_X
            // 	structure that caused the ERROR_INVALID_PARAMETER error
            );


        /// <summary>
        /// 删除共享资源提供的连接或将其标志为断开
        /// </summary>
        /// <param name="UncServerName">LPCWSTR指向字串的指针，该字串为远程服务器的名字，即调用函数执行的服务器。
        /// 如果参数为 NULL，指的就是本地的计算机。</param>
        /// <param name="UseName">指向指定资源名字的字串的指针。字串必须在资源名称字段指定的大小之内。
        /// 你可以指定分支的名字或是设备的名字。</param>
        /// <param name="ForceCond">DWORD指定函数执行的方式。如果该参数为 0，
        /// 会弹出对话框提示用户连接仍在使用中；否则，将中断连接。参数 USE_NOFORCE 代表参数可以是0。
        /// 参数 USE_FORCE 和 USE_LOTS_OF_FORCE 代表参数为1或2。
        /// 只有用户拥有该连接资源函数才会执行。</param>
        /// <returns>返回NET_API_STATUS</returns>
        [DllImport("netapi32", CharSet = CharSet.Auto, SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int NetUseDel(
             string UncServerName,   // [in] name of target server - *MUST* start with \\
             string UseName, 	 // [in] name of the connection to delete
             uint ForceCond	 // [in] type of disconnection
            );
        #endregion


        #region Windows 凭据传递
        /// <summary>
        /// 凭据传递用户界面的标记
        /// </summary>
        [Flags()]
        private enum CREDUIWIN_FLAGS
        {
            /// <summary>
            /// Of these flags, PromptForCredentialsVista passes only GENERIC.
            /// </summary>
            GENERIC = 1,
            CHECKBOX = 2,
            AUTHPACKAGE_ONLY = 0x10,
            IN_CRED_ONLY = 0x20,
            ENUMERATE_ADMINS = 0x100,
            ENUMERATE_CURRENT_USER = 0x200,
            SECURE_PROMPT = 0x1000,
            PACK_32_WOW = 0x10000000
        };

        /// <summary>
        /// 返回值
        /// </summary>
        private enum CredUIReturnCodes
        {
            /// <summary>
            /// Besides the credential calls, ConnectFolder compares the NetUseAdd result with
            /// ERROR_INVALID_PARAMETER (87) from this enum.
            /// </summary>
            NO_ERROR = 0,
            ERROR_CANCELLED = 1223,
            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            ERROR_NOT_FOUND = 1168,
            ERROR_INVALID_ACCOUNT_NAME = 1315,
            ERROR_INSUFFICIENT_BUFFER = 122,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_FLAGS = 1004
        }
        /// <summary>
        /// Older dialog, used by PromptForCredentialsXP; it fills the caller's StringBuilders
        /// directly, up to the maximum lengths passed with them.
        /// </summary>
        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern CredUIReturnCodes CredUIPromptForCredentialsW(ref CREDUI_INFO creditUR, string targetName, IntPtr reserved1, int iError, System.Text.StringBuilder userName, int maxUserName, System.Text.StringBuilder password, int maxPassword, [MarshalAs(UnmanagedType.Bool)] ref bool pfSave, CREDUI_FLAGS flags);

        /// <summary>
        /// Newer dialog, used by PromptForCredentialsVista; it returns a packed buffer that is
        /// unpacked with CredUnPackAuthenticationBufferW and then released by FreeCredBuffer.
        /// </summary>
        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern CredUIReturnCodes CredUIPromptForWindowsCredentialsW(
            ref CREDUI_INFO creditUR,
            int authError,
            ref uint authPackage,
            IntPtr InAuthBuffer,
            uint InAuthBufferSize,
            out IntPtr refOutAuthBuffer,
            out uint refOutAuthBufferSize,
            ref bool fSave,
            CREDUIWIN_FLAGS flags
            );

        /// <summary>
        /// Of these flags, only DO_NOT_PERSIST is passed, by PromptForCredentialsXP.
        /// </summary>
        [Flags]
        enum CREDUI_FLAGS
        {
            INCORRECT_PASSWORD = 0x1,
            DO_NOT_PERSIST = 0x2,
            REQUEST_ADMINISTRATOR = 0x4,
            EXCLUDE_CERTIFICATES = 0x8,
            REQUIRE_CERTIFICATE = 0x10,
            SHOW_SAVE_CHECK_BOX = 0x40,
            ALWAYS_SHOW_UI = 0x80,
            REQUIRE_SMARTCARD = 0x100,
            PASSWORD_ONLY_OK = 0x200,
            VALIDATE_USERNAME = 0x400,
            COMPLETE_USERNAME = 0x800,
            PERSIST = 0x1000,
            SERVER_CREDENTIAL = 0x4000,
            EXPECT_CONFIRMATION = 0x20000,
            GENERIC_CREDENTIALS = 0x40000,
            USERNAME_TARGET_CREDENTIALS = 0x80000,
            KEEP_USERNAME = 0x100000,
        }
        /// <summary>
        /// cbSize must hold Marshal.SizeOf of this struct before the struct is passed; both prompt
        /// methods set it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }


        /// <summary>
        /// Each count goes in as a buffer capacity and is updated by the call.
        /// </summary>
        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredUnPackAuthenticationBufferW(
            CRED_PACK_FLAGS dwFlags,
            IntPtr pAuthBuffer,
            uint cbAuthBuffer,
            System.Text.StringBuilder pszUserName,
            ref int pcchMaxUserName,
            System.Text.StringBuilder pszDomainName,
            ref int pcchMaxDomainame,
            System.Text.StringBuilder pszPassword,
            ref int pcchMaxPassword);

        [Flags]
        private enum CRED_PACK_FLAGS
        {

            PROTECTED_CREDENTIALS = 0x1,

            WOW_BUFFER = 0x2,

            GENERIC_CREDENTIALS = 0x4
        }
        #endregion

        /// <summary>
        /// 远程连接共享文件夹。
        /// </summary>
        /// <param name="resource">该参数指向字串的指针，该字串为远程服务器的名字，即调用函数执行的服务器。
        /// 格式:\\服务器\共享目录</param>
        /// <param name="user">该参数指向字串的指针，该字串为共享文件夹的用户名。</param>
        /// <param name="password">该参数指向字串的指针，该字串为登陆共享文件夹的密码。</param>
        /// <param name="domain">域名</param>
        public static void ConnectFolder(string resource, string user, string password, string domain)
        {
            int retval = 0;
            int paramError = 0;
            IntPtr buffer = IntPtr.Zero;
            // Set only after StructureToPtr succeeds, so the finally block calls DestroyStructure
            // only on a buffer that really holds marshaled strings.
            bool marshaled = false;
            _USE_INFO_2 use_info2 = new _USE_INFO_2();
            // Cleared before the try, so the check on it in finally is valid even if AllocHGlobal
            // throws.
            use_info2.ui2_password = IntPtr.Zero;
            try
            {
                buffer = Marshal.AllocHGlobal(Marshal.SizeOf(use_info2));
                use_info2.ui2_local = null;
                use_info2.ui2_asg_type = USE_WILDCARD;
                use_info2.ui2_remote = resource;
                use_info2.ui2_password = Marshal.StringToHGlobalAuto(password);
                use_info2.ui2_username = user; //连接共享系统的用户名
                use_info2.ui2_domainname = domain;//用户账号所使用的域名
                // false because the newly allocated buffer holds no earlier structure whose
                // strings would need freeing.
                Marshal.StructureToPtr(use_info2, buffer, false);
                marshaled = true;

                //第二级结构数据
                retval = NetUseAdd(null, 2, buffer, ref paramError);

                //成功或已经连接;1219: 已指定连接名过多。没有错误。
                if (retval == 0 || retval == 1219)
                {
                    return;
                }
                // 87 becomes InvalidParametersFolderException; any other non-zero code becomes a
                // Win32Exception, which the general catch below wraps in
                // ConnectSharedFolderException together with retval.
                if (retval == (int)CredUIReturnCodes.ERROR_INVALID_PARAMETER)
                {
                    throw new InvalidParametersFolderException(resource);
                }
                Exception win32Exp = new System.ComponentModel.Win32Exception(retval);
                if (win32Exp != null)
                {
                    throw win32Exp;
                }
                throw new ConnectSharedFolderException(user,resource, retval);
            }
            catch (InvalidParametersFolderException)
            {
                // These two catches come before catch (Exception), so both exception types pass
                // through as they are instead of being wrapped.
                throw;
            }
            catch (ConnectSharedFolderException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // Any other failure, including the Win32Exception above or a marshaling error, is
                // wrapped with the user, the share and retval (still 0 if NetUseAdd was never
                // reached).
                throw new ConnectSharedFolderException(user, resource, retval, exc);
            }
            finally
            {
                // Freed separately because DestroyStructure releases only the string fields that
                // StructureToPtr allocated, not this raw pointer.
                if (use_info2.ui2_password != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(use_info2.ui2_password);
                }
                if (buffer != IntPtr.Zero)
                {
                    if (marshaled)
                    {
                        Marshal.DestroyStructure(buffer, typeof(_USE_INFO_2));
                    }
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }

        /// <summary>
        /// 连接共享文件夹
        /// </summary>
        /// <param name="path">源路径</param>
        /// <param name="login">登录名</param>
        /// <param name="pass">口令</param>
        /// <param name="domain">域名</param>
        /// <returns>是否成功</returns>
        public static bool ConnectSharedFolder(string path, string login, string pass, string domain = "")
        {
            // For "\\srv\share\dir\a.mp4" the root is "\\srv\share", which is what gets connected;
            // for "C:\video" it is "C:\", which is not a network path.
            string sharedFolder = Path.GetPathRoot(path);
            if (!sharedFolder.StartsWith(@"\\"))//不是网络路径
            {
                return true;
            }
            // Failures surface as exceptions from ConnectFolder, so whenever this method returns,
            // it returns true.
            ConnectFolder(sharedFolder, login, pass, domain);
            
            return true;
        }

        /// <summary>
        /// 取消已连接的共享文件夹
        /// </summary>
        /// <param name="path">共享文件夹原路径</param>
        /// <returns>是否成功</returns>
        public static bool DisconnectSharedFolder(string path)
        {
            try
            {
                string sharedFolder = Path.GetPathRoot(path);
                if (!sharedFolder.StartsWith(@"\\"))//不是网络路径
                {
                    return true;
                }
                // The same root extraction as in ConnectSharedFolder gives the name of the
                // connection to delete, and USE_LOTS_OF_FORCE (2) asks for the connection to be
                // removed even while it is in use.
                int iRC = NetUseDel("", sharedFolder, USE_LOTS_OF_FORCE);
                if (iRC != 0) //!0，失败
                {
                    // Thrown inside the try, so the catch below wraps it, like any other failure,
                    // in DisconnectSharedFolderException carrying the original path.
                    throw new System.ComponentModel.Win32Exception(iRC);
                }

                return true;
            }
            catch (Exception exc)
            {
                throw new DisconnectSharedFolderException(path, exc);
            }
        }

        /// <summary>
        /// 呼出窗口从用户获得凭据
        /// </summary>
        /// <param name="targetName">服务名(去掉了前面的\\)。</param>
        /// <param name="userName">拥有写权限的账户。</param>
        /// <param name="password">对应输入网络访问的密码。</param>
        /// <param name="parentHwnd">调出窗口的句柄</param>
        /// <returns>是否已获得凭据。</returns>
        public static bool PromptForCredentials(string targetName, ref string userName, ref string password, IntPtr parentHwnd)
        {
            // Major version above 5 (Vista and later) selects the newer dialog, while 5 and below
            // use the older one. Only NO_ERROR counts as true, so a cancelled prompt or any other
            // code gives false.
            var os = System.Environment.OSVersion;
            if (os.Version.Major > 5)
            {
                return PromptForCredentialsVista(targetName, ref userName, ref password, parentHwnd) == CredUIReturnCodes.NO_ERROR;
            }
            else
            {
                return PromptForCredentialsXP(targetName, ref userName, ref password, parentHwnd) == CredUIReturnCodes.NO_ERROR;
            }
        }

        private static CredUIReturnCodes PromptForCredentialsVista(string targetName, ref string userName, ref string password, IntPtr parentHwnd)
        {
            CREDUI_INFO credui = new CREDUI_INFO();
            credui.cbSize = Marshal.SizeOf(credui);
            credui.hwndParent = parentHwnd;
            credui.pszCaptionText = Messages.MSG_PromptForWindowsCredentialsCaptionText;
            // The caption and message come from the Messages resources, with targetName formatted
            // into the message.
            credui.pszMessageText = string.Format(Messages.MSG_PromptForWindowsCredentialsMessageText, targetName); ;
            
            uint authPackage = 0;
            IntPtr outCredBuffer = IntPtr.Zero;
            uint outCredSize = 0;
            bool save = false;
            // No input buffer is given, so the dialog starts empty; the values written back to
            // authPackage and save are not read afterwards.
            var result = CredUIPromptForWindowsCredentialsW(ref credui,
              0,
              ref authPackage,
              IntPtr.Zero,
              0,
              out outCredBuffer,
              out outCredSize,
              ref save,
              CREDUIWIN_FLAGS.GENERIC);
            // Cleared before the result is checked, so a cancelled or failed prompt leaves the
            // caller with empty strings rather than with its earlier values.
            userName = password = "";
            if (result == CredUIReturnCodes.NO_ERROR)
            {
                int maxUserName = MAX_USER_NAME;
                int maxPassword = MAX_PASSWORD;
                int maxDomain = MAX_DOMAIN;
                StringBuilder usernameBuf = new StringBuilder(maxUserName);
                StringBuilder domainBuf = new StringBuilder(maxDomain);
                StringBuilder passwordBuf = new StringBuilder(maxPassword);

                // domainBuf is filled as well, but only the user name and password are handed back
                // to the caller.
                bool unpacked = CredUnPackAuthenticationBufferW(CRED_PACK_FLAGS.PROTECTED_CREDENTIALS, outCredBuffer,
                       outCredSize, usernameBuf, ref maxUserName, domainBuf, ref maxDomain, passwordBuf,
                       ref maxPassword);
                // Freed before the unpack result is checked, so the buffer is released on both the
                // success path and the failure path.
                FreeCredBuffer(outCredBuffer, outCredSize);
                if (unpacked)
                {
                    userName = usernameBuf.ToString();
                    password = passwordBuf.ToString();
                }
                else
                {
                    // An unpack failure turns the last Win32 error into an exception through its
                    // HRESULT.
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
            return result;
        }

        private static void FreeCredBuffer(IntPtr buffer, uint size)
        {
            if (buffer == IntPtr.Zero)
            {
                return;
            }
            // Overwrites all size bytes with zeros before the buffer is released, so the packed
            // credentials do not stay in freed memory; CoTaskMem is the allocator the prompt API
            // uses for this buffer.
            Marshal.Copy(new byte[size], 0, buffer, (int)size);
            Marshal.FreeCoTaskMem(buffer);
        }

        private static CredUIReturnCodes PromptForCredentialsXP(string targetName, ref string userName, ref string password, IntPtr parentHwnd)
        {

            CREDUI_INFO credui = new CREDUI_INFO();
            credui.hwndParent = parentHwnd;
            // Caption and message use the same formatted text.
            credui.pszCaptionText = string.Format(Messages.MSG_PromptForCredentialsText, targetName);
            credui.pszMessageText = string.Format(Messages.MSG_PromptForCredentialsText, targetName);
            // Set after the other fields; Marshal.SizeOf depends only on the struct layout, so
            // this order does not change the value.
            credui.cbSize = Marshal.SizeOf(credui);

            //User name
            StringBuilder usernameBuf = new StringBuilder(MAX_USER_NAME);

            //Password
            StringBuilder passwordBuf = new StringBuilder(MAX_PASSWORD);

            //Save-checkbox
            bool save = false;

            // DO_NOT_PERSIST keeps the entered credentials from being stored.
            CREDUI_FLAGS flags = CREDUI_FLAGS.DO_NOT_PERSIST;

            int netError = 0;

            CredUIReturnCodes returnCode = CredUIPromptForCredentialsW(ref credui,
                  targetName, IntPtr.Zero, netError, usernameBuf, MAX_USER_NAME, passwordBuf,
                  MAX_PASSWORD, ref save, flags);
            // Removes the target name and every backslash, e.g. target "srv" and input "srv\alice"
            // give "\alice" and then "alice".
            userName = usernameBuf.ToString().Replace(targetName, "").Replace("\\", "");
            password = passwordBuf.ToString();

            return returnCode;
        }

        #region 添加/删除IP到Mac地址的映射
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        public static extern int SendARP(int DestIP, int SrcIP, [Out] byte[]pMacAddr, ref uint PhyAddrLen);

        ///
        /// 获取最佳接口索引
        ///
        ///  获取网关IP，因为最佳接口的IP地址返回的是0.0.0.0
        /// 最佳接口的索引，失败返回0
        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern int GetBestInterface(uint DestAddr,out uint BestIfIndex);

        /// <summary>
        /// Call the IPHLAPI.DLL to Flush the ARP Table
        /// </summary>
        /// <param name="dwIfIndex">interface index</param>
        /// <returns>Returns 0 if success.</returns>
        [DllImport("Iphlpapi.dll", SetLastError = true)]
        private static extern int FlushIpNetTable(int dwIfIndex);

        /// <summary>
        /// Call the IPHLAPI.DLL to Add ARP entry
        /// </summary>
        /// <param name="pArpEntry">MIB_IPNETROW structure</param>
        /// <returns>Returns 0 if success.</returns>
        [DllImport("Iphlpapi.dll", SetLastError = true)]
        private static extern int CreateIpNetEntry(IntPtr pArpEntry);

        /// <summary>
        /// Call the IPHLAPI.DLL to Delete ARP entry
        /// </summary>
        /// <param name="pArpEntry">MIB_IPNETROW structure</param>
        /// <returns>Returns 0 if success.</returns>
        [DllImport("Iphlpapi.dll", SetLastError = true)]
        private static extern int DeleteIpNetEntry(IntPtr pArpEntry);

        /// <summary>
        /// 向本机的ARP表中添加IP到Mac的映射，在VistaOS下必需在管理员权限下运行
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="macAddress"></param>
        /// <returns></returns>
        public static bool Add2ARPTable(string ipAddress, byte[] macAddress, log4net.ILog log = null) //状态码,操作系统错误码对应的枚举值
        {
            //输入参数的有效性检查
            System.Net.IPAddress ip = null;
            // TryParse accepts both IPv4 and IPv6 text here; only the IP Helper path below rejects
            // an address that is not IPv4.
            if (!System.Net.IPAddress.TryParse(ipAddress, out ip)) //不是IPv4格式，或IPv6格式
            {
                throw new ArgumentException("ipAddress");
            }

            // A null MAC, or one that HexConvert formats as an empty string, is rejected before
            // the table is touched.
            if (macAddress == null || Peldatro.Core.HexConvert.ByteArrayToString(macAddress, "-") == "")
            {
                throw new ArgumentException("macAddress");
            }

            // Throws InvalidOperationException when no interface can be found, before any change
            // to the table is attempted.
            int interfaceIndex = GetBestInterfaceIndex(ipAddress);//接口索引

            // Above 5, netsh is started with elevation; on 5 and below the row is written through
            // the IP Helper API. Both helpers return 0 for success.
            int rc = System.Environment.OSVersion.Version.Major > 5
                ? Add2ARPTableByNetsh(interfaceIndex, ipAddress, macAddress)
                : Add2ARPTableByIphlpapi(interfaceIndex, ipAddress, macAddress);//操作系统错误码

            // Logs the address, the formatted MAC, the interface index and the return code, and
            // only when a logger is given and debug output is enabled.
            if (log != null && log.IsDebugEnabled)
            {
                log.DebugFormat("Для IP-адреса {0} в ARP-таблице устанавливается MAC-адрес {1} (индекс сетевого интерфейса {2}), код возврата {3}.",
                    ipAddress,Peldatro.Core.HexConvert.ByteArrayToString(macAddress, "-"),interfaceIndex,rc);
            }

            return rc == 0; //0:操作成功
        }

        /// <summary>
        /// 非托管API - 使用netsh.exe外壳向本机的ARP表中添加IP到Mac的映射
        /// </summary>
        /// <param name="interfaceIndex"></param>
        /// <param name="ipAddress"></param>
        /// <param name="macAddress"></param>
        /// <returns></returns>
        protected static int Add2ARPTableByNetsh(int interfaceIndex, string ipAddress, byte[] macAddress)
        {
            int _exitCode = 0;

            using (var process = new System.Diagnostics.Process())
            {
                process.StartInfo.FileName = @"netsh";
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;//cmd窗口不显示
                // Shell execute must be on for the runas verb to request elevation, and with it on
                // the output of netsh cannot be redirected.
                process.StartInfo.UseShellExecute = true;//是否使用操作系统shell启动
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.Verb = "runas";//以管理员权限运行
                process.StartInfo.Arguments = string.Format(@"interface ip set neighbors {0} {1} {2}", interfaceIndex,
                    ipAddress, Peldatro.Core.HexConvert.ByteArrayToString(macAddress, "-"));
                // If the elevation prompt is declined, Start throws instead of returning an exit
                // code.
                process.Start();
                // Blocks until netsh exits; its exit code becomes the result, with 0 meaning
                // success.
                process.WaitForExit();
                _exitCode = process.ExitCode;
            }
            return _exitCode;
        }

        /// <summary>
        /// 通过托管API添加ARP表项
        /// </summary>
        /// <param name="interfaceIndex">物理地址的接口索引</param>
        /// <param name="ipAddress">逻辑地址</param>
        /// <param name="macAddress">物理地址</param>
        /// <returns>返回0：操作成功</returns>
        protected static int Add2ARPTableByIphlpapi(int interfaceIndex, string ipAddress, byte[] macAddress)
        {
            int rc = 0;
            // The row written below has room only for a 4-byte IPv4 address, so any other address
            // family is rejected.
            System.Net.IPAddress ip = System.Net.IPAddress.Parse(ipAddress);
            if (ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
            {
                throw new ArgumentException("ipAddress");
            }
            // MIB_IPNETROW layout: interface index at offset 0, MAC length at 4, an 8-byte MAC
            // array at 8, IPv4 address at 16 and entry type at 20.
            IntPtr pArpEntry = System.Runtime.InteropServices.Marshal.AllocHGlobal(24);//ARP条目的内存大小是24字节
            try
            {
                System.Runtime.InteropServices.Marshal.WriteInt32(pArpEntry, interfaceIndex);//接口索引
                // The length field records how many of the 8 MAC bytes are meaningful, e.g. 6 for
                // an Ethernet address.
                System.Runtime.InteropServices.Marshal.WriteInt32((IntPtr)(pArpEntry.ToInt64() + 4), macAddress.Length);//物理地址字节长度

                //物理地址(MAC)
                for (int i = 0; i < macAddress.Length; i++)
                {
                    System.Runtime.InteropServices.Marshal.WriteByte((IntPtr)(pArpEntry.ToInt64() + 8 + i), macAddress[i]);
                }

                //补0
                for (int i = 0; i < 8 - macAddress.Length; i++)
                {
                    // For a 6-byte MAC this zeroes offsets 14 and 15; it is needed because
                    // AllocHGlobal does not clear the memory it returns.
                    System.Runtime.InteropServices.Marshal.WriteByte((IntPtr)(pArpEntry.ToInt64() + 8 + i + macAddress.Length), 0);
                }

                byte[] bytes = ip.GetAddressBytes();

                //逻辑地址(IP)
                for (int i = 0; i < bytes.Length; i++)
                {
                    System.Runtime.InteropServices.Marshal.WriteByte((IntPtr)(pArpEntry.ToInt64() + 16 + i), bytes[i]);
                }

                System.Runtime.InteropServices.Marshal.WriteInt32((IntPtr)(pArpEntry.ToInt64() + 20), 4);//物理地址的类型，4代表静态类型
                // Called inside try, so the finally block frees the row whether the call returns
                // or throws.
                rc = CreateIpNetEntry(pArpEntry);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pArpEntry);
            }

            return rc;
        }

        /// <summary>
        /// 删除本机的ARP表中给定目标IP到Mac的映射
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static bool Delete2ARPTable(string ipAddress)
        {
            
            //输入参数的有效性检查
            System.Net.IPAddress ip = null;
            if (!System.Net.IPAddress.TryParse(ipAddress, out ip)) //不是IPv4格式，或IPv6格式
            {
                throw new ArgumentException("ipAddress");
            }
            // Resolved before branching, so an address with no usable route fails with
            // InvalidOperationException on both paths.
            int interfaceIndex = GetBestInterfaceIndex(ipAddress);//接口索引

            // Same split as Add2ARPTable: netsh above major version 5 and IP Helper otherwise,
            // with 0 meaning success.
            int rc = System.Environment.OSVersion.Version.Major > 5
                ? Delete2ARPTableByNetsh(interfaceIndex, ipAddress)
                : Delete2ARPTableByIphlpapi(interfaceIndex, ipAddress);//操作系统错误码
            return rc == 0; //0:操作成功
        }

        /// <summary>
        /// 非托管API - 使用netsh.exe外壳将本机的ARP表中的IP到Mac的映射删除
        /// </summary>
        /// <param name="interfaceIndex"></param>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        protected static int Delete2ARPTableByNetsh(int interfaceIndex = -1, string ipAddress = "")
        {
            int _exitCode = 0;

            using (var process = new System.Diagnostics.Process())
            {
                process.StartInfo.FileName = @"netsh";
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;//cmd窗口不显示
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.Verb = "runas";//以管理员权限运行
                string arg = @"interface ip delete neighbors";
                // A negative index and an empty address leave those arguments out, so netsh
                // receives only the parts that were given; FlushARPTable relies on this by passing
                // an empty address.
                if (interfaceIndex >= 0)
                {
                    arg += string.Format(" {0}", interfaceIndex);
                }
                if (ipAddress != "")
                {
                    arg += string.Format(" {0}", ipAddress);
                }
                process.StartInfo.Arguments = arg;
                process.Start();
                process.WaitForExit();
                _exitCode = process.ExitCode;
            }
            return _exitCode;
        }

        /// <summary>
        /// 通过托管API对ARP表项做删除操作
        /// </summary>
        /// <param name="interfaceIndex"></param>
        /// <param name="ipAddress"></param>
        /// <returns>返回值为0：成功；否则失败。</returns>
        protected static int Delete2ARPTableByIphlpapi(int interfaceIndex, string ipAddress = "")
        {
            int rc = 0;
            // An empty address flushes the whole table of interfaceIndex instead of deleting a
            // single entry.
            if (ipAddress == "")
            {
                rc = FlushIpNetTable(interfaceIndex);
            }
            else
            {
                System.Net.IPAddress ip = System.Net.IPAddress.Parse(ipAddress);
                IntPtr pArpEntry = System.Runtime.InteropServices.Marshal.AllocHGlobal(24);//ARP条目的内存大小是24字节
                // Only the interface index, the address and the type are written into the row for
                // deletion.
                System.Runtime.InteropServices.Marshal.WriteInt32(pArpEntry, interfaceIndex);//接口索引

                byte[] bytes = ip.GetAddressBytes();

                //逻辑地址(IP)
                for (int i = 0; i < bytes.Length; i++)
                {
                    System.Runtime.InteropServices.Marshal.WriteByte((IntPtr)(pArpEntry.ToInt64() + 16 + i), bytes[i]);
                }

                System.Runtime.InteropServices.Marshal.WriteInt32((IntPtr)(pArpEntry.ToInt64() + 20), 4);//物理地址的类型，4代表静态类型
                // The row is freed right after this call.
                rc = DeleteIpNetEntry(pArpEntry);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pArpEntry);
            }
            

            return rc;
        }

        /// <summary>
        /// 清除本机的ARP表中给定目标IP的相关Mac的映射
        /// </summary>
        /// <param name="interfaceIndex">默认-1：清空所有ARP表项</param>
        /// <returns></returns>
        public static bool FlushARPTable(int interfaceIndex = -1)
        {
            // -1 means all interfaces on the netsh path. On older systems -1 flushes each IPv4
            // interface in turn through FlushIpNetTable.
            if (System.Environment.OSVersion.Version.Major <= 5 && interfaceIndex < 0)
            {
                bool flushed = true;
                // Loopback and non-IPv4 adapters are skipped, and each remaining adapter is
                // flushed by its IPv4 interface index.
                foreach (var ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                    if (ni.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4) && ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                        flushed &= Delete2ARPTableByIphlpapi(ni.GetIPProperties().GetIPv4Properties().Index, "") == 0;
                return flushed;
            }
            // Reached with a negative index only on the netsh path, where the index argument is
            // then omitted.
            int rc = System.Environment.OSVersion.Version.Major > 5
                ? Delete2ARPTableByNetsh(interfaceIndex, "")
                : Delete2ARPTableByIphlpapi(interfaceIndex, "");//操作系统错误码
            return rc == 0; //0:操作成功
        }
         
        /// <summary>
        /// Asks the routing table which local interface would carry traffic to ip, and returns that
        /// index for use in ARP rows and netsh arguments.
        /// </summary>
        public static int GetBestInterfaceIndex(string ip)
        {
            uint ifindex = 0;
            // Parse throws FormatException on text that is not an address.
            System.Net.IPAddress di = System.Net.IPAddress.Parse(ip);
            uint dwDestAddr = BitConverter.ToUInt32(di.GetAddressBytes(), 0);

            //请求控制Windows20003 Server的系统组跳过事件审核跟踪(不是所有系统都返回正确接口索引)
            //Microsoft TechNet: BestIf是由转发信息表中目的地的IP地址来选择的，
            //IP选择的也是网络中最佳的IP地址目的。
            //因此，如果目的地选择回送IP地址(127.0.0.1)，
            //GetBestInterface 函数中返回的IDX就是回送环回适配器的IDX (不管机器是否连网)，
            //本机IP地址127.0.0.1是不会根据环回适配器的IDX而返回的
            //GetBestInterface请求存取控制Windows 2000 Server操作系统中的执行过程跳过审核工作组
            int err = GetBestInterface(dwDestAddr, out ifindex);
            // Any non-zero status becomes an InvalidOperationException, with ip formatted into the
            // ErrorMessages text.
            if (err != 0) //固定IP非连网也可以获取到(IP不能为0.0.0.0,非连网时路由表中加入0.0.0.0 255.255.255.255 0.0.0.0 MetricXX)
            {
                throw new InvalidOperationException(string.Format(ErrorMessages.GetInterfaceIndexError,ip));//无法获取接口索引,请确认该接口{0}是可正常通讯的IP地址
            }

            return (int)ifindex;
        }

        #endregion 
    }
}
