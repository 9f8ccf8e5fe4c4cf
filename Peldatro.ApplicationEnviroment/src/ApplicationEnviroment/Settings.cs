/*
 * Holds the application's display, audio, PTZ, network-timeout and audio-device settings, with one
 * shared instance exposed through a static field. LoadSetting builds a hashtable of every setting
 * key with empty values, lets ApplicationEnviroment.ReadAppSettings fill it from the "AppSettings"
 * table of the named database, and then LoadSettingStruct copies each value into a field, using a
 * default when a value is missing. SaveSettings goes the other way: it fills the same keys with
 * the current values, storing colors as ARGB integers and enums and timeouts as text, and passes
 * them to WriteAppSettings. Clone builds an independent copy of the stored values. The file also
 * declares the shortcut-key enumeration and the delegate signatures used to report key presses and
 * window messages.
 */
using System;
using System.Collections;
using Peldatro;
using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System.Windows.Forms;
using OEMResources;
using System.Security.Policy;


namespace Peldatro.ApplicationEnviroment
{
    public delegate void DeviceNodesChanged();



    /// <summary>
    /// Settings container that converts between typed fields and a flat key/value hashtable for
    /// storage. The hashtable key names in AddFieldsInHashTable and LoadSettingStruct must match
    /// exactly, or a value is saved under one name and never read back.
    /// </summary>
    public class Settings : ICloneable
    {
        /// <summary>
        /// Both LoadSetting and SaveSettings pass this table name, so reads and writes always use
        /// the same table.
        /// </summary>
        private string TableName = "AppSettings";
        private System.Drawing.Color _videoPanelBackColor = System.Drawing.Color.Black;
        private System.Drawing.Color _unActivBorderColor = System.Drawing.Color.Silver;
        private System.Drawing.Color _activeBorderColor = System.Drawing.Color.Lime;
        private int _borderWidth = 2;
        /// <summary>
        /// Built with the parameterless constructor here, whereas LoadSettingStruct falls back to
        /// "1280x1024" when no stored value exists, so a loaded default can differ from a fresh
        /// instance.
        /// </summary>
        private VideoResolution _formResolution = new VideoResolution();
        private int _clockType = 0;
        private bool _fullscreenStart = false;
        private bool _audioIsOn = false;
        private bool _audioOutIsOn = false;
        /// <summary>
        /// Same default of 50 that LoadSettingStruct uses when no stored value exists.
        /// </summary>
        private int ptzSpeed = 50;
        private bool _printerSelect = true;
        /// <summary>
        /// The initial value depends on the OEM player class: true only when Items.FilePlayerClass
        /// is PlayerForm. LoadSettingStruct uses the same expression as its fallback.
        /// </summary>
        private bool _isMultiplayerMode = OEMResources.Items.FilePlayerClass == OEMResources.FilePlayerClass.PlayerForm;
        private string _frameStoredFolder = "";
        private VideoStreamDisplayState streamDisplayState = VideoStreamDisplayState.Stretch;
        private System.Drawing.Color _selectForPlaybackBorderColor = System.Drawing.Color.Yellow;
        private ImageCrop _isImageCropEnabled = ImageCrop.Crop;
        /// <summary>
        /// LoadSettingStruct writes the loaded timeouts onto this object's properties in place
        /// rather than replacing the object.
        /// </summary>
        private NetworkTimeoutAggregator _networkTimeouts = NetworkTimeoutAggregator.Default;

        #region public propert

