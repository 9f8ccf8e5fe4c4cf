/*
 * Holds a device's mail notification settings as managed strings, ints and arrays and converts
 * them to and from the SDK MAIL_CONFIG structure. The MAIL_CONFIG constructor decodes each byte
 * field as ASCII and drops trailing NUL bytes; InternalData goes the other way, encoding each
 * non-null string as ASCII and forcing it to exactly 32 bytes. Integer arrays and res move between
 * the two by reference in both directions, while Clone gives the copy its own arrays and shares
 * the strings.
 */
using System;
using System.Text;


namespace Peldatro.BSeries
{
    /// <summary>
    /// Параметры почтового сервера.
    /// </summary>
    public class MailConfig : ICloneable
    {
        /// <summary>
        /// Адрес SMTP сервера.
        /// </summary>
        private string smtpServer;

        /// <summary>
        /// Адрес POP3 сервера.
        /// </summary>
        private string pop3Server;

        /// <summary>
        /// Адрес отправителя.
        /// </summary>
        private string fromMailAddr;

        /// <summary>
        /// Адрес получателя;
        /// </summary>
        private string toMailAddr;

        /// <summary>
        /// Адрес копии.
        /// </summary>
        private string ccMailAddr;

        /// <summary>
        /// SMTP пользователь.
        /// </summary>
        private string smtpUser;

        /// <summary>
        /// Пароль SMTP пользователя.
        /// </summary>
        private string smtpPassword;

        /// <summary>
        /// POP3 пользователь.
        /// </summary>
        private string pop3User;

        /// <summary>
        /// Пароль POP3 пользователя.
        /// </summary>
        private string pop3Password;

        /// <summary>
        /// Разрешить отправку при событии мотив-детекшн.
        /// </summary>
        private int motionMailOpen;

        /// <summary>
        /// Настройки отправки информации при срабатывании мотив-детекшн.
        /// </summary>
        private int[] motionMail;

        /// <summary>
        /// Разрешение отправки информации о сигнале с сенсора.
        /// </summary>
        private int sensorMailOpen;

        /// <summary>
        /// Настройки отправки информации о сигнале с сенсора.
        /// </summary>
        private int[] sensorMail;

        /// <summary>
        /// Разрешение отправки информации о сигнале видеопотери.
        /// </summary>
        private int viloseMailOpen;

        /// <summary>
        /// Разрешение отправки информации в соотвествии с расписанием.
        /// </summary>
        private int timeMailOpen;

        /// <summary>
        /// Настройка параметров видеоархива по расписанию.
        /// </summary>
        private int[] timeVideoMail;

        /// <summary>
        /// Тема письма.
        /// </summary>
        private string subjectMail;

        /// <summary>
        /// Текст письма.
        /// </summary>
        private string textMail;

        /// <summary>
        /// Номер счетчика для отправки писем.
        /// </summary>
        private int sendMailCount;

        /// <summary>
        /// Немедленная отправка.
        /// </summary>
        private int sendNow;

        /// <summary>
        /// Порт SMTP сервера.
        /// </summary>
        private ushort smtpPort;

        /// <summary>
        /// Порт POP3 сервера.
        /// </summary>
        private ushort popPort;

        /// <summary>
        /// Тип почтового протокола.
        /// </summary>
        private short protocolType;

        /// <summary>
        /// Батарейка.
        /// </summary>
        private byte[] res;

        /// <summary>
        /// Адрес SMTP сервера.
        /// </summary>
        public string SmtpServer
        {
            get
            {
                return smtpServer;
            }
            set
            {
                // Stored without a length check; InternalData cuts the ASCII form to 32 bytes, so
                // only the first 32 characters are sent.
                smtpServer = value;
            }
        }

        /// <summary>
        /// Адрес POP3 сервера.
        /// </summary>
        public string Pop3Server
        {
            get
            {
                return pop3Server;
            }
            set
            {
                // Same 32-byte cut in InternalData; a null value leaves the struct field at its
                // default.
                pop3Server = value;
            }
        }

        /// <summary>
        /// Адрес отправителя.
        /// </summary>
        public string FromMailAddr
        {
            get
            {
                return fromMailAddr;
            }
            set
            {
                // Characters outside ASCII become '?' when InternalData encodes this value with
                // Encoding.ASCII.
                fromMailAddr = value;
            }
        }

        /// <summary>
        /// Адрес получателя.
        /// </summary>
        public string ToMailAddr
        {
            get
            {
                return toMailAddr;
            }
            set
            {
                // Like the other addresses, stored as given and limited to 32 bytes only when
                // InternalData builds the struct.
                toMailAddr = value;
            }
        }

