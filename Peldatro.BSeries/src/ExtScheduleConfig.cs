using System;

namespace Peldatro.BSeries
{
	/// <summary>
    /// Конфигурация расширенного расписания.
	/// </summary>
    public class ExtScheduleConfig : ICloneable
    {
        /// <summary>
        /// Перезапись файлов.
        /// </summary>
        private bool genOverwrite;

        /// <summary>
        /// Перезапись кадров.
        /// </summary>
        private bool shootOverwrite;

        /// <summary>
        /// Время записи файла.
        /// </summary>
        private byte genRecordLength;

        /// <summary>
        /// Сохранение на носитель данных.
        /// </summary>
        private bool[] recordLocalStorage;

        /// <summary>
        /// Сохранение на ftp сервер.
        /// </summary>
        private bool[] recordFTP;

        /// <summary>
        /// Сохранени по электронной почте.
        /// </summary>
        private bool[] recordEmail;

        /// <summary>
        /// Сохранение кадров на носитель данных.
        /// </summary>
        private bool[] shootLocalStorage;

        /// <summary>
        /// Сохранение кадров на ftp сервер.
        /// </summary>
        private bool[] shootFTP;

        /// <summary>
        /// Сохранение кадров по электронной почте.
        /// </summary>
        private bool[] shootEmail;

        /// <summary>
        /// Использование запасного потока.
        /// </summary>
        private bool secondChannel;

        /// <summary>
        /// Проверка диска.
        /// </summary>
        private bool checkDisk;

        /// <summary>
        /// Интервал снимка.
        /// </summary>
        private float[] shootInterval;

        /// <summary>
        /// Время хранения по расписанию.
        /// </summary>
        private ushort[] keepTimer;

        /// <summary>
        /// Время хранения записи.
        /// </summary>
        private ushort[] keepRecord;

        /// <summary>
        /// Время хранения кадров.
        /// </summary>
        private ushort[] keepShoot;

        /// <summary>
        /// Перезапись файлов.
        /// </summary>
        public bool GenOverwrite
        {
            get
            {
                return genOverwrite;
            }
            set
            {
                genOverwrite = value;
            }
        }

        /// <summary>
        /// Перезапись кадров.
        /// </summary>
        public bool ShootOverwrite
        {
            get
            {
                return shootOverwrite;
            }
            set
            {
                shootOverwrite = value;
            }
        }

        /// <summary>
        /// Время записи файла.
        /// </summary>
        public byte GenRecordLength
        {
            get
            {
                return genRecordLength;
            }
            set
            {
                genRecordLength = value;
            }
        }

        /// <summary>
        /// Сохранение на носитель данных.
        /// </summary>
        public bool[] RecordLocalStorage
        {
            get
            {
                return recordLocalStorage;
            }
            set
            {
                recordLocalStorage = value;
            }
        }

        /// <summary>
        /// Сохранение на ftp сервер.
        /// </summary>
        public bool[] RecordFTP
        {
            get
            {
                return recordFTP;
            }
            set
            {
                recordFTP = value;
            }
        }

        /// <summary>
        /// Сохранени по электронной почте.
        /// </summary>
        public bool[] RecordEmail
        {
            get
            {
                return recordEmail;
            }
            set
            {
                recordEmail = value;
            }
        }

        /// <summary>
        /// Сохранение кадров на носитель данных.
        /// </summary>
        public bool[] ShootLocalStorage
        {
            get
            {
                return shootLocalStorage;
            }
            set
            {
                shootLocalStorage = value;
            }
        }

        /// <summary>
        /// Сохранение кадров на ftp сервер.
        /// </summary>
        public bool[] ShootFTP
        {
            get
            {
                return shootFTP;
            }
            set
            {
                shootFTP = value;
            }
        }

        /// <summary>
        /// Сохранение кадров по электронной почте.
        /// </summary>
        public bool[] ShootEmail
        {
            get
            {
                return shootEmail;
            }
            set
            {
                shootEmail = value;
            }
        }

