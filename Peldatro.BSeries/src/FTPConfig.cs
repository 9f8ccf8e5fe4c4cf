/*
 * Holds the settings of two FTP servers (address, path, port, user, password) plus a byte array
 * named res, and converts them to and from the SDK's FTP_CONFIG struct. The constructor taking
 * FTP_CONFIG decodes its fixed-size ASCII byte fields into strings. InternalData encodes the
 * strings back into fixed-length byte fields, so a round trip through the device keeps at most 64
 * bytes of each address and path and 32 bytes of each user name and password. Clone gives a copy
 * that shares no mutable state with the original, including a fresh res array.
 */
using System;
using System.Text;

namespace Peldatro.BSeries
{
    /// <summary>
    /// Конфигурация FTP.
    /// </summary>
    public class FTPConfig : ICloneable
    {
        /// <summary>
        /// Имя FTP сервера.
        /// </summary>
        private string ftpURL;

        /// <summary>
        /// Путь к FTP серверу.
        /// </summary>
        private string ftpPath;

        /// <summary>
        /// Поворт FTP сервера.
        /// </summary>
        private int ftpPort;

        /// <summary>
        /// Имя FTP пользователя.
        /// </summary>
        private string ftpUser;

        /// <summary>
        /// Пароль FTP пользователя.
        /// </summary>
        private string ftpPsw;

        /// <summary>
        /// Имя второго FTP сервера.
        /// </summary>
        private string ftpURL2;

        /// <summary>
        /// Путь ко второму FTP серверу.
        /// </summary>
        private string ftpPath2;

        /// <summary>
        /// Номер порта второго FTP сервере.
        /// </summary>
        private int ftpPort2;

        /// <summary>
        /// Имя пользователя второго FTP сервера.
        /// </summary>
        private string ftpUser2;

        /// <summary>
        /// Пароль пользователя второго FTP сервера.
        /// </summary>
        private string ftpPsw2;

        /// <summary>
        /// Батарейка.
        /// </summary>
        private byte[] res;


        /// <summary>
        /// Имя FTP сервера.
        /// </summary>
        public string FtpUrl
        {
            // The address is stored unchanged here; the 64-byte limit is applied only when
            // InternalData encodes it, so a longer value set here is silently shortened on the way
            // to the device.
            get
            {
                return ftpURL;
            }
            set
            {
                ftpURL = value;
            }
        }

        /// <summary>
        /// Путь к FTP серверу.
        /// </summary>
        public string FtpPath
        {
            get
            {
                return ftpPath;
            }
            set
            {
                ftpPath = value;
            }
        }

        /// <summary>
        /// Поворт FTP сервера.
        /// </summary>
        public int FtpPort
        {
            get
            {
                return ftpPort;
            }
            set
            {
                ftpPort = value;
            }
        }

        /// <summary>
        /// Имя FTP пользователя.
        /// </summary>
        public string FtpUser
        {
            get
            {
                return ftpUser;
            }
            set
            {
                ftpUser = value;
            }
        }

        /// <summary>
        /// Пароль FTP пользователя.
        /// </summary>
        public string FtpPsw
        {
            // No length check here; InternalData keeps only the first 32 ASCII bytes of the
            // password, and the same holds for FtpPsw2, FtpUser and FtpUser2.
            get
            {
                return ftpPsw;
            }
            set
            {
                ftpPsw = value;
            }
        }

        /// <summary>
        /// Имя второго FTP сервера.
        /// </summary>
        public string FtpURL2
        {
            get
            {
                return ftpURL2;

            }
            set
            {
                ftpURL2 = value;
            }
        }

        /// <summary>
        /// Путь ко второму FTP серверу.
        /// </summary>
        public string FtpPath2
        {
            get
            {
                return ftpPath2;
            }
            set
            {
                ftpPath2 = value;
            }
        }

        /// <summary>
        /// Номер порта второго FTP сервере.
        /// </summary>
        public int FtpPort2
        {
            get
            {
                return ftpPort2;
            }
            set
            {
                ftpPort2 = value;
            }
        }

        /// <summary>
        /// Имя пользователя второго FTP сервера.
        /// </summary>
        public string FtpUser2
        {
            get
            {
                return ftpUser2;
            }
            set
            {
                ftpUser2 = value;
            }
        }

        /// <summary>
        /// Пароль пользователя второго FTP сервера.
        /// </summary>
        public string FtpPsw2
        {
            get
            {
                return ftpPsw2;
            }
            set
            {
                ftpPsw2 = value;
            }
        }

        /// <summary>
        /// Батарейка.
        /// </summary>
        public byte[] Res
        {
            // Res holds whatever array reference it is given; InternalData and the FTP_CONFIG
            // constructor pass that same reference on, while Clone makes its own copy.
            get { return res; }
            set { res = value; }
        }

