/*
 * Declares, in one part of the partial Camera class, the model and series identifier strings used
 * by the BD series code and the per-instance state of a camera. That state covers an alarm
 * listener with its lock object, caches, the web stream source, a talk handler, the fisheye
 * dewarper, joint-use objects, a PTZ controller and device profiles. Most runtime fields carry
 * [NonSerialized], while timerCounter, isMotionDetectorSupport, disposed, bd_PTZ_Controller and
 * profiles do not. Because the class implements ISerializable, what is actually stored is decided
 * by its GetObjectData and serialization constructor, not by these attributes alone.
 */
using System;
using System.Collections.Generic;


namespace Peldatro.BDSeries
{
	/// <summary>
	/// Класс для работы с камерами
	/// </summary>
	[Serializable]
	public partial class Camera : Peldatro.Camera.BaseCamera, IJointUseElementProvider, System.Runtime.Serialization.ISerializable
	{
		 #region Константы

        /// <summary>
        /// Режим отладки
        /// </summary>
		private const bool	isDebug			= false;

		// Модели

		#region Основные модели

		public const string BD2070			= "BD2070";
		public const string BD2070DV		= "BD2070DV";
		public const string BD2070DVH		= "BD2070DVH";
		public const string BD208R22		= "BD208R22";


		public const string BD4070			= "BD4070";
		public const string BD4070D			= "BD4070D";
		public const string BD4070DH		= "BD4070DH";
		public const string BD4070DV		= "BD4070DV";
		public const string BD4070H			= "BD4070H";
		public const string BD4070R			= "BD4070R";

		public const string BD2570			= "BD2570";
		public const string BD2570DVZ		= "BD2570DVZ";
		public const string BD2570RVZ		= "BD2570RVZ";
		public const string BD3070			= "BD3070";

		public const string BD4330			= "BD4330";
		public const string BD4330D			= "BD4330D";
		public const string BD4330DH		= "BD4330DH";
		public const string BD4330DM		= "BD4330DM";
		public const string BD4330DS		= "BD4330DS";
		public const string BD4330DV		= "BD4330DV";
		public const string BD4330DVH		= "BD4330DVH";
		public const string BD4330H			= "BD4330H";
		public const string BD4330R			= "BD4330R";
		public const string BD4330RH		= "BD4330RH";
		public const string BD4330RV		= "BD4330RV";
		public const string BD4330RVD		= "BD4330RVZ";
		public const string BD4330RVH		= "BD4330RVH";
		public const string BD4330RVZH		= "BD4330RVZH";
		public const string BD4330RVZX		= "BD4330RVZX";
		
		public const string BD4370			= "BD4370";
		public const string BD4370D			= "BD4370D";
		public const string BD4370DV		= "BD4370DV";
		public const string BD4370RV		= "BD4370RV";
        public const string BD43C			= "BD43C";
        public const string BD43CW			= "BD43CW";
        public const string BD46C           = "BD46C";

		public const string BD3170			= "BD3170";
		public const string BD3270			= "BD3270";
		public const string BD3270Z			= "BD3270Z";
		public const string BD3370			= "BD3370";
		public const string BD3370DRV		= "BD3370DRV";
		public const string BD3570			= "BD3570";
		public const string BD3570D			= "BD3570D";
		public const string BD3570DM		= "BD3570DM";
		public const string BD3570DR		= "BD3570DR";
		public const string BD3570DRZ		= "BD3570DRZ";
		public const string BD3570DV		= "BD3570DV";
		public const string BD3570DVZ		= "BD3570DVZ";
		public const string BD3570RC		= "BD3570RC";
		public const string BD3570RCV		= "BD3570RCV";
        public const string BD3570RCV2		= "BD3570RCV2";
		public const string BD3570RV		= "BD3570RV";
		public const string BD3570RVZ		= "BD3570RVZ";
        public const string BD3570RVZX		= "BD3570RVZX";
		public const string BD35C			= "BD35C";

		public const string BD4640DM		= "BD4640DM";
		public const string BD4640DR		= "BD4640DR";
		public const string BD4640DS		= "BD4640DS";
		public const string BD4640RC		= "BD4640RC";
		public const string BD4640RCV		= "BD4640RCV";
        public const string BD4640RCV2		= "BD4640RCV2";
        public const string BD9154640RC    = "BD9154640RC";
        public const string BD9184640DS		= "BD9184640DS";