        /// <summary>
        /// Адрес копии.
        /// </summary>
        public string CcMailAddr
        {
            get
            {
                return ccMailAddr;
            }
            set
            {
                ccMailAddr = value;
            }
        }

        /// <summary>
        /// Имя SMTP пользователя.
        /// </summary>
        public string SmtpUser
        {
            get
            {
                return smtpUser;
            }
            set
            {
                smtpUser = value;
            }
        }

        /// <summary>
        /// Пароль для SMTP пользователя.
        /// </summary>
        public string SmtpPassword
        {
            get
            {
                return smtpPassword;
            }
            set
            {
                // InternalData encodes this into a 32-byte ASCII field like the other strings; a
                // null value leaves that field at MAIL_CONFIG's default.
                smtpPassword = value;
            }
        }

        /// <summary>
        /// Имя POP3 пользователя.
        /// </summary>
        public string Pop3User
        {
            get
            {
                return pop3User;
            }
            set
            {
                pop3User = value;
            }
        }

        /// <summary>
        /// Пароль для POP3 пользователя.
        /// </summary>
        public string Pop3Password
        {
            get
            {
                return pop3Password;
            }
            set
            {
                // Follows the same encoding and 32-byte rule as the SMTP password.
                pop3Password = value;
            }
        }

        /// <summary>
        /// Разрешить отправку при мотив-детекшн.
        /// </summary>
        public int MotionMailOpen
        {
            get
            {
                return motionMailOpen;
            }
            set
            {
                // Any int is accepted and passed unchanged to MAIL_CONFIG.
                motionMailOpen = value;
            }
        }

        /// <summary>
        /// Выбор канала для отправки информации с детектора движения.
        /// </summary>
        public int[] MotionMail
        {
            get
            {
                // Returns the stored array itself, not a copy; changing its elements changes this
                // object and any MAIL_CONFIG that InternalData has already produced, since that
                // struct holds the same reference.
                return motionMail;
            }
            set
            {
                // Keeps the caller's array; no length is checked here or in InternalData.
                motionMail = value;
            }
        }

        /// <summary>
        /// Разрешение оправки информации о сигнале с сенсора.
        /// </summary>
        public int SensorMailOpen
        {
            get
            {
                return sensorMailOpen;
            }
            set
            {
                sensorMailOpen = value;
            }
        }

        /// <summary>
        /// Выбор канала для отправки информации о сигнале с сенсора.
        /// </summary>
        public int[] SensorMail
        {
            get
            {
                // Same shared-reference behaviour as MotionMail; only Clone makes a separate
                // array.
                return sensorMail;
            }
            set
            {
                // The caller's array is kept and later handed to MAIL_CONFIG unchanged.
                sensorMail = value;
            }
        }

        /// <summary>
        /// Разрешение оправки информации о сигнале видеопотери.
        /// </summary>
        public int ViloseMailOpen
        {
            get
            {
                return viloseMailOpen;
            }
            set
            {
                viloseMailOpen = value;
            }
        }

        /// <summary>
        /// Разрешение отправки информации в соотвествии с расписанием.
        /// </summary>
        public int TimeMailOpen
        {
            get
            {
                return timeMailOpen;
            }
            set
            {
                timeMailOpen = value;
            }
        }

        /// <summary>
        /// Выбор канала для отправки информации в соотвествии с расписанием.
        /// </summary>
        public int[] TimeVideoMail
        {
            get
            {
                // Returned by reference like the other int arrays, so edits through it reach any
                // struct built earlier.
                return timeVideoMail;
            }
            set
            {
                timeVideoMail = value;
            }
        }

        /// <summary>
        /// Тема отправляемого письма.
        /// </summary>
        public string SubjectMail
        {
            get
            {
                return subjectMail;
            }
            set
            {
                // Limited to 32 ASCII bytes by InternalData, the same as the short address fields.
                subjectMail = value;
            }
        }

        /// <summary>
        /// Текст отправляемого письма.
        /// </summary>
        public string TextMail
        {
            get
            {
                return textMail;
            }
            set
            {
                // Also cut to 32 bytes by InternalData, so longer text is shortened when sent.
                textMail = value;
            }
        }

        /// <summary>
        /// Количество писем посланных за одно событие.
        /// </summary>
        public int SendMailCount
        {
            get
            {
                return sendMailCount;
            }
            set
            {
                // Passed through unchanged in both directions; no range is enforced.
                sendMailCount = value;
            }
        }

        /// <summary>
        /// Срочная отправка письма.
        /// </summary>
        public int SendNow
        {
            get
            {
                return sendNow;
            }
            set
            {
                sendNow = value;
            }
        }

        /// <summary>
        /// Номер порта SMTP сервера.
        /// </summary>
        public ushort SmtpPort
        {
            get
            {
                return smtpPort;
            }
            set
            {
                // Copied as is to and from MAIL_CONFIG; 0 is stored like any other port.
                smtpPort = value;
            }
        }

