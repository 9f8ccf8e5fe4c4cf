/*
 * Holds e-mail notification settings for two mail server configurations, plus per-event alarm
 * options for four inputs, motion and tamper. Each event has server selectors, an enable flag,
 * pre- and post-frame counts and best-effort timing. Every property is a plain get/set over its
 * field with no validation or change notification, so values are stored exactly as given. Clone
 * produces a copy of all fields.
 */
using System;

namespace Peldatro.BDSeries
{
	public class MailOptions : ICloneable
	{
        /// <summary>
        /// First server set: sender address, server, recipient, login, password and port. The
        /// sender address is the only one; the second set has no sender of its own.
        /// </summary>
        private string fromMailAddress;
        private string mailServer;
        private string toMailAddress;
        private string mailLogin;
        private string mailPwd;
        private ushort mailPort;

        /// <summary>
        /// Second server set, mirroring the first apart from the sender address.
        /// </summary>
        private string mailServer2;
        private string toMailAddress2;
        private string mailLogin2;
        private string mailPwd2;
        private ushort mailPort2;

        /// <summary>
        /// Server selectors per event source, held as raw bytes. Inputs 2 to 4 have only a first
        /// selector, while input 1, tamper and motion each have a first and a second.
        /// </summary>
        private byte firstInputServer;
        private byte firstInputServer2;
        private byte firstInputServer3;
        private byte firstInputServer4;        
        private byte secondInputServer;
        private byte firstTamperServer;
        private byte secondTamperServer;
        private byte firstMotionServer;
        private byte secondMotionServer;

        /// <summary>
        /// Enable flags per alarm source: four inputs, motion and tamper.
        /// </summary>
        private bool inputAlarm;
        private bool inputAlarm2;
        private bool inputAlarm3;
        private bool inputAlarm4;
        private bool motionAlarm;
        private bool tamperAlarm;

        /// <summary>
        /// Event options for input 1. The frame counts and interval are bytes (0 to 255) and the
        /// effort duration is an int, so each has its own range limit.
        /// </summary>
        private byte inputPreFrame;
        private byte inputPostFrame;
        private bool inputBestEffort;
        private int inputEffortDuration;
        private byte inputEffortInterval;

        /// <summary>
        /// The same option group for input 2, followed below by inputs 3 and 4, each marked by its
        /// suffix.
        /// </summary>
        private byte inputPreFrame2;
        private byte inputPostFrame2;
        private bool inputBestEffort2;
        private int inputEffortDuration2;
        private byte inputEffortInterval2;

        private byte inputPreFrame3;
        private byte inputPostFrame3;
        private bool inputBestEffort3;
        private int inputEffortDuration3;
        private byte inputEffortInterval3;

        private byte inputPreFrame4;
        private byte inputPostFrame4;
        private bool inputBestEffort4;
        private int inputEffortDuration4;
        private byte inputEffortInterval4;

        /// <summary>
        /// The same option group for motion events; tamper has no frame or effort group.
        /// </summary>
        private byte motionPreFrame;
        private byte motionPostFrame;
        private bool motionBestEffort;
        private int motionEffortDuration;
        private byte motionEffortInterval;

        #region MailOptions

        /// <summary>
        /// Pass-through accessors; null or empty strings are accepted unchanged.
        /// </summary>
        public string FromMailAddress
        {
            get { return fromMailAddress; }
            set { fromMailAddress = value; }
        }


        public string MailServer
        {
            get { return mailServer; }
            set { mailServer = value; }
        }


        public string ToMailAddress
        {
            get { return toMailAddress; }
            set { toMailAddress = value; }
        }


        public string MailLogin
        {
            get { return mailLogin; }
            set { mailLogin = value; }
        }


        /// <summary>
        /// The password is kept as the string given and returned unchanged; Clone copies it along
        /// with everything else.
        /// </summary>
        public string MailPwd
        {
            get { return mailPwd; }
            set { mailPwd = value; }
        }


        /// <summary>
        /// A ushort, so any value from 0 to 65535 is accepted, 0 included; nothing here checks it.
        /// </summary>
        public ushort MailPort
        {
            get { return mailPort; }
            set { mailPort = value; }
        }


        /// <summary>
        /// Accessors for the second set mirror the first; nothing requires both sets to be filled.
        /// </summary>
        public string MailServer2
        {
            get { return mailServer2; }
            set { mailServer2 = value; }
        }


        public string ToMailAddress2
        {
            get { return toMailAddress2; }
            set { toMailAddress2 = value; }
        }


        public string MailLogin2
        {
            get { return mailLogin2; }
            set { mailLogin2 = value; }
        }


        public string MailPwd2
        {
            get { return mailPwd2; }
            set { mailPwd2 = value; }
        }