        /// <summary>
        /// Данные в формате понимаемом SDK.
        /// </summary>
        public BSeries.SDK.Definitions.FTP_CONFIG InternalData
        {
            get
            {
                // Each string field is encoded only when it is not null; a null string leaves the
                // matching struct field at the value a new FTP_CONFIG gives it.
                BSeries.SDK.Definitions.FTP_CONFIG tempFTPConfig = new BSeries.SDK.Definitions.FTP_CONFIG();
                // ASCII encoding turns each character outside the ASCII range into '?', so such
                // characters do not survive a round trip through the device.
                Encoding encoding = Encoding.ASCII;
                if (ftpPath != null)
                {
                    tempFTPConfig.ftpPath = encoding.GetBytes(ftpPath);
                    // Array.Resize pads with zero bytes or truncates to exactly 64 bytes: a
                    // 9-character path becomes 9 bytes followed by 55 zeros, and an 80-character
                    // path loses its last 16 bytes.
                    Array.Resize<byte>(ref tempFTPConfig.ftpPath, 64);
                }

                if (ftpPath2 != null)
                {
                    tempFTPConfig.ftpPath2 = encoding.GetBytes(ftpPath2);
                    Array.Resize<byte>(ref tempFTPConfig.ftpPath2, 64);
                }

                tempFTPConfig.ftpPort = ftpPort;

                tempFTPConfig.ftpPort2 = ftpPort2;

                if (ftpPsw != null)
                {
                    tempFTPConfig.ftpPsw = encoding.GetBytes(ftpPsw);
                    // User names and passwords use a 32-byte field instead of 64, with the same
                    // zero padding or truncation.
                    Array.Resize<byte>(ref tempFTPConfig.ftpPsw, 32);
                }

                if (ftpPsw2 != null)
                {
                    tempFTPConfig.ftpPsw2 = encoding.GetBytes(ftpPsw2);
                    Array.Resize<byte>(ref tempFTPConfig.ftpPsw2, 32);
                }

                if (ftpURL != null)
                {
                    tempFTPConfig.ftpURL = encoding.GetBytes(ftpURL);
                    Array.Resize<byte>(ref tempFTPConfig.ftpURL, 64);
                }

                if (ftpURL2 != null)
                {
                    tempFTPConfig.ftpURL2 = encoding.GetBytes(ftpURL2);
                    Array.Resize<byte>(ref tempFTPConfig.ftpURL2, 64);     
                }

                if (ftpUser != null)
                {
                    tempFTPConfig.ftpUser = encoding.GetBytes(ftpUser);
                    Array.Resize<byte>(ref tempFTPConfig.ftpUser, 32);
                }

                if (ftpUser2 != null)
                {
                    tempFTPConfig.ftpUser2 = encoding.GetBytes(ftpUser2);
                    Array.Resize<byte>(ref tempFTPConfig.ftpUser2, 32);
                }

                // res is passed through as the same array, not copied, so changes to one are seen
                // through the other.
                tempFTPConfig.res = res;

                return tempFTPConfig;

            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public FTPConfig()
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public FTPConfig(BSeries.SDK.Definitions.FTP_CONFIG startData)
        {
            // Reverses InternalData: each fixed-size byte field is decoded as ASCII and the
            // trailing zero padding is trimmed, so a 64-byte field holding a 9-character path
            // yields that 9-character string. Encoding.GetString throws ArgumentNullException on a
            // null array, so every string field of startData must be filled.
            Encoding encoding = Encoding.ASCII;

            ftpPath = encoding.GetString(startData.ftpPath).TrimEnd('\0');

            ftpPath2 = encoding.GetString(startData.ftpPath2).TrimEnd('\0');

            ftpPort = startData.ftpPort;

            ftpPort2 = startData.ftpPort2;

            ftpPsw = encoding.GetString(startData.ftpPsw).TrimEnd('\0');

            ftpPsw2 = encoding.GetString(startData.ftpPsw2).TrimEnd('\0');

            ftpURL = encoding.GetString(startData.ftpURL).TrimEnd('\0');

            ftpURL2 = encoding.GetString(startData.ftpURL2).TrimEnd('\0');

            ftpUser = encoding.GetString(startData.ftpUser).TrimEnd('\0');

            ftpUser2 = encoding.GetString(startData.ftpUser2).TrimEnd('\0');

            res = startData.res;

        }

        /// <summary>
        /// Клонирует объект.
        /// </summary>
        /// <returns>Новый объект.</returns>
        public object Clone()
        {
            // Strings are immutable, so copying their references is enough; only res, a mutable
            // array, is duplicated, and a null res stays null in the clone.
            FTPConfig clone = new FTPConfig();
            clone.ftpPath = this.ftpPath;
            clone.ftpPath2 = this.ftpPath2;
            clone.ftpPort = this.ftpPort;
            clone.ftpPort2 = this.ftpPort2;
            clone.ftpPsw = this.ftpPsw;
            clone.ftpPsw2 = this.ftpPsw2;
            clone.ftpURL = this.ftpURL;
            clone.ftpURL2 = this.ftpURL2;
            clone.ftpUser = this.ftpUser;
            clone.ftpUser2 = this.ftpUser2;
            if (this.res != null)
            {
                clone.res = new byte[this.res.Length];
                Array.Copy(this.res, clone.res, this.res.Length);
            }
            return clone;
        }
    }
}
