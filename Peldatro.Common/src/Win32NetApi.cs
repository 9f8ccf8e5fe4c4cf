using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using log4net;

namespace Peldatro
{
    /// <summary>
    /// Обертки для работы с инструментарием Windows.
    /// </summary>
    public class Win32NetApi
    {
        #region DLL диллерс
        private const int MAX_USER_NAME = 100;
        private const int MAX_PASSWORD = 100;
        private const int MAX_DOMAIN = 100;

        const uint USE_NOFORCE = 0;
        const uint USE_FORCE = 1;
        const uint USE_LOTS_OF_FORCE = 2;
        /// <summary>
        /// With this value the connection is made with no local drive letter and fits whatever
        /// resource type the server reports.
        /// </summary>
        const uint USE_WILDCARD = 0xFFFFFFFF;

        [DllImport("netapi32", SetLastError = true, CharSet = CharSet.Auto), SuppressUnmanagedCodeSecurity()]
        private static extern int NetUseAdd(string UncServerName, int Level, IntPtr Buf, ref int ParmError);

        [DllImport("netapi32", SetLastError = true, CharSet = CharSet.Auto), SuppressUnmanagedCodeSecurity()]
        private static extern int NetUseDel(string UncServerName, string UseName, uint ForceCond);

        [DllImport("credui", CharSet = CharSet.Unicode)]
        private static extern CredUIReturnCodes CredUIPromptForCredentialsW(ref CREDUI_INFO credUiInfo,
            string targetName,
            IntPtr reserved1,
            int iError,
            StringBuilder userName,
            int maxUserName,
            StringBuilder password,
            int maxPassword,
            [MarshalAs(UnmanagedType.Bool)] ref bool pfSave,
            CREDUI_FLAGS flags);

        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern CredUIReturnCodes CredUIPromptForWindowsCredentialsW(
           ref CREDUI_INFO credUiInfo,
           int authError,
           ref uint authPackage,
           IntPtr InAuthBuffer,
           uint InAuthBufferSize,
           out IntPtr refOutAuthBuffer,
           out uint refOutAuthBufferSize,
           ref bool fSave,
           CREDUIWIN_FLAGS flags);