        public System.Drawing.Color videoPanelBackColor
        {
            get { return _videoPanelBackColor; }
            set { _videoPanelBackColor = value; }
        }
        public System.Drawing.Color unActiveBorderColor
        {
            get { return _unActivBorderColor; }
            set { _unActivBorderColor = value; }
        }
        public System.Drawing.Color activeBorderColor
        {
            get { return _activeBorderColor; }
            set { _activeBorderColor = value; }
        }
        /// <summary>
        /// Only 0, 1 and 2 are accepted; any other value, such as 5 or -1, resets the clock type to
        /// 0 instead of throwing. LoadSettingStruct writes the field directly, so a stored value
        /// does not pass through this check.
        /// </summary>
        public int ClockType
        {
            get { return _clockType; }
            set
            {
                if (value != 0 && value != 1 && value != 2)
                {
                    _clockType = 0;
                    return;
                }
                _clockType = value;
            }
        }
        /// <summary>
        /// Clamps to the range 0 to 20: setting 25 stores 20, and setting -3 stores 0. A stored
        /// value loaded by LoadSettingStruct skips this clamp because it writes the field directly.
        /// </summary>
        public int borderWidth
        {
            get
            {
                return _borderWidth;
            }
            set
            {
                if (value > 20)
                    _borderWidth = 20;
                else if (value < 0)
                    _borderWidth = 0;
                else
                    _borderWidth = value;
            }
        }
        public bool FullscreenStart
        {
            get { return _fullscreenStart; }
            set { _fullscreenStart = value; }
        }
        public VideoResolution FormResolution
        {
            get { return _formResolution; }
            set { _formResolution = value; }
        }
        public bool AudioIsOn
        {
            get { return _audioIsOn; }
            set { _audioIsOn = value; }
        }
        public bool AudioOutIsOn
        {
            get { return _audioOutIsOn; }
            set { _audioOutIsOn = value; }
        }
        /// <summary>
        /// Raised only through the PTZSpeed setter. Loading and cloning assign the field directly,
        /// so they never notify subscribers, and a clone starts with no subscribers.
        /// </summary>
        public event Action<int> PtzSpeedUpdated;
        public int PTZSpeed
        {
            get { return ptzSpeed; }
            set
            {
                // Assigning the current value again does nothing, so subscribers hear only real
                // changes.
                if ( ptzSpeed != value )
                {
                    ptzSpeed = value;
                    PtzSpeedUpdated?.Invoke( ptzSpeed );
                }
            }
        }
        public bool PrinterSelect
        {
            get { return _printerSelect; }
            set { _printerSelect = value; }
        }
        public string FrameStoredFolder
        {
            get { return _frameStoredFolder; }
            set { _frameStoredFolder = value; }
        }
        public bool IsMultiplayerMode
        {
            get { return _isMultiplayerMode; }
            set { _isMultiplayerMode = value; }
        }

		public VideoStreamDisplayState StreamDisplayState  { get{ return streamDisplayState; } set{ streamDisplayState = value; } }
		/// <summary>
		/// Keeps its previous value on load when no stored name exists. Until something sets it, it
		/// holds the enum's zero value, which SaveSettings writes by name.
		/// </summary>
		public MinimizeModConnectionParam MinimizeMod { get; set; }

		public System.Drawing.Color SelectForPlaybackBorderColor
		{
			get { return _selectForPlaybackBorderColor; }
			set { _selectForPlaybackBorderColor = value; }
		}

		public ImageCrop IsImageCropEnabled
		{
			get { return _isImageCropEnabled; }
			set { _isImageCropEnabled = value; }
		}

		public NetworkTimeoutAggregator NetworkTimeouts
        {
            get { return _networkTimeouts; }
            set { _networkTimeouts = value; }
        }

        /// <summary>
        /// Either ID may be null. It is then saved as null, and on load a null or DBNull value
        /// leaves the property unchanged.
        /// </summary>
        public string AudioCaptureDeviceID { get; set; }
        public string AudioRenderDeviceID {  get; set; }

        #endregion public propert

        /// <summary>
        /// Shared settings object created at type initialization. Because it is a public field,
        /// code can replace it, for example with a Clone result.
        /// </summary>
        public static Settings instance = new Settings();

        /// <summary>
        /// Any exception raised while reading or converting is published through ExceptionManager
        /// and not rethrown. Because LoadSettingStruct assigns fields one after another, a failure
        /// part-way leaves the earlier settings loaded and the later ones unchanged.
        /// </summary>
        public void LoadSetting( string DBName )
        {
            try
            {
                Hashtable ht = new Hashtable();
                // With false, every key is added with a null value, except _frameStoredFolder,
                // which gets an empty string. A key that still holds null after reading falls back
                // to its default in LoadSettingStruct.
                AddFieldsInHashTable( ref ht, false );
                ApplicationEnviroment.ReadAppSettings( ref ht, DBName, TableName );
                LoadSettingStruct( ref ht );
            }
            catch ( Exception ex )
            {
                ExceptionManager.Publish( new LoadSettingsException( ex ) );
            }
        }