        public ushort MailPort2
        {
            get { return mailPort2; }
            set { mailPort2 = value; }
        }


        /// <summary>
        /// Selector values from 0 to 255 are stored as given; what each value selects is left to
        /// the code that reads it.
        /// </summary>
        public byte FirstInputServer
        {
            get { return firstInputServer; }
            set { firstInputServer = value; }
        }

        public byte FirstInputServer2
        {
            get { return firstInputServer2; }
            set { firstInputServer2 = value; }
        }

        public byte FirstInputServer3
        {
            get { return firstInputServer3; }
            set { firstInputServer3 = value; }
        }

        public byte FirstInputServer4
        {
            get { return firstInputServer4; }
            set { firstInputServer4 = value; }
        }
        
        /// <summary>
        /// The only second selector among the inputs, and it belongs to input 1.
        /// </summary>
        public byte SecondInputServer
        {
            get { return secondInputServer; }
            set { secondInputServer = value; }
        }


        /// <summary>
        /// Tamper and motion each have a first and second selector, matching input 1.
        /// </summary>
        public byte FirstTamperServer
        {
            get { return firstTamperServer; }
            set { firstTamperServer = value; }
        }


        public byte SecondTamperServer
        {
            get { return secondTamperServer; }
            set { secondTamperServer = value; }
        }


        public byte FirstMotionServer
        {
            get { return firstMotionServer; }
            set { firstMotionServer = value; }
        }


        public byte SecondMotionServer
        {
            get { return secondMotionServer; }
            set { secondMotionServer = value; }
        }


        /// <summary>
        /// The flags are independent: enabling one does not change any server or frame setting.
        /// </summary>
        public bool InputAlarm
        {
            get { return inputAlarm; }
            set { inputAlarm = value; }
        }

        public bool InputAlarm2
        {
            get { return inputAlarm2; }
            set { inputAlarm2 = value; }
        }

        public bool InputAlarm3
        {
            get { return inputAlarm3; }
            set { inputAlarm3 = value; }
        }

        public bool InputAlarm4
        {
            get { return inputAlarm4; }
            set { inputAlarm4 = value; }
        }


        public bool MotionAlarm
        {
            get { return motionAlarm; }
            set { motionAlarm = value; }
        }


        public bool TamperAlarm
        {
            get { return tamperAlarm; }
            set { tamperAlarm = value; }
        }


        /// <summary>
        /// Frame counts cannot exceed 255 because of their type; an int above that needs an
        /// explicit cast, which wraps in unchecked code.
        /// </summary>
        public byte InputPreFrame
        {
            get { return inputPreFrame; }
            set { inputPreFrame = value; }
        }


        public byte InputPostFrame
        {
            get { return inputPostFrame; }
            set { inputPostFrame = value; }
        }


        /// <summary>
        /// The best-effort flag is stored separately from its duration and interval, so those keep
        /// their values while the flag is off.
        /// </summary>
        public bool InputBestEffort
        {
            get { return inputBestEffort; }
            set { inputBestEffort = value; }
        }


        /// <summary>
        /// Duration is an int, so negative values can be stored; only the caller can rule them out.
        /// </summary>
        public int InputEffortDuration
        {
            get { return inputEffortDuration; }
            set { inputEffortDuration = value; }
        }


        /// <summary>
        /// Interval is a byte, unlike the int duration, so the two cover different ranges.
        /// </summary>
        public byte InputEffortInterval
        {
            get { return inputEffortInterval; }
            set { inputEffortInterval = value; }
        }

        /// <summary>
        /// Input 2 accessors, under the same ranges as input 1.
        /// </summary>
        public byte InputPreFrame2
        {
            get { return inputPreFrame2; }
            set { inputPreFrame2 = value; }
        }


        public byte InputPostFrame2
        {
            get { return inputPostFrame2; }
            set { inputPostFrame2 = value; }
        }


        public bool InputBestEffort2
        {
            get { return inputBestEffort2; }
            set { inputBestEffort2 = value; }
        }


        public int InputEffortDuration2
        {
            get { return inputEffortDuration2; }
            set { inputEffortDuration2 = value; }
        }


        public byte InputEffortInterval2
        {
            get { return inputEffortInterval2; }
            set { inputEffortInterval2 = value; }
        }

        /// <summary>
        /// Input 3 accessors, under the same ranges as input 1.
        /// </summary>
        public byte InputPreFrame3
        {
            get { return inputPreFrame3; }
            set { inputPreFrame3 = value; }
        }


        public byte InputPostFrame3
        {
            get { return inputPostFrame3; }
            set { inputPostFrame3 = value; }
        }


        public bool InputBestEffort3
        {
            get { return inputBestEffort3; }
            set { inputBestEffort3 = value; }
        }


        public int InputEffortDuration3
        {
            get { return inputEffortDuration3; }
            set { inputEffortDuration3 = value; }
        }


