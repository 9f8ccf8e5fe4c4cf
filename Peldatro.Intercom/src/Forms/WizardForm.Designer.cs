namespace Peldatro.Intercom.Forms
{
    partial class WizardForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public Peldatro.Intercom.Components.TablessControl wizard_tabcontrol;
        private System.Windows.Forms.TabPage first_tab;
        private System.Windows.Forms.TabPage search_tab;
        private System.Windows.Forms.Label descript_lbl;
        private System.Windows.Forms.Label welcome_lbl;
        private System.Windows.Forms.TabPage addcam_tab;
        private System.Windows.Forms.Label lbWebPort;
        private System.Windows.Forms.TextBox tbWebPort;
        private System.Windows.Forms.Label lbPass;
        private System.Windows.Forms.Label lbLogin;
        private System.Windows.Forms.TextBox tbLogin;
        private System.Windows.Forms.Label lbDataPort;
        private System.Windows.Forms.TextBox tbDataPort;
        private System.Windows.Forms.Label add_cam_caption_lbl;
        private Peldatro.Intercom.Components.SListview cam_listview;
        private System.Windows.Forms.Label search_wait_lbl;
        private System.Windows.Forms.TabPage chg_pass_tab;
        private System.Windows.Forms.TextBox security_descr_lbl;
        private System.Windows.Forms.Label Chg_pass_caption_lbl;
        private System.Windows.Forms.Label enter_new_pass_lbl;
        private System.Windows.Forms.Label confirmation_pass_lbl;
        private System.Windows.Forms.Label search_wait_time_lbl;
        private System.Windows.Forms.Timer search_wait_timer;
        private Peldatro.Intercom.Components.FormHeader wizard_header;
        private System.Windows.Forms.TabPage success_tab;
        private System.Windows.Forms.Label result_lbl;
        private XCtrls_i.BitmapButton btSearch;
        private XCtrls_i.BitmapButton btAddCam;
        private XCtrls_i.BitmapButton btBack2;
        private XCtrls_i.BitmapButton btAddSelectedCam;
        private XCtrls_i.BitmapButton btBack;
        private XCtrls_i.BitmapButton btNext;
        private XCtrls_i.BitmapButton btBack3;
        private XCtrls_i.BitmapButton btEnterNewPass;
        private XCtrls_i.BitmapButton btOk;
        private XCtrls_i.BitmapButton btDefault;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox tbName;
        private XCtrls_i.BitmapButton btSkip;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label confirmPassErr;
        private System.Windows.Forms.Label newPassErr;
        private System.Windows.Forms.Label lbProfile;
        private Controls.CustomComboBox cbProfile;
        private Controls.FlickerlessPanel pProfile;
        private System.Windows.Forms.Label lblZenroRelWarning;
        private VisualComponents.PasswordBox tbPass;
        private VisualComponents.PasswordBox tbConfirmPass;
        private VisualComponents.PasswordBox tbNewPass;
        private System.Windows.Forms.FlowLayoutPanel flpManualParam;
        private System.Windows.Forms.Panel pName;
        private System.Windows.Forms.Panel pLogin;
        private System.Windows.Forms.Panel pPass;
        private System.Windows.Forms.Panel pDataPort;
        private System.Windows.Forms.Panel pWebPort;
        private System.Windows.Forms.Panel pRtspPort;
        private System.Windows.Forms.Label lbRtspPort;
        private System.Windows.Forms.TextBox tbRtspPort;
        private Controls.IpDdnsPicker ipDdnsPicker;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
            this.search_wait_timer = new System.Windows.Forms.Timer(this.components);
            this.wizard_header = new Peldatro.Intercom.Components.FormHeader();
            this.wizard_tabcontrol = new Peldatro.Intercom.Components.TablessControl();
            this.first_tab = new System.Windows.Forms.TabPage();
            this.btAddCam = new XCtrls_i.BitmapButton();
            this.btSearch = new XCtrls_i.BitmapButton();
            this.descript_lbl = new System.Windows.Forms.Label();
            this.welcome_lbl = new System.Windows.Forms.Label();
            this.search_tab = new System.Windows.Forms.TabPage();
            this.btAddSelectedCam = new XCtrls_i.BitmapButton();
            this.btBack2 = new XCtrls_i.BitmapButton();
            this.search_wait_time_lbl = new System.Windows.Forms.Label();
            this.search_wait_lbl = new System.Windows.Forms.Label();
            this.cam_listview = new Peldatro.Intercom.Components.SListview();
            this.addcam_tab = new System.Windows.Forms.TabPage();
            this.flpManualParam = new System.Windows.Forms.FlowLayoutPanel();
            this.ipDdnsPicker = new Peldatro.Intercom.Controls.IpDdnsPicker();
            this.pName = new System.Windows.Forms.Panel();
            this.tbName = new System.Windows.Forms.TextBox();
            this.lbName = new System.Windows.Forms.Label();
            this.pLogin = new System.Windows.Forms.Panel();
            this.lbLogin = new System.Windows.Forms.Label();
            this.tbLogin = new System.Windows.Forms.TextBox();
            this.pPass = new System.Windows.Forms.Panel();
            this.tbPass = new VisualComponents.PasswordBox();
            this.lbPass = new System.Windows.Forms.Label();
            this.pWebPort = new System.Windows.Forms.Panel();
            this.lbWebPort = new System.Windows.Forms.Label();
            this.tbWebPort = new System.Windows.Forms.TextBox();
            this.pDataPort = new System.Windows.Forms.Panel();
            this.lbDataPort = new System.Windows.Forms.Label();
            this.tbDataPort = new System.Windows.Forms.TextBox();
            this.pRtspPort = new System.Windows.Forms.Panel();
            this.lbRtspPort = new System.Windows.Forms.Label();
            this.tbRtspPort = new System.Windows.Forms.TextBox();
            this.pProfile = new Peldatro.Intercom.Controls.FlickerlessPanel();
            this.cbProfile = new Peldatro.Intercom.Controls.CustomComboBox();
            this.lbProfile = new System.Windows.Forms.Label();
            this.btSkip = new XCtrls_i.BitmapButton();
            this.btDefault = new XCtrls_i.BitmapButton();
            this.btNext = new XCtrls_i.BitmapButton();
            this.btBack = new XCtrls_i.BitmapButton();
            this.add_cam_caption_lbl = new System.Windows.Forms.Label();
            this.chg_pass_tab = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tbConfirmPass = new VisualComponents.PasswordBox();
            this.tbNewPass = new VisualComponents.PasswordBox();
            this.confirmPassErr = new System.Windows.Forms.Label();
            this.newPassErr = new System.Windows.Forms.Label();
            this.btEnterNewPass = new XCtrls_i.BitmapButton();
            this.btBack3 = new XCtrls_i.BitmapButton();
            this.confirmation_pass_lbl = new System.Windows.Forms.Label();
            this.enter_new_pass_lbl = new System.Windows.Forms.Label();
            this.security_descr_lbl = new System.Windows.Forms.TextBox();
            this.Chg_pass_caption_lbl = new System.Windows.Forms.Label();
            this.success_tab = new System.Windows.Forms.TabPage();
            this.lblZenroRelWarning = new System.Windows.Forms.Label();
            this.btOk = new XCtrls_i.BitmapButton();
            this.result_lbl = new System.Windows.Forms.Label();
            this.wizard_tabcontrol.SuspendLayout();
            this.first_tab.SuspendLayout();
            this.search_tab.SuspendLayout();
            this.addcam_tab.SuspendLayout();
            this.flpManualParam.SuspendLayout();
            this.pName.SuspendLayout();
            this.pLogin.SuspendLayout();
            this.pPass.SuspendLayout();
            this.pWebPort.SuspendLayout();
            this.pDataPort.SuspendLayout();
            this.pRtspPort.SuspendLayout();
            this.pProfile.SuspendLayout();
            this.chg_pass_tab.SuspendLayout();
            this.panel1.SuspendLayout();
            this.success_tab.SuspendLayout();
            this.SuspendLayout();
            // 
            // search_wait_timer
            // 
            this.search_wait_timer.Interval = 1000;
            this.search_wait_timer.Tick += new System.EventHandler(this.search_wait_timer_Tick);
            // 
            // wizard_header
            // 
            this.wizard_header.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.wizard_header.BtCloseVisible = true;
            this.wizard_header.BtMaximizeVisible = false;
            this.wizard_header.BtMinimizeVisible = false;
            resources.ApplyResources(this.wizard_header, "wizard_header");
            this.wizard_header.DisableMove = false;
            this.wizard_header.IconMouseOver = null;
            this.wizard_header.IconMousePressed = null;
            this.wizard_header.IconNormal = global::Peldatro.Intercom.Properties.Resources.SettingsNormal;
            this.wizard_header.Name = "wizard_header";
            this.wizard_header.Parent = this;
            this.wizard_header.TabStop = false;
            this.wizard_header.Close += new System.EventHandler(this.wizard_header_Close);
            // 
            // wizard_tabcontrol
            // 
            this.wizard_tabcontrol.Controls.Add(this.first_tab);
            this.wizard_tabcontrol.Controls.Add(this.search_tab);
            this.wizard_tabcontrol.Controls.Add(this.addcam_tab);
            this.wizard_tabcontrol.Controls.Add(this.chg_pass_tab);
            this.wizard_tabcontrol.Controls.Add(this.success_tab);
            this.wizard_tabcontrol.DisableKbShortcuts = true;
            this.wizard_tabcontrol.DisableTabs = true;
            resources.ApplyResources(this.wizard_tabcontrol, "wizard_tabcontrol");
            this.wizard_tabcontrol.Multiline = true;
            this.wizard_tabcontrol.Name = "wizard_tabcontrol";
            this.wizard_tabcontrol.SelectedIndex = 0;
            this.wizard_tabcontrol.SelectedIndexChanged += new System.EventHandler(this.wizard_tabcontrol_SelectedIndexChanged);
            this.wizard_tabcontrol.KeyDown += new System.Windows.Forms.KeyEventHandler (this.wizard_tabcontrol_KeyDown);
            // 
            // first_tab
            // 
            this.first_tab.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.first_tab.Controls.Add(this.btAddCam);
            this.first_tab.Controls.Add(this.btSearch);
            this.first_tab.Controls.Add(this.descript_lbl);
            this.first_tab.Controls.Add(this.welcome_lbl);
            resources.ApplyResources(this.first_tab, "first_tab");
            this.first_tab.Name = "first_tab";
            // 
            // btAddCam
            // 
            this.btAddCam.AutoUnclampOnTimeout = true;
            this.btAddCam.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btAddCam.BackgroundDisplayed = true;
            this.btAddCam.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.btAddCam.BorderDisplayed = true;
            this.btAddCam.ClampDelay = 0;
            this.btAddCam.FlatAppearance.BorderSize = 0;
            this.btAddCam.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btAddCam, "btAddCam");
            this.btAddCam.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btAddCam.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btAddCam.ImageBorderEnabled = false;
            this.btAddCam.ImageClampedMouseOver = null;
            this.btAddCam.ImageDropShadow = false;
            this.btAddCam.ImageFocused = null;
            this.btAddCam.ImageInactive = global::Peldatro.Intercom.Properties.Resources.AddInactive;
            this.btAddCam.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.AddOver;
            this.btAddCam.ImageNormal = global::Peldatro.Intercom.Properties.Resources.AddNormal;
            this.btAddCam.ImagePressed = global::Peldatro.Intercom.Properties.Resources.AddPressed;
            this.btAddCam.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btAddCam.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btAddCam.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btAddCam.InnerBorderEnabled = false;
            this.btAddCam.Name = "btAddCam";
            this.btAddCam.OffsetPressedContent = true;
            this.btAddCam.StretchImage = false;
            this.btAddCam.TextDropShadow = true;
            this.btAddCam.UseVisualStyleBackColor = false;
            this.btAddCam.Click += new System.EventHandler(this.btAddCam_Click);
            // 
            // btSearch
            // 
            this.btSearch.AutoUnclampOnTimeout = true;
            this.btSearch.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btSearch.BackgroundDisplayed = true;
            this.btSearch.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.btSearch.BorderDisplayed = true;
            this.btSearch.ClampDelay = 0;
            this.btSearch.FlatAppearance.BorderSize = 0;
            this.btSearch.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btSearch, "btSearch");
            this.btSearch.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btSearch.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btSearch.ImageBorderEnabled = false;
            this.btSearch.ImageClampedMouseOver = null;
            this.btSearch.ImageDropShadow = false;
            this.btSearch.ImageFocused = null;
            this.btSearch.ImageInactive = global::Peldatro.Intercom.Properties.Resources.SearchInactive;
            this.btSearch.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.SearchOver;
            this.btSearch.ImageNormal = global::Peldatro.Intercom.Properties.Resources.SearchNormal;
            this.btSearch.ImagePressed = global::Peldatro.Intercom.Properties.Resources.SearchPressed;
            this.btSearch.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btSearch.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btSearch.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btSearch.InnerBorderEnabled = false;
            this.btSearch.Name = "btSearch";
            this.btSearch.OffsetPressedContent = true;
            this.btSearch.StretchImage = false;
            this.btSearch.TextDropShadow = true;
            this.btSearch.UseVisualStyleBackColor = false;
            this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
            // 
            // descript_lbl
            // 
            resources.ApplyResources(this.descript_lbl, "descript_lbl");
            this.descript_lbl.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.descript_lbl.ForeColor = System.Drawing.SystemColors.Control;
            this.descript_lbl.Name = "descript_lbl";
            // 
            // welcome_lbl
            // 
            resources.ApplyResources(this.welcome_lbl, "welcome_lbl");
            this.welcome_lbl.ForeColor = System.Drawing.SystemColors.Control;
            this.welcome_lbl.Name = "welcome_lbl";
            // 
            // search_tab
            // 
            this.search_tab.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.search_tab.Controls.Add(this.btAddSelectedCam);
            this.search_tab.Controls.Add(this.btBack2);
            this.search_tab.Controls.Add(this.search_wait_time_lbl);
            this.search_tab.Controls.Add(this.search_wait_lbl);
            this.search_tab.Controls.Add(this.cam_listview);
            resources.ApplyResources(this.search_tab, "search_tab");
            this.search_tab.Name = "search_tab";
            // 
            // btAddSelectedCam
            // 
            this.btAddSelectedCam.AutoUnclampOnTimeout = true;
            this.btAddSelectedCam.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btAddSelectedCam.BackgroundDisplayed = false;
            this.btAddSelectedCam.BorderColor = System.Drawing.Color.Transparent;
            this.btAddSelectedCam.BorderDisplayed = false;
            this.btAddSelectedCam.ClampDelay = 0;
            resources.ApplyResources(this.btAddSelectedCam, "btAddSelectedCam");
            this.btAddSelectedCam.FlatAppearance.BorderSize = 0;
            this.btAddSelectedCam.FocusRectangleEnabled = false;
            this.btAddSelectedCam.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btAddSelectedCam.ImageBorderEnabled = false;
            this.btAddSelectedCam.ImageClampedMouseOver = null;
            this.btAddSelectedCam.ImageDropShadow = false;
            this.btAddSelectedCam.ImageFocused = null;
            this.btAddSelectedCam.ImageInactive = global::Peldatro.Intercom.Properties.Resources.NextInactive;
            this.btAddSelectedCam.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.NextOver;
            this.btAddSelectedCam.ImageNormal = global::Peldatro.Intercom.Properties.Resources.NextNormal;
            this.btAddSelectedCam.ImagePressed = global::Peldatro.Intercom.Properties.Resources.NextPressed;
            this.btAddSelectedCam.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btAddSelectedCam.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btAddSelectedCam.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btAddSelectedCam.InnerBorderEnabled = false;
            this.btAddSelectedCam.Name = "btAddSelectedCam";
            this.btAddSelectedCam.OffsetPressedContent = false;
            this.btAddSelectedCam.StretchImage = true;
            this.btAddSelectedCam.TextDropShadow = true;
            this.btAddSelectedCam.UseVisualStyleBackColor = false;
            this.btAddSelectedCam.Click += new System.EventHandler(this.btAddSelectedCam_Click);
            // 
            // btBack2
            // 
            this.btBack2.AutoUnclampOnTimeout = true;
            this.btBack2.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btBack2.BackgroundDisplayed = false;
            this.btBack2.BorderColor = System.Drawing.Color.Transparent;
            this.btBack2.BorderDisplayed = false;
            this.btBack2.ClampDelay = 0;
            this.btBack2.FlatAppearance.BorderSize = 0;
            this.btBack2.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btBack2, "btBack2");
            this.btBack2.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btBack2.ImageBorderEnabled = false;
            this.btBack2.ImageClampedMouseOver = null;
            this.btBack2.ImageDropShadow = false;
            this.btBack2.ImageFocused = null;
            this.btBack2.ImageInactive = global::Peldatro.Intercom.Properties.Resources.BackInactive;
            this.btBack2.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.BackOver;
            this.btBack2.ImageNormal = global::Peldatro.Intercom.Properties.Resources.BackNormal;
            this.btBack2.ImagePressed = global::Peldatro.Intercom.Properties.Resources.BackPressed;
            this.btBack2.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btBack2.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btBack2.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btBack2.InnerBorderEnabled = false;
            this.btBack2.Name = "btBack2";
            this.btBack2.OffsetPressedContent = false;
            this.btBack2.StretchImage = true;
            this.btBack2.TextDropShadow = true;
            this.btBack2.UseVisualStyleBackColor = false;
            this.btBack2.Click += new System.EventHandler(this.btBack2_Click);
            // 
            // search_wait_time_lbl
            // 
            resources.ApplyResources(this.search_wait_time_lbl, "search_wait_time_lbl");
            this.search_wait_time_lbl.BackColor = System.Drawing.Color.Transparent;
            this.search_wait_time_lbl.ForeColor = System.Drawing.SystemColors.Control;
            this.search_wait_time_lbl.Name = "search_wait_time_lbl";
            // 
            // search_wait_lbl
            // 
            resources.ApplyResources(this.search_wait_lbl, "search_wait_lbl");
            this.search_wait_lbl.BackColor = System.Drawing.Color.Transparent;
            this.search_wait_lbl.ForeColor = System.Drawing.SystemColors.Control;
            this.search_wait_lbl.Name = "search_wait_lbl";
            // 
            // cam_listview
            // 
            this.cam_listview.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.cam_listview.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.cam_listview, "cam_listview");
            this.cam_listview.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.cam_listview.Name = "cam_listview";
            this.cam_listview.OwnerDraw = true;
            this.cam_listview.TileSize = new System.Drawing.Size(201, 112);
            this.cam_listview.UseCompatibleStateImageBehavior = false;
            this.cam_listview.View = System.Windows.Forms.View.Tile;
            this.cam_listview.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.cam_listview_ItemSelectionChanged);
            this.cam_listview.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cam_listview_MouseDoubleClick);
            // 
            // addcam_tab
            // 
            this.addcam_tab.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.addcam_tab.Controls.Add(this.flpManualParam);
            this.addcam_tab.Controls.Add(this.btSkip);
            this.addcam_tab.Controls.Add(this.btDefault);
            this.addcam_tab.Controls.Add(this.btNext);
            this.addcam_tab.Controls.Add(this.btBack);
            this.addcam_tab.Controls.Add(this.add_cam_caption_lbl);
            this.addcam_tab.ForeColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.addcam_tab, "addcam_tab");
            this.addcam_tab.Name = "addcam_tab";
            // 
            // flpManualParam
            // 
            this.flpManualParam.Controls.Add(this.ipDdnsPicker);
            this.flpManualParam.Controls.Add(this.pName);
            this.flpManualParam.Controls.Add(this.pLogin);
            this.flpManualParam.Controls.Add(this.pPass);
            this.flpManualParam.Controls.Add(this.pWebPort);
            this.flpManualParam.Controls.Add(this.pDataPort);
            this.flpManualParam.Controls.Add(this.pRtspPort);
            this.flpManualParam.Controls.Add(this.pProfile);
            resources.ApplyResources(this.flpManualParam, "flpManualParam");
            this.flpManualParam.Name = "flpManualParam";
            // 
            // ipDdnsPicker
            // 
            this.ipDdnsPicker.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.ipDdnsPicker.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            resources.ApplyResources(this.ipDdnsPicker, "ipDdnsPicker");
            this.ipDdnsPicker.Name = "ipDdnsPicker";
            this.ipDdnsPicker.TextChanged += new System.EventHandler(this.ipDdnsPicker_TextChanged);
            // 
            // pName
            // 
            this.pName.Controls.Add(this.tbName);
            this.pName.Controls.Add(this.lbName);
            resources.ApplyResources(this.pName, "pName");
            this.pName.Name = "pName";
            //
            // tbName
            //
            this.tbName.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.tbName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.ForeColor = System.Drawing.Color.LightGray;
            this.tbName.Name = "tbName";
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            this.tbName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManualAddControls_KeyDown);
            this.tbName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbName_KeyUp);
            this.tbName.Leave += new System.EventHandler(this.tbName_Leave);
            // 
            // lbName
            // 
            resources.ApplyResources(this.lbName, "lbName");
            this.lbName.ForeColor = System.Drawing.SystemColors.Control;
            this.lbName.Name = "lbName";
            // 
            // pLogin
            // 
            this.pLogin.Controls.Add(this.lbLogin);
            this.pLogin.Controls.Add(this.tbLogin);
            resources.ApplyResources(this.pLogin, "pLogin");
            this.pLogin.Name = "pLogin";
            // 
            // lbLogin
            // 
            resources.ApplyResources(this.lbLogin, "lbLogin");
            this.lbLogin.ForeColor = System.Drawing.SystemColors.Control;
            this.lbLogin.Name = "lbLogin";
            // 
            // tbLogin
            // 
            this.tbLogin.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.tbLogin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbLogin, "tbLogin");
            this.tbLogin.ForeColor = System.Drawing.Color.LightGray;
            this.tbLogin.Name = "tbLogin";
            this.tbLogin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManualAddControls_KeyDown);
            // 
            // pPass
            // 
            this.pPass.Controls.Add(this.tbPass);
            this.pPass.Controls.Add(this.lbPass);
            resources.ApplyResources(this.pPass, "pPass");
            this.pPass.Name = "pPass";
            // 
            // tbPass
            // 
            this.tbPass.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.tbPass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbPass, "tbPass");
            this.tbPass.ForeColor = System.Drawing.SystemColors.Control;
            this.tbPass.MaxLength = 32767;
            this.tbPass.Name = "tbPass";
            this.tbPass.PasswordChar = '*';
            this.tbPass.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManualAddControls_KeyDown);
            // 
            // lbPass
            // 
            resources.ApplyResources(this.lbPass, "lbPass");
            this.lbPass.ForeColor = System.Drawing.SystemColors.Control;
            this.lbPass.Name = "lbPass";
            // 
            // pWebPort
            // 
            this.pWebPort.Controls.Add(this.lbWebPort);
            this.pWebPort.Controls.Add(this.tbWebPort);
            resources.ApplyResources(this.pWebPort, "pWebPort");
            this.pWebPort.Name = "pWebPort";
            // 
            // lbWebPort
            // 
            resources.ApplyResources(this.lbWebPort, "lbWebPort");
            this.lbWebPort.ForeColor = System.Drawing.SystemColors.Control;
            this.lbWebPort.Name = "lbWebPort";
            // 
            // tbWebPort
            // 
            this.tbWebPort.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.tbWebPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbWebPort, "tbWebPort");
            this.tbWebPort.ForeColor = System.Drawing.Color.LightGray;
            this.tbWebPort.Name = "tbWebPort";
            this.tbWebPort.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManualAddControls_KeyDown);
            // 
            // pDataPort
            // 
            this.pDataPort.Controls.Add(this.lbDataPort);
            this.pDataPort.Controls.Add(this.tbDataPort);
            resources.ApplyResources(this.pDataPort, "pDataPort");
            this.pDataPort.Name = "pDataPort";
            // 
            // lbDataPort
            // 
            resources.ApplyResources(this.lbDataPort, "lbDataPort");
            this.lbDataPort.ForeColor = System.Drawing.SystemColors.Control;
            this.lbDataPort.Name = "lbDataPort";
            // 
            // tbDataPort
            // 
            this.tbDataPort.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.tbDataPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbDataPort, "tbDataPort");
            this.tbDataPort.ForeColor = System.Drawing.Color.LightGray;
            this.tbDataPort.Name = "tbDataPort";
            this.tbDataPort.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManualAddControls_KeyDown);
            // 
            // pRtspPort
            // 
            this.pRtspPort.Controls.Add(this.lbRtspPort);
            this.pRtspPort.Controls.Add(this.tbRtspPort);
            resources.ApplyResources(this.pRtspPort, "pRtspPort");
            this.pRtspPort.Name = "pRtspPort";
            // 
            // lbRtspPort
            // 
            resources.ApplyResources(this.lbRtspPort, "lbRtspPort");
            this.lbRtspPort.ForeColor = System.Drawing.SystemColors.Control;
            this.lbRtspPort.Name = "lbRtspPort";
            // 
            // tbRtspPort
            // 
            this.tbRtspPort.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.tbRtspPort.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbRtspPort, "tbRtspPort");
            this.tbRtspPort.ForeColor = System.Drawing.Color.LightGray;
            this.tbRtspPort.Name = "tbRtspPort";
            // 
            // pProfile
            // 
            this.pProfile.Controls.Add(this.cbProfile);
            this.pProfile.Controls.Add(this.lbProfile);
            resources.ApplyResources(this.pProfile, "pProfile");
            this.pProfile.Name = "pProfile";
            // 
            // cbProfile
            // 
            this.cbProfile.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.cbProfile.BorderColor = System.Drawing.Color.FromArgb(100, 100, 100);
            this.cbProfile.BorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            this.cbProfile.ButtonColor = System.Drawing.Color.Gray;
            this.cbProfile.ButtonGlyphColor = System.Drawing.Color.FromArgb(230, 230, 230);
            this.cbProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbProfile, "cbProfile");
            this.cbProfile.ForeColor = System.Drawing.Color.LightGray;
            this.cbProfile.FormattingEnabled = true;
            this.cbProfile.Name = "cbProfile";
            this.cbProfile.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManualAddControls_KeyDown);
            // 
            // lbProfile
            // 
            resources.ApplyResources(this.lbProfile, "lbProfile");
            this.lbProfile.ForeColor = System.Drawing.SystemColors.Control;
            this.lbProfile.Name = "lbProfile";
            // 
            // btSkip
            // 
            resources.ApplyResources(this.btSkip, "btSkip");
            this.btSkip.AutoUnclampOnTimeout = true;
            this.btSkip.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btSkip.BackgroundDisplayed = true;
            this.btSkip.BorderColor = System.Drawing.Color.Transparent;
            this.btSkip.BorderDisplayed = false;
            this.btSkip.ClampDelay = 0;
            this.btSkip.FlatAppearance.BorderSize = 0;
            this.btSkip.FocusRectangleEnabled = false;
            this.btSkip.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btSkip.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btSkip.ImageBorderEnabled = false;
            this.btSkip.ImageClampedMouseOver = null;
            this.btSkip.ImageDropShadow = false;
            this.btSkip.ImageFocused = null;
            this.btSkip.ImageInactive = null;
            this.btSkip.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
            this.btSkip.ImageNormal = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
            this.btSkip.ImagePressed = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
            this.btSkip.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btSkip.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btSkip.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btSkip.InnerBorderEnabled = false;
            this.btSkip.Name = "btSkip";
            this.btSkip.OffsetPressedContent = false;
            this.btSkip.StretchImage = true;
            this.btSkip.TextDropShadow = true;
            this.btSkip.UseVisualStyleBackColor = false;
            this.btSkip.Click += new System.EventHandler(this.btSkip_Click);
            // 
            // btDefault
            // 
            resources.ApplyResources(this.btDefault, "btDefault");
            this.btDefault.AutoUnclampOnTimeout = true;
            this.btDefault.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btDefault.BackgroundDisplayed = true;
            this.btDefault.BorderColor = System.Drawing.Color.Transparent;
            this.btDefault.BorderDisplayed = false;
            this.btDefault.ClampDelay = 0;
            this.btDefault.FlatAppearance.BorderSize = 0;
            this.btDefault.FocusRectangleEnabled = false;
            this.btDefault.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btDefault.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btDefault.ImageBorderEnabled = false;
            this.btDefault.ImageClampedMouseOver = null;
            this.btDefault.ImageDropShadow = false;
            this.btDefault.ImageFocused = null;
            this.btDefault.ImageInactive = null;
            this.btDefault.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
            this.btDefault.ImageNormal = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
            this.btDefault.ImagePressed = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
            this.btDefault.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btDefault.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btDefault.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btDefault.InnerBorderEnabled = false;
            this.btDefault.Name = "btDefault";
            this.btDefault.OffsetPressedContent = false;
            this.btDefault.StretchImage = true;
            this.btDefault.TextDropShadow = true;
            this.btDefault.UseVisualStyleBackColor = false;
            this.btDefault.Click += new System.EventHandler(this.btDefault_Click);
            // 
            // btNext
            // 
            this.btNext.AutoUnclampOnTimeout = true;
            this.btNext.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btNext.BackgroundDisplayed = false;
            this.btNext.BorderColor = System.Drawing.Color.Transparent;
            this.btNext.BorderDisplayed = false;
            this.btNext.ClampDelay = 0;
            this.btNext.FlatAppearance.BorderSize = 0;
            this.btNext.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btNext, "btNext");
            this.btNext.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btNext.ImageBorderEnabled = false;
            this.btNext.ImageClampedMouseOver = null;
            this.btNext.ImageDropShadow = false;
            this.btNext.ImageFocused = null;
            this.btNext.ImageInactive = global::Peldatro.Intercom.Properties.Resources.NextInactive;
            this.btNext.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.NextOver;
            this.btNext.ImageNormal = global::Peldatro.Intercom.Properties.Resources.NextNormal;
            this.btNext.ImagePressed = global::Peldatro.Intercom.Properties.Resources.NextPressed;
            this.btNext.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btNext.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btNext.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btNext.InnerBorderEnabled = false;
            this.btNext.Name = "btNext";
            this.btNext.OffsetPressedContent = false;
            this.btNext.StretchImage = true;
            this.btNext.TextDropShadow = true;
            this.btNext.UseVisualStyleBackColor = false;
            this.btNext.Click += new System.EventHandler(this.btNext_Click);
            // 
            // btBack
            // 
            this.btBack.AutoUnclampOnTimeout = true;
            this.btBack.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btBack.BackgroundDisplayed = false;
            this.btBack.BorderColor = System.Drawing.Color.Transparent;
            this.btBack.BorderDisplayed = false;
            this.btBack.ClampDelay = 0;
            this.btBack.FlatAppearance.BorderSize = 0;
            this.btBack.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btBack, "btBack");
            this.btBack.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btBack.ImageBorderEnabled = false;
            this.btBack.ImageClampedMouseOver = null;
            this.btBack.ImageDropShadow = false;
            this.btBack.ImageFocused = null;
            this.btBack.ImageInactive = global::Peldatro.Intercom.Properties.Resources.BackInactive;
            this.btBack.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.BackOver;
            this.btBack.ImageNormal = global::Peldatro.Intercom.Properties.Resources.BackNormal;
            this.btBack.ImagePressed = global::Peldatro.Intercom.Properties.Resources.BackPressed;
            this.btBack.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btBack.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btBack.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btBack.InnerBorderEnabled = false;
            this.btBack.Name = "btBack";
            this.btBack.OffsetPressedContent = false;
            this.btBack.StretchImage = true;
            this.btBack.TextDropShadow = true;
            this.btBack.UseVisualStyleBackColor = false;
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // add_cam_caption_lbl
            // 
            this.add_cam_caption_lbl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.add_cam_caption_lbl, "add_cam_caption_lbl");
            this.add_cam_caption_lbl.ForeColor = System.Drawing.Color.LightGray;
            this.add_cam_caption_lbl.Name = "add_cam_caption_lbl";
            // 
            // chg_pass_tab
            // 
            this.chg_pass_tab.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.chg_pass_tab.Controls.Add(this.panel1);
            this.chg_pass_tab.Controls.Add(this.btEnterNewPass);
            this.chg_pass_tab.Controls.Add(this.btBack3);
            this.chg_pass_tab.Controls.Add(this.confirmation_pass_lbl);
            this.chg_pass_tab.Controls.Add(this.enter_new_pass_lbl);
            this.chg_pass_tab.Controls.Add(this.security_descr_lbl);
            this.chg_pass_tab.Controls.Add(this.Chg_pass_caption_lbl);
            this.chg_pass_tab.ForeColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.chg_pass_tab, "chg_pass_tab");
            this.chg_pass_tab.Name = "chg_pass_tab";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbConfirmPass);
            this.panel1.Controls.Add(this.tbNewPass);
            this.panel1.Controls.Add(this.confirmPassErr);
            this.panel1.Controls.Add(this.newPassErr);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // tbConfirmPass
            // 
            this.tbConfirmPass.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.tbConfirmPass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbConfirmPass, "tbConfirmPass");
            this.tbConfirmPass.ForeColor = System.Drawing.SystemColors.Control;
            this.tbConfirmPass.MaxLength = 15;
            this.tbConfirmPass.Name = "tbConfirmPass";
            this.tbConfirmPass.PasswordChar = '*';
            this.tbConfirmPass.TextChanged += new System.EventHandler(this.tbConfirmPass_TextChanged);
            this.tbConfirmPass.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChangePassControls_KeyDown);
            this.tbConfirmPass.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbConfirmPass_KeyUp);
            // 
            // tbNewPass
            // 
            this.tbNewPass.BackColor = System.Drawing.Color.FromArgb(81,81,81);
            this.tbNewPass.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbNewPass, "tbNewPass");
            this.tbNewPass.ForeColor = System.Drawing.SystemColors.Control;
            this.tbNewPass.MaxLength = 15;
            this.tbNewPass.Name = "tbNewPass";
            this.tbNewPass.PasswordChar = '*';
            this.tbNewPass.TextChanged += new System.EventHandler(this.tbNewPass_TextChanged);
            this.tbNewPass.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChangePassControls_KeyDown);
            // 
            // confirmPassErr
            // 
            resources.ApplyResources(this.confirmPassErr, "confirmPassErr");
            this.confirmPassErr.ForeColor = System.Drawing.SystemColors.Control;
            this.confirmPassErr.Name = "confirmPassErr";
            // 
            // newPassErr
            // 
            resources.ApplyResources(this.newPassErr, "newPassErr");
            this.newPassErr.ForeColor = System.Drawing.SystemColors.Control;
            this.newPassErr.Name = "newPassErr";
            // 
            // btEnterNewPass
            // 
            this.btEnterNewPass.AutoUnclampOnTimeout = true;
            this.btEnterNewPass.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btEnterNewPass.BackgroundDisplayed = false;
            this.btEnterNewPass.BorderColor = System.Drawing.Color.Transparent;
            this.btEnterNewPass.BorderDisplayed = false;
            this.btEnterNewPass.ClampDelay = 0;
            this.btEnterNewPass.FlatAppearance.BorderSize = 0;
            this.btEnterNewPass.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btEnterNewPass, "btEnterNewPass");
            this.btEnterNewPass.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btEnterNewPass.ImageBorderEnabled = false;
            this.btEnterNewPass.ImageClampedMouseOver = null;
            this.btEnterNewPass.ImageDropShadow = false;
            this.btEnterNewPass.ImageFocused = null;
            this.btEnterNewPass.ImageInactive = global::Peldatro.Intercom.Properties.Resources.NextInactive;
            this.btEnterNewPass.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.NextOver;
            this.btEnterNewPass.ImageNormal = global::Peldatro.Intercom.Properties.Resources.NextNormal;
            this.btEnterNewPass.ImagePressed = global::Peldatro.Intercom.Properties.Resources.NextPressed;
            this.btEnterNewPass.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btEnterNewPass.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btEnterNewPass.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btEnterNewPass.InnerBorderEnabled = false;
            this.btEnterNewPass.Name = "btEnterNewPass";
            this.btEnterNewPass.OffsetPressedContent = false;
            this.btEnterNewPass.StretchImage = true;
            this.btEnterNewPass.TextDropShadow = true;
            this.btEnterNewPass.UseVisualStyleBackColor = false;
            this.btEnterNewPass.Click += new System.EventHandler(this.btEnterNewPass_Click);
            // 
            // btBack3
            // 
            this.btBack3.AutoUnclampOnTimeout = true;
            this.btBack3.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btBack3.BackgroundDisplayed = false;
            this.btBack3.BorderColor = System.Drawing.Color.Transparent;
            this.btBack3.BorderDisplayed = false;
            this.btBack3.ClampDelay = 0;
            this.btBack3.FlatAppearance.BorderSize = 0;
            this.btBack3.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btBack3, "btBack3");
            this.btBack3.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btBack3.ImageBorderEnabled = false;
            this.btBack3.ImageClampedMouseOver = null;
            this.btBack3.ImageDropShadow = false;
            this.btBack3.ImageFocused = null;
            this.btBack3.ImageInactive = global::Peldatro.Intercom.Properties.Resources.BackInactive;
            this.btBack3.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.BackOver;
            this.btBack3.ImageNormal = global::Peldatro.Intercom.Properties.Resources.BackNormal;
            this.btBack3.ImagePressed = global::Peldatro.Intercom.Properties.Resources.BackPressed;
            this.btBack3.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btBack3.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btBack3.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btBack3.InnerBorderEnabled = false;
            this.btBack3.Name = "btBack3";
            this.btBack3.OffsetPressedContent = false;
            this.btBack3.StretchImage = true;
            this.btBack3.TextDropShadow = true;
            this.btBack3.UseVisualStyleBackColor = false;
            this.btBack3.Click += new System.EventHandler(this.btBack3_Click);
            // 
            // confirmation_pass_lbl
            // 
            resources.ApplyResources(this.confirmation_pass_lbl, "confirmation_pass_lbl");
            this.confirmation_pass_lbl.Name = "confirmation_pass_lbl";
            // 
            // enter_new_pass_lbl
            // 
            resources.ApplyResources(this.enter_new_pass_lbl, "enter_new_pass_lbl");
            this.enter_new_pass_lbl.Name = "enter_new_pass_lbl";
            // 
            // security_descr_lbl
            // 
            this.security_descr_lbl.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.security_descr_lbl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.security_descr_lbl, "security_descr_lbl");
            this.security_descr_lbl.ForeColor = System.Drawing.SystemColors.Control;
            this.security_descr_lbl.Name = "security_descr_lbl";
            this.security_descr_lbl.ReadOnly = true;
            this.security_descr_lbl.TabStop = false;
            // 
            // Chg_pass_caption_lbl
            // 
            resources.ApplyResources(this.Chg_pass_caption_lbl, "Chg_pass_caption_lbl");
            this.Chg_pass_caption_lbl.Name = "Chg_pass_caption_lbl";
            // 
            // success_tab
            // 
            this.success_tab.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.success_tab.Controls.Add(this.lblZenroRelWarning);
            this.success_tab.Controls.Add(this.btOk);
            this.success_tab.Controls.Add(this.result_lbl);
            resources.ApplyResources(this.success_tab, "success_tab");
            this.success_tab.Name = "success_tab";
            // 
            // lblZenroRelWarning
            // 
            resources.ApplyResources(this.lblZenroRelWarning, "lblZenroRelWarning");
            this.lblZenroRelWarning.ForeColor = System.Drawing.SystemColors.Control;
            this.lblZenroRelWarning.Name = "lblZenroRelWarning";
            // 
            // btOk
            // 
            this.btOk.AutoUnclampOnTimeout = true;
            this.btOk.BackColor = System.Drawing.Color.FromArgb(45,45,45);
            this.btOk.BackgroundDisplayed = true;
            this.btOk.BorderColor = System.Drawing.Color.Transparent;
            this.btOk.BorderDisplayed = false;
            this.btOk.ClampDelay = 0;
            this.btOk.FlatAppearance.BorderSize = 0;
            this.btOk.FocusRectangleEnabled = false;
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btOk.ImageBorderColor = System.Drawing.Color.Transparent;
            this.btOk.ImageBorderEnabled = false;
            this.btOk.ImageClampedMouseOver = null;
            this.btOk.ImageDropShadow = false;
            this.btOk.ImageFocused = null;
            this.btOk.ImageInactive = null;
            this.btOk.ImageMouseOver = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalOver;
            this.btOk.ImageNormal = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalNormal;
            this.btOk.ImagePressed = global::Peldatro.Intercom.Properties.Resources.FrameHorisontalPressed;
            this.btOk.InnerBorderColor = System.Drawing.Color.Transparent;
            this.btOk.InnerBorderColor_Focus = System.Drawing.Color.Transparent;
            this.btOk.InnerBorderColor_MouseOver = System.Drawing.Color.Transparent;
            this.btOk.InnerBorderEnabled = false;
            this.btOk.Name = "btOk";
            this.btOk.OffsetPressedContent = false;
            this.btOk.StretchImage = true;
            this.btOk.TextDropShadow = true;
            this.btOk.UseVisualStyleBackColor = false;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // result_lbl
            // 
            resources.ApplyResources(this.result_lbl, "result_lbl");
            this.result_lbl.ForeColor = System.Drawing.SystemColors.Control;
            this.result_lbl.Name = "result_lbl";
            // 
            // WizardForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(32,32,32);
            this.Controls.Add(this.wizard_header);
            this.Controls.Add(this.wizard_tabcontrol);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "WizardForm";
            this.Load += new System.EventHandler(this.WizardForm_Load);
            this.wizard_tabcontrol.ResumeLayout(false);
            this.first_tab.ResumeLayout(false);
            this.first_tab.PerformLayout();
            this.search_tab.ResumeLayout(false);
            this.search_tab.PerformLayout();
            this.addcam_tab.ResumeLayout(false);
            this.flpManualParam.ResumeLayout(false);
            this.pName.ResumeLayout(false);
            this.pName.PerformLayout();
            this.pLogin.ResumeLayout(false);
            this.pLogin.PerformLayout();
            this.pPass.ResumeLayout(false);
            this.pPass.PerformLayout();
            this.pWebPort.ResumeLayout(false);
            this.pWebPort.PerformLayout();
            this.pDataPort.ResumeLayout(false);
            this.pDataPort.PerformLayout();
            this.pRtspPort.ResumeLayout(false);
            this.pRtspPort.PerformLayout();
            this.pProfile.ResumeLayout(false);
            this.pProfile.PerformLayout();
            this.chg_pass_tab.ResumeLayout(false);
            this.chg_pass_tab.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.success_tab.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