        /// <summary>
        /// Unlike LoadSetting, this has no exception handling, so write failures reach the caller.
        /// </summary>
        public void SaveSettings( string DBName )
        {
            Hashtable ht = new Hashtable();
            AddFieldsInHashTable( ref ht, true );

            ApplicationEnviroment.WriteAppSettings( ht, DBName, TableName );
        }

        /// <summary>
        /// Starts from a new instance and overwrites its values. The resolution is rebuilt from its
        /// Representation string and the timeouts are cloned, so changing either on the copy leaves
        /// the original untouched. Colors and enums are value types and strings are immutable, so
        /// plain assignment is enough for them.
        /// </summary>
        public object Clone()
        {
            Settings st = new Settings();
            st._activeBorderColor = this._activeBorderColor;
            st._audioIsOn = this._audioIsOn;
            st._audioOutIsOn = this._audioOutIsOn;
            st._borderWidth = this._borderWidth;
            st._clockType = this._clockType;
            st._formResolution = new VideoResolution( _formResolution.Representation );
            st._fullscreenStart = this._fullscreenStart;
            st._unActivBorderColor = this._unActivBorderColor;
            st._videoPanelBackColor = this._videoPanelBackColor;
            st.ptzSpeed = this.ptzSpeed;
            st._printerSelect = this._printerSelect;
            st._isMultiplayerMode = this._isMultiplayerMode;
            st._frameStoredFolder = this._frameStoredFolder;
            st.streamDisplayState = this.streamDisplayState;
            st.MinimizeMod = this.MinimizeMod;
            st._selectForPlaybackBorderColor = this._selectForPlaybackBorderColor;
            st._isImageCropEnabled = this._isImageCropEnabled;
            st._networkTimeouts = (NetworkTimeoutAggregator)_networkTimeouts.Clone();
            st.AudioCaptureDeviceID = this.AudioCaptureDeviceID;
            st.AudioRenderDeviceID = this.AudioRenderDeviceID;
            return st;
        }