		public const string NV103			= "NV103";

		/// <summary>
		/// C# identifiers cannot contain a hyphen, so a model string with one, such as "BD65-1",
		/// gets an underscore in the constant name while the string value keeps the hyphen.
		/// </summary>
		public const string BD65_1			= "BD65-1";
		public const string BD65_5			= "BD65-5";

		public const string BD75_1			= "BD75-1";
		public const string BD75_5			= "BD75-5";
		public const string BD75_5P			= "BD75-5P";

		public const string BD133			= "BD133";
		public const string BD133P			= "BD133P";
		public const string BD135			= "BD135";
		public const string BD135P			= "BD135P";
        public const string BD134P          = "BD134P";
        public const string BD137P          = "BD137P";
        public const string BD136P          = "BD136P";
        public const string BD142P30        = "BD142P30";
        public const string BD143P30        = "BD143P30";
        public const string BV136PA         = "BV136PA";
  
		public const string BD3670M			= "BD3670M";
		public const string BD3670FL		= "BD3670FL";
		public const string BD3670FL2		= "BD3670FL2";
		public const string BD3990FL2		= "BD3990FL2";
		public const string BD3990FLM		= "BD3990FLM";

        /// <summary>
        /// Same naming rule as above: B89X_3218 holds the string "B89X-3218", and B89R_5260Z18,
        /// B89R_3270Z18 and B89R_3595Z33 below follow it too.
        /// </summary>
        public const string B89X_3218       = "B89X-3218";

		public const string BD5260          = "BD5260";
		public const string BD5260Z18       = "BD5260Z18";
		public const string B89R_5260Z18    = "B89R-5260Z18";
		public const string BD3270Z18       = "BD3270Z18";
        public const string BD3270RVZX      = "BD3270RVZX";
        public const string B89R_3270Z18    = "B89R-3270Z18";

        public const string BD4630RC        = "BD4630RC";
        public const string BD4630RCV2      = "BD4630RCV2";

        public const string BD4690RV        = "BD4690RV";
        public const string BD4690RVZ       = "BD4690RVZ";

        public const string BD3590Z30       = "BD3590Z30";

		public const string BD3595Z33		= "BD3595Z33";
		public const string B89R_3595Z33	= "B89R-3595Z33";
		public const string BD3730M			= "BD3730M";
		public const string BD4680			= "BD4680";
		public const string BD4680DRV		= "BD4680DRV";
        public const string BD4680DRZ       = "BD4680DRZ";
		public const string BD4680DV		= "BD4680DV";
		public const string BD4680DVZ		= "BD4680DVZ";
        public const string BD4680RV		= "BD4680RV";
        public const string BD4680RVZ       = "BD4680RVZ";

		public const string BD4685          = "BD4685";
        public const string BD4685DV		= "BD4685DV";
        public const string BD4685DVZ       = "BD4685DVZ";
        public const string BD4685RV		= "BD4685RV";
        public const string BD4685RVZ		= "BD4685RVZ";
        public const string BV4685RVGP      = "BV4685RVGP";

        public const string BD4780          = "BD4780";
        public const string BD4780DV        = "BD4780DV";
        public const string BD4780RCV       = "BD4780RCV";
        public const string BD4780RVZ       = "BD4780RVZ";

        public const string BVA485RAVFZ     = "BVA485RAVFZ";

        public const string BD9184680RVZ    = "BD9184680RVZ";

        public const string BV4680          = "BV4680";
        public const string BV4330H			= "BV4330H";
		public const string BVA485RVFC		= "BVA485RVFC";
		public const string BD4570		    = "BD4570";
		
		#endregion

		#region Серия A

		/// <summary>
		/// Series A identifiers are short letter codes rather than numbered models; NSXp keeps its
		/// lowercase letter, so an ordinal string comparison against "NSXP" would not match it.
		/// </summary>
		public const string ANS				= "ANS";
		public const string BNS				= "BNS";
		public const string NS				= "NS";
		public const string NSA				= "NSA";
		public const string NSP				= "NSP";
		public const string NSQ				= "NSQ";
		public const string NSX				= "NSX";
		public const string NSXp			= "NSXp";
		public const string NSZ				= "NSZ";