        public byte InputEffortInterval3
        {
            get { return inputEffortInterval3; }
            set { inputEffortInterval3 = value; }
        }

        /// <summary>
        /// Input 4 accessors, under the same ranges as input 1.
        /// </summary>
        public byte InputPreFrame4
        {
            get { return inputPreFrame4; }
            set { inputPreFrame4 = value; }
        }


        public byte InputPostFrame4
        {
            get { return inputPostFrame4; }
            set { inputPostFrame4 = value; }
        }


        public bool InputBestEffort4
        {
            get { return inputBestEffort4; }
            set { inputBestEffort4 = value; }
        }


        public int InputEffortDuration4
        {
            get { return inputEffortDuration4; }
            set { inputEffortDuration4 = value; }
        }


        public byte InputEffortInterval4
        {
            get { return inputEffortInterval4; }
            set { inputEffortInterval4 = value; }
        }

        /// <summary>
        /// Motion accessors, under the same ranges as the input groups.
        /// </summary>
        public byte MotionPreFrame
        {
            get { return motionPreFrame; }
            set { motionPreFrame = value; }
        }


        public byte MotionPostFrame
        {
            get { return motionPostFrame; }
            set { motionPostFrame = value; }
        }


        public bool MotionBestEffort
        {
            get { return motionBestEffort; }
            set { motionBestEffort = value; }
        }


        public int MotionEffortDuration
        {
            get { return motionEffortDuration; }
            set { motionEffortDuration = value; }
        }


        public byte MotionEffortInterval
        {
            get { return motionEffortInterval; }
            set { motionEffortInterval = value; }
        }

        #endregion        

        #region ICloneable
        /// <summary>
        /// Explicit interface implementation, so Clone is reachable only through an ICloneable
        /// reference. The initializer sets all 51 fields directly, which is allowed inside the
        /// class. Because strings are immutable and the other fields are value types, the copy
        /// shares nothing that can be changed. A new field must be added here, or clones will hold
        /// its default value.
        /// </summary>
        object ICloneable.Clone()
        {
            // Field names here refer to the new object's fields and the values to this instance's
            // fields, grouped as the fields are declared above.
            return new MailOptions()
                {
                    fromMailAddress = fromMailAddress,
                    inputAlarm = inputAlarm,
                    inputAlarm2 = inputAlarm2,
                    inputAlarm3 = inputAlarm3,
                    inputAlarm4 = inputAlarm4,
                    mailLogin = mailLogin,
                    mailPort = mailPort,
                    mailPwd = mailPwd,
                    mailServer = mailServer,
                    motionAlarm = motionAlarm,
                    tamperAlarm = tamperAlarm,
                    toMailAddress = toMailAddress,

                    mailLogin2 = mailLogin2,
                    mailPort2 = mailPort2,
                    mailPwd2 = mailPwd2,
                    mailServer2 = mailServer2,
                    toMailAddress2 = toMailAddress2,

                    firstInputServer = firstInputServer,
                    secondInputServer = secondInputServer,

                    firstInputServer2 = firstInputServer2,
                    firstInputServer3 = firstInputServer3,
                    firstInputServer4 = firstInputServer4,

                    firstMotionServer = firstMotionServer,
                    secondMotionServer = secondMotionServer,
                    firstTamperServer = firstTamperServer,
                    secondTamperServer = secondTamperServer,

                    inputPreFrame = inputPreFrame,
                    inputPostFrame = inputPostFrame,
                    inputBestEffort = inputBestEffort,
                    inputEffortDuration = inputEffortDuration,
                    inputEffortInterval = inputEffortInterval,

                    inputPreFrame2 = inputPreFrame2,
                    inputPostFrame2 = inputPostFrame2,
                    inputBestEffort2 = inputBestEffort2,
                    inputEffortDuration2 = inputEffortDuration2,
                    inputEffortInterval2 = inputEffortInterval2,

                    inputPreFrame3 = inputPreFrame3,
                    inputPostFrame3 = inputPostFrame3,
                    inputBestEffort3 = inputBestEffort3,
                    inputEffortDuration3 = inputEffortDuration3,
                    inputEffortInterval3 = inputEffortInterval3,

                    inputPreFrame4 = inputPreFrame4,
                    inputPostFrame4 = inputPostFrame4,
                    inputBestEffort4 = inputBestEffort4,
                    inputEffortDuration4 = inputEffortDuration4,
                    inputEffortInterval4 = inputEffortInterval4,

                    motionPreFrame = motionPreFrame,
                    motionPostFrame = motionPostFrame,
                    motionBestEffort = motionBestEffort,
                    motionEffortDuration = motionEffortDuration,
                    motionEffortInterval = motionEffortInterval
                };
        }
        #endregion
	}
}