        /// <summary>
        /// For most keys, a stored value is converted into the field, and a null or missing one
        /// restores the field's initial default. streamDisplayState, minimizeMod, the four network
        /// keys and the two audio device keys have no fallback and keep their current value
        /// instead. Hashtable's indexer returns null for an absent key, so the plain null checks
        /// also cover missing keys.
        /// </summary>
        private void LoadSettingStruct( ref Hashtable inSettings )
        {
            if ( inSettings.ContainsKey( "ptzSpeed" ) && inSettings[ "ptzSpeed" ] != null )
            {
                ptzSpeed = Convert.ToInt32( inSettings[ "ptzSpeed" ] );
            }
            else
            {
                ptzSpeed = 50;
            }

            if(inSettings["_activeBorderColor"] != null)
            {
                // Colors are stored with ToArgb as signed 32-bit values; opaque Lime, for example,
                // is -16711936. FromArgb restores the same components, but the result is not a
                // named color.
                this._activeBorderColor = System.Drawing.Color.FromArgb(Convert.ToInt32(inSettings["_activeBorderColor"]));
            }
            else
            {
                this._activeBorderColor = System.Drawing.Color.Lime;
            }

            if(inSettings["_audioIsOn"] != null)
            {
                this._audioIsOn = Convert.ToBoolean(inSettings["_audioIsOn"]);
            }
            else
            {
                this._audioIsOn = false;
            }

            if(inSettings["_audioOutIsOn"] != null)
            {
                this._audioOutIsOn = Convert.ToBoolean(inSettings["_audioOutIsOn"]);
            }
            else
            {
                this._audioOutIsOn = false;
            }

            if(inSettings["_borderWidth"] != null)
            {
                this._borderWidth = Convert.ToInt32(inSettings["_borderWidth"]);
            }
            else
            {
                this._borderWidth = 2;
            }

            if(inSettings["_clockType"] != null)
            {
                this._clockType = Convert.ToInt32(inSettings["_clockType"]);
            }
            else
            {
                this._clockType = 0;
            }

            if(inSettings["_formResolution"] != null)
            {
                // The stored text is the resolution's Representation as written by SaveSettings,
                // and the constructor parses it back.
                this._formResolution = new VideoResolution((string)inSettings["_formResolution"]);
            }
            else
            {
                this._formResolution = new VideoResolution("1280x1024");
            }

            if(inSettings["_fullscreenStart"] != null)
            {
                this._fullscreenStart = Convert.ToBoolean(inSettings["_fullscreenStart"]);
            }
            else
            {
                this._fullscreenStart = false;
            }

            if(inSettings["_unActivBorderColor"] != null)
            {
                this._unActivBorderColor = System.Drawing.Color.FromArgb(Convert.ToInt32(inSettings["_unActivBorderColor"]));
            }
            else
            {
                this._unActivBorderColor = System.Drawing.Color.Silver;
            }

            if(inSettings["_videoPanelBackColor"] != null)
            {
                this._videoPanelBackColor = System.Drawing.Color.FromArgb(Convert.ToInt32(inSettings["_videoPanelBackColor"]));
            }
            else
            {
                this._videoPanelBackColor = System.Drawing.Color.Black;
            }
            if ( inSettings.ContainsKey( "_printerSelect" ) && inSettings[ "_printerSelect" ] != null )
            {
                _printerSelect = Convert.ToBoolean( inSettings[ "_printerSelect" ] );
            }
            else
            {
                _printerSelect = true;
            }

            if ( inSettings.ContainsKey( "_isMultiplayerMode" ) && inSettings["_isMultiplayerMode"] != null )
            {
                _isMultiplayerMode = Convert.ToBoolean( inSettings["_isMultiplayerMode"] );
            }
            else
            {
                _isMultiplayerMode = Items.FilePlayerClass == FilePlayerClass.PlayerForm;
            }
            // Reset first so a missing key gives an empty folder. If the key is present with a
            // null value, the cast yields null rather than an empty string.
            _frameStoredFolder = "";
            if ( inSettings.ContainsKey( "_frameStoredFolder" ) )
            {
                _frameStoredFolder = ( string )inSettings[ "_frameStoredFolder" ];
            }

            if(inSettings.ContainsKey("streamDisplayState") && inSettings["streamDisplayState"] != null)
            {
                // The enum is stored by name. A name that no longer matches a member makes
                // Enum.Parse throw; LoadSetting catches that, and no later setting is loaded.
                streamDisplayState = (VideoStreamDisplayState)Enum.Parse(typeof(VideoStreamDisplayState), (string)inSettings["streamDisplayState"]);
            }

			if ( inSettings.ContainsKey( "minimizeMod" ) && inSettings[ "minimizeMod" ] != null )
			{
				MinimizeMod = ( MinimizeModConnectionParam )Enum.Parse( typeof( MinimizeModConnectionParam ),
				                                                       ( string )inSettings[ "minimizeMod" ] );
			}

			if ( inSettings["_selectForPlaybackBorderColor"] != null )
            {
                this._selectForPlaybackBorderColor = System.Drawing.Color.FromArgb(Convert.ToInt32(inSettings["_selectForPlaybackBorderColor"]));
            }
            else
            {
                this._selectForPlaybackBorderColor = System.Drawing.Color.Yellow;
            }

			if ( inSettings[ "_isImageCropEnabled" ] != null )
			{
				this._isImageCropEnabled = ( ImageCrop )Enum.Parse( typeof( ImageCrop ), ( string )inSettings[ "_isImageCropEnabled" ] );
			}
			else
			{
				this._isImageCropEnabled = ImageCrop.Crop;
			}

			// Network settings
			if (_networkTimeouts == null)
            {
                _networkTimeouts = NetworkTimeoutAggregator.Default;
            }

            // These values are saved as text such as "True" or "5000", and Convert parses that
            // text back into bool and int.
            if ( inSettings.ContainsKey("_ntPingEnabled") && inSettings["_ntPingEnabled"] != null )
            {
                _networkTimeouts.PingEnabled = Convert.ToBoolean(inSettings["_ntPingEnabled"]);
            }

            if ( inSettings.ContainsKey("_ntPingTimeout") && inSettings["_ntPingTimeout"] != null )
            {
                _networkTimeouts.PingTimeout = Convert.ToInt32(inSettings["_ntPingTimeout"]);
            }

            if ( inSettings.ContainsKey("_ntLocalRequestTimeout") && inSettings["_ntLocalRequestTimeout"] != null )
            {
                _networkTimeouts.LocalRequestTimeout = Convert.ToInt32(inSettings["_ntLocalRequestTimeout"]);
            }

            if ( inSettings.ContainsKey("_ntGlobalRequestTimeout") && inSettings["_ntGlobalRequestTimeout"] != null )
            {
                _networkTimeouts.GlobalRequestTimeout = Convert.ToInt32(inSettings["_ntGlobalRequestTimeout"]);
            }

            // Checks for DBNull as well as null, so a database null leaves the ID unchanged
            // instead of becoming DBNull's string form.
            if(inSettings.ContainsKey("_audioCaptureDeviceID") && inSettings["_audioCaptureDeviceID"] != null && !(inSettings["_audioCaptureDeviceID"] is DBNull))
            {
                AudioCaptureDeviceID = Convert.ToString(inSettings["_audioCaptureDeviceID"]);
            }

            if(inSettings.ContainsKey("_audioRenderDeviceID") && inSettings["_audioRenderDeviceID"] != null && !(inSettings["_audioRenderDeviceID"] is DBNull))
            {
                AudioRenderDeviceID = Convert.ToString(inSettings["_audioRenderDeviceID"]);
            }
        }