		#endregion

		#region Серия T

		public const string RP				= "RP";
		public const string RS				= "RS";
		/// <summary>
		/// RSp also ends in a lowercase letter, so case matters when comparing against it.
		/// </summary>
		public const string RSp				= "RSp";
		public const string T2				= "T2";

		#endregion

        #region Серия SX

        public const string SX              = "SX";

        #endregion

        #region Серия NX

        public const string NX              = "NX";

        #endregion
        #endregion

        #region Переменные

		#region Константные

		/// <summary>
		/// Lowercase yes/no strings; default string equality is case-sensitive, so "Yes" would not
		/// equal cYes.
		/// </summary>
		private const string cYes			= "yes";
		private const string cNo				= "no";
		/// <summary>
		/// Dotted parameter key for the detected video type; the i0 segments tie it to the first
		/// image source and its first video entry only.
		/// </summary>
		private const string detectedTypeKey = "root.imagesource.i0.video.detectedtype";
        /// <summary>
        /// Upper bound of 4 motion detectors, typed ushort like the interval constant below.
        /// </summary>
        private const ushort motionDetectorCountMax = 4;
        /// <summary>
        /// Lower bound of 60 for the interval between settings updates.
        /// </summary>
        private const ushort minSettingsUpdateInterval = 60;

		#endregion

		/// <summary>
		/// Alarm listener together with lockAlarmListener, a plain object of the kind used as a
		/// lock target; both are [NonSerialized].
		/// </summary>
		[NonSerialized]
		private IBDSharedAlarmListener alarmListener;
		[NonSerialized]
		private object lockAlarmListener;

		[NonSerialized]
		private List<Peldatro.MotionDetection.MotionDetectorConfig> motionDetectorConfigListCache;

		[NonSerialized]
		private Peldatro.Camera.PinOptions inputOptionsCache;

		/// <summary>
		/// Unlike the runtime fields around it, this counter has no [NonSerialized], so reflection
		/// that checks IsNotSerialized would treat it as stored state.
		/// </summary>
		private int timerCounter;

		[NonSerialized]
		private Peldatro.AudioVideoFormats.StreamFormat lastStreamType;
		/// <summary>
		/// Public field, so any code holding the Camera can read or replace the web stream source
		/// directly.
		/// </summary>
		[NonSerialized]
		public Peldatro.WebSourceView.WebSource	cameraSource;
		[NonSerialized]
		private	bool	isSourceDisconnected;
		[NonSerialized]
        private Peldatro.Camera.TalkHandler.ITalkHandler talkHandler;
		/// <summary>
		/// Dewarper bound to this camera: EptzDewarper keeps the Camera passed to its constructor,
		/// reads Profiles.Current.Resolution from it in InitializeObject and calls
		/// ePTZEnabledChanged(false, false) when ePTZ is switched off.
		/// </summary>
		[NonSerialized]
		private	EptzDewarper eptzDewarper;

		[NonSerialized]
		private BDJointCommandsMessage currentJointCommand;
		/// <summary>
		/// Internal so EptzDewarper can reach it: Init writes InitialEPTZParams into
		/// Parameters.EPTZInitParams, and CreateDecoder creates or reuses Parameters.eptzDecoder
		/// under a lock on SyncRoot, so one decoder object is shared through this element.
		/// </summary>
		[NonSerialized]
		internal JointUseElement jointUseElement;
		[NonSerialized]
		private BDJointParameters jointParameters;

		[NonSerialized]
		private VideoSource.SysOptions sysOptions;

		[NonSerialized]
		private bool isReconnecting;

		[NonSerialized]
		private	bool isPTZChecked;
		private bool isMotionDetectorSupport;

		/// <summary>
		/// Fields without an access modifier, such as disposed and bd_PTZ_Controller, are private;
		/// neither carries [NonSerialized].
		/// </summary>
		bool disposed;

		IBDPTZ bd_PTZ_Controller;

        [NonSerialized]
        private IOControllerManagerBDSeries ioControllerManagerBDSeries;

		#region Основные параметры устройства

		/// <summary>
		/// Device profiles; this field has no [NonSerialized] mark either.
		/// </summary>
		private BDDeviceProfiles profiles;

		#endregion

		#endregion
	}
}
