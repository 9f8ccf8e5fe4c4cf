/*
 * Holds one intercom's settings as named entries in a CustomSettingsCollection that also describes
 * the columns of the "IntercomSettings" table. Each property reads its entry from _current and,
 * for most of them, returns a static default when the entry cannot be read. Every constructor must
 * build the collection through GetTableStructure before it touches any property. ReadInternal and
 * WriteInternal load or store the row matching Id, and both then copy _current into _saved.
 * IsWriteNeeded compares the two collections, and WriteInternal raises NameChanged when Name
 * differs from the saved copy.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DBManager;
using VideoSource;

namespace Peldatro.Intercom.Settings
{
    public class IntercomSettings : BaseCustomSettings
    {
        /// <summary>
        /// Working values and column layout; null until GetTableStructure builds it, and every
        /// property indexes into it.
        /// </summary>
        private CustomSettingsCollection _current;
        /// <summary>
        /// Snapshot of the values last read or written, or copied from another instance; null
        /// before that.
        /// </summary>
        private CustomSettingsCollection _saved;

        #region Events

        /// <summary>
        /// Raised from WriteInternal, before the database is touched, when Name differs from the
        /// last snapshot.
        /// </summary>
        public event Action NameChanged;

        #endregion

        #region Properties

        /// <summary>
        /// A plain field that is not in the collection, so it is never stored in the table;
        /// ReadInternal sets it, and Equals with All compares it.
        /// </summary>
        public bool NeedPassChange { get; set; }
        public string HttpHost => IPorURL + ":" + WebPort;

        /// <summary>
        /// The GetValue result is not checked, so the getter returns whatever GetValue leaves in
        /// the out variable.
        /// </summary>
        public int Id
        {
            get
            {
                _current["Id"].GetValue(out int id);
                return id;
            }
            set { _current["Id"].SetValue(value); }
        }

        public string MacAddress
        {
            // The pattern used by most properties: if GetValue returns false, the getter returns
            // the matching Default value and does not store it.
            get { return _current["MacAddress"].GetValue(out string mac) ? mac : DefaultMac; }
            set { _current["MacAddress"].SetValue(value); }
        }

        public string IPorURL
        {
            get { return _current["Ip"].GetValue(out string ip) ? ip : DefaultIp; }
            set { _current["Ip"].SetValue(value); }
        }

        public string Mask
        {
            get { return _current["Mask"].GetValue(out string mask) ? mask : DefaultMask; }
            set { _current["Mask"].SetValue(value); }
        }

        public string Gate
        {
            get { return _current["Gate"].GetValue(out string gate) ? gate : DefaultGate; }
            set { _current["Gate"].SetValue(value); }
        }

        public string PreferredDns
        {
            get { return _current["PreferredDns"].GetValue(out string dns) ? dns : DefaultPreferredDns; }
            set { _current["PreferredDns"].SetValue(value); }
        }

        public string AlternativeDns
        {
            get { return _current["AlternativeDns"].GetValue(out string dns) ? dns : DefaultAlternativeDns; }
            set { _current["AlternativeDns"].SetValue(value); }
        }

        public ushort DataPort
        {
            get { return _current["DataPort"].GetValue(out ushort port) ? port : DefaultDataPort; }
            set { _current["DataPort"].SetValue(value); }
        }

        public ushort WebPort
        {
            get { return _current["WebPort"].GetValue(out ushort port) ? port : DefaultWebPort; }
            set { _current["WebPort"].SetValue(value); }
        }

        public ushort RtspPort
        {
            get { return _current["RtspPort"].GetValue(out ushort port) ? port : DefaultRtspPort; }
            set { _current["RtspPort"].SetValue(value); }
        }

        public string ProfileKey
        {
            get { return _current["ProfileKey"].GetValue(out string key) ? key : DefaultProfileKey; }
            set { _current["ProfileKey"].SetValue(value); }
        }

        public string Login
        {
            get { return _current["Login"].GetValue(out string login) ? login : DefaultLogin; }
            set { _current["Login"].SetValue(value); }
        }

        public string Pass
        {
            get { return _current["Pass"].GetValue(out string pass) ? pass : DefaultPass; }
            set { _current["Pass"].SetValue(value); }
        }

        /// <summary>
        /// Like Id, Name has no fallback default, and SetDefault never assigns it.
        /// </summary>
        public string Name
        {
            get
            {
                _current["Name"].GetValue(out string name);
                return name;
            }
            set { _current["Name"].SetValue(value); }
        }

        public decimal NoiseGateThreshold
        {
            get
            {
                return _current["NoiseGateThreshold"].GetValue(out decimal threshold)
                    ? threshold
                    : DefaultNoiseGateThreshold;
            }
            set { _current["NoiseGateThreshold"].SetValue(value); }
        }

        public int Latency
        {
            get { return _current["Latency"].GetValue(out int latency) ? latency : DefaultLatency; }
            set { _current["Latency"].SetValue(value); }
        }

        /// <summary>
        /// Stored under the "LockNormalState" entry and column, not under a name matching the
        /// property.
        /// </summary>
        public bool LockNormalOpen
        {
            get
            {
                return _current["LockNormalState"].GetValue(out bool lockNormal)
                    ? lockNormal
                    : DefaultLockNormalOpen;
            }
            // Bool settings are written as their ToString text ("True" or "False"), which suits
            // their VARCHAR(10) columns; int settings are written as numbers.
            set { _current["LockNormalState"].SetValue(value.ToString()); }
        }

        public bool AecOn
        {
            get { return _current["Aec"].GetValue(out bool aec) ? aec : DefaultAecOn; }
            set { _current["Aec"].SetValue(value.ToString()); }
        }

        public int AecTail
        {
            get { return _current["AecTail"].GetValue(out int aecTail) ? aecTail : DefaultAecTail; }
            set { _current["AecTail"].SetValue(value); }
        }

        public int DisplayId
        {
            get { return _current["DisplayId"].GetValue(out int id) ? id : DefaultDisplayId; }
            set { _current["DisplayId"].SetValue(value); }
        }

        public bool Suspended
        {
            get { return _current["Suspended"].GetValue(out bool sus) ? sus : DefaultSuspended; }
            set { _current["Suspended"].SetValue(value.ToString()); }
        }

        public int NumInList
        {
            get { return _current["NumInList"].GetValue(out int num) ? num : DefaultNumInList; }
            set { _current["NumInList"].SetValue(value); }
        }

        public bool IncomingSoundOn
        {
            get
            {
                return _current["IncomingSoundOn"].GetValue(out bool incomingSoundOn)
                    ? incomingSoundOn
                    : DefaultIncomingSoundOn;
            }
            set { _current["IncomingSoundOn"].SetValue(value.ToString()); }
        }

        public bool KeepStreamingWhenHidden
        {
            get
            {
                return _current["KeepStreamingWhenHidden"].GetValue(out bool keepStreamingWhenHidden)
                    ? keepStreamingWhenHidden
                    : DefaultKeepStreamingWhenHidden;
            }
            set { _current["KeepStreamingWhenHidden"].SetValue(value.ToString()); }
        }

        public bool KeepDecodingWhenHidden
        {
            get
            {
                return _current["KeepDecodingWhenHidden"].GetValue(out bool keepDecodingWhenHidden)
                    ? keepDecodingWhenHidden
                    : DefaultKeepDecodingWhenHidden;
            }
            set { _current["KeepDecodingWhenHidden"].SetValue(value.ToString()); }
        }

        public bool ShowWindowOnIncomingCall
        {
            get
            {
                return _current["ShowWindowOnIncomingCall"].GetValue(out bool showWindowOnIncomingCall)
                    ? showWindowOnIncomingCall
                    : DefaultShowWindowOnIncomingCall;
            }
            set { _current["ShowWindowOnIncomingCall"].SetValue(value.ToString()); }
        }

        public bool HideOnInactivity
        {
            get
            {
                return _current["HideOnInactivity"].GetValue(out bool hideOnInactivity)
                    ? hideOnInactivity
                    : DefaultHideOnInactivity;
            }
            set { _current["HideOnInactivity"].SetValue(value.ToString()); }
        }

        public int HideOnInactivityTime
        {
            get
            {
                return _current["HideOnInactivityTime"].GetValue(out int hideOnInactivityTime)
                    ? hideOnInactivityTime
                    : DefaultHideOnInactivityTime;
            }
            set { _current["HideOnInactivityTime"].SetValue(value); }
        }

        public bool ShowCallNotification
        {
            get
            {
                return _current["ShowCallNotification"].GetValue(out bool showCallNotification)
                    ? showCallNotification
                    : DefaultShowCallNotification;
            }
            set { _current["ShowCallNotification"].SetValue(value.ToString()); }
        }

        public bool ShowMissedCallsNotification
        {
            get
            {
                return _current["ShowMissedCallsNotification"].GetValue(out bool showMissedCallsNotification)
                    ? showMissedCallsNotification
                    : DefaultShowMissedCallsNotification;
            }
            set { _current["ShowMissedCallsNotification"].SetValue(value.ToString()); }
        }

        /// <summary>
        /// Kept as two integer entries, WinX and WinY, and not assigned by SetDefault.
        /// </summary>
        public Point WindowLocation
        {
            get
            {
                // Both coordinates must read successfully. If either fails, the getter returns
                // Point.Empty (0,0) and not a partial point.
                return (_current["WinX"].GetValue(out int x) && _current["WinY"].GetValue(out int y))
                    ? new Point(x, y)
                    : Point.Empty;
            }
            set
            {
                _current["WinX"].SetValue(value.X);
                _current["WinY"].SetValue(value.Y);
            }
        }

        public bool IsCallLogEnabled
        {
            get
            {
                return _current["IsCallLogEnabled"].GetValue(out bool isCallLogEnabled)
                    ? isCallLogEnabled
                    : DefaultIsCallLogEnabled;
            }
            set { _current["IsCallLogEnabled"].SetValue(value.ToString()); }
        }

        #endregion

        #region Defautls

        /// <summary>
        /// Fallback values returned by the getters above; SetDefault also writes most of them into
        /// the collection.
        /// </summary>
        public static string DefaultMac => "00-00-00-00-00-01";
        public static string DefaultIp => "192.168.0.99";
        public static string DefaultMask => "255.255.255.0";
        public static string DefaultGate => "192.168.0.1";
        public static string DefaultPreferredDns => "202.96.134.133";
        public static string DefaultAlternativeDns => "202.106.0.20";
        public static ushort DefaultDataPort => 5000;
        public static ushort DefaultWebPort => 80;
        public static ushort DefaultRtspPort => 554;
        public static string DefaultProfileKey => "0";
        public static string DefaultLogin => "admin";
        public static string DefaultPass => "admin";
        public static decimal DefaultNoiseGateThreshold => -29;
        public static int DefaultLatency => 400;
        public static bool DefaultLockNormalOpen => true;
        public static bool DefaultAecOn => false;
        public static int DefaultAecTail => 1000;
        public static int DefaultDisplayId => 0;
        public static bool DefaultSuspended => false;
        public static int DefaultNumInList => -1;
        public static bool DefaultIncomingSoundOn => true;
        public static bool DefaultKeepStreamingWhenHidden => true;
        public static bool DefaultKeepDecodingWhenHidden => true;
        public static bool DefaultShowWindowOnIncomingCall => true;
        public static bool DefaultHideOnInactivity => true;
        public static int DefaultHideOnInactivityTime => 6;
        public static bool DefaultShowCallNotification => false;
        public static bool DefaultShowMissedCallsNotification => true;
        public static bool DefaultIsCallLogEnabled => true;

        #endregion

        /// <summary>
        /// Writes defaults into the collection. It leaves out Id, Name, NoiseGateThreshold,
        /// Latency, LockNormalOpen, AecOn, AecTail and WindowLocation, so they keep whatever the
        /// collection already holds.
        /// </summary>
        public override void SetDefault()
        {
            MacAddress = DefaultMac;
            IPorURL = DefaultIp;
            Mask = DefaultMask;
            Gate = DefaultGate;
            PreferredDns = DefaultPreferredDns;
            AlternativeDns = DefaultAlternativeDns;
            DataPort = DefaultDataPort;
            WebPort = DefaultWebPort;
            RtspPort = DefaultRtspPort;
            ProfileKey = DefaultProfileKey;
            Login = DefaultLogin;
            Pass = DefaultPass;
            DisplayId = DefaultDisplayId;
            Suspended = DefaultSuspended;
            NumInList = DefaultNumInList;
            IncomingSoundOn = DefaultIncomingSoundOn;
            KeepStreamingWhenHidden = DefaultKeepStreamingWhenHidden;
            KeepDecodingWhenHidden = DefaultKeepDecodingWhenHidden;
            ShowWindowOnIncomingCall = DefaultShowWindowOnIncomingCall;
            ShowCallNotification = DefaultShowCallNotification;
            ShowMissedCallsNotification = DefaultShowMissedCallsNotification;
            HideOnInactivity = DefaultHideOnInactivity;
            HideOnInactivityTime = DefaultHideOnInactivityTime;
            IsCallLogEnabled = DefaultIsCallLogEnabled;
        }

        #region Constructors

        /// <summary>
        /// Builds the entry and column list on the first call and returns the table description
        /// computed by the collection.
        /// </summary>
        private string GetTableStructure()
        {
            try
            {
                // The null check means later calls reuse the existing collection and keep its
                // values.
                if (_current == null)
                {
                    _current = new CustomSettingsCollection();
                    // The first argument is the name the properties index by; here "Id" maps to
                    // column "ID", and "Ip" below maps to "IP".
                    _current.Add("Id", "ID", "INTEGER NOT NULL PRIMARY KEY");
                    _current.Add("MacAddress", "MacAddress", "VARCHAR(30)");
                    _current.Add("Ip", "IP", "VARCHAR(255)");
                    _current.Add("Mask", "Mask", "VARCHAR(30)");
                    _current.Add("Gate", "Gate", "VARCHAR(30)");
                    _current.Add("PreferredDns", "PreferredDns", "VARCHAR(30)");
                    _current.Add("AlternativeDns", "AlternativeDns", "VARCHAR(30)");
                    _current.Add("DataPort", "DataPort", "INTEGER");
                    _current.Add("WebPort", "WebPort", "INTEGER");
                    _current.Add("RtspPort", "RtspPort", "INTEGER");
                    _current.Add("ProfileKey", "ProfileKey", "VARCHAR(10)");
                    _current.Add("Login", "Login", "VARCHAR(50)");
                    _current.Add("Pass", "Pass", "VARCHAR(50)");
                    _current.Add("Name", "Name", "VARCHAR(100)");
                    _current.Add("NoiseGateThreshold", "NoiseGateThreshold", "DECIMAL");
                    _current.Add("Latency", "Latency", "INTEGER");
                    _current.Add("LockNormalState", "LockNormalState", "VARCHAR(10)");
                    _current.Add("Aec", "Aec", "VARCHAR(10)");
                    _current.Add("AecTail", "AecTail", "Integer");
                    _current.Add("DisplayId", "DisplayId", "Integer");
                    _current.Add("Suspended", "Suspended", "VARCHAR(10)");
                    _current.Add("NumInList", "NumInList", "Integer");
                    _current.Add("WinX", "WinX", "Integer");
                    _current.Add("WinY", "WinY", "Integer");
                    _current.Add("IncomingSoundOn", "IncomingSoundOn", "VARCHAR(10)");
                    _current.Add("KeepStreamingWhenHidden", "KeepStreamingWhenHidden", "VARCHAR(10)");
                    _current.Add("KeepDecodingWhenHidden", "KeepDecodingWhenHidden", "VARCHAR(10)");
                    _current.Add("ShowWindowOnIncomingCall", "ShowWindowOnIncomingCall", "VARCHAR(10)");
                    _current.Add("ShowCallNotification", "ShowCallNotification", "VARCHAR(10)");
                    _current.Add("ShowMissedCallsNotification", "ShowMissedCallsNotification", "VARCHAR(10)");
                    _current.Add("HideOnInactivity", "HideOnInactivity", "VARCHAR(10)");
                    _current.Add("HideOnInactivityTime", "HideOnInactivityTime", "INTEGER");
                    _current.Add("IsCallLogEnabled", "IsCallLogEnabled", "VARCHAR(10)");
                }
                return _current.GetTableStructure();
            }
            catch (Exception ex)
            {
                // Any failure is wrapped in a message naming the concrete type, with the original
                // as the inner exception.
                throw new Exception(string.Format(ErrorMessages.GetTableStructureException, GetType().Name), ex);
            }
        }

        /// <summary>
        /// With the default id of -1, a later WriteInternal finds no row with that Id and inserts
        /// one, unless such a row exists.
        /// </summary>
        public IntercomSettings(int id = -1)
            : base("IntercomSettings")
        {
            try
            {
                // This order is required: the schema must exist before SetDefault and the Id
                // setter index _current.
                tableStructure = GetTableStructure();
                SetDefault();
                Id = id;
            }
            catch (Exception ex)
            {
                throw new Exception("IntercomSettings.c-tor", ex);
            }
        }

        /// <summary>
        /// Copies another instance value by value into a new collection of its own, so changing the
        /// copy does not change the source.
        /// </summary>
        public IntercomSettings(IntercomSettings other)
            : base("IntercomSettings")
        {
            try
            {
                tableStructure = GetTableStructure();
                // A null source gives the same result as the int constructor with its default id
                // of -1.
                if (other == null)
                {
                    SetDefault();
                    Id = -1;
                    return;
                }
                // Adds the source's current invocation list; handlers added to either instance
                // later are not shared.
                if (other.NameChanged != null)
                {
                    NameChanged += other.NameChanged;
                }
                // Copying the snapshot means IsWriteNeeded on the copy compares against the same
                // baseline as the source, not against an empty state.
                if (other._saved != null)
                {
                    _saved = new CustomSettingsCollection(other._saved);
                }
                MacAddress = other.MacAddress;
                Id = other.Id;
                IPorURL = other.IPorURL;
                Mask = other.Mask;
                Gate = other.Gate;
                PreferredDns = other.PreferredDns;
                AlternativeDns = other.AlternativeDns;
                DataPort = other.DataPort;
                WebPort = other.WebPort;
                RtspPort = other.RtspPort;
                ProfileKey = other.ProfileKey;
                Login = other.Login;
                Pass = other.Pass;
                Name = other.Name;
                NoiseGateThreshold = other.NoiseGateThreshold;
                Latency = other.Latency;
                LockNormalOpen = other.LockNormalOpen;
                // NeedPassChange has to be copied on its own because it is not in the collection.
                NeedPassChange = other.NeedPassChange;
                AecOn = other.AecOn;
                AecTail = other.AecTail;
                DisplayId = other.DisplayId;
                Suspended = other.Suspended;
                NumInList = other.NumInList;
                WindowLocation = other.WindowLocation;
                IncomingSoundOn = other.IncomingSoundOn;
                KeepStreamingWhenHidden = other.KeepStreamingWhenHidden;
                KeepDecodingWhenHidden = other.KeepDecodingWhenHidden;
                ShowWindowOnIncomingCall = other.ShowWindowOnIncomingCall;
                ShowCallNotification = other.ShowCallNotification;
                ShowMissedCallsNotification = other.ShowMissedCallsNotification;
                HideOnInactivity = other.HideOnInactivity;
                HideOnInactivityTime = other.HideOnInactivityTime;
                IsCallLogEnabled = other.IsCallLogEnabled;
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorMessages.IntercomSettingsCreateError, ex);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Compares the settings in one group. For example, two instances that differ only in
        /// RtspPort are equal for Network but not for Connection or All.
        /// </summary>
        public bool Equals(IntercomSettings sec, IntercomSettingsGroup group = IntercomSettingsGroup.All)
        {
            try
            {
                switch (group)
                {
                    case IntercomSettingsGroup.All:
                        return MacAddress == sec.MacAddress
                               && Id == sec.Id
                               && IPorURL == sec.IPorURL
                               && Mask == sec.Mask
                               && Gate == sec.Gate
                               && PreferredDns == sec.PreferredDns
                               && AlternativeDns == sec.AlternativeDns
                               && DataPort == sec.DataPort
                               && WebPort == sec.WebPort
                               && RtspPort == sec.RtspPort
                               && ProfileKey == sec.ProfileKey
                               && Login == sec.Login
                               && Pass == sec.Pass
                               && Name == sec.Name
                               && NoiseGateThreshold == sec.NoiseGateThreshold
                               && Latency == sec.Latency
                               && LockNormalOpen == sec.LockNormalOpen
                               && NeedPassChange == sec.NeedPassChange
                               && AecOn == sec.AecOn
                               && AecTail == sec.AecTail
                               && DisplayId == sec.DisplayId
                               && Suspended == sec.Suspended
                               && NumInList == sec.NumInList
                               && WindowLocation.Equals(sec.WindowLocation)
                               && IncomingSoundOn == sec.IncomingSoundOn
                               && KeepStreamingWhenHidden == sec.KeepStreamingWhenHidden
                               && KeepDecodingWhenHidden == sec.KeepDecodingWhenHidden
                               && ShowWindowOnIncomingCall == sec.ShowWindowOnIncomingCall
                               && ShowCallNotification == sec.ShowCallNotification
                               && ShowMissedCallsNotification == sec.ShowMissedCallsNotification
                               && HideOnInactivity == sec.HideOnInactivity
                               && HideOnInactivityTime == sec.HideOnInactivityTime
                               && IsCallLogEnabled == sec.IsCallLogEnabled;
                    // Only the credentials are compared.
                    case IntercomSettingsGroup.Authentication:
                        return Login == sec.Login && Pass == sec.Pass;
                    // Network compares the same fields as Connection, but without RtspPort and
                    // ProfileKey.
                    case IntercomSettingsGroup.Connection:
                        return IPorURL == sec.IPorURL
                               && Mask == sec.Mask
                               && Gate == sec.Gate
                               && PreferredDns == sec.PreferredDns
                               && AlternativeDns == sec.AlternativeDns
                               && DataPort == sec.DataPort
                               && WebPort == sec.WebPort
                               && RtspPort == sec.RtspPort
                               && ProfileKey == sec.ProfileKey;
                    case IntercomSettingsGroup.Network:
                        return IPorURL == sec.IPorURL
                               && Mask == sec.Mask
                               && Gate == sec.Gate
                               && PreferredDns == sec.PreferredDns
                               && AlternativeDns == sec.AlternativeDns
                               && WebPort == sec.WebPort
                               && DataPort == sec.DataPort;

                }
                // Reached only for a group value not listed above.
                return false;
            }
            catch (Exception ex)
            {
                // A null sec fails on its first property access and comes out wrapped in this
                // exception.
                throw new Exception(ErrorMessages.IntercomSettingsEqualsError, ex);
            }
        }

        public string GetShortNeworkString()
        {
            return $"({MacAddress}) {IPorURL}:{WebPort} [{DataPort}]";
        }

        /// <summary>
        /// Goes through GetIp, so building the connection string does a DNS lookup each time and
        /// can throw.
        /// </summary>
        public ConString GetConString()
        {
            return new ConString
            {
                ip = GetIp(),
                port = DataPort,
                HttpPort = WebPort,
                RtspPort = RtspPort,
                ProfileKey = ProfileKey,
                login = Login,
                password = Pass
            };
        }

        public string GetIp()
        {
            try
            {
                var addresses = Dns.GetHostAddresses(IPorURL);
                // Prefers the first IPv4 address and otherwise takes the first address of any
                // family.
                var address = addresses.FirstOrDefault(@add => @add.AddressFamily == AddressFamily.InterNetwork)
                    ?? addresses.FirstOrDefault();
                // If the lookup returns no addresses, address is null. ToString then throws, and
                // the catch below wraps that error.
                return address.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format(ErrorMessages.DnsResolutionException, IPorURL), ex);
            }
        }

        #endregion

        #region BaseCustomSettings

        /// <summary>
        /// True when the working values differ from the last snapshot taken by ReadInternal,
        /// WriteInternal or the copy constructor.
        /// </summary>
        public override bool IsWriteNeeded => !_current.Equals(_saved);

        /// <summary>
        /// Inserts a row when none has this Id and updates it otherwise, then takes a snapshot. It
        /// always returns true, and exceptions from the database calls propagate.
        /// </summary>
        protected override bool WriteInternal(DBManager.DBManager settingsManager)
        {
            // Needs an existing snapshot, so the first write of a new instance never raises
            // NameChanged.
            if (_saved != null && !_current["Name"].Equals(_saved["Name"]) && NameChanged != null)
            {
                NameChanged.Invoke();
            }

            var rd = settingsManager.QuerryExecuteSellect($"select * from {TableName} where Id = ?",
                new object[] { Id }, 15) as DataSet;
            // No row for this Id, including the default -1, means a new row is built from the
            // current values.
            if (rd.Tables[0].Rows.Count < 1)
            {
                var row = rd.Tables[0].NewRow();
                _current.FillDataRow(row);
                settingsManager.InsertWithGenReturn(TableName,
                    row, generatorName, "Id");
                // The generated key is read back from the row that was just inserted, so Id points
                // at the stored record.
                Id = (int)row["Id"];
            }
            else
            {
                // Id is an int here, so placing it straight into the statement text only ever adds
                // a number; the other values are passed as parameters.
                settingsManager.QuerryExecuteVoid($"update {TableName}{_current.GetUpdateString(true)} where ID = {Id}",
                    _current.GetValues(true), -1);
            }
            // Taken after Id has been assigned, so the snapshot includes a newly generated key and
            // IsWriteNeeded compares against what was just written.
            _saved = new CustomSettingsCollection(_current);
            return true;
        }

        /// <summary>
        /// Loads the row for Id into the collection, applies two consistency rules, then takes a
        /// snapshot.
        /// </summary>
        protected override void ReadInternal(DBManager.DBManager settingsManager)
        {
            var rd = settingsManager.QuerryExecuteSellect($"select * from {TableName} where ID = ?",
                new object[] { Id }, 15) as DataSet;

            // With no matching row, the current values, NeedPassChange and _saved are all left as
            // they were.
            if (rd.Tables[0].Rows.Count < 1)
            {
                return;
            }

            var row = rd.Tables[0].Rows[0];

            _current.SetValues(row);

            // A password still equal to DefaultPass marks the settings as needing a new password;
            // any other value clears the flag.
            if (Pass != DefaultPass) NeedPassChange = false;
            else NeedPassChange = true;

            // Call notifications are switched off while a window is shown on incoming calls, and
            // hiding on inactivity is switched off when that window is not shown.
            if (ShowWindowOnIncomingCall && ShowCallNotification) ShowCallNotification = false;
            if (!ShowWindowOnIncomingCall) HideOnInactivity = false;

            // The snapshot is taken after these changes, so they count as saved state and do not
            // make IsWriteNeeded true on their own.
            _saved = new CustomSettingsCollection(_current);
        }

        /// <summary>
        /// Deletes the row for Id but leaves Id, _current and _saved unchanged.
        /// </summary>
        protected override void DeleteInternal(DBManager.DBManager settingsManager)
        {
            settingsManager.QuerryExecuteVoid($"delete from {TableName} where ID = ?",
                new object[] { Id }, -1);
        }

        #endregion
    }
}
