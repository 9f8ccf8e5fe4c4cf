// Stand-in for the ResultWin32 table of Win32 error codes (namespace Microsoft.Win32.Interop), which no
// registry serves: the codes the file-system calls report, and GetErrorName, which names a code.
using System.Reflection;

namespace Microsoft.Win32.Interop
{
    public static class ResultWin32
    {
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_INVALID_FUNCTION = 1;
        public const int ERROR_FILE_NOT_FOUND = 2;
        public const int ERROR_PATH_NOT_FOUND = 3;
        public const int ERROR_TOO_MANY_OPEN_FILES = 4;
        public const int ERROR_ACCESS_DENIED = 5;
        public const int ERROR_INVALID_HANDLE = 6;
        public const int ERROR_NOT_ENOUGH_MEMORY = 8;
        public const int ERROR_INVALID_DRIVE = 15;
        public const int ERROR_WRITE_PROTECT = 19;
        public const int ERROR_NOT_READY = 21;
        public const int ERROR_SHARING_VIOLATION = 32;
        public const int ERROR_LOCK_VIOLATION = 33;
        public const int ERROR_HANDLE_DISK_FULL = 39;
        public const int ERROR_BAD_NETPATH = 53;
        public const int ERROR_NETWORK_BUSY = 54;
        public const int ERROR_DEV_NOT_EXIST = 55;
        public const int ERROR_UNEXP_NET_ERR = 59;
        public const int ERROR_NETNAME_DELETED = 64;
        public const int ERROR_NETWORK_ACCESS_DENIED = 65;
        public const int ERROR_BAD_NET_NAME = 67;
        public const int ERROR_FILE_EXISTS = 80;
        public const int ERROR_INVALID_PARAMETER = 87;
        public const int ERROR_DISK_FULL = 112;
        public const int ERROR_INVALID_NAME = 123;
        public const int ERROR_DIR_NOT_EMPTY = 145;
        public const int ERROR_ALREADY_EXISTS = 183;
        public const int ERROR_FILENAME_EXCED_RANGE = 206;
        public const int ERROR_LOGON_FAILURE = 1326;

        /// <summary>
        /// Name of the error constant with that code, or the code itself when the table has none.
        /// </summary>
        public static string GetErrorName(int result)
        {
            foreach (FieldInfo field in typeof(ResultWin32).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && (int)field.GetRawConstantValue() == result)
                    return field.Name;
            }
            return result.ToString();
        }
    }
}