        /// <summary>
        /// Номер порта POP3 сервера.
        /// </summary>
        public ushort PopPort
        {
            get
            {
                return popPort;
            }
            set
            {
                popPort = value;
            }
        }

        /// <summary>
        /// Тип используемого протокола.
        /// </summary>
        public short ProtocolType
        {
            get
            {
                return protocolType;
            }
            set
            {
                // Any short value is accepted and sent unchanged.
                protocolType = value;
            }
        }

        /// <summary>
        /// Батарейка.
        /// </summary>
        public byte[] Res
        {
            // Returned and passed to MAIL_CONFIG by reference; only Clone makes a separate copy.
            get { return res; }
            set { res = value;}
        }


        /// <summary>
        /// Возвращает внутренние данные для их отпраки по сети.
        /// </summary>
        public BSeries.SDK.Definitions.MAIL_CONFIG InternalData
        {
            get
            {
                // Starts from a default MAIL_CONFIG; any string property that is null leaves its
                // field at that default, and array fields receive the current references.
                BSeries.SDK.Definitions.MAIL_CONFIG configInternal = new BSeries.SDK.Definitions.MAIL_CONFIG();

                // ASCII gives one byte per character, so the byte count equals the string length
                // before resizing.
                Encoding encoding = Encoding.ASCII;

                if (CcMailAddr != null)
                {
                    configInternal.ccMailAddr = encoding.GetBytes(CcMailAddr);
                    // Array.Resize fixes the field at 32 bytes: a 5-character value gains 27 zero
                    // bytes, which the constructor's TrimEnd later removes, while a 40-character
                    // value loses its last 8 bytes.
                    Array.Resize<byte>(ref configInternal.ccMailAddr, 32);
                }

                if (FromMailAddr != null)
                {
                    configInternal.fromMailAddr = encoding.GetBytes(FromMailAddr);
                    Array.Resize<byte>(ref configInternal.fromMailAddr, 32);

                }

                // The array reference is shared with the struct, not copied.
                configInternal.motionMail = MotionMail;

                configInternal.motionMailOpen = MotionMailOpen;

                if (Pop3Password != null)
                {

                    configInternal.pop3Password = encoding.GetBytes(Pop3Password);
                    Array.Resize<byte>(ref configInternal.pop3Password, 32);

                }

                if (Pop3Server != null)
                {

                    configInternal.pop3Server = encoding.GetBytes(Pop3Server);
                    Array.Resize<byte>(ref configInternal.pop3Server, 32);

                }

                if (Pop3User != null)
                {

                    configInternal.pop3User = encoding.GetBytes(Pop3User);
                    Array.Resize<byte>(ref configInternal.pop3User, 32);

                }

                configInternal.popPort = PopPort;

                configInternal.protocolType = ProtocolType;

                // res is handed over with whatever length it has; it is not resized like the
                // string fields.
                configInternal.res = Res;

                configInternal.sendMailCount = SendMailCount;

                configInternal.sendNow = SendNow;

                configInternal.sensorMail = SensorMail;

                configInternal.sensorMailOpen = SensorMailOpen;

                // Reads the field directly while neighbouring checks read properties; the result
                // is the same because the properties only return the field.
                if (smtpPassword != null)
                {

                    configInternal.smtpPassword = encoding.GetBytes(smtpPassword);
                    Array.Resize<byte>(ref configInternal.smtpPassword, 32);

                }

                configInternal.smtpPort = SmtpPort;

                if (this.SmtpServer != null)
                {

                    configInternal.smtpServer = encoding.GetBytes(SmtpServer);
                    Array.Resize<byte>(ref configInternal.smtpServer, 32);

                }

                if (this.SmtpUser != null)
                {

                    configInternal.smtpUser = encoding.GetBytes(SmtpUser);
                    Array.Resize<byte>(ref configInternal.smtpUser, 32);

                }

                if (SubjectMail != null)
                {

                    configInternal.subjectMail = encoding.GetBytes(SubjectMail);
                    Array.Resize<byte>(ref configInternal.subjectMail, 32);

                }

                if (TextMail != null)
                {

                    configInternal.textMail = encoding.GetBytes(TextMail);
                    Array.Resize<byte>(ref configInternal.textMail, 32);

                }

                configInternal.timeMailOpen = TimeMailOpen;
                configInternal.timeVideoMail = TimeVideoMail;

                if (ToMailAddr != null)
                {

                    configInternal.toMailAddr = encoding.GetBytes(ToMailAddr);
                    Array.Resize<byte>(ref configInternal.toMailAddr, 32);
                }

                configInternal.viloseMailOpen = ViloseMailOpen;

                return configInternal;

            }
        }