        [DllImport("credui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredUnPackAuthenticationBufferW(CRED_PACK_FLAGS dwFlags,
            IntPtr pAuthBuffer,
            uint cbAuthBuffer,
            StringBuilder pszUserName,
            ref int pcchMaxUserName,
            StringBuilder pszDomainName,
            ref int pcchMaxDomainame,
            StringBuilder pszPassword,
            ref int pcchMaxPassword);

        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        public static extern int SendARP(int DestIP, int SrcIP, [Out] byte[] pMacAddr, ref uint PhyAddrLen);

        // Минимальное описание функций WinAPI

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern int GetBestInterface(uint DestAddr, out uint BestIfIndex);

        [DllImport("Iphlpapi.dll", SetLastError = true)]
        private static extern int FlushIpNetTable(int dwIfIndex);

        [DllImport("Iphlpapi.dll", SetLastError = true)]
        private static extern int CreateIpNetEntry(IntPtr pArpEntry);

        [DllImport("Iphlpapi.dll", SetLastError = true)]
        private static extern int DeleteIpNetEntry(IntPtr pArpEntry);

        /// <summary>
        /// The field order and types follow the native USE_INFO_2 layout exactly, because the
        /// struct is copied into unmanaged memory and read field by field by NetUseAdd.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct _USE_INFO_2
        {
            internal string ui2_local;
            internal string ui2_remote;
            /// <summary>
            /// The password is held as a pointer, not a string, so this method allocates it and
            /// must free it itself in the finally block.
            /// </summary>
            internal IntPtr ui2_password;
            internal uint ui2_status;
            internal uint ui2_asg_type;
            internal uint ui2_refcount;
            internal uint ui2_usecount;
            internal string ui2_username;
            internal string ui2_domainname;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [Flags]
        private enum CRED_PACK_FLAGS
        {
            // The pszPassword parameter contains encrypted credentials returned from the CredUI
            // dialog box if the dialog box provides this data.
            PROTECTED_CREDENTIALS = 0x1,

            // Older applications might require the credential with the stringized integer security identifier (SID) of the user as their username.
            // Setting this flag in CredUnPackAuthenticationBuffer causes the API to return the username and domain in that format.
            WOW_BUFFER = 0x2,

            // Returns the credential in generic format. 
            // If this flag is specified, the authentication package returns the user name in UserPrincipalName format, if possible.
            // If the user name cannot be returned in UserPrincipalName format, it is returned as DomainName\UserName.
            // Cannot be combined with the CRED_PACK_WOW_BUFFER flag.
            GENERIC_CREDENTIALS = 0x4
        }

        [Flags]
        private enum CREDUI_FLAGS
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

        [Flags]
        private enum CREDUIWIN_FLAGS {
            GENERIC = 0x1,
            CHECKBOX = 0x2,
            AUTHPACKAGE_ONLY = 0x10,
            IN_CRED_ONLY = 0x20,
            ENUMERATE_ADMINS = 0x100,
            ENUMERATE_CURRENT_USER = 0x200,
            SECURE_PROMPT = 0x1000,
            PACK_32_WOW = 0x10000000,
        }

        private enum CredUIReturnCodes
        {
            NO_ERROR = 0,
            ERROR_CANCELLED = 1223,
            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            ERROR_NOT_FOUND = 1168,
            ERROR_INVALID_ACCOUNT_NAME = 1315,
            ERROR_INSUFFICIENT_BUFFER = 122,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_FLAGS = 1004
        }
        #endregion

        /// <summary>
        /// Создает подключение к общему ресурсу.
        /// </summary>
        /// <param name="resource">UNC-путь до необходимого ресурса.</param>
        /// <param name="user">Имя пользователя.</param>
        /// <param name="password">Пароль пользователя.</param>
        /// <param name="domain">Домен.</param>
        /// <exception cref="Win32Exception">Выбрасывается, если возникает ошибка на сетевом уровне.</exception>
        /// <exception cref="InvalidParametersFolderException">Выбрасывается, если переданы неправильные параметры.</exception>
        /// <exception cref="ConnectSharedFolderException">Общего вида ошибка исключения подключения.</exception>
        public static void ConnectFolder(string resource, string user, string password, string domain)
        {
            int retVal = 0;
            int returnParameter = 0;
            _USE_INFO_2 ui = new _USE_INFO_2();
            var ptrUse = IntPtr.Zero;
            ui.ui2_password = IntPtr.Zero;
            try
            {
                ptrUse = Marshal.AllocHGlobal(Marshal.SizeOf(ui));
                ui.ui2_local = null;
                // ui2_local stays null, so the share is reached only through its UNC path, and the
                // value here lets the server decide the device type.
                ui.ui2_asg_type = USE_WILDCARD;
                ui.ui2_remote = resource;
                // The struct is copied with StructureToPtr, so the password pointer has to be set
                // before the copy; after NetUseAdd returns it is freed in finally.
                ui.ui2_password = Marshal.StringToHGlobalAuto(password);
                ui.ui2_username = user;
                ui.ui2_domainname = domain;
                // fDeleteOld is false because ptrUse holds fresh uninitialised memory with nothing
                // old in it to release.
                Marshal.StructureToPtr(ui, ptrUse, false);
                retVal = NetUseAdd(null, 2, ptrUse, ref returnParameter);

                //Ошибка 1219 создание второго подключения при первом
                switch (retVal)
                {
                    case (int)NoErrors.NERR_Success:
                    // Error 1219 means a connection to this server already exists under other
                    // credentials. It is treated as success, so the existing session is used and
                    // the credentials given here are not applied.
                    case (int)CommonErrors.ERROR_SESSION_CREDENTIAL_CONFLICT:
                        break;
                    case (int)CommonErrors.ERROR_INVALID_PARAMETER:
                        throw new InvalidParametersFolderException(resource);
                    default:
                        // new never returns null, so this always throws a Win32Exception; the
                        // message comes from the system text for retVal.
                        var winErr = new Win32Exception(retVal);
                        if (winErr != null)
                            throw winErr;
                        else
                            throw new ConnectSharedFolderException(user, resource, retVal);
                }
            }
            catch (InvalidParametersFolderException)
            {
                // The two typed exceptions are rethrown as they are, so the catch-all below does
                // not wrap them a second time.
                throw;
            }
            catch (ConnectSharedFolderException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // Anything else, including the Win32Exception thrown above, is wrapped together
                // with the user, resource and native code.
                throw new ConnectSharedFolderException(user, resource, retVal, exc);
            }
            finally
            {
                // Both buffers are freed here on every path. ui2_password is set to Zero first, so
                // a failure before it is allocated does not free a pointer that was never
                // allocated.
                if (ui.ui2_password != IntPtr.Zero)
                    Marshal.FreeHGlobal(ui.ui2_password);
                if (ptrUse != IntPtr.Zero)
                    Marshal.FreeHGlobal(ptrUse);
            }
        }

        /// <summary>
        /// Создает подключение к общему ресурсу, если путь является путем до общего ресурса. Другими словами, если для пути
        /// path необходимо использовать учетные данные, то функция принудительно создает подключение.
        /// </summary>
        /// <param name="path">Путь до необходимого общего ресурса.</param>
        /// <param name="login">Логин пользователя.</param>
        /// <param name="pass">Пароль пользователя.</param>
        /// <param name="domain">Домен на подключение к которому авторизируется пользователь.</param>
        /// <returns>Возвращает true, если подключение создано. Иначе false. </returns>
        public static bool ConnectSharedFolder(string path, string login, string pass, string domain = "")
        {
            //сетевая папка наверное?
            string pathRoot = Path.GetPathRoot(path);
            // A path whose root is not UNC, such as C:\data, needs no connection and counts as
            // success. Only the root, like \\server\share, is connected.
            if (!pathRoot.StartsWith(@"\\")) 
                return true;

            // ConnectFolder throws on failure, so this method only ever returns true or throws.
            ConnectFolder(pathRoot, login, pass, domain);
            return true;
        }

        /// <summary>
        /// Создает подключение к общему ресурсу, если путь является путем до общего ресурса. Другими словами, если для пути
        /// path необходимо использовать учетные данные, то функция принудительно разрывает это подключение.
        /// </summary>
        /// <param name="path">Путь до необходимого общего ресурса.</param>
        /// <returns>Возвращает истину, если соединение разорвано. Иначе, если операцию отменили или истекло время ожидания подключения
        /// для заданного пользователя.</returns>
        public static bool DisconnectSharedFolder(string path)
        {
            try
            {
                if (!Path.GetPathRoot(path).StartsWith(@"\\"))
                    return true;

                // As in connect, the root of the path is passed here. The highest
                // force level closes the connection even when files are still open on it.
                int retVal = NetUseDel("", Path.GetPathRoot(path), USE_LOTS_OF_FORCE);
                if (retVal != 0)
                    {
                    throw new Win32Exception(retVal);
                }
                
                return true;
            }
            catch (Exception exc)
            {
                // Every failure, including a non-UNC path with no root, comes out as
                // DisconnectSharedFolderException wrapping the cause.
                throw new DisconnectSharedFolderException(path, exc);
            }

        }

        /// <summary>
        /// Открывает диалоговое окно, предлагающее ввести учетные данные.
        /// </summary>
        public static bool PromptForCredentials(string targetName, ref string userName, ref string password, IntPtr parentHwnd)
        {
            // Major version 6 and later use the newer credential dialog. Anything older falls back
            // to the legacy CredUIPromptForCredentials dialog.
            if (Environment.OSVersion.Version.Major > 5)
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
            // cbSize has to hold the marshalled size of the struct, or the dialog call rejects the
            // struct.
            credui.cbSize = Marshal.SizeOf(credui);
            credui.hwndParent = parentHwnd;
            credui.pszCaptionText = Messages.MSG_PromptForWindowsCredentialsCaptionText;
            credui.pszMessageText = string.Format(Messages.MSG_PromptForWindowsCredentialsMessageText, targetName);

            uint authPackage = 0;
            IntPtr outCredBuffer = new IntPtr();
            uint outCredSize = 0;

            bool save = false;
            // No input buffer is given, so the dialog opens empty. GENERIC asks for plain user
            // name and password, not a package-specific blob.
            CredUIReturnCodes returnCode = CredUIPromptForWindowsCredentialsW(ref credui,
                0,
                ref authPackage,
                IntPtr.Zero,
                0,
                out outCredBuffer, out outCredSize,
                ref save,
                CREDUIWIN_FLAGS.GENERIC);

            // Both outputs are cleared before the result is checked, so a cancelled or failed
            // dialog never leaves the caller's old values in place.
            userName = password = "";
            if (returnCode == CredUIReturnCodes.NO_ERROR)
            {
                int maxUserName = MAX_USER_NAME;
                int maxDomain = MAX_DOMAIN;
                int maxPassword = MAX_PASSWORD;
                StringBuilder usernameBuf = new StringBuilder(maxUserName);
                StringBuilder domainBuf = new StringBuilder(maxDomain);
                StringBuilder passwordBuf = new StringBuilder(maxPassword);

                // The sizes are in characters and are passed by ref, so the call can report the
                // length it needs. Names or passwords longer than 100 characters make this call
                // fail and throw.
                bool unpacked = CredUnPackAuthenticationBufferW(
                        CRED_PACK_FLAGS.PROTECTED_CREDENTIALS,
                        outCredBuffer,
                        outCredSize,
                        usernameBuf,
                        ref maxUserName,
                        domainBuf,
                        ref maxDomain,
                        passwordBuf,
                        ref maxPassword);
                Marshal.FreeCoTaskMem(outCredBuffer);
                if (unpacked)
                {
                    userName = usernameBuf.ToString();
                    password = passwordBuf.ToString();
                    return returnCode;
                }
                else
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
            return returnCode;
        }

        private static CredUIReturnCodes PromptForCredentialsXP(string targetName, ref string userName, ref string password, IntPtr parentHwnd)
        {
            CREDUI_INFO credui = new CREDUI_INFO();
            credui.hwndParent = parentHwnd;
            credui.pszCaptionText = String.Format(Messages.MSG_PromptForCredentialsText, targetName);
            credui.pszMessageText = String.Format(Messages.MSG_PromptForCredentialsText, targetName);
            credui.cbSize = Marshal.SizeOf(credui);
            StringBuilder userNameBuffer = new StringBuilder(MAX_USER_NAME);
            StringBuilder passwordBuffer = new StringBuilder(MAX_PASSWORD);
            bool save = false;
            int authError = 0;
            CredUIReturnCodes returnCode = CredUIPromptForCredentialsW(ref credui,
                targetName,
                IntPtr.Zero,
                authError,
                userNameBuffer,
                MAX_USER_NAME,
                passwordBuffer,
                MAX_PASSWORD,
                ref save,
                CREDUI_FLAGS.DO_NOT_PERSIST);

            userName = userNameBuffer.ToString().Replace(targetName, "").Replace("\\","");
            password = passwordBuffer.ToString();

            return returnCode;
        }

        /// <summary>
        /// Добавляет запись в таблицу соответствия ip-адресов и mac-адресов (кэш протокола ARP).
        /// </summary>
        /// <param name="ipAddress">IP-адрес, для которого добавляется запись.</param>
        /// <param name="macAddress">МАС-адрес, для которого добавляется запись.</param>
        /// <param name="log">объект <see cref="ILog"/>, записывающий IP-адрес, MAC-адрес, индекс сетевого интерфейса и код возврата.</param>
        /// <returns>Возвращает <see langword="true"/> в случае успешного добавления записи, в противном случае — <see langword="false"/>.</returns>
        /// <exception cref="ArgumentException">Выбрасывается, если <paramref name="ipAddress"/> не является IP-адресом или <paramref name="macAddress"/> пуст.</exception>
        /// <exception cref="InvalidOperationException">Выбрасывается, если не удалось определить номер сетевого интерфейса, с использованием GetBestInterface.</exception>
        public static bool Add2ARPTable(string ipAddress, byte[] macAddress, ILog log = null)
        {
            #region проверка параметров
            IPAddress tmpIpAddress = null;
            if (!IPAddress.TryParse(ipAddress, out tmpIpAddress))
                throw new ArgumentException(@"ipAddress");
            if (MACAddress.IsEmpty(macAddress))
                throw new ArgumentException(@"macAddress");
            #endregion

            int interfaceIndex = GetBestInterfaceIndex(ipAddress);

            // The same OS split as the credential prompt: version 6 and later run netsh, older
            // systems write the entry through the native API.
            int ret = (Environment.OSVersion.Version.Major > 5) ? Add2ARPTableByNetsh(interfaceIndex, ipAddress, macAddress) :
                                                                Add2ARPTableByIphlpapi(interfaceIndex, ipAddress, macAddress);
            if (log != null && log.IsDebugEnabled)
                log.DebugFormat(@"Для IP-адреса {0} в ARP-таблице устанавливается MAC-адрес {1} (индекс сетевого интерфейса {2}), код возврата {3}.",
                                ipAddress, MACAddress.MacAddressToString(macAddress, "-"), interfaceIndex, ret);
            // Either path returns 0 on success, whether it is the netsh exit code or the native
            // return code.
            return ret == 0;
        }

        /// <summary>
        /// Добавляет запись в таблицу соответствия ip-адресов и mac-адресов (кэш протокола ARP) утилитой netsh.exe.
        /// </summary>
        /// <param name="interfaceIndex">Индекс сетевого интерфейса.</param>
        /// <param name="ipAddress">IP-адрес, для которого добавляется запись.</param>
        /// <param name="macAddress">МАС-адрес, для которого добавляется запись.</param>
        /// <returns>Код возврата утилиты netsh.exe.</returns>
        protected static int Add2ARPTableByNetsh(int interfaceIndex, string ipAddress, byte[] macAddress)
        {
            int retVal = 0;
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "netsh";
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // The runas verb only works with UseShellExecute set to true, and it starts netsh
                // elevated, so a consent prompt may appear. WaitForExit blocks the caller until
                // netsh ends.
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.Verb = @"runas";
                p.StartInfo.Arguments =
                    string.Format(@"interface ip set neighbors {0} {1} {2}", interfaceIndex, ipAddress, MACAddress.MacAddressToString(macAddress, @"-"));
                p.Start();
                p.WaitForExit();
                retVal = p.ExitCode;
            }
            return retVal;
        }

        /// <summary>
        /// Добавляет запись в таблицу соответствия ip-адресов и mac-адресов (кэш протокола ARP) WinAPI вызовом
        /// <see cref="CreateIpNetEntry"/>.
        /// </summary>
        /// <param name="interfaceIndex">Индекс сетевого интерфейса.</param>
        /// <param name="ipAddress">IP-адрес, для которого добавляется запись.</param>
        /// <param name="macAddress">МАС-адрес, для которого добавляется запись.</param>
        /// <returns>Код возврата функции <see cref="CreateIpNetEntry"/>.</returns>
        protected static int Add2ARPTableByIphlpapi(int interfaceIndex, string ipAddress, byte[] macAddress)
        {
            int retVal = 0;
            IPAddress ip = IPAddress.Parse(ipAddress);
            // 24 bytes hold the MIB_IPNETROW row: index at 0, the address length at 4, the 8-byte
            // hardware address at 8, the IPv4 address at 16 and the type at 20. A MAC longer than
            // 8 bytes would run into the address field.
            IntPtr ptrArp = Marshal.AllocHGlobal(24);
            // Index
            Marshal.WriteInt32(ptrArp, interfaceIndex);
            // PhysAddrLen
            Marshal.WriteInt32(ptrArp + 4, macAddress.Length);
            //  PhysAddr
            for (int i = 0; i < macAddress.Length; i++)
                Marshal.WriteByte(ptrArp + 8 + i, macAddress[i]);
            // The rest of the 8-byte hardware address field is padded with zeros, because
            // AllocHGlobal leaves its memory uninitialised.
            for (int i = 0; i < 8 - macAddress.Length; i++)
                Marshal.WriteByte(ptrArp + 8 + i + macAddress.Length, 0);
            // IpAddress
            byte[] ipbytes = ip.GetAddressBytes();
            // Only 4 bytes fit at offset 16, so only IPv4 addresses fit this layout.
            for (int i = 0; i < ipbytes.Length; i++)
                Marshal.WriteByte(ptrArp + 16 + i, ipbytes[i]);
            //  Type
            Marshal.WriteInt32(ptrArp + 20, 4);

            // The buffer is freed right after the call returns. An exception thrown between the
            // allocation and this point would leave the buffer unfreed.
            retVal = CreateIpNetEntry(ptrArp);
            Marshal.FreeHGlobal(ptrArp);

            return retVal;
        }

        /// <summary>
        /// Удаляет запись из таблицы соответствия ip-адресов и mac-адресов (кэш протокола ARP).
        /// </summary>
        /// <param name="ipAddress">IP-адрес, для которого удаляется запись.</param>
        /// <returns>Если удаление прошло успешно — <see langword="true"/>, в противном случае — <see langword="false"/>.</returns>
        public static bool Delete2ARPTable(string ipAddress)
        {
            #region проверка параметров
            IPAddress tmpIpAddress = null;
            if (!IPAddress.TryParse(ipAddress, out tmpIpAddress))
                throw new ArgumentException(@"ipAddress");
            #endregion
            int interfaceIndex = GetBestInterfaceIndex(ipAddress);

            return ((Environment.OSVersion.Version.Major > 5) ?
                Delete2ARPTableByNetsh(interfaceIndex, ipAddress) : Delete2ARPTableByIphlpapi(interfaceIndex, ipAddress)) == 0;
        }

        /// <summary>
        /// Удаляет запись из таблицы соответствия ip-адресов и mac-адресов (кэш протокола ARP)
        /// утилитой netsh.exe.
        /// </summary>
        /// <param name="interfaceIndex">Индекс сетевого интерфейса.</param>
        /// <param name="ipAddress">IP-адрес, для которого удаляется запись.</param>
        /// <returns>Код возврата утилиты netsh.exe.</returns>
        protected static int Delete2ARPTableByNetsh(int interfaceIndex = -1, string ipAddress = "")
        {
            int retVal = 0;
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "netsh";
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.Verb = @"runas";
                string param = "interface ip delete neighbors";
                // A negative index or an empty address leaves that argument out. With neither one,
                // netsh deletes the whole neighbour cache. This call also runs with the runas verb.
                if (interfaceIndex >= 0)
                    param += string.Format(" {0}", interfaceIndex);
                if (ipAddress != "")
                    param += string.Format(" {0}", ipAddress);
                p.StartInfo.Arguments = param;
                p.Start();
                p.WaitForExit();
                retVal = p.ExitCode;
            }
            return retVal;
        }

        /// <summary>
        /// Удаляет запись из таблицы соответствия ip-адресов и mac-адресов (кэш протокола ARP) WinAPI вызовом
        /// <see cref="DeleteIpNetEntry"/>.
        /// </summary>
        /// <param name="interfaceIndex">Индекс сетевого интерфейса.</param>
        /// <param name="ipAddress">IP-адрес, для которого удаляется запись.</param>
        /// <returns>Код возврата WinAPI вызова <see cref="DeleteIpNetEntry"/> или <see cref="FlushIpNetTable"/>.</returns>
        protected static int Delete2ARPTableByIphlpapi(int interfaceIndex, string ipAddress = "")
        {
            int retVal = 0;
            // An empty address flushes the whole table for the interface instead of deleting a
            // single entry.
            if (ipAddress == "")
                retVal = FlushIpNetTable(interfaceIndex);
            else
            {
                IPAddress ip = IPAddress.Parse(ipAddress);
                IntPtr ptrArp = Marshal.AllocHGlobal(24);
                // The length and hardware-address bytes are left as uninitialised memory; only the
                // index, IP and type are written.
                Marshal.WriteInt32(ptrArp, interfaceIndex);
                // IpAddress
                byte[] ipbytes = ip.GetAddressBytes();
                for (int i = 0; i < ipbytes.Length; i++)
                    Marshal.WriteByte(ptrArp + 16 + i, ipbytes[i]);
                Marshal.WriteInt32(ptrArp + 20, 4); // Type

                retVal = DeleteIpNetEntry(ptrArp);
                Marshal.FreeHGlobal(ptrArp);
            }
            return retVal;
        }


        /// <summary>
        /// Очищает кеш протокола ARP.
        /// </summary>
        /// <param name="interfaceIndex">Индекс сетевого интерфейса.</param>
        /// <returns>Если операция прошла успешно — <see langword="true"/>, в противном случае — <see langword="false"/>.</returns>
        public static bool FlushARPTable(int interfaceIndex = -1)
        {
            // The default of -1 reaches netsh as "all interfaces". On older systems -1 flushes
            // each IPv4 interface in turn through FlushIpNetTable.
            if (Environment.OSVersion.Version.Major <= 5 && interfaceIndex < 0)
            {
                bool flushed = true;
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                    if (ni.Supports(NetworkInterfaceComponent.IPv4) && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        flushed &= Delete2ARPTableByIphlpapi(ni.GetIPProperties().GetIPv4Properties().Index, "") == 0;
                return flushed;
            }
            return ((Environment.OSVersion.Version.Major > 5) ?
                Delete2ARPTableByNetsh(interfaceIndex, "") : Delete2ARPTableByIphlpapi(interfaceIndex, "")) == 0;
        }

        /// <summary>
        /// Возвращает индекс IP-интерфейса, маршрут которого ведёт к <paramref name="ip"/>.
        /// </summary>
        /// <param name="ip">IP-адрес, к которому строится маршрут.</param>
        /// <exception cref="InvalidOperationException">Выбрасывается, если не удалось определить номер сетевого интерфейса, с использованием GetBestInterface.</exception>
        public static int GetBestInterfaceIndex(string ip)
        {
            uint best;
            if (GetBestInterface(BitConverter.ToUInt32(IPAddress.Parse(ip).GetAddressBytes(), 0), out best) != 0)
                throw new InvalidOperationException(string.Format(ErrorMessages.GetInterfaceIndexError, ip));
            return (int)best;
        }
    }
}