        /// <summary>
        /// With addValue true, the table gets the current values for saving; with false, it gets
        /// the same keys with empty values as the load template. Hashtable.Add throws on a
        /// duplicate key, so each key may appear only once per branch.
        /// </summary>
        private void AddFieldsInHashTable( ref Hashtable inHt, bool addValue )
        {
            if ( addValue )
            {
                // Stored as an ARGB integer so LoadSettingStruct can rebuild it with FromArgb.
                inHt.Add("_activeBorderColor", this._activeBorderColor.ToArgb());
                inHt.Add("_audioIsOn", this._audioIsOn);
                inHt.Add("_audioOutIsOn", this._audioOutIsOn);
                inHt.Add("_borderWidth", this._borderWidth);
                inHt.Add("_clockType", this._clockType);
                inHt.Add("_formResolution", this._formResolution.Representation);
                inHt.Add("_fullscreenStart", this._fullscreenStart);
                inHt.Add("_unActivBorderColor", this._unActivBorderColor.ToArgb());
                inHt.Add("_videoPanelBackColor", this._videoPanelBackColor.ToArgb());
                inHt.Add("ptzSpeed", this.ptzSpeed);
                inHt.Add("_printerSelect", this._printerSelect);
                inHt.Add( "_isMultiplayerMode", this._isMultiplayerMode );
                inHt.Add("_frameStoredFolder", this._frameStoredFolder);
                // Enums are stored by member name to match the Enum.Parse calls on load.
                inHt.Add("streamDisplayState", this.streamDisplayState.ToString());
                inHt.Add("minimizeMod", MinimizeMod.ToString());
                inHt.Add("_selectForPlaybackBorderColor", this._selectForPlaybackBorderColor.ToArgb());
                inHt.Add("_isImageCropEnabled", this._isImageCropEnabled.ToString());
                // Stored as text, which Convert.ToBoolean and Convert.ToInt32 read back on load.
                inHt.Add("_ntPingEnabled", this._networkTimeouts.PingEnabled.ToString());
                inHt.Add("_ntPingTimeout", this._networkTimeouts.PingTimeout.ToString());
                inHt.Add("_ntLocalRequestTimeout", this._networkTimeouts.LocalRequestTimeout.ToString());
                inHt.Add("_ntGlobalRequestTimeout", this._networkTimeouts.GlobalRequestTimeout.ToString());
                inHt.Add("_audioCaptureDeviceID", AudioCaptureDeviceID);
                inHt.Add("_audioRenderDeviceID", AudioRenderDeviceID);
            }
            else
            {
                inHt.Add("_activeBorderColor", null);
                inHt.Add("_audioIsOn", null);
                inHt.Add("_audioOutIsOn", null);
                inHt.Add("_borderWidth", null);
                inHt.Add("_clockType", null);
                inHt.Add("_formResolution", null);
                inHt.Add("_fullscreenStart", null);
                inHt.Add("_lngPath", null);
                inHt.Add("_unActivBorderColor", null);
                inHt.Add("_videoPanelBackColor", null);
                inHt.Add("ptzSpeed", null);
                inHt.Add("_printerSelect", null);
                inHt.Add( "_isMultiplayerMode", null );
                inHt.Add("_frameStoredFolder", "");
                inHt.Add("streamDisplayState", null);
                inHt.Add("minimizeMod", null);
                inHt.Add("_selectForPlaybackBorderColor", null);
                inHt.Add("_isImageCropEnabled", null);
                inHt.Add("_ntPingEnabled", null);
                inHt.Add("_ntPingTimeout", null);
                inHt.Add("_ntLocalRequestTimeout", null);
                inHt.Add("_ntGlobalRequestTimeout", null);
                inHt.Add("_audioCaptureDeviceID", null);
                inHt.Add("_audioRenderDeviceID", null);
            }
        }
    }