        /// <summary>
        /// Коструктор.
        /// </summary>
        public MailConfig(BSeries.SDK.Definitions.MAIL_CONFIG initData)
        {
            // Decoding mirrors InternalData: each byte becomes one character and trailing NULs are
            // trimmed, so bytes 'a','b','c',0,0 give "abc". NULs followed by other bytes stay in
            // the string.
            Encoding encoding = Encoding.ASCII;

            ccMailAddr = encoding.GetString(initData.ccMailAddr).TrimEnd('\0');

            fromMailAddr = encoding.GetString(initData.fromMailAddr).TrimEnd('\0');

            // MotionMail and the other array fields keep the struct's references, so later changes
            // to those arrays show up here.
            MotionMail = initData.motionMail;

            MotionMailOpen = initData.motionMailOpen;

            pop3Password = encoding.GetString(initData.pop3Password).TrimEnd('\0');

            pop3Server = encoding.GetString(initData.pop3Server).TrimEnd('\0');

            pop3User = encoding.GetString(initData.pop3User).TrimEnd('\0');

            popPort = initData.popPort;

            protocolType = initData.protocolType;

            // res is taken by reference as is.
            res = initData.res;

            sendMailCount = initData.sendMailCount;

            sendNow = initData.sendNow;

            sensorMail = initData.sensorMail;

            // Assigning through a property has the same effect as the field assignments around it,
            // since the setters only store the value.
            SensorMailOpen = initData.sensorMailOpen;

            smtpPassword = encoding.GetString(initData.smtpPassword).TrimEnd('\0');

            smtpPort = initData.smtpPort;

            SmtpServer = encoding.GetString(initData.smtpServer).TrimEnd('\0');

            SmtpUser = encoding.GetString(initData.smtpUser).TrimEnd('\0');

            subjectMail = encoding.GetString(initData.subjectMail).TrimEnd('\0');

            textMail = encoding.GetString(initData.textMail).TrimEnd('\0');

            timeMailOpen = initData.timeMailOpen;

            timeVideoMail = initData.timeVideoMail;

            toMailAddr = encoding.GetString(initData.toMailAddr).TrimEnd('\0');

            viloseMailOpen = initData.viloseMailOpen;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public MailConfig()
        {
        }

        /// <summary>
        /// Клонирует объект.
        /// </summary>
        /// <returns>Новый объект.</returns>
        public object Clone()
        {
            // Strings are shared, which is enough since .NET strings are immutable; each non-null
            // array is copied element by element so later edits to either object's arrays stay
            // separate. A null array stays null in the clone.
            MailConfig clone = new MailConfig();
            clone.ccMailAddr = this.ccMailAddr;
            clone.fromMailAddr = this.fromMailAddr;
            if (this.motionMail != null)
            {
                clone.motionMail = new int[this.motionMail.Length];
                // Copies the full length, so the clone's array matches the source element for
                // element.
                Array.Copy(this.motionMail, clone.motionMail, clone.motionMail.Length);
            }
            clone.motionMailOpen = this.motionMailOpen;
            clone.pop3Password = this.pop3Password;
            clone.pop3Server = this.pop3Server;
            clone.pop3User = this.pop3User;
            clone.popPort = this.popPort;
            clone.protocolType = this.protocolType;
            if (this.res != null)
            {
                clone.res = new byte[this.res.Length];
                // res gets its own copy here, unlike in InternalData and the MAIL_CONFIG
                // constructor.
                Array.Copy(this.res, clone.res, clone.res.Length);
            }
            clone.sendMailCount = this.sendMailCount;
            clone.sendNow = this.sendNow;
            if (this.sensorMail != null)
            {
                clone.sensorMail = new int[this.sensorMail.Length];
                Array.Copy(this.sensorMail, clone.sensorMail, clone.sensorMail.Length);
            }
            clone.sensorMailOpen = this.sensorMailOpen;
            clone.smtpPassword = this.smtpPassword;
            clone.smtpPort = this.smtpPort;
            clone.smtpServer = this.smtpServer;
            clone.smtpUser = this.smtpUser;
            clone.subjectMail = this.subjectMail;
            clone.textMail = this.textMail;
            clone.timeMailOpen = this.timeMailOpen;
            if (this.timeVideoMail != null)
            {
                clone.timeVideoMail = new int[this.timeVideoMail.Length];
                Array.Copy(this.timeVideoMail, clone.timeVideoMail, clone.timeVideoMail.Length);
            }
            clone.toMailAddr = this.toMailAddr;
            clone.viloseMailOpen = this.viloseMailOpen;
            // The clone carries every field of this object, including the three int arrays and
            // res.
            return clone;
        }
    }
}
