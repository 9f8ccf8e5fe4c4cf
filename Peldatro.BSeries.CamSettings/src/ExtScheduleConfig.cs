/*
 * Holds extended schedule settings: a few global flags plus parallel per-channel arrays for record
 * and shoot targets (local storage, FTP, email), shoot intervals and keep values. The channelCount
 * constructor allocates every array with one length, and the parameterless one leaves them all
 * null for Clone to fill. The properties hand out the arrays themselves, so Clone is how a caller
 * gets an independent copy.
 */
using System;


namespace Peldatro.BSeries.CamSettings
{
    public class ExtScheduleConfig : System.ICloneable
    {
        bool genOverwrite;
        bool shootOverwrite;
        /// <summary>
        /// Stored as a byte, so the value can only be from 0 to 255.
        /// </summary>
        byte genRecordLength;
        /// <summary>
        /// The per-channel arrays are not tied to each other: the setters accept any length or
        /// null, so the arrays keep equal lengths only as long as callers keep them that way.
        /// </summary>
        bool[] recordLocalStorage;
        bool[] recordFTP;
        bool[] recordEmail;
        bool[] shootLocalStorage;
        bool[] shootFTP;
        bool[] shootEmail;
        bool secondChannel;
        bool checkDisk;
        float[] shootInterval;
        ushort[] keepTimer;
        ushort[] keepRecord;
        ushort[] keepShoot;

        public Boolean GenOverwrite {
            get { return genOverwrite; }
            set { genOverwrite = value; }
        }

        public Boolean ShootOverwrite {
            get { return shootOverwrite; }
            set { shootOverwrite = value; }
        }

        public byte GenRecordLength {
            get { return genRecordLength; }
            set { genRecordLength = value; }
        }

        /// <summary>
        /// Returns the live array, so writing an element changes this config without going through
        /// the setter.
        /// </summary>
        public Boolean[] RecordLocalStorage
        {
            get { return recordLocalStorage; }
            set { recordLocalStorage = value; }
        }

        public Boolean[] RecordFTP
        {
            get { return recordFTP; }
            set { recordFTP = value; }
        }

        public Boolean[] RecordEmail
        {
            get { return recordEmail; }
            set { recordEmail = value; }
        }

        public Boolean[] ShootLocalStorage
        {
            get { return shootLocalStorage; }
            set { shootLocalStorage = value; }
        }

        public Boolean[] ShootFTP
        {
            get { return shootFTP; }
            set { shootFTP = value; }
        }

        public Boolean[] ShootEmail
        {
            get { return shootEmail; }
            set { shootEmail = value; }
        }

        public Boolean SecondChannel
        {
            get { return secondChannel; }
            set { secondChannel = value; }
        }

        public Boolean CheckDisk
        {
            get { return checkDisk; }
            set { checkDisk = value; }
        }

        public System.Single[] ShootInterval
        {
            get { return shootInterval; }
            set { shootInterval = value; }
        }

        public ushort[] KeepTimer
        {
            get { return keepTimer; }
            set { keepTimer = value; }
        }

        public ushort[] KeepRecord
        {
            get { return keepRecord; }
            set { keepRecord = value; }
        }

        public ushort[] KeepShoot
        {
            get { return keepShoot; }
            set { keepShoot = value; }
        }

        /// <summary>
        /// Leaves every array null; Clone relies on this and then assigns each field itself.
        /// </summary>
        public ExtScheduleConfig() { }

        /// <summary>
        /// Each array gets channelCount elements with default values (false or 0); a count of 0
        /// gives empty arrays rather than null.
        /// </summary>
        public ExtScheduleConfig(uint channelCount)
        {
            recordEmail = new bool[channelCount];
            recordFTP = new bool[channelCount];
            recordLocalStorage = new bool[channelCount];
            shootEmail = new bool[channelCount];
            shootFTP = new bool[channelCount];
            shootLocalStorage = new bool[channelCount];
            shootInterval = new System.Single[channelCount];
            keepTimer = new ushort[channelCount];
            keepShoot = new ushort[channelCount];
            keepRecord = new ushort[channelCount];
        }

        /// <summary>
        /// Deep copy: the scalar fields are copied by value and every array is reallocated, so
        /// edits to the clone never reach this instance. Callers must cast the object result back
        /// to ExtScheduleConfig.
        /// </summary>
        public object Clone()
        {
            ExtScheduleConfig clone = new ExtScheduleConfig();
            clone.genOverwrite = genOverwrite;
            clone.genRecordLength = genRecordLength;
            clone.checkDisk = checkDisk;
            clone.secondChannel = secondChannel;
            clone.shootOverwrite = shootOverwrite;

            // Only shootInterval may be null here; it stays null in the clone, otherwise
            // Array.Clone makes a new float array.
            clone.shootInterval = this.shootInterval == null ? null : (float[])this.shootInterval.Clone();

            // The other nine arrays are read through Length with no null check, so each must be
            // set before Clone is called, as the channelCount constructor ensures; a null one
            // throws NullReferenceException.
            clone.recordEmail = new bool[recordEmail.Length];
            System.Array.Copy(recordEmail, clone.recordEmail, recordEmail.Length);
            clone.recordFTP = new bool[recordFTP.Length];
            System.Array.Copy(recordFTP, clone.recordFTP, recordFTP.Length);
            clone.recordLocalStorage = new bool[recordLocalStorage.Length];
            System.Array.Copy(recordLocalStorage, clone.recordLocalStorage, recordLocalStorage.Length);
            clone.shootEmail = new bool[shootEmail.Length];
            System.Array.Copy(shootEmail, clone.shootEmail, shootEmail.Length);
            clone.shootFTP = new bool[shootFTP.Length];
            System.Array.Copy(shootFTP, clone.shootFTP, shootFTP.Length);
            clone.shootLocalStorage = new bool[shootLocalStorage.Length];
            System.Array.Copy(shootLocalStorage, clone.shootLocalStorage, shootLocalStorage.Length);

            clone.keepRecord = new ushort[keepRecord.Length];
            System.Array.Copy(keepRecord, clone.keepRecord, keepRecord.Length);
            clone.keepShoot = new ushort[keepShoot.Length];
            System.Array.Copy(keepShoot, clone.keepShoot, keepShoot.Length);
            clone.keepTimer = new ushort[keepTimer.Length];
            System.Array.Copy(keepTimer, clone.keepTimer, keepTimer.Length);
            return clone;
        }
    }
}
