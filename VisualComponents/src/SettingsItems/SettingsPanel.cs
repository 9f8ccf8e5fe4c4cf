using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace VisualComponents.SettingsItems
{
    /// <summary>
    /// Panel for diplay setting data information.
    /// </summary>
    public class SettingsPanel : System.Windows.Forms.Panel
    {
        #region Properties
        /// <summary>
        /// Gets settings list
        /// </summary>
        public List<SettingItem> Settings { get { return this.settings; } }

        /// <summary>
        /// Gets or set the shadow color for input controls
        /// </summary>
        [DefaultValue(typeof(System.Drawing.Color), "Gold")]
        public System.Drawing.Color ShadowColor
        {
            get { return this.shadowColor; }
            set { this.shadowColor = value; }
        }

        /// <summary>
        /// Updated only when a value changes, so it reads true right after InitializePanel even if
        /// required fields are empty.
        /// </summary>
        public bool IsValidValues
        {
            get { return this.isValidValues; }
        }

        #endregion

        /// <summary>
        /// Occurs when a value of setting item is changed
        /// </summary>
        public event EventHandler ControlValueChanged;

        /// <summary>
        /// Gets/sets a System.ComponentModel.IContainer wich contains item of the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The list passed to InitializePanel is kept as-is, so the Settings property shows the
        /// edits the row controls write into each item.
        /// </summary>
        private List<SettingItem> settings;
        private GroupControl group;
        private System.Drawing.Color shadowColor = System.Drawing.Color.Gold;
        private bool isValidValues = true;

        #region Constructor

        /// <summary>
        /// Initialize an instance of the SettingsPanel class.
        /// </summary>
        public SettingsPanel()
        {
            InitializeComponent();
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Code of main form initialization
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "SettingsPanel";
            this.Size = new System.Drawing.Size(531, 378);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Initializes a control
        /// </summary>
        /// <param name="headerText">Header to a group</param>
        /// <param name="items">Settings items</param>
        public void InitializePanel(string headerText, List<SettingItem> items)
        {
            // Rebuilds the panel from scratch. A GroupControl is created and added even when there
            // are no items, after the "no settings" label.
            this.isValidValues = true;
            for (int i = this.Controls.Count - 1; i >= 0; i--)
                this.Controls[i].Dispose();
            this.Controls.Clear();
            this.settings = items;
            this.group = new GroupControl(headerText, items);
            if (items == null || items.Count == 0)
            {
                var label = new Label();
                label.Text = Messages.NoSettings;
                // Centers the label vertically. For example, with the designer height 378 and a
                // label height of 23, Top is 177.
                label.Top = (int)(this.Height/2.0 - label.Height/2.0);
                label.Left = 5;
                label.AutoSize = true;
                this.Controls.Add(label);
                this.Dock = DockStyle.Fill;
                this.AutoSize = false;
            }
            else
            {
                group.Dock = DockStyle.Fill;
                // ShadowColor is copied only here. Changing it later does not reach the current
                // group until InitializePanel runs again.
                group.ShadowColor = this.ShadowColor;
            }
            this.Controls.Add(group);
            group.ItemValueChanged += new EventHandler(group_ItemValueChanged);
        }

        void group_ItemValueChanged(object sender, EventArgs e)
        {
            this.isValidValues = group.IsValidValues;
            if (this.ControlValueChanged != null)
                this.ControlValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            //Release of any resources being used
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