        /// <summary>
        /// Использование запасного потока.
        /// </summary>
        public bool SecondChannel
        {
            get
            {
                return secondChannel;
            }
            set
            {
                secondChannel = value;
            }
        }

        /// <summary>
        /// Проверка диска.
        /// </summary>
        public bool CheckDisk
        {
            get
            {
                return checkDisk;
            }
            set
            {
                checkDisk = value;
            }
        }

        /// <summary>
        /// Интервал снимка.
        /// </summary>
        public float[] ShootInterval
        {
            get
            {
                return shootInterval;
            }
            set
            {
                shootInterval = value;
            }
        }

        /// <summary>
        /// Время хранения по расписанию.
        /// </summary>
        public ushort[] KeepTimer
        {
            get
            {
                return keepTimer;
            }
            set
            {
                keepTimer = value;
            }
        }

        /// <summary>
        /// Время хранения записи.
        /// </summary>
        public ushort[] KeepRecord
        {
            get
            {
                return keepRecord;
            }
            set
            {
                keepRecord = value;
            }
        }

        /// <summary>
        /// Время хранения кадров.
        /// </summary>
        public ushort[] KeepShoot
        {
            get
            {
                return keepShoot;
            }
            set
            {
                keepShoot = value;
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ExtScheduleConfig()
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="channelCount">Количество каналов для которых будут создаваться записи и снимки.</param>
        public ExtScheduleConfig(uint channelCount)
        {
            recordEmail = new bool[channelCount];
            recordFTP = new bool[channelCount];
            recordLocalStorage = new bool[channelCount];
            shootEmail = new bool[channelCount];
            shootFTP = new bool[channelCount];
            shootLocalStorage = new bool[channelCount];
            shootInterval = new float[channelCount];
            keepTimer = new ushort[channelCount];
            keepShoot = new ushort[channelCount];
            keepRecord = new ushort[channelCount];
        }

        /// <summary>
        /// Клонирует объект.
        /// </summary>
        /// <returns>Новый объект.</returns>
        public object Clone()
        {
            ExtScheduleConfig configClone = new ExtScheduleConfig();
            configClone.genOverwrite = this.genOverwrite;
            configClone.genRecordLength = this.genRecordLength;
            configClone.checkDisk = this.checkDisk;
            configClone.secondChannel = this.secondChannel;
            configClone.shootOverwrite = this.shootOverwrite;

            configClone.shootInterval = new float[this.shootInterval.Length];
            Array.Copy(this.shootInterval, configClone.shootInterval, this.shootInterval.Length);

            configClone.recordEmail = new bool[this.recordEmail.Length];
            Array.Copy(this.recordEmail, configClone.recordEmail, this.recordEmail.Length);

            configClone.recordFTP = new bool[this.recordFTP.Length];
            Array.Copy(this.recordFTP, configClone.recordFTP, this.recordFTP.Length);

            configClone.recordLocalStorage = new bool[this.recordLocalStorage.Length];
            Array.Copy(this.recordLocalStorage, configClone.recordLocalStorage, this.recordLocalStorage.Length);

            configClone.shootEmail = new bool[this.shootEmail.Length];
            Array.Copy(this.shootEmail, configClone.shootEmail, this.shootEmail.Length);

            configClone.shootFTP = new bool[this.shootFTP.Length];
            Array.Copy(this.shootFTP, configClone.shootFTP, this.shootFTP.Length);

            configClone.shootLocalStorage = new bool[this.shootLocalStorage.Length];
            Array.Copy(this.shootLocalStorage, configClone.shootLocalStorage, this.shootLocalStorage.Length);

            configClone.keepRecord = new ushort[this.keepRecord.Length];
            Array.Copy(this.keepRecord, configClone.keepRecord, this.keepRecord.Length);

            configClone.keepShoot = new ushort[this.keepShoot.Length];
            Array.Copy(this.keepShoot, configClone.keepShoot, this.keepShoot.Length);

            configClone.keepTimer = new ushort[this.keepTimer.Length];
            Array.Copy(this.keepTimer, configClone.keepTimer, this.keepTimer.Length);

            return configClone;
        }
    }
}