    #region ShortcutKeys

     /// <summary>
     /// Key combinations reported by the shortcut handlers. None is 0 and the other members number
     /// on from 1 in declaration order, so inserting a member shifts the values of every later one.
     /// </summary>
     public enum ShortcutKeys
        {
            None = 0,
            Ctrl_LeftArrow_Up,
            Ctrl_RightArrow_Up,
            Ctrl_UpArrow_Up,
            Ctrl_DownArrow_Up,
            Ctrl_LeftArrow_Down,
            Ctrl_RightArrow_Down,
            Ctrl_UpArrow_Down,
            Ctrl_DownArrow_Down,
            SpeedIncreace,
            SpeedDecreace,
            Ctrl_F,
            Alt_Enter,
            Escape,
            Ctrl_1,
            Ctrl_2,
            Ctrl_3,
            Ctrl_4,
            Ctrl_5,
            Ctrl_6,
            Ctrl_7,
            Ctrl_8,
            Ctrl_9,
            Ctrl_0,
            C,
            X,
            V,
            Ctrl_A,
            Ctrl_B,
            Ctrl_C,
            Ctrl_D,
            Ctrl_E,
            Ctrl_K,
            Ctrl_L,
            Ctrl_O,
            Ctrl_P,
            Ctrl_R,
            Ctrl_S,
            Ctrl_T,
            Alt_F4,
            LeftArrow_Up,
            RightArrow_Up,
            UpArrow_Up,
            DownArrow_Up,
            LeftArrow_Down,
            RightArrow_Down,
            UpArrow_Down,
            DownArrow_Down,
            Enter,
            NumPad0_Up,
            NumPad0_Down,
            NumPad1_Up,
            NumPad1_Down,
            NumPad2_Up,
            NumPad2_Down,
            NumPad3_Up,
            NumPad3_Down,
            NumPad4_Up,
            NumPad4_Down,
            NumPad5_Up,
            NumPad5_Down,
            NumPad6_Up,
            NumPad6_Down,
            NumPad7_Up,
            NumPad7_Down,
            NumPad8_Up,
            NumPad8_Down,
            NumPad9_Up,
            NumPad9_Down,
            Spacebar_Down,
            Spacebar_Up,
            F1,
            Ins,
            Del,
            E,
            Alt_X
        }

        public delegate bool ShortcutPressed( ShortcutKeys sKey );

        /// <summary>
        /// Takes the two message parameters as raw pointers, in the form of a Win32 wParam and
        /// lParam, and returns an int result.
        /// </summary>
        public delegate int MessageNotifyCallback( IntPtr wParam, IntPtr lParam );

    #endregion ShortcutKeys
}
